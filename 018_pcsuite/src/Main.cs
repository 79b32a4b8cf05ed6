using Chromium.WebBrowser;
using System.Drawing;
using System.Windows.Forms;

namespace pcsuite
{
    public class Main : Form
    {
        ChromiumWebBrowser browser;

        public Main()
        {
            Text = "PC Suite";
            ClientSize = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;

            browser = new ChromiumWebBrowser();
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
        }
    }
}
