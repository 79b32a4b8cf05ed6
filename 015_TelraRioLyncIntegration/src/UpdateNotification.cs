using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Properties;

namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// Dialog offering a newer release: Download opens the release link, Skip stores the release
    /// as this account's skip version in the "UpdateInfo" cache so it is not offered again.
    /// </summary>
    public class UpdateNotification : Form
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        private readonly UpdateManager.LyncUpdate _newVersion;
        private readonly ICacheService _cacheService;
        private readonly IAccountService _accountService;

        private PictureBox _logo;
        private PictureBox _close;
        private PictureBox _icon;
        private Label _message;
        private Button _download;
        private Button _skip;

        public UpdateNotification(UpdateManager.LyncUpdate newVersion, ICacheService cacheService, IAccountService accountService)
        {
            _newVersion = newVersion;
            _cacheService = cacheService;
            _accountService = accountService;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _logo = new PictureBox { Image = Resources.logo, Location = new Point(12, 12), Size = new Size(160, 40), SizeMode = PictureBoxSizeMode.Zoom };
            _close = new PictureBox { Image = Resources.close, Location = new Point(372, 8), Size = new Size(16, 16), Cursor = Cursors.Hand };
            _icon = new PictureBox { Image = Resources.icon48, Location = new Point(12, 64), Size = new Size(48, 48) };
            _message = new Label { Text = Resources.Caption_UpdateMessage, Location = new Point(72, 64), Size = new Size(310, 48) };
            _download = new Button { Text = "Download", Location = new Point(216, 124), Size = new Size(80, 26) };
            _skip = new Button { Text = "Skip", Location = new Point(302, 124), Size = new Size(80, 26) };
            _close.Click += (o, e) => Close();
            _download.Click += (o, e) => Download();
            _skip.Click += (o, e) => Skip();

            Text = Resources.About_Caption_ProductName;
            Icon = Resources.app;
            ClientSize = new Size(396, 162);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            ShowInTaskbar = false;
            AcceptButton = _download;
            Controls.AddRange(new Control[] { _logo, _close, _icon, _message, _download, _skip });
        }

        private void Download()
        {
            try
            {
                Process.Start(_newVersion.Link);
            }
            catch (Exception e)
            {
                Log.Error("Error occurs when opening the download link.", e);
            }
            Close();
        }

        private void Skip()
        {
            try
            {
                var updateInfo = _cacheService.RetrieveCache<UpdateInfo>("UpdateInfo") ?? new UpdateInfo();
                string accountId = _accountService.GetAccountInfo().AccountId;
                updateInfo.SkipVersions.RemoveAll(item => item.AccountId == accountId);
                updateInfo.SkipVersions.Add(new SkipVersion { AccountId = accountId, LastSkipVersion = _newVersion.Version.ToString() });
                _cacheService.SaveCache("UpdateInfo", updateInfo);
            }
            catch (Exception e)
            {
                Log.Error("Error occurs when saving the skip version.", e);
            }
            Close();
        }
    }
}
