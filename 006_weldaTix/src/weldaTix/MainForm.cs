using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Chromium;
using WeifenLuo.WinFormsUI.Docking;
using Chromium.Event;
using System.IO;

namespace weldaTix
{
    public partial class MainForm : Form
    {
        #region Private Members

        private bool m_IsNewTab = false;
        private bool m_MouseActive = false;
        private bool m_IsMoving = false;
        private bool m_IsSaveImage = false;
        private bool m_IsFullScreen = false;
        private ThemeEngine m_TEngine;
        private OptionsForm m_OptionsWindow;
        private DownloadForm m_DownloadsWindow;
        private BookmarkForm m_BookmarkWindow;
        private Point m_MousePosition;
        private Updater m_UpdateClient = new Updater();
        private Color m_TitleColour = SystemColors.ControlText;
        private Popup m_SysPopup = new Popup();
        private FormWindowState m_LastState = FormWindowState.Normal;
        private List<string> m_Downloads = new List<string>();

        #endregion

        #region Constructor
        public MainForm()
        {
            InitializeComponent();

            // Any unhandled exception, on a worker or the UI thread, logs its message and exits
            // the application.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Thread.GetDomain().UnhandledException += OnUnhandledException;
            Application.ThreadException += OnThreadException;

            if (Config.Maximize)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                WindowState = FormWindowState.Normal;
                this.Bounds = Config.WinSize;
                // StartPosition takes effect when the form is shown, so the window keeps the saved
                // size but is centred.
                StartPosition = FormStartPosition.CenterScreen;
            }

            dockPanel.DefaultFloatWindowSize = Config.DownloadWinSize.Size;
            dockPanel.ActiveDocumentChanged += OnDockPanelActiveDocumentChanged;
            // Under Mono ActiveDocumentChanged does not follow the tabs; a tab that comes to the
            // front shows its form, so the caption and menus are refreshed then too.
            dockPanel.ContentAdded += (s, e) => e.Content.DockHandler.Form.VisibleChanged += OnDockPanelActiveDocumentChanged;

            // The designer turns ShowShortcutKeys off for these items, so the shortcut is written
            // into the label by hand. Update it here if a shortcut changes.
            zoomInToolStripMenuItem.Text = "Zoom in       Ctrl + +";
            zoomOutToolStripMenuItem.Text = "Zoom out    Ctrl + -";
            resetToolStripMenuItem.Text = "Reset            Ctrl + R";

            // The Random menu item is added first and Disabled last. cmuVpn_Opening looks up
            // cmuVpn.Items by Config.Location, so the order items are added here must match the
            // index VPNLocation.LocationIdToIndex gives for each tag. Inserting an item elsewhere
            // would check the wrong location.
            cmuVpn.Items.Add("Random", Properties.Resources.RND, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Random");
            cmuVpn.Items.Add("Canada", Properties.Resources.CA, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Canada");
            cmuVpn.Items.Add("Germany", Properties.Resources.DE, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Germany");
            cmuVpn.Items.Add("Denmark", Properties.Resources.DK, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Denmark");
            cmuVpn.Items.Add("France", Properties.Resources.FR, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("France");
            cmuVpn.Items.Add("Netherlands", Properties.Resources.NL, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Netherlands");
            cmuVpn.Items.Add("Singapour", Properties.Resources.SG, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Singapour");
            cmuVpn.Items.Add("Sweden", Properties.Resources.SE, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Sweden");
            cmuVpn.Items.Add("United Kingdom", Properties.Resources.UK, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("United Kingdom");
            cmuVpn.Items.Add("United States", Properties.Resources.US, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("United States");
            cmuVpn.Items.Add("Disabled", Properties.Resources.OFF, new EventHandler(OnVpnMenuClick)).Tag = VPNLocation.LocationIdToIndex("Disabled");
        }
        #endregion

        #region Helper Functions

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // UI-thread exceptions are treated as terminating so both paths share one exit route.
            OnUnhandledException(sender, new UnhandledExceptionEventArgs(e.Exception, true));
            Console.WriteLine(sender);
        }
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Console.WriteLine("OnUnhandledException={0}", ((Exception)e.ExceptionObject).Message);
            Application.Exit();
        }

        #endregion
    }

    #region Events Functions
    public partial class MainForm : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_TEngine = new ThemeEngine(dockPanel);
            Application.DoEvents();
            Program.InitVPN();

            try
            {
                string[] startupArgs = Environment.GetCommandLineArgs();
                if (startupArgs.Length > 1)
                {
                    string[] args = startupArgs[1].Split('|');
                    foreach (string x in args)
                    {
                        if (Uri.IsWellFormedUriString(x, UriKind.RelativeOrAbsolute))
                            OpenBrowserTab(x);
                    }
                }
                else OpenBrowserTab(Macros.HomePage);
            }
            catch
            {
                OpenBrowserTab(Macros.HomePage);
            }

            // The changelog opens once per new product version. The version is recorded straight
            // after.
            if (Config.LastKnownVersion != Application.ProductVersion)
                OpenBrowserTab("iptb://changelog");
            Config.LastKnownVersion = Application.ProductVersion;

            matchSkinThemeToolStripMenuItem.Checked = Config.SyncScheme;
            skinToolStripMenuItem.Enabled = !Config.SyncScheme;

            if (Config.Downloads && Config.DownloadDockStyle != 0) OpenDownloadsTab();
            ApplyTheme(Config.Theme);
            ApplySkin(Config.Skin);

            // Runs once after the delay given here, so an update check never holds up the first
            // paint.
            DynTimer.RunTimedDelegate(this, new Action(() =>
           {
               DateTime dtLastUpdChk = DateTime.Now;
               dtLastUpdChk = dtLastUpdChk.ToLocalTime();
               // Config.LastUpdate is compared as a tick count, where one tick is 100 ns. Twenty
               // hours is 20 × 36,000,000,000 = 720,000,000,000 ticks. A stored value of 0 always
               // makes the check run.
               long lngLastUpdChk = dtLastUpdChk.Ticks - Config.LastUpdate;
               TimeSpan tsLastUpdChk = new TimeSpan(lngLastUpdChk);
                    
               if (tsLastUpdChk.TotalHours >= 20)
               {
                    m_UpdateClient.CheckForUpdateAsync(true);
                }
           }), 10000);

            // Calls Form.OnResize, which raises Resize and so runs the private handler. The dock
            // panel is sized only after the skin has set its location.
            OnResize(e);
            // Calls made later end up on top. The frame panels, menu and status strip stay above
            // the dock panel.
            pnlTop.BringToFront();
            pnlBottom.BringToFront();
            pnlLeft.BringToFront();
            pnlRight.BringToFront();
            mainMenu.BringToFront();
            statusStrip.BringToFront();
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window is hidden before the tabs are torn down. Its bounds and maximised state
            // are saved while the form still exists.
            Visible = false;
            // Only the first floating window's bounds are kept, and they are reused as the default
            // float size on the next start.
            if (dockPanel.FloatWindows.Count > 0) Config.DownloadWinSize = dockPanel.FloatWindows[0].Bounds;
            Config.Maximize = WindowState == FormWindowState.Maximized;
            Config.WinSize = WindowState == FormWindowState.Minimized ? RestoreBounds : Bounds;
            Hide();

            List<Form> formList = new List<Form>(dockPanel.Contents.OfType<Form>().ToList<Form>());
            // The list is copied first because closing a document removes it from
            // dockPanel.Contents. All tabs stop loading before any is closed, and a failure in one
            // tab does not stop the rest.
            foreach (Form browserForm in formList)
                try
                { if (browserForm.GetType() == typeof(BrowserForm)) ((BrowserForm)browserForm).webBrowser.Browser.StopLoad(); }
                catch { }
            foreach (Form browserForm in formList)
                try
                { if (browserForm.GetType() == typeof(BrowserForm)) ((Form)(BrowserForm)browserForm).Close(); }
                catch { }
            base.OnFormClosing(e);
        }

        private void OnDockPanelActiveDocumentChanged(object sender, EventArgs e)
        {
            bool isBrowserForm = false;
            if (FrontDocument != null && FrontDocument.GetType() == typeof(BrowserForm))
            {
                isBrowserForm = true;
                BrowserForm browserForm = (BrowserForm)FrontDocument;
                Text = string.Format("{0} - {1}", Application.ProductName, browserForm.Text);
                browserForm.Focus();
            }
            else
            {
                Text = Application.ProductName;
            }

            mnuFind.Visible = isBrowserForm;
            toolStripMenuItem1.Visible = isBrowserForm;
            mnuZoom.Visible = isBrowserForm;
            toolStripMenuItem5.Visible = isBrowserForm;
            savePageToolStripMenuItem.Visible = isBrowserForm;
            toolStripMenuItem11.Visible = isBrowserForm;
            pnlTop.Invalidate(true);
        }
        private void OnResize(object sender, EventArgs e)
        {
            // Keeps a maximised borderless window off the taskbar. In full screen the bounds from
            // ToggleFullScreen are kept instead.
            if (!m_IsFullScreen) MaximizedBounds = Screen.PrimaryScreen.WorkingArea;

            Panel[] panels = new Panel[] { pnlBottom, pnlBottomLeft, pnlBottomRight, pnlLeft, pnlRight, pnlTop, pnlTopLeft, pnlTopRight };

            // Changes the cursor on size change check
            if (WindowState == FormWindowState.Maximized)
            {
                foreach (var p in panels) p.Cursor = Cursors.Default;
            }
            else
            {
                pnlBottom.Cursor = Cursors.SizeNS;
                pnlTop.Cursor = Cursors.SizeNS;
                pnlLeft.Cursor = Cursors.SizeWE;
                pnlRight.Cursor = Cursors.SizeWE;
                pnlBottomLeft.Cursor = Cursors.SizeNESW;
                pnlTopRight.Cursor = Cursors.SizeNESW;
                pnlBottomRight.Cursor = Cursors.SizeNWSE;
                pnlTopLeft.Cursor = Cursors.SizeNWSE;
            }

            pnlTop.Invalidate(true);

            if (!m_IsFullScreen)
            {
                // Location.X is 0 only in the "none" layout that ApplySkin sets. For example, a
                // 673×448 skinned window gives a dock panel of 654×363.
                if (dockPanel.Location.X == 0) dockPanel.Size = new Size(this.Width - 15, this.Height - 88);
                else dockPanel.Size = new Size(this.Width - 19, this.Height - 85);
            }
        }
    }
    #endregion

    #region Methods
    public partial class MainForm : Form
    {
        /// <summary>
        /// The document whose tab is in front. Under Mono the dock panel's ActiveDocument does not
        /// follow a tab that is clicked or brought to the front; the document pane's active content does.
        /// </summary>
        internal IDockContent FrontDocument
        {
            get { return dockPanel.ActiveDocumentPane == null ? null : dockPanel.ActiveDocumentPane.ActiveContent; }
        }

        internal void OpenEmptyBrowserTab()
        {
            BrowserForm browserForm = new BrowserForm("iptb://blank");
            browserForm.UpdateProxy(Program.VPNMode, Program.VpnHost, Program.TouchUsername, Program.TouchPassword);
            browserForm.Show(dockPanel);
            UpdateControls();
        }

        internal void OpenBrowserTab(string url)
        {
            BrowserForm browserForm = new BrowserForm(url);

            browserForm.UpdateProxy(Program.VPNMode, Program.VpnHost, Program.TouchUsername, Program.TouchPassword);
            browserForm.Show(dockPanel);

            if (!Config.TabSwitch)
            {
                // With TabSwitch off, the tab that was active before Show is reactivated, so the
                // new tab opens in the background.
                if (!m_IsNewTab && dockPanel.ActiveContent != null && dockPanel.ActiveContent.DockHandler.PreviousActive != null)
                    dockPanel.ActiveContent.DockHandler.PreviousActive.DockHandler.Activate();
            }
            m_IsNewTab = false;
            UpdateControls();
        }

        internal void OpenBookmarkTab()
        {
            if (m_BookmarkWindow == null || m_BookmarkWindow.IsDisposed)
            {
                m_BookmarkWindow = new BookmarkForm();
                // Disposing and clearing the field on close makes the next call build a fresh
                // panel. The getters below also treat a disposed form as absent.
                m_BookmarkWindow.FormClosing += (s, e) =>
                {
                    m_BookmarkWindow.Dispose();
                    m_BookmarkWindow = null;
                };
            }

            // 0 and 11 are DockState.Unknown and DockState.Hidden, and neither would show the
            // panel. Both fall back to 4, DockBottomAutoHide, which is also written back to the
            // config.
            if (Config.BookmarkDockStyle == 0 || Config.BookmarkDockStyle == 11) Config.BookmarkDockStyle = 4;
            m_BookmarkWindow.Show(dockPanel, (DockState)Config.BookmarkDockStyle);
            ApplyTheme(Config.Theme);
        }

        internal void UpdateBookmarks()
        {
            if (m_BookmarkWindow != null && !m_BookmarkWindow.IsDisposed)
                m_BookmarkWindow.Reload();
        }

        internal void OpenOptionsTab()
        {
            if (m_OptionsWindow == null || m_OptionsWindow.IsDisposed)
            {
                m_OptionsWindow = new OptionsForm(m_TEngine, 0);
                m_OptionsWindow.FormClosing += (s, e) =>
                {
                    m_OptionsWindow.Dispose();
                    m_OptionsWindow = null;
                };
                // Changing the history option reloads the suggestion history in every open URL
                // bar.
                m_OptionsWindow.chkNavHistory.CheckedChanged += (s, e) =>
                    {
                        List<BrowserForm> formList = new List<BrowserForm>(dockPanel.Contents.OfType<BrowserForm>().ToList<BrowserForm>());
                        foreach (BrowserForm bForm in formList)
                        {
                            bForm.urlBar.LoadHistory();
                        }
                    };
            }


            m_OptionsWindow.Show(dockPanel);
            UpdateControls();
        }

        internal void OpenDownloadsTab()
        {
            if (m_DownloadsWindow == null || m_DownloadsWindow.IsDisposed)
            {
                m_DownloadsWindow = new DownloadForm();
                m_DownloadsWindow.FormClosing += (s, e) =>
                {
                    m_DownloadsWindow.Dispose();
                    m_DownloadsWindow = null;
                };
            }

            // Same rule as the bookmark panel: an unknown or hidden saved state becomes 4,
            // DockBottomAutoHide.
            if (Config.DownloadDockStyle == 0 || Config.DownloadDockStyle == 11) Config.DownloadDockStyle = 4;
            m_DownloadsWindow.Show(dockPanel, (DockState)Config.DownloadDockStyle);
            ApplyTheme(Config.Theme);
            Config.Downloads = true;
        }


        private void UpdateControls()
        {
            try
            {
                // A null ColorBag falls back to the system colours.
                BackColor = (m_TEngine.ColorBag != null) ? m_TEngine.ColorBag.MenuBackgroundColor : SystemColors.Control;
                statusStrip.BackColor = (m_TEngine.ColorBag != null) ? m_TEngine.ColorBag.MenuBackgroundColor : SystemColors.Control;
                statusStrip.ForeColor = (m_TEngine.ColorBag != null) ? m_TEngine.ColorBag.MenuTextEnabledColor : SystemColors.ControlText;

                List<BrowserForm> formList = new List<BrowserForm>(dockPanel.Contents.OfType<BrowserForm>().ToList<BrowserForm>());
                foreach (BrowserForm bForm in formList)
                {
                    bForm.pnlTbarContainer.BackColor = (m_TEngine.ColorBag != null) ? m_TEngine.ColorBag.MenuBackgroundColor : SystemColors.Control;
                }
                // Panels are recoloured two levels deep, which reaches pnlButtons and the corner
                // panels inside pnlTop and pnlBottom.
                foreach (Panel p in this.Controls.OfType<Panel>())
                {
                    p.BackColor = (m_TEngine.ColorBag != null) ? m_TEngine.ColorBag.MenuBackgroundColor : SystemColors.Control;
                    foreach (Panel p2 in p.Controls.OfType<Panel>()) p2.BackColor = (m_TEngine.ColorBag != null) ? m_TEngine.ColorBag.MenuBackgroundColor : SystemColors.Control;
                }
                if (m_SysPopup != null && !m_SysPopup.IsDisposed && m_SysPopup.IsActive) m_SysPopup.UpdateTheme();
                UpdateVHostInfo();
                pnlTop.Invalidate(true);
            }
            catch { }
        }

        internal void UpdateVHostInfo()
        {
                tslVhost.Text = "Mock Location: " + VPNLocation.LocationIdToLongString(Config.Location);
                tslVhost.Image = VPNLocation.LocationIdToFlag(Config.Location);
        }

        internal void CloseMenus()
        {
            cmuVpn.Hide();
            cmTabs.Hide();
        }
        #endregion

        #region Zoom

        internal void ToggleFullScreen(bool isFullScreen)
        {
            // Repeated calls with the same state do nothing, so m_LastState is not overwritten by
            // a second full-screen request.
            if (m_IsFullScreen == isFullScreen) return;

            try
            {
                if (isFullScreen)
                {
                    // The docked panels are closed rather than hidden. Leaving full screen does
                    // not reopen them.
                    if (m_DownloadsWindow != null) ((Form)m_DownloadsWindow).Close();
                    if (m_BookmarkWindow != null) ((Form)m_BookmarkWindow).Close();

                    m_IsFullScreen = isFullScreen;

                    pnlTop.Visible = false;
                    pnlBottom.Visible = false;
                    pnlLeft.Visible = false;
                    pnlRight.Visible = false;

                    Rectangle screenRect;
                    screenRect = Screen.PrimaryScreen.Bounds;
                    if(Config.Theme == "None")
                    {
                        // Grows the maximised area past the screen edges so the frame and caption
                        // fall off-screen. On a 1920×1080 screen with the "None" theme,
                        // MaximizedBounds becomes (0, -10, 1928, 1112).
                        screenRect.Y -= 10;
                        screenRect.Height += 32;
                        screenRect.Width += 8;
                        MaximizedBounds = screenRect;
                        // This second shift only affects the rectangle used for dockPanel.Bounds.
                        // MaximizedBounds has already been taken.
                        screenRect.Y -= 32;
                    }
                    else
                    {
                        screenRect.Y -= 8;
                        screenRect.Height += 32;
                        screenRect.Width += 4;
                        MaximizedBounds = screenRect;
                        screenRect.Y -= 32;
                    }

                    m_LastState = WindowState;

                    FormBorderStyle = FormBorderStyle.None;
                    // Going to Normal and then Maximized makes the form re-read MaximizedBounds
                    // even when it was already maximised.
                    WindowState = FormWindowState.Normal;
                    WindowState = FormWindowState.Maximized;

                    dockPanel.Bounds = screenRect;
                    // Replaces the location from screenRect but keeps its size.
                    dockPanel.Location = new Point(0, -16);

                    statusStrip.Visible = false;
                    mainMenu.Visible = false;
                    TopMost = true;
                }
                else
                {
                    m_IsFullScreen = isFullScreen;
                    statusStrip.Visible = true;
                    TopMost = false;
                    mainMenu.Visible = true;
                    // Restores the state saved on entry. OnResize then recomputes MaximizedBounds
                    // and the dock size, because m_IsFullScreen is already false.
                    WindowState = m_LastState;
                    dockPanel.Dock = DockStyle.None;
                    ApplyTheme(Config.Theme);
                    // ApplyTheme brings the frame back only when the skin follows the theme.
                    if (!matchSkinThemeToolStripMenuItem.Checked) ApplySkin(Config.Skin);
                    OnResize(null, null);
                }
            }
            catch { }
        }

        internal void SetZoom(int state)
        {
            // Zoom applies to every browser tab, not only the active one.
            IEnumerable<BrowserForm> formlist = dockPanel.Contents
                .Where<IDockContent>((IDockContent content) => content is BrowserForm)
                .Select<IDockContent, BrowserForm>((IDockContent content) => content as BrowserForm);
            List<BrowserForm> childForms = new List<BrowserForm>(formlist);
            // State 0 zooms in, 1 zooms out and any other value resets to level 0. Each step moves
            // the level by 0.1.
            if (state == 0) childForms.ForEach(c => c.webBrowser.BrowserHost.ZoomLevel += 0.1);
            else if (state == 1) childForms.ForEach(c => c.webBrowser.BrowserHost.ZoomLevel -= 0.1);
            else childForms.ForEach(c => c.webBrowser.BrowserHost.ZoomLevel = 0);
            childForms = null;
        }
        #endregion

        #region Skining

        internal virtual UICustomColours ApplyTheme(string themeId)
        {
            m_TEngine.Apply(themeId);
            UpdateControls();
            // With Match Skin & Theme checked, the skin follows the theme name.
            if (matchSkinThemeToolStripMenuItem.Checked) ApplySkin(Config.Theme);
            return m_TEngine.ColorBag;
        }

        internal virtual void ApplySkin(string themeId)
        {
            // The previous skin is kept so the transition can be detected after Config.Skin is
            // overwritten.
            string oldTheme = Config.Skin;
            Config.Skin = themeId;
            ColourImages(SkinEngine.Get(themeId));

            // Toggling the self-drawn frame moves the client area. Left and Height are adjusted
            // only on a switch between "none" and a drawn skin, so applying the same skin again
            // does not make the window drift.
            if (themeId.ToLower().Equals("none"))
            {
                // Case-sensitive comparison: coming from any other skin name, including a
                // different casing of "none", shifts the window by 9 and 32.
                if (!oldTheme.Equals(themeId))
                {
                    Left -= 9;
                    Height -= 32;
                }

                dockPanel.Location = new Point(0, 24);
                pnlTop.Visible = false;
                pnlBottom.Visible = false;
                pnlLeft.Visible = false;
                pnlRight.Visible = false;
                FormBorderStyle = FormBorderStyle.Sizable;
            }
            else
            {
                dockPanel.Location = new Point(9, 49);
                pnlTop.Visible = true;
                pnlBottom.Visible = true;
                pnlLeft.Visible = true;
                pnlRight.Visible = true;
                FormBorderStyle = FormBorderStyle.None;
                // Only a switch from "none" (any casing) restores the 9 px and 32 px taken away in
                // the other branch.
                if (oldTheme.ToLower().Equals("none"))
                {
                    Left += 9;
                    Height += 32;
                }
            }
        }

        private void ColourImages(SkinColours colours)
        {
            Color bgCol = colours.Background;
            Color bdCol = colours.InnerBoarder;
            Color olCol = colours.OuterLine;

            pnlTop.BackgroundImage = Macros.ImageTransform(Properties.Resources.Top_Tile, pnlTop, bgCol, bdCol, olCol);
            pnlTopLeft.BackgroundImage = Macros.ImageTransform(Properties.Resources.Top_Left, pnlTopLeft, bgCol, bdCol, olCol);
            pnlTopRight.BackgroundImage = Macros.ImageTransform(Properties.Resources.Top_Right, pnlTopRight, bgCol, bdCol, olCol);
            pnlBottom.BackgroundImage = Macros.ImageTransform(Properties.Resources.Bottom_Tile, pnlBottom, bgCol, bdCol, olCol);
            pnlBottomLeft.BackgroundImage = Macros.ImageTransform(Properties.Resources.Bottom_Left, pnlBottomLeft, bgCol, bdCol, olCol);
            pnlBottomRight.BackgroundImage = Macros.ImageTransform(Properties.Resources.Bottom_Right, pnlBottomRight, bgCol, bdCol, olCol);

            pnlButtons.BackgroundImage = Macros.ImageTransform(Properties.Resources.Top_Tile, pnlButtons, bgCol, bdCol, olCol);

            pnlLeft.BackgroundImage = Macros.ImageTransform(Properties.Resources.Left_Top_Tile, pnlLeft, bgCol, bdCol, olCol);
            pnlRight.BackgroundImage = Macros.ImageTransform(Properties.Resources.Right_Top_Tile, pnlRight, bgCol, bdCol, olCol);

            // Used by pnlTop_Paint for the caption, so it only shows after the next repaint.
            m_TitleColour = colours.Title;
        }
        #endregion

        #region Menu Items

        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            bool HtmlVis = true;
            // Saving stays enabled unless the active document is a non-browser panel.
            if (FrontDocument != null && FrontDocument.DockHandler.Form.GetType() != typeof(BrowserForm))
                HtmlVis = false;

            savePageToolStripMenuItem.Enabled = HtmlVis;
        }

        private void newTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenEmptyBrowserTab();
        }

        internal void openFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Html files (*.Html)|*.Html|Php files (*.php)|*.php|All files (*.*)|*.*", Multiselect = false })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ControlInvoker.InvokeOnUiThreadIfRequired(this, () => OpenBrowserTab("file://" + dlg.FileName));
                }
            }
        }

        internal void savePageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "Html files (*.Html)|*.Html|Php files (*.php)|*.php|All files (*.*)|*.*" })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    CfxStringVisitor svisit = new CfxStringVisitor();
                    // The page source arrives through the visitor callback, and the file is
                    // written there rather than after GetSource returns.
                    svisit.Visit += (a, b) =>
                    {
                        SafeIO.WriteAllTextSafely(dlg.FileName, b.String);
                    };

                    ((BrowserForm)FrontDocument.DockHandler.Form).webBrowser.Browser.MainFrame.GetSource(svisit);
                }
            }
        }

        internal void zoomInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetZoom(0);
        }

        internal void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetZoom(1);
        }

        internal void resetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetZoom(2);
        }

        internal void setToGoogleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WmiDNS.SetDNS("Google", "8.8.8.8", "8.8.4.4");
        }

        internal void resetToDefaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WmiDNS.SetDNS("Default", "-1", "-1");
        }

        internal void setToFreeDNSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WmiDNS.SetDNS("Free-DNS", "37.235.1.174", "37.235.1.177");
        }

        internal void setToDNSWatchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WmiDNS.SetDNS("DNS-Watch", "84.200.69.80", "84.200.70.40");
        }

        internal void setToUncensoredDNSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WmiDNS.SetDNS("Uncensored-DNS", "91.239.100.100", "89.233.43.71");
        }

        internal void checkForUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_UpdateClient.CheckForUpdateAsync(false);
        }

        private void themeToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The clicked item's Text is used as the theme id, so menu captions must match theme
            // names.
            ApplyTheme(e.ClickedItem.Text);
        }

        private void themeToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            blueToolStripMenuItem.Checked = false;
            greenToolStripMenuItem.Checked = false;
            redToolStripMenuItem.Checked = false;
            welviNorToolStripMenuItem.Checked = false;
            noneToolStripMenuItem.Checked = false;

            string sTheme = Config.Theme;
            // The "Dark" entry sits on the welviNor item. Any name not listed checks None.
            switch (sTheme.ToLowerInvariant())
            {
                case "blue": blueToolStripMenuItem.Checked = true; break;
                case "green": greenToolStripMenuItem.Checked = true; break;
                case "red": redToolStripMenuItem.Checked = true; break;
                case "dark": welviNorToolStripMenuItem.Checked = true; break;
                default: noneToolStripMenuItem.Checked = true; break;
            }
        }

        private void skinToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ApplySkin(e.ClickedItem.Text);
        }

        private void skinToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            blueToolStripMenuItem1.Checked = false;
            greenToolStripMenuItem1.Checked = false;
            redToolStripMenuItem1.Checked = false;
            welviNorToolStripMenuItem1.Checked = false;
            noneToolStripMenuItem1.Checked = false;

            string sTheme = Config.Skin;
            switch (sTheme.ToLowerInvariant())
            {
                case "blue": blueToolStripMenuItem1.Checked = true; break;
                case "green": greenToolStripMenuItem1.Checked = true; break;
                case "red": redToolStripMenuItem1.Checked = true; break;
                case "dark": welviNorToolStripMenuItem1.Checked = true; break;
                default: noneToolStripMenuItem1.Checked = true; break;
            }
        }

        private void matchSkinThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            matchSkinThemeToolStripMenuItem.Checked = !matchSkinThemeToolStripMenuItem.Checked;
            Config.SyncScheme = matchSkinThemeToolStripMenuItem.Checked;

            if (matchSkinThemeToolStripMenuItem.Checked)
            {
                // The skin is reapplied only if it differs from the theme. The Skin menu is
                // disabled while the two are synced.
                if (!Config.Theme.Equals(Config.Skin))
                {
                    ApplySkin(Config.Theme);
                }
            }

            skinToolStripMenuItem.Enabled = !matchSkinThemeToolStripMenuItem.Checked;
        }

        private void holderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FrontDocument != null && FrontDocument.DockHandler.Form.GetType() == typeof(BrowserForm))
            {
                BrowserForm child = (BrowserForm)FrontDocument.DockHandler.Form;
                ControlInvoker.InvokeOnUiThreadIfRequired(child, () => child.webBrowser.FindToolbar.Visible = !child.webBrowser.FindToolbar.Visible);
            }
        }

        private void fAQToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BrowserForm browserForm = new BrowserForm("iptb://faq");
            browserForm.UpdateProxy(Program.VPNMode, Program.VpnHost, Program.TouchUsername, Program.TouchPassword);
            browserForm.Show(dockPanel);
            UpdateControls();
        }

        private void changeLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BrowserForm browserForm = new BrowserForm("iptb://changelog");
            browserForm.UpdateProxy(Program.VPNMode, Program.VpnHost, Program.TouchUsername, Program.TouchPassword);
            browserForm.Show(dockPanel);
            UpdateControls();
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenOptionsTab();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void importFromAnotherBrowserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Importer fnIm = new Importer())
            {
                fnIm.Icon = Icon;
                fnIm.ShowDialog();
                Program.MainForm.UpdateBookmarks();
            }
        }

        #endregion

        #region Control/Button Events

        protected void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_MouseActive)
                this.Location = new Point(Control.MousePosition.X - m_MousePosition.X, Control.MousePosition.Y - m_MousePosition.Y);
        }

        protected void Form_MouseUp(object sender, MouseEventArgs e)
        {
            m_MouseActive = false;
            m_IsMoving = false;
            // Pairs with the SuspendLayout calls in cntResizer_MouseDown.
            dockPanel.ResumeLayout();
            this.ResumeLayout();
        }

        protected void Form_MouseDown(object sender, MouseEventArgs e)
        {
            // Stores the press point relative to the pressed control. Form_MouseMove subtracts it
            // from the screen position so the window moves with the cursor.
            m_MousePosition = new Point(e.X, e.Y);
            m_MouseActive = true;
        }

        protected void Titlebar_Top_DoubleClick(object sender, EventArgs e)
        {
            WindowState = (WindowState == FormWindowState.Normal) ? FormWindowState.Maximized : FormWindowState.Normal;
        }

        protected void FormCloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected void FormMaxButton_Click(object sender, EventArgs e)
        {
            WindowState = (WindowState == FormWindowState.Normal) ? FormWindowState.Maximized : FormWindowState.Normal;
        }

        protected void FormMinButton_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        protected void FormButton_MouseEnter(object sender, EventArgs e)
        {
            Button fButton = (Button)sender;
            if (fButton.Name.ToLower().Contains("min")) fButton.BackgroundImage = Properties.Resources.Min_Button_Hot;
            else if (fButton.Name.ToLower().Contains("max")) fButton.BackgroundImage = (WindowState == FormWindowState.Normal) ? Properties.Resources.Max_Button_Hot : Properties.Resources.Norm_Button_Hot;
            else fButton.BackgroundImage = Properties.Resources.Close_Button_Hot;
        }

        protected void FormButton_MouseLeave(object sender, EventArgs e)
        {
            Button fButton = (Button)sender;
            if (fButton.Name.ToLower().Contains("min")) fButton.BackgroundImage = Properties.Resources.Min_Button;
            else if (fButton.Name.ToLower().Contains("max")) fButton.BackgroundImage = (WindowState == FormWindowState.Normal) ? Properties.Resources.Max_Button : Properties.Resources.Norm_Button;
            else fButton.BackgroundImage = Properties.Resources.Close_Button;
        }

        protected void FormButton_MouseHover(object sender, EventArgs e)
        {
            Button fButton = (Button)sender;
            if (fButton.Name.ToLower().Contains("min")) fButton.BackgroundImage = Properties.Resources.Min_Button_Hot;
            else if (fButton.Name.ToLower().Contains("max")) fButton.BackgroundImage = (WindowState == FormWindowState.Normal) ? Properties.Resources.Max_Button_Hot : Properties.Resources.Norm_Button_Hot;
            else fButton.BackgroundImage = Properties.Resources.Close_Button_Hot;
        }

        protected void cntResizer_MouseDown(object sender, MouseEventArgs e)
        {
            if (((Control)sender).Name == "pnlTop")
            {
                // On the top bar, the top 3 px resize and the rest drags the window.
                if (e.Y > 3)
                {
                    m_IsMoving = true;
                    this.Cursor = Cursors.SizeAll;
                }
                else
                {
                    m_IsMoving = false;
                    this.Cursor = Cursors.SizeNS;
                }
            }

            m_MousePosition = new Point(e.X, e.Y);
            m_MouseActive = true;

            dockPanel.SuspendLayout();
            this.SuspendLayout();
        }

        protected void cntResizer_MouseMove(object sender, MouseEventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                this.Cursor = Cursors.Default;
            }
            else
            {
                // Mouse position relative to the form's top-left corner, so Width = cX puts the
                // right edge under the cursor.
                int cX = Control.MousePosition.X - this.Bounds.X;
                int cY = Control.MousePosition.Y - this.Bounds.Y;

                if (((Control)sender).Name == "pnlTop")
                {
                    if (!m_IsMoving)
                    {
                        // Within 32 px of the right edge the top bar shows the default cursor
                        // instead of the resize cursor.
                        this.Cursor = (e.Y <= 3 && cX <= this.Width - 32) ? Cursors.SizeNS : Cursors.Default;
                    }
                    if (m_MouseActive && m_IsMoving)
                    {
                        this.Cursor = Cursors.SizeAll;
                        this.Location = new Point(Control.MousePosition.X - m_MousePosition.X, Control.MousePosition.Y - m_MousePosition.Y);
                        return;
                    }
                }
                if (((Control)sender).Name == "pnlBottom")
                {
                    this.Cursor = (cY >= this.Height - 3 && cX <= this.Width - 32) ? Cursors.SizeNS : Cursors.Default;
                    // On the bottom edge, the cursor is updated even when no button is held, but
                    // resizing only happens during a press.
                    if (!m_MouseActive) return;
                }

                if (m_MouseActive)
                {
                    if (((Control)sender).Name == "pnlBottom") this.Height = cY;
                    else if (((Control)sender).Name == "pnlRight") this.Width = cX;
                    else if (((Control)sender).Name == "pnlBottomRight") { this.Height = cY + 8; this.Width = cX + 8; }
                    else if (((Control)sender).Name == "pnlTopRight")
                    {
                        // A negative e.Y means the cursor is above the panel. The top follows the
                        // cursor and the height grows by the same amount: with Top 100 and the
                        // cursor at 90, Top becomes 90 and Height grows by 10.
                        if (e.Y < 0) { int tSY = this.Top - Control.MousePosition.Y; this.Top = Control.MousePosition.Y; this.Height += tSY; }
                        if (e.Y > 0) { int tSY = Control.MousePosition.Y - this.Top; this.Top = Control.MousePosition.Y; this.Height -= tSY; }
                        this.Width = cX;
                    }
                    else if (((Control)sender).Name == "pnlTopLeft")
                    {
                        if (e.X < 0) { int tSX = this.Left - Control.MousePosition.X; this.Left = Control.MousePosition.X; this.Width += tSX; }
                        if (e.X > 0) { int tSX = Control.MousePosition.X - this.Left; this.Left = Control.MousePosition.X; this.Width -= tSX; }

                        if (e.Y < 0) { int tSY = this.Top - Control.MousePosition.Y; this.Top = Control.MousePosition.Y; this.Height += tSY; }
                        if (e.Y > 0) { int tSY = Control.MousePosition.Y - this.Top; this.Top = Control.MousePosition.Y; this.Height -= tSY; }
                    }
                    else if (((Control)sender).Name == "pnlBottomLeft")
                    {
                        if (e.X < 0) { int tSX = this.Left - Control.MousePosition.X; this.Left = Control.MousePosition.X; this.Width += tSX; }
                        if (e.X > 0) { int tSX = Control.MousePosition.X - this.Left; this.Left = Control.MousePosition.X; this.Width -= tSX; }
                        this.Height = cY;
                    }
                    else if (((Control)sender).Name == "pnlLeft")
                    {
                        if (e.X < 0) { int tSX = this.Left - Control.MousePosition.X; this.Left = Control.MousePosition.X; this.Width += tSX; }
                        if (e.X > 0) { int tSX = Control.MousePosition.X - this.Left; this.Left = Control.MousePosition.X; this.Width -= tSX; }
                    }
                    else if (((Control)sender).Name == "pnlTop")
                    {
                        if (e.Y < 0) { int tSY = this.Top - Control.MousePosition.Y; this.Top = Control.MousePosition.Y; this.Height += tSY; }
                        if (e.Y > 0) { int tSY = Control.MousePosition.Y - this.Top; this.Top = Control.MousePosition.Y; this.Height -= tSY; }
                    }
                }
            }
        }

        private void pnlTop_Paint(object sender, PaintEventArgs e)
        {
            using (StringFormat fStrFormat = new StringFormat())
            {
                fStrFormat.Alignment = StringAlignment.Near;
                fStrFormat.FormatFlags = StringFormatFlags.NoWrap;
                fStrFormat.LineAlignment = StringAlignment.Near;

                // Only the Y of 7 survives. The size is replaced by the measured text and X by the
                // centring offset.
                RectangleF fRecF = new RectangleF(9, 7, 24, 18);
                SizeF fStrSiz = e.Graphics.MeasureString(this.Text, pnlTop.Font);

                fRecF.Width = fStrSiz.Width;
                fRecF.Height = fStrSiz.Height;

                // Centres the caption across the whole form, not the panel. For a 673 px form and
                // 120 px of text, X is 276.5.
                float LogoPadding = (this.Width - fStrSiz.Width) / 2;
                fRecF.X = LogoPadding;

                using (SolidBrush fBursh = new SolidBrush(m_TitleColour))
                {
                    e.Graphics.DrawString(this.Text, pnlTop.Font, fBursh, fRecF, fStrFormat);
                }
            }
        }

        #endregion

        #region VPN Events

        private void tslVhost_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Left) 
                cmuVpn.Show(new Point(this.Left + 11, this.Bottom - 36), ToolStripDropDownDirection.AboveRight);
        }

        private void cmuVpn_Opening(object sender, CancelEventArgs e)
        {
            // Clears every check and then checks the item at position Config.Location. This relies
            // on the constructor having added the items in location-index order.
            foreach (ToolStripMenuItem m in cmuVpn.Items.OfType<ToolStripMenuItem>()) m.Checked = false;
            ((ToolStripMenuItem)cmuVpn.Items[Config.Location]).Checked = true;
        }

        private void OnVpnMenuClick(object sender, EventArgs e)
        {
            // The Tag holds the location index set in the constructor, so it can be stored in
            // Config.Location directly.
            Config.Location = (int)((ToolStripMenuItem)sender).Tag;
            UpdateVHostInfo();

            // The proxy values are read from Program for each tab only after InitVPN has run for
            // the new location. Open tabs and the options window get the new proxy; tabs opened
            // later pick it up in OpenBrowserTab.
            Program.InitVPN();
            foreach (BrowserForm browser in dockPanel.Contents.OfType<BrowserForm>())
            {
                browser.UpdateProxy(Program.VPNMode, Program.VpnHost, Program.TouchUsername, Program.TouchPassword);
            }
            if (m_OptionsWindow != null) m_OptionsWindow.UpdateProxy();
        }

        #endregion

        #region Tab Close events

        private void closeTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FrontDocument != null)
                FrontDocument.DockHandler.Close();
        }

        private void closeOtherTabsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FrontDocument != null)
            {
                IEnumerable<BrowserForm> formList = dockPanel.Contents
                    .Where<IDockContent>((IDockContent content) => content is BrowserForm)
                    .Where<IDockContent>((IDockContent content) => content != FrontDocument)
                    .Select<IDockContent, BrowserForm>((IDockContent content) => content as BrowserForm);
                // Materialised before closing, since closing changes dockPanel.Contents. The
                // active document is left open.
                List<BrowserForm> childForms = new List<BrowserForm>(formList);
                childForms.ForEach(c => c.Close());

            }
        }

        private void cmTabs_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                closeTabToolStripMenuItem.Enabled = FrontDocument != null;
                IEnumerable<BrowserForm> formList = dockPanel.Contents
                    .Where<IDockContent>((IDockContent content) => content is BrowserForm)
                    .Select<IDockContent, BrowserForm>((IDockContent content) => content as BrowserForm);
                // Close Other Tabs is only offered when at least two browser tabs exist.
                closeOtherTabsToolStripMenuItem.Enabled = formList.Count() > 1;
            }
            catch { }
        }

        #endregion

        #region ProgressBar Events

        private void progressBar_Click(object sender, EventArgs e)
        {
            // Clicking the progress bar stops loading in every tab.
            foreach (BrowserForm bForm in dockPanel.Contents.OfType<BrowserForm>()) bForm.webBrowser.Browser.StopLoad();
            if (FrontDocument != null && FrontDocument.DockHandler.Form.GetType() == typeof(BrowserForm)) 
                ((BrowserForm)FrontDocument.DockHandler.Form).webBrowser.Browser.StopLoad();
        }
        #endregion

        #region Downloads

        internal void DisplayPopup(string text)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                if (m_SysPopup == null || m_SysPopup.IsDisposed) m_SysPopup = new Popup();
                // text is a full path: the popup shows the file name and its folder. A popup
                // already showing is left as is.
                if (!m_SysPopup.IsActive) m_SysPopup.Show(Path.GetFileName(text), Path.GetDirectoryName(text));
            });
        }

        internal void AddDownload(string id, string path, string size)
        {
            // Adding or updating a download reopens the Downloads panel if it is closed.
            if (DownloadsWindow == null) OpenDownloadsTab();
            // The path is kept even when the panel is closed later.
            m_Downloads.Add(path);
            ControlInvoker.InvokeOnUiThreadIfRequired(DownloadsWindow, () =>
            {
                ListViewItem newItem = DownloadsWindow.lvDLs2.IListView.Items.Add(Path.GetFileName(path));
                // The id is stored in the Tag of the size and percent columns. UpdateDownload
                // matches on the Tag of column 1.
                newItem.SubItems.Add(size).Tag = id;
                newItem.SubItems.Add("0%").Tag = id;
                newItem = DownloadsWindow.lvDls.Items.Add(Path.GetFileName(path));
                newItem.SubItems.Add(size).Tag = id;
                newItem.SubItems.Add("0%").Tag = id;
            });
        }

        internal void UpdateDownload(string id, string size, string percent)
        {
            if (DownloadsWindow == null) OpenDownloadsTab();
            ControlInvoker.InvokeOnUiThreadIfRequired(DownloadsWindow, () =>
            {
                foreach (ListViewItem li in DownloadsWindow.lvDLs2.IListView.Items)
                {
                    // Every row carrying the id is updated, in both lists, so duplicate ids all
                    // change together.
                    if (li.SubItems[1].Tag != null && li.SubItems[1].Tag.ToString() == id)
                    {
                        li.SubItems[1].Text = size;
                        li.SubItems[2].Text = percent;
                    }
                }
                foreach (ListViewItem li in DownloadsWindow.lvDls.Items)
                {
                    if (li.SubItems[1].Tag != null && li.SubItems[1].Tag.ToString() == id)
                    {
                        li.SubItems[1].Text = size;
                        li.SubItems[2].Text = percent;
                    }
                }
            });
        }

        /// <summary>
        /// A disposed panel is reported as null, so callers only have to check for null.
        /// </summary>
        internal DownloadForm DownloadsWindow { get { if (m_DownloadsWindow == null || m_DownloadsWindow.IsDisposed) return null; else return m_DownloadsWindow; } }
        internal BookmarkForm BookmarkWindow { get { if (m_BookmarkWindow == null || m_BookmarkWindow.IsDisposed) return null; else return m_BookmarkWindow; } }
        internal OptionsForm OptionsWindow { get { if (m_OptionsWindow == null || m_OptionsWindow.IsDisposed) return null; else return m_OptionsWindow; } }

        #endregion

        #region Properties
        /// <summary>
        /// The setter adds the product name and repaints the self-drawn caption. The getter returns
        /// the combined text.
        /// </summary>
        internal string Title { get { return this.Text; } set { this.Text = string.Format("{0} - {1}", Application.ProductName, value); pnlTop.Invalidate(true); } }
        internal string StatusText { get { return statusLabel.Text; } set { statusLabel.Text = value; } }
        internal bool ShowProgress { get { return progressBar.Visible; } set { progressBar.Visible = value; } }
        internal ThemeEngine Theme { get { return m_TEngine; } }
        internal bool IsSaveImage { get { return m_IsSaveImage; } set { m_IsSaveImage = value; } }
        internal List<string> DisplayedDownloads { get { return m_Downloads; } }
        #endregion
    }
}
