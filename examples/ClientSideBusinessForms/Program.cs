using System.Windows.Forms;
using ClientSideBusiness.Forms.FormGather.GatherForms;

// Example: opens the Taobao simple-mode gathering window (its controls only: the forms hold no gathering code).
static class Program
{
    static void Main()
    {
        Application.Run(new FrmGather_Taobao_WebPage());
    }
}
