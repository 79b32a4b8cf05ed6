using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Chromium;
using Chromium.Event;
using System.IO;
using weldaTix.Properties;
using System.Drawing.Drawing2D;
using static weldaTix.Macros;
using WeifenLuo.WinFormsUI.Docking;


namespace weldaTix 
{
	public partial class OptionsForm : DockContent {

		ThemeEngine m_TEngine;	
		/// <summary>
		/// Stays true while the constructor copies Config into the controls, so change handlers
		/// don't write back half-loaded values. Without it, checking chkSecPlugins would run
		/// OnSecurityCheckedChanged and overwrite Config.Javascript and the other switches with
		/// designer defaults before they are read.
		/// </summary>
		bool m_IsLoading = true;
		
		public OptionsForm(ThemeEngine tEngine, int index = 0) {
			InitializeComponent();
			m_TEngine = tEngine;
						
			if (m_TEngine != null && m_TEngine.ColorBag != null) {
				pnlInfo.BackColor = m_TEngine.ColorBag.MenuBackgroundColor;
				pnlInfo.ForeColor = m_TEngine.ColorBag.MenuTextEnabledColor;
				pnlGeneral.BackColor = m_TEngine.ColorBag.MenuBackgroundColor;
                pnlGeneral.ForeColor = m_TEngine.ColorBag.MenuTextEnabledColor;
				pnlPrivacy.BackColor = m_TEngine.ColorBag.MenuBackgroundColor;
                pnlPrivacy.ForeColor = m_TEngine.ColorBag.MenuTextEnabledColor;
                lvNav.BackColor = m_TEngine.ColorBag.MenuMarginColor;
                lvNav.ForeColor = m_TEngine.ColorBag.MenuTextEnabledColor;
                lPlugins.BackColor = m_TEngine.ColorBag.MenuMarginColor;
                lPlugins.ForeColor = m_TEngine.ColorBag.MenuTextEnabledColor;
			}            			            
			iList.Images.Add(Resources.applications_system);
			iList.Images.Add(Resources.down);
			iList.Images.Add(Resources.gtk_preferences);
            iList.Images.Add(Resources.next);
            iList.Images.Add(Resources.tab_new);
            pnlGeneral.Visible = false;
			pnlPrivacy.Visible = false;
			pnlInfo.Visible = false;
			pnlGeneral.Dock = DockStyle.Fill;
			pnlPrivacy.Dock = DockStyle.Fill;
			pnlInfo.Dock = DockStyle.Fill;

			// FileSystemWatcher.Path throws for a directory that does not exist, so watching
			// starts only if the cache folder is there.
			if (Directory.Exists(FilePaths.CachePath))
			{
				fileSystemWatcher1.Path = FilePaths.CachePath;
				fileSystemWatcher1.IncludeSubdirectories = true;
				// Raises watcher events on the UI thread, which OnWatcher needs to update
				// txtCacheSize.
				fileSystemWatcher1.SynchronizingObject = this;
				fileSystemWatcher1.EnableRaisingEvents = true;                
            }
           
            chkOpenTor.Checked = Config.AutoOpenTorrents;
			chkTabSwitch.Checked = Config.TabSwitch;
			chkCacheOnClose.Checked = Config.ClearOnExit;			
			// The checkbox shows the inverse of Config.RemoveCookies.
			chkKeepCookies.Checked = !Config.RemoveCookies;			
			rbSaveTo.Checked = Config.SaveType == 0;
			rbSaveAsk.Checked = Config.SaveType == 1;
			txtSavePath.Text = Config.DownloadPath;
			// NumericUpDown.Value throws if Config holds a value outside the designer range
			// (0–1024 here, 3–40 for nudNavCount).
			nudCache.Value = Config.CacheSize;
			cbLocation.SelectedIndex = Config.Location;
			nudNavCount.Value = Config.NavLimit;
			chkNavHistory.Checked = Config.KeepNavHistory;
			chkPop.Checked = Config.PopupBlocker;
            nudFont.Value = Config.FontSize;
            chkFont.Checked = Config.OverrideFont;

			chkSecPlugins.Checked = Config.Plugins;
			chkSecJs.Checked = Config.Javascript;
			chkSecWGL.Checked = Config.Webgl;
			chkSecLS.Checked = Config.LocalStorage;
			chkSecDB.Checked = Config.Databases;
			chkSecCache.Checked = Config.ApplicationCache;
			chkSecJsWin.Checked = Config.JsWinControl;

			txtCacheSize.Text = SafeIO.GetDirectorySizeSafely(FilePaths.CachePath).GetFileSize();
			
			lvNav.View = View.Tile;
			lvNav.SmallImageList = iList;
			lvNav.LargeImageList = iList;
            lvNav.TileSize = new Size(133, 20);
            lvNav.Items.Add("General", "General", 0);
			lvNav.Items.Add("Privacy", "Privacy", 1);
			lvNav.Items.Add("Information", "Information", 2);			
			// index must be 0, 1 or 2, matching the three items added above.
			lvNav.Items[index].Selected = true;
            
			txtVer.Text = this.ProductVersion;
			pnlAbout.Left = pnlInfo.Width / 2 - pnlAbout.Width / 2;

			txtCef.Text = ("v" + Chromium.CfxRuntime.GetCefVersion());
			txtCfx.Text = ("v" + Chromium.CfxRuntime.GetChromeVersion());
			txtNet.Text = ("v" + Environment.Version.ToString());
			txtVer.Text = "v" + Application.ProductVersion + " " + Chromium.CfxRuntime.PlatformOS + " (" + Chromium.CfxRuntime.PlatformArch + ")";

			CfxWebPluginInfoVisitor py = new CfxWebPluginInfoVisitor();
            py.Visit += new CfxWebPluginInfoVisitorVisitEventHandler(OnPluginVisit);
            Chromium.CfxRuntime.VisitWebPluginInfo(py);
			m_IsLoading = false;
        }

		void OnPluginVisit(object sender, CfxWebPluginInfoVisitorVisitEventArgs e)
		{
			try {
                // Entries with no description or no path, and chrome-extension paths, are not
                // listed.
                if (!string.IsNullOrEmpty(e.Info.Description) && !string.IsNullOrEmpty(e.Info.Path) && !e.Info.Path.Contains("chrome-extension://"))
                {
                    lPlugins.Items.Add(e.Info.Name + " - Version: " + (string.IsNullOrEmpty(e.Info.Version) ? "Unknown" : e.Info.Version));
                    lPlugins.Items.Add("\tPath: " + e.Info.Path);
					// Count is zero-based, so with Total 3 the separators follow entries 0 and 1
					// and none follows the last.
					if (e.Count < e.Total - 1) lPlugins.Items.Add("");
				}

				if (e.Count == e.Total - 1)
				{
					// Assumes 14 px per row: 5 rows give a 70 px list.
					lPlugins.Height = lPlugins.Items.Count * 14;
				}
			}
			catch {
            
            }

			pnlInfoSub.Width = lPlugins.Width;
			// Keeps the Flash help panel 8 px below the plugin list whatever height the list ends
			// with.
			pnlInfoSub.Top = lPlugins.Top + lPlugins.Height + 8;

			// Returning true keeps the visit going to the next plugin.
			e.SetReturnValue(true);
        }
        
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
			// txtSavePath has no change handler, so a typed path is saved only here.
			Config.DownloadPath = txtSavePath.Text;
			Config.SaveType = rbSaveTo.Checked ? 0 : 1;
			Config.AutoOpenTorrents = chkOpenTor.Checked;
            Config.TabSwitch = chkTabSwitch.Checked;
			Config.CacheSize = (int)nudCache.Value;
			Config.RemoveCookies = !chkKeepCookies.Checked;
			Config.ClearOnExit = chkCacheOnClose.Checked;
			Config.Location = cbLocation.SelectedIndex;
            Config.KeepNavHistory = chkTabSwitch.Checked;
            Config.NavLimit = (int)nudNavCount.Value;
			Config.KeepNavHistory = chkNavHistory.Checked;

			Config.Plugins = chkSecPlugins.Checked;
			Config.Javascript = chkSecJs.Checked;
			Config.Webgl = chkSecWGL.Checked;
			Config.LocalStorage = chkSecLS.Checked;
			Config.Databases = chkSecDB.Checked;
			Config.ApplicationCache = chkSecCache.Checked;
			Config.JsWinControl = chkSecJsWin.Checked;
            Config.OverrideFont = chkFont.Checked;
            Config.FontSize = (int)nudFont.Value;
            
            if (Directory.Exists(FilePaths.CachePath))
			{
				// Stops cache events so no size refresh is queued against a closing form.
				fileSystemWatcher1.EnableRaisingEvents = false;
			}
        }

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			pnlAbout.Left = pnlInfo.Width / 2 - pnlAbout.Width / 2;

			pnlInfoSub.Width = lPlugins.Width;
			pnlInfoSub.Top = lPlugins.Top + lPlugins.Height + 8;
        }

        void OnSelectDownloadsPath(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
				dialog.SelectedPath = Config.DownloadPath;
                if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					Config.DownloadPath = dialog.SelectedPath;
					txtSavePath.Text = dialog.SelectedPath;
				}
            }
        }

        void OnSaveTo(object sender, EventArgs e) {
			// Both radio buttons fire on a switch and both read rbSaveTo, so either order ends
			// with the same SaveType (0 save to folder, 1 ask).
			if (!m_IsLoading) Config.SaveType = rbSaveTo.Checked ? 0 : 1;
        }

        void OnSaveAsk(object sender, EventArgs e)
        {
			if (!m_IsLoading) Config.SaveType = rbSaveTo.Checked ? 0 : 1;
        }

        void OnOpenTorrents(object sender, EventArgs e)
        {
			if (!m_IsLoading) Config.AutoOpenTorrents = chkOpenTor.Checked;
        }

		void OnTabSwitch(object sender, EventArgs e) {
			if (!m_IsLoading) Config.TabSwitch = chkTabSwitch.Checked;
        }		

		void OnChangeCacheeSize(object sender, EventArgs e) {
			if (!m_IsLoading) Config.CacheSize = (int)nudCache.Value;
		}
		
		void OnClearCache(object sender, EventArgs e) {
			// Yes clears cache and cookies, No clears cache only, Cancel does nothing.
			DialogResult dr = MessageBox.Show("Would you like to remove cookies also?", "Clear Cache", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (dr == DialogResult.Cancel) return;
			SafeIO.DeleteCacheSafely(dr == DialogResult.Yes);
			DynTimer.RunTimedDelegate(this, () => { txtCacheSize.Text = SafeIO.GetDirectorySizeSafely(FilePaths.CachePath).GetFileSize(); }, 1000);
		}

		void OnKeepCookies(object sender, EventArgs e) {
			if (!m_IsLoading) Config.RemoveCookies = !chkKeepCookies.Checked;
        }

        void OnClearCacheOnClose(object sender, EventArgs e) {
			if (!m_IsLoading) {
				Config.ClearOnExit = chkCacheOnClose.Checked;
				// Keep Cookies is editable only while clear-on-exit is on.
				chkKeepCookies.Enabled = chkCacheOnClose.Checked;
			}
        }

        void OnWatcher(object sender, EventArgs e) {
            DynTimer.RunTimedDelegate(this, () => { txtCacheSize.Text = SafeIO.GetDirectorySizeSafely(FilePaths.CachePath).GetFileSize(); }, 500);
        }

        void OnLocationSelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IsLoading) return;

			Config.Location = cbLocation.SelectedIndex;
			Program.InitVPN();
            Program.MainForm.UpdateVHostInfo();

            var bfList = this.DockPanel.Contents.OfType<BrowserForm>();
            // Each open BrowserForm gets the proxy values as Program holds them after InitVPN.
            foreach (var item in bfList)                
                item.UpdateProxy(Program.VPNMode, Program.VpnHost, Program.TouchUsername, Program.TouchPassword);
		}

        void OnLocationDrawItem(object sender, DrawItemEventArgs e)
        {
			try {
                e.DrawBackground();
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) e.DrawFocusRectangle();

                // If e.Index is -1 or no flag resource matches, the exception is swallowed and the
                // item keeps only its background, with no text either.
                e.Graphics.DrawImage((System.Drawing.Bitmap)Resources.ResourceManager.GetObject(VPNLocation.LocationIdToShortString(e.Index).ToUpper()), e.Bounds.X, e.Bounds.Y - 1, 16, 16);
                using (SolidBrush b = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(cbLocation.Items[e.Index].ToString(), e.Font, b, e.Bounds.X + 18, e.Bounds.Y + 1);
                }
            }
			catch{}
		}

        void OnUseHistory(object sender, EventArgs e)
        {
			if (!m_IsLoading) Config.KeepNavHistory = chkNavHistory.Checked;
		}

		void OnHistoryCountChange(object sender, EventArgs e) {
			if (!m_IsLoading) Config.NavLimit = (int)nudNavCount.Value;
		}
        
        void OnNavSelectedIndexChanged(object sender, EventArgs e)
        {
			// SelectedIndexChanged also fires on deselection, and returning then keeps the current
			// panel visible.
			if (lvNav.SelectedItems == null || lvNav.SelectedItems.Count == 0) return;

			bool general = false;
			bool privacy = false;
			bool info = false;
			if (lvNav.SelectedItems[0].Index == 0) general = true;
			else if (lvNav.SelectedItems[0].Index == 1) privacy = true;
			else if (lvNav.SelectedItems[0].Index == 2) info = true;
			
			pnlGeneral.Visible = general;
			pnlPrivacy.Visible = privacy;
			pnlInfo.Visible = info;
			// The restore-defaults menu is hidden on Information, which has no settings.
			optionsToolStripMenuItem.Visible = !info;

			pnlAbout.Left = pnlInfo.Width / 2 - pnlAbout.Width / 2;

			pnlInfoSub.Width = lPlugins.Width;
			pnlInfoSub.Top = lPlugins.Top + lPlugins.Height + 8;
		}

        void OnNavDrawItem(object sender, DrawListViewItemEventArgs e)
        {
			try {
                e.Graphics.DrawImage(iList.Images[e.Item.ImageIndex], e.Bounds.X, e.Bounds.Y - 1, 16, 16);
                Rectangle r = e.Bounds;
                r.Width -= 4;
                r.X += 18;
                if (e.Item.Selected)
                {
                    // Start and end colours are equal, so this is a solid fill.
                    using (LinearGradientBrush b = new LinearGradientBrush(r, pnlAbout.BackColor, pnlAbout.BackColor, LinearGradientMode.Horizontal))
                    {
                        e.Graphics.FillRectangle(b, r);
                    }
                }
                r.Y -= 1;
                using (LinearGradientBrush b = new LinearGradientBrush(r, lvNav.ForeColor, lvNav.ForeColor, LinearGradientMode.Vertical))
                {
                    using (StringFormat sf = new StringFormat()
                    {
                        Trimming = StringTrimming.EllipsisCharacter,
                        FormatFlags = StringFormatFlags.NoWrap,
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Center
                    })
                    {
                        e.Graphics.DrawString(e.Item.Text, e.Item.Font, b, r, sf);
                    }
                }
            }
			catch {
				// On any drawing failure the list view draws the item itself.
				e.DrawDefault = true;
			}
        }

        void OnNavDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            
        }

		void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			Program.MainForm.OpenBrowserTab(((LinkLabel)sender).Text);
		}

        void OnLinkEnter(object sender, EventArgs e)
        {
			Program.MainForm.StatusText = ((LinkLabel)sender).Text;
		}

        void OnLinkLeave(object sender, EventArgs e)
        {
			Program.MainForm.StatusText = "";
		}

        void OnUsePopup(object sender, EventArgs e)
        {
			if (!m_IsLoading) Config.PopupBlocker = chkPop.Checked;
        }
		
		void OnSecurityCheckedChanged (object sender, EventArgs e) {
			if (!m_IsLoading) {
				Config.Plugins = chkSecPlugins.Checked;
				Config.Javascript = chkSecJs.Checked;
				Config.Webgl = chkSecWGL.Checked;
				Config.LocalStorage = chkSecLS.Checked;
				Config.Databases = chkSecDB.Checked;
				Config.ApplicationCache = chkSecCache.Checked;
				Config.JsWinControl = chkSecJsWin.Checked;
			}
		}

		internal void UpdateSavePath() {
			txtSavePath.Text = Config.DownloadPath;
		}

		internal void UpdateProxy() {
			// Suppresses OnLocationSelectedIndexChanged so mirroring a change made elsewhere does
			// not re-init the VPN and push proxies to every tab again.
			m_IsLoading = true;
			cbLocation.SelectedIndex = Config.Location;
			m_IsLoading = false;
		}

		internal void UpdateAutoTorrents() {
			// Suppresses OnOpenTorrents while showing a value that already came from Config.
			m_IsLoading = true;
            chkOpenTor.Checked = Config.AutoOpenTorrents;
			m_IsLoading = false;
        }

		void restoreThisTabToDefaultToolStripMenuItem_Click(object sender, EventArgs e) {
			// Any visible panel other than General is treated as Privacy, which is why the menu is
			// hidden on Information.
			string cap = pnlGeneral.Visible ? "General" : "Privacy";
			if (MessageBox.Show("Are you sure you want to reset tab [" + cap + "] settings to default?", "Reset Settings", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel) return;

			// Setting the controls runs their change handlers, so defaults reach Config at once.
			// The storage and cache switches are here because they sit on pnlGeneral.
			if (pnlGeneral.Visible) {
				chkOpenTor.Checked = true;
				chkTabSwitch.Checked = false;
				chkCacheOnClose.Checked = false;
				chkKeepCookies.Checked = true;
				rbSaveTo.Checked = false;
				rbSaveAsk.Checked = true;
				// Not saved to Config until the form closes.
				txtSavePath.Text = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
				nudCache.Value = 350;
                chkSecLS.Checked = true;
                chkSecDB.Checked = true;
                chkSecCache.Checked = true;
                chkFont.Checked = false;
                nudFont.Value = 8;
			}
			else if (pnlPrivacy.Visible) {
				// An index into cbLocation.Items. The change re-initialises the VPN like a user
				// selection.
				cbLocation.SelectedIndex = 8;
                nudNavCount.Value = 10;
                chkNavHistory.Checked = true;
				chkPop.Checked = true;
                chkSecPlugins.Checked = true;
                chkSecJsWin.Checked = true;
                chkSecJs.Checked = true;
                chkSecWGL.Checked = true;
			}
		}

		void restoreAllToDefaultToolStripMenuItem_Click(object sender, EventArgs e) {
			if (MessageBox.Show("Are you sure you want to reset tab [All] settings to default?", "Reset Settings", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel) return;

			chkOpenTor.Checked = true;
            chkTabSwitch.Checked = false;
            chkCacheOnClose.Checked = false;
            chkKeepCookies.Checked = true;
            rbSaveTo.Checked = false;
            rbSaveAsk.Checked = true;
            txtSavePath.Text = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            nudCache.Value = 350;
            cbLocation.SelectedIndex = 8;
            nudNavCount.Value = 10;
            chkNavHistory.Checked = true;
            chkPop.Checked = true;
            chkSecPlugins.Checked = true;
            chkSecJs.Checked = true;
            chkSecWGL.Checked = true;
            chkSecLS.Checked = true;
            chkSecDB.Checked = true;
            chkSecCache.Checked = true;
            chkSecJsWin.Checked = true;
            chkFont.Checked = false;
            nudFont.Value = 8;
        }

        void chkFont_CheckedChanged(object sender, EventArgs e) {
            if (!m_IsLoading) Config.OverrideFont = chkFont.Checked;
        }

        void nudFont_ValueChanged(object sender, EventArgs e) {
            if (!m_IsLoading) Config.FontSize = (int)nudFont.Value;
        }
    }
}
