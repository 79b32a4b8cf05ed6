using System.Windows.Forms;
using Chromium.WebBrowser;

namespace Iridium
{
    /// <summary>
    /// Side window for one browser tab (the hidden "Raptor" button). Its content is not in the repository: the window
    /// has only what its caller uses, the constructor and Show().
    /// </summary>
    public class FrmWorkbench : Form
    {
        public FrmWorkbench(ChromiumWebBrowser browser)
        {
            this.Text = "WebRaptor // Raptor";
        }
    }
}
