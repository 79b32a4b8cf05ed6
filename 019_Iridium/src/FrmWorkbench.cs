using System;
using System.Windows.Forms;
using Chromium.WebBrowser;

namespace Iridium
{
    /// <summary>
    /// Side window for one browser tab (the hidden "Raptor" button): shows the tab's title and address and loads
    /// another address into that tab.
    /// </summary>
    public class FrmWorkbench : Form
    {
        readonly ChromiumWebBrowser browser;
        private Label lblTitle;
        internal TextBox txtUrl;
        private Button btnLoad;

        public FrmWorkbench(ChromiumWebBrowser browser)
        {
            this.browser = browser;
            InitializeComponent();
            lblTitle.Text = browser.bag.CurrentTitle;
            txtUrl.Text = browser.Url.ToString();
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            browser.LoadUrl(txtUrl.Text);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.txtUrl = new TextBox();
            this.btnLoad = new Button();
            this.SuspendLayout();
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.Location = new System.Drawing.Point(12, 12);
            this.lblTitle.Size = new System.Drawing.Size(480, 20);
            this.txtUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtUrl.Location = new System.Drawing.Point(12, 38);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(399, 20);
            this.btnLoad.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnLoad.Location = new System.Drawing.Point(417, 36);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(75, 23);
            this.btnLoad.Text = "Load";
            this.btnLoad.Click += new EventHandler(this.btnLoad_Click);
            this.AcceptButton = this.btnLoad;
            this.ClientSize = new System.Drawing.Size(504, 72);
            this.Controls.AddRange(new Control[] { lblTitle, txtUrl, btnLoad });
            this.Name = "FrmWorkbench";
            this.Text = "WebRaptor // Raptor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
