using System;
using System.Windows.Forms;

namespace Iridium
{
    /// <summary>Settings dialog: download folder and hosts wall on/off; OK saves.</summary>
    public class FrmSettings : Form
    {
        private Label lblDownloadPath;
        internal TextBox txtDownloadPath;
        private Button btnBrowse;
        internal CheckBox chkBlockHosts;
        private Button btnOk;
        private Button btnCancel;

        public FrmSettings()
        {
            InitializeComponent();
            txtDownloadPath.Text = Properties.Settings.Default.DownloadPath;
            chkBlockHosts.Checked = Properties.Settings.Default.BlockHosts;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog { SelectedPath = txtDownloadPath.Text })
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtDownloadPath.Text = dlg.SelectedPath;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.DownloadPath = txtDownloadPath.Text;
            Properties.Settings.Default.BlockHosts = chkBlockHosts.Checked;
            Properties.Settings.Default.Save();
        }

        private void InitializeComponent()
        {
            this.lblDownloadPath = new Label();
            this.txtDownloadPath = new TextBox();
            this.btnBrowse = new Button();
            this.chkBlockHosts = new CheckBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblDownloadPath.AutoSize = true;
            this.lblDownloadPath.Location = new System.Drawing.Point(12, 15);
            this.lblDownloadPath.Text = "Download folder";
            this.txtDownloadPath.Location = new System.Drawing.Point(110, 12);
            this.txtDownloadPath.Name = "txtDownloadPath";
            this.txtDownloadPath.Size = new System.Drawing.Size(300, 20);
            this.btnBrowse.Location = new System.Drawing.Point(416, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(30, 23);
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.chkBlockHosts.AutoSize = true;
            this.chkBlockHosts.Location = new System.Drawing.Point(12, 44);
            this.chkBlockHosts.Name = "chkBlockHosts";
            this.chkBlockHosts.Text = "Block ads, intrusive and malicious hosts";
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(290, 74);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(371, 74);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(458, 109);
            this.Controls.AddRange(new Control[] { lblDownloadPath, txtDownloadPath, btnBrowse, chkBlockHosts, btnOk, btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "WebRaptor // Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
