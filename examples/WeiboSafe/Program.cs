using System.Windows.Forms;
using WeiboSafe.com.bellatia.weibosafe.windows;

// Example: the repost-task window, whose add button (behind the points check) opens the post chooser.
static class Program
{
    static void Main()
    {
        Application.Run(new ForwardMyTaskWindow());
    }
}
