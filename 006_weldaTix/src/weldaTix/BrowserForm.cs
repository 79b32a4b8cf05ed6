using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using weldaTix.Properties;
using System.Threading;
using System.Diagnostics;
using DorraRel.Controls;
using Chromium.WebBrowser;

namespace weldaTix
{
    /// <summary>
    /// Dock content limited to the document area (DockAreas.Document in InitializeComponent), with
    /// end-user docking turned off in Initialize, so each instance lives only as a tab in the main
    /// window's dock panel.
    /// </summary>
    public class BrowserForm : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        /// <summary>
        /// The constructor assigns this before CreateBrowser reads it, so the HomePage default is
        /// replaced by the caller's URL in every instance.
        /// </summary>
        string baseUrl = Macros.HomePage;
        /// <summary>
        /// CEF proxy mode string written into the global request context: "system", or
        /// "fixed_servers" when UpdateProxy received a non-empty host.
        /// </summary>
        string proxyMode = "system";
        /// <summary>
        /// Proxy server string sent as the "server" preference. It is empty whenever the mode is
        /// "system".
        /// </summary>
        string proxyHost = "";
        /// <summary>
        /// Credentials answered automatically to proxy authentication challenges, but only while
        /// proxyType is VpnMode.TV.
        /// </summary>
        string proxyUser = "";
        string proxyPass = "";
        string m_Err_Code = "";
        string m_Err_Msg = "";
        string m_Err_Url = "";
        /// <summary>
        /// Chooses how proxy auth challenges are answered: TV sends the stored proxyUser/proxyPass,
        /// and any other mode shows the AuthRequest dialog.
        /// </summary>
        VpnMode proxyType = VpnMode.TV;
        /// <summary>
        /// Download ids, as strings of DownloadItem.Id, waiting to be cancelled. Each queued entry
        /// is removed once its matching download next reports an update, so a duplicated id needs
        /// two updates to clear.
        /// </summary>
        List<String> cancelIds = new List<String>();
        /// <summary>
        /// Set only when the MDI parent is closing. It switches OnFormClosing from
        /// keep-the-last-tab behaviour to unhooking the browser callbacks.
        /// </summary>
        bool m_IsClosing = false;

        /// <summary>
        /// The order is required: CreateBrowser uses mnuWeb and pnlTbarContainer from
        /// InitializeComponent, and Initialize needs webBrowser and urlBar from CreateBrowser
        /// before it subscribes handlers and sets urlBar.MenuLocation.
        /// </summary>
        public BrowserForm(string url)
        {
            baseUrl = url;
            InitializeComponent();
            CreateBrowser();
            Initialize();
        }

        /// <summary>
        /// For the message number held in this constant, it closes this tab's context menu, the
        /// bookmarks drop-down and the main form's menus so no menu stays open over the page. The
        /// message is then passed on unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSEACTIVATE = 0x0210;

            if (m.Msg == WM_MOUSEACTIVATE)
            {
                mnuWeb.Hide();
                tsbFav.HideDropDown();
                Program.MainForm.CloseMenus();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Registers a factory for the "iptb" scheme whose Create returns null, so no handler
        /// object serves iptb requests. Those pages are built by OnBeforeBrowse, which loads HTML
        /// strings straight into the frame.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            CfxSchemeHandlerFactory factory = new CfxSchemeHandlerFactory();
            factory.Create += (s, ea) =>
            {
                ea.SetReturnValue(null);
            };

            CfxRuntime.RegisterSchemeHandlerFactory("iptb", null, factory);
        }

        /// <summary>
        /// There are three paths. An MDI-parent close sets m_IsClosing. A user close while
        /// m_IsClosing is false is cancelled only when this is the last BrowserForm in the panel:
        /// with two tabs open the close goes ahead, with one it is cancelled. A user close after
        /// m_IsClosing was set calls Shutdown, and any exception is ignored.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            Console.WriteLine(e.CloseReason);
            if (e.CloseReason == CloseReason.MdiFormClosing)
                m_IsClosing = true;

            if (!m_IsClosing && e.CloseReason == CloseReason.UserClosing)
            {
                // The count includes this form itself, which is why the last-tab test is "<= 1".
                var browsers = new List<BrowserForm>(DockPanel.Contents.OfType<BrowserForm>());
                if (browsers == null || browsers.Count <= 1)
                    e.Cancel = true; //don't close last tab.
            }
            else if (m_IsClosing && e.CloseReason == CloseReason.UserClosing)
            {
                try
                {
                    Shutdown();
                }
                catch { }
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Passes focus straight on to the browser control so keyboard input reaches the page, not
        /// the form.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            webBrowser.Focus();
        }

        /// <summary>
        /// Only queues the id. The actual cancel happens in OnDownloadUpdated, where CEF supplies
        /// the per-download callback needed to cancel.
        /// </summary>
        internal void CancelDownload(string id)
        {
            cancelIds.Add(id);
        }

        internal void UpdateProxy(VpnMode mode, string host, string user, string pass)
        {
            proxyType = mode;
            proxyMode = string.IsNullOrEmpty(host) ? "system" : "fixed_servers";
            proxyHost = host;
            proxyUser = user;
            proxyPass = pass;

            try
            {
                if ((webBrowser != null) && (webBrowser.Browser != null))
                    webBrowser.LoadUrl(webBrowser.Url.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Removes exactly the 19 subscriptions that Initialize adds. When a callback is added to
        /// one list, the other must change with it, or the handler stays attached after the tab
        /// closes.
        /// </summary>
        void Shutdown()
        {
            webBrowser.KeyboardHandler.OnKeyEvent -= OnKeyEvent;
            webBrowser.LifeSpanHandler.OnBeforePopup -= OnBeforePopup;
            webBrowser.LoadHandler.OnLoadStart -= OnLoadStart;
            webBrowser.LoadHandler.OnLoadEnd -= OnLoadEnd;
            webBrowser.LoadHandler.OnLoadingStateChange -= OnLoadingStateChange;
            webBrowser.LoadHandler.OnLoadError -= OnLoadError;
            webBrowser.DisplayHandler.OnAddressChange -= OnAddressChange;
            webBrowser.DisplayHandler.OnTitleChange -= OnTitleChange;
            webBrowser.DisplayHandler.OnFaviconUrlchange -= OnFaviconUrlchange;
            webBrowser.DisplayHandler.OnStatusMessage -= OnStatusMessage;
            webBrowser.DisplayHandler.OnFullscreenModeChange -= OnFullscreenModeChange;
            webBrowser.ContextMenuHandler.RunContextMenu -= OnWebBrowserShowContextMenu;
            webBrowser.DownloadHandler.OnBeforeDownload -= OnBeforeDownload;
            webBrowser.DownloadHandler.OnDownloadUpdated -= OnDownloadUpdated;
            webBrowser.RequestHandler.OnOpenUrlfromTab -= OnOpenUrlfromTab;
            webBrowser.RequestHandler.GetAuthCredentials -= OnGetAuthCredentials;
            webBrowser.RequestHandler.OnResourceLoadComplete -= OnResourceLoadComplete;
            webBrowser.RequestHandler.OnResourceResponse -= OnResourceResponse;
            webBrowser.RequestHandler.OnBeforeBrowse -= OnBeforeBrowse;
        }

        /// <summary>
        /// Turns off end-user docking, wires every CEF callback this tab relies on, and reapplies
        /// the configured theme through the main form, presumably so the new tab's toolbar matches.
        /// </summary>
        private void Initialize()
        {
            base.AllowEndUserDocking = false;
            urlBar.MenuLocation = new Point(0, 0);
            webBrowser.KeyboardHandler.OnKeyEvent += OnKeyEvent;
            webBrowser.LifeSpanHandler.OnBeforePopup += OnBeforePopup;
            webBrowser.LoadHandler.OnLoadStart += OnLoadStart;
            webBrowser.LoadHandler.OnLoadEnd += OnLoadEnd;
            webBrowser.LoadHandler.OnLoadingStateChange += OnLoadingStateChange;
            webBrowser.LoadHandler.OnLoadError += OnLoadError;
            webBrowser.DisplayHandler.OnAddressChange += OnAddressChange;
            webBrowser.DisplayHandler.OnTitleChange += OnTitleChange;
            webBrowser.DisplayHandler.OnFaviconUrlchange += OnFaviconUrlchange;
            webBrowser.DisplayHandler.OnStatusMessage += OnStatusMessage;
            webBrowser.DisplayHandler.OnFullscreenModeChange += OnFullscreenModeChange;
            webBrowser.ContextMenuHandler.RunContextMenu += OnWebBrowserShowContextMenu;
            webBrowser.DownloadHandler.OnBeforeDownload += OnBeforeDownload;
            webBrowser.DownloadHandler.OnDownloadUpdated += OnDownloadUpdated;
            webBrowser.RequestHandler.OnOpenUrlfromTab += OnOpenUrlfromTab;
            webBrowser.RequestHandler.GetAuthCredentials += OnGetAuthCredentials;
            webBrowser.RequestHandler.OnResourceLoadComplete += OnResourceLoadComplete;
            webBrowser.RequestHandler.OnResourceResponse += OnResourceResponse;
            webBrowser.RequestHandler.OnBeforeBrowse += OnBeforeBrowse;
            Program.MainForm.ApplyTheme(Config.Theme);
        }

        /// <summary>
        /// Creates the browser for baseUrl and adds "iptb" as a custom scheme through the static
        /// OnRegisterCustomSchemes event. Because that event is static, each new tab adds one more
        /// subscriber to it.
        /// </summary>
        private void CreateBrowser()
        {
            webBrowser = new ChromiumWebBrowser(baseUrl);
            ChromiumWebBrowser.OnRegisterCustomSchemes += (e) =>
            {
                e.Registrar.AddCustomScheme("iptb", false, false, false);
            };
            webBrowser.BackColor = Color.White;
            // The designer menu is attached here because the browser control is not created in
            // InitializeComponent.
            webBrowser.ContextMenuStrip = this.mnuWeb;
            webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            webBrowser.Location = new System.Drawing.Point(0, 25);
            webBrowser.Name = "webBrowser";
            webBrowser.RemoteCallbackInvokeMode = JSInvokeMode.Inherit;
            webBrowser.Size = new System.Drawing.Size(701, 300);
            webBrowser.TabIndex = 5;
            webBrowser.Text = "webBrowser";
            this.Controls.Add(webBrowser);
            // Bringing the Fill-docked browser to the front makes WinForms dock it last, so it
            // takes only the space left below the Top-docked toolbar panel.
            webBrowser.BringToFront();

            // The address box is built in code and placed on the toolbar panel. Its Navigate event
            // loads the typed URL through addressBox1_Navigate, and ParentView links it to this
            // browser.
            urlBar = new AddressBox();
            urlBar.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            urlBar.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            urlBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            urlBar.Location = new System.Drawing.Point(101, 1);
            urlBar.MenuLocation = new System.Drawing.Point(0, 0);
            urlBar.Name = "urlBar";
            urlBar.Size = new System.Drawing.Size(505, 21);
            urlBar.TabIndex = 2;
            urlBar.Url = "";
            urlBar.Navigate += new EventHandler<AddressBox.NaviageEventArgs>(addressBox1_Navigate);
            urlBar.ParentView = webBrowser;
            pnlTbarContainer.Controls.Add(urlBar);
            urlBar.BringToFront();
        }

        #region Events
        /// <summary>
        /// Keeps the toolbar in step with the browser: Back and Forward follow the history, and
        /// Reload is disabled while a load is in progress. It is called only from inside UI-thread
        /// invocations.
        /// </summary>
        private void UpdateControlStates()
        {
            tsbBack.Enabled = webBrowser.CanGoBack;
            tsbFwd.Enabled = webBrowser.CanGoForward;
            tsbReload.Enabled = !webBrowser.IsLoading;
        }

        private void UpdateFavicon(String url)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute) && !url.Contains(":blank") && !url.Contains("iptb:"))
            {
                // The download runs synchronously, inside the UI-thread invocation made by
                // OnFaviconUrlchange.
                Icon = GetFavicon(url) ?? Program.MainForm.Icon;
            }
            else
            {
                Icon = Program.MainForm.Icon;
            }
            Program.MainForm.Refresh();
        }

        /// <summary>
        /// First tries to read the bytes as an icon at 16x16. If that throws ArgumentException, the
        /// bytes are decoded as a bitmap and turned into an HICON. That handle is wrapped, cloned
        /// into a managed Icon, and freed with DestroyIcon in finally, so the returned clone does
        /// not depend on the destroyed handle. A download failure, empty data or any other error
        /// gives null.
        /// </summary>
        private static Icon GetFavicon(object href)
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    byte[] bytes = wc.DownloadData(href.ToString());
                    if (bytes == null || bytes.Length == 0)
                        return null;

                    using (MemoryStream stream = new MemoryStream(bytes))
                    {
                        try
                        {
                            return new Icon(stream, 16, 16);
                        }
                        catch (ArgumentException)
                        {
                            using (Bitmap bmp = new Bitmap(stream))
                            {
                                IntPtr hIcon = bmp.GetHicon();
                                try
                                {
                                    using (Icon tmp = Icon.FromHandle(hIcon))
                                        return (Icon)tmp.Clone();
                                }
                                finally { DestroyIcon(hIcon); }
                            }
                        }
                    }
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// Frees the native icon handle created by Bitmap.GetHicon in GetFavicon.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Uses the same download path as GetFavicon but returns a Bitmap, which the caller must
        /// dispose. Empty data, undecodable data or any download error gives null.
        /// </summary>
        private static Bitmap GetImage(object href)
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    byte[] bytes = wc.DownloadData(href.ToString());
                    if (bytes == null || bytes.Length == 0)
                        return null;

                    using (MemoryStream stream = new MemoryStream(bytes))
                    {
                        try
                        {
                            return new Bitmap(stream);
                        }
                        catch (ArgumentException)
                        {
                            return null;
                        }
                    }
                }
                catch { return null; }
            }
        }
        /// <summary>
        /// Runs in two phases. First it sets the "proxy" preference on the global request context
        /// before every navigation, so the value applies to everything sharing that context, not
        /// only this tab. Then, for explicit navigations only, it serves iptb pages and rejects
        /// malformed URLs. The return value set at the end tells CEF whether to cancel the
        /// navigation.
        /// </summary>
        private void OnBeforeBrowse(object sender, CfxOnBeforeBrowseEventArgs e)
        {
            try
            {
                CfxRequestContext requestContext = CfxRequestContext.GetGlobalContext();
                string error = string.Empty;
                CfxDictionaryValue value = CfxDictionaryValue.Create();
                // Either condition makes this navigation use the system proxy. Otherwise this
                // tab's stored mode and host are used.
                if (Config.Location == 10 || ListExtender.WildcardMatch(Program.WhiteList, e.Request.Url))
                {
                    value.SetString("mode", "system");
                    value.SetString("server", "");
                }
                else
                {
                    value.SetString("mode", proxyMode);
                    value.SetString("server", proxyHost);
                }
                CfxValue wrapper = CfxValue.Create();
                wrapper.SetDictionary(value);
                bool returnValue = requestContext.SetPreference("proxy",
                wrapper, ref error);
            }
            catch { }

            // True cancels CEF's own navigation. Every branch that loads an HTML string leaves it
            // true so the injected page is not replaced.
            bool rval = false;
            // Navigations without the Explicit flag skip all special handling and return false.
            if (e.Request.TransitionType.HasFlag(CfxTransitionType.Explicit))
            {
                rval = true;
                if (e.Request.Url.StartsWith("iptb://faq"))
                {
                    e.Frame.LoadString(Macros.HtmlFaq.Replace("$cef", CfxRuntime.GetCefVersion()).Replace("$cfx", CfxRuntime.GetChromeVersion()), "iptb://faq");
                }
                else if (e.Request.Url.StartsWith("iptb://changelog"))
                {
                    e.Frame.LoadString(Macros.HtmlChangeLog, "iptb://changelog");
                }
                else if (e.Request.Url.StartsWith("iptb://error"))
                {
                    // Rebuilds the error page from the stored m_Err fields. URL and message are
                    // HTML-encoded before substitution, while the code is inserted as stored.
                    e.Frame.LoadString(Macros.HtmlError.Replace("$code", m_Err_Code).Replace("$url",
                        WebUtility.HtmlEncode(m_Err_Url)).Replace("$msg", WebUtility.HtmlEncode(m_Err_Msg)), "iptb://error");
                }
                else
                {
                    Uri uri;
                    // Only strings that Uri.TryCreate rejects even as relative URIs get the 701
                    // page. Anything it accepts resets rval to false and CEF navigates normally.
                    if (!Uri.TryCreate(e.Request.Url, UriKind.RelativeOrAbsolute, out uri))
                    {
                        e.Frame.LoadString(Macros.HtmlError.Replace("$code", "701").Replace("$url",
                            e.Frame.Url).Replace("$msg", "Unrecognised or unsupported url format."), e.Request.Url);
                    }
                    else
                    {
                        rval = false;
                    }
                }
            }
            e.SetReturnValue(rval);
        }

        /// <summary>
        /// Shows each resource URL in the main status bar as its response arrives. Returning false
        /// leaves the request and response unchanged.
        /// </summary>
        private void OnResourceResponse(object sender, CfxOnResourceResponseEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                Program.MainForm.StatusText = e.Request.Url;
            });
            e.SetReturnValue(false);
        }

        /// <summary>
        /// With the popup blocker on, tab-opening navigations without a user gesture are cancelled.
        /// Those with a gesture are reopened as a new application tab through the main form, and
        /// CEF's own handling is cancelled. With the blocker off, false lets CEF proceed.
        /// </summary>
        private void OnOpenUrlfromTab(object sender, CfxOnOpenUrlfromTabEventArgs e)
        {
            if (Config.PopupBlocker)
            {
                if (!e.UserGesture)
                {
                    e.SetReturnValue(true);
                }
                else
                {
                    ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.OpenBrowserTab(e.TargetUrl));
                    e.SetReturnValue(true);
                }
            }
            else e.SetReturnValue(false);
        }
        /// <summary>
        /// Fires for each finished resource, not once per page, so the progress bar and status text
        /// are reset many times during a page load.
        /// </summary>
        private void OnResourceLoadComplete(object sender, CfxOnResourceLoadCompleteEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                UpdateControlStates();
                Program.MainForm.ShowProgress = false;
                Program.MainForm.StatusText = "";
            });
        }

        /// <summary>
        /// Proxy challenges in TV mode are answered at once with the stored proxy credentials.
        /// Every other challenge opens AuthRequest prefilled from settings keyed by host. OK sends
        /// the entered values and saves them under that host, and any other result cancels. Both
        /// paths return true, meaning the request waits for the callback.
        /// </summary>
        private void OnGetAuthCredentials(object sender, CfxRequestHandlerGetAuthCredentialsEventArgs e)
        {
            // Built before the branch but shown only by the dialog path.
            string info = String.Format("{0} is requesting your username and password. Reason: {1}", e.Host, e.Realm);
            if (e.IsProxy && proxyType == VpnMode.TV)
            {
                e.Callback.Continue(proxyUser, proxyPass);
                e.SetReturnValue(true);
            }
            else
            {
                ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                {
                    using (AuthRequest auth = new AuthRequest())
                    {
                        auth.txtInfo.Text = info;
                        auth.Icon = this.Icon;
                        auth.txtUser.Text = Settings.StringValue(e.Host, "User", "");
                        auth.txtPass.Text = Settings.StringValue(e.Host, "Pass", "");
                        if (auth.ShowDialog() == DialogResult.OK)
                        {
                            e.Callback.Continue(auth.txtUser.Text, auth.txtPass.Text);
                            Settings.WriteValue(e.Host, "User", auth.txtUser.Text);
                            Settings.WriteValue(e.Host, "Pass", auth.txtPass.Text);
                        }
                        else
                        {
                            e.Callback.Cancel();
                        }
                    }
                });
                e.SetReturnValue(true);
            }
        }

        /// <summary>
        /// Hides the toolbar panel in fullscreen and asks the main form to toggle its own
        /// fullscreen state. Both steps are reversed when CEF leaves fullscreen.
        /// </summary>
        private void OnFullscreenModeChange(object sender, CfxOnFullscreenModeChangeEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                pnlTbarContainer.Visible = !e.Fullscreen;
                Program.MainForm.ToggleFullScreen(e.Fullscreen);
            });
        }
        /// <summary>
        /// Only key events whose type value is 0 are processed. Other types return without setting
        /// a return value. The handled flag starts true and is cleared by every unmatched branch,
        /// so the value returned to CEF says whether the shortcut consumed the key.
        /// </summary>
        private void OnKeyEvent(object sender, CfxOnKeyEventEventArgs e)
        {
            if (((uint)((int)e.Event.Type)) != 0) return;

            Keys key = (Keys)e.Event.WindowsKeyCode;
            bool handled = true;
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                CfxEventFlags mod = (CfxEventFlags)((int)e.Event.Modifiers);
                // Ctrl+Alt+Shift+X animates a fixed text into the status bar. Each character
                // starts with 20 spaces in front of it, so the inner loop runs 21 times per
                // character (lengths 21 down to 1), pumping messages with DoEvents and sleeping 1
                // ms per frame. The text is cleared after 3000 ms. This block does not stop
                // processing, so the Ctrl chain below also sees X, finds no match and sets handled
                // to false.
                if (mod.HasFlag(CfxEventFlags.AltDown) && mod.HasFlag(CfxEventFlags.ControlDown) && mod.HasFlag(CfxEventFlags.ShiftDown))
                {
                    if (key == Keys.X)
                    {
                        String credits = "Created By Valbeno";
                        Program.MainForm.StatusText = "";
                        foreach (char ch in credits)
                        {
                            String sofar = Program.MainForm.StatusText;
                            String tempS = new String(' ', 20) + ch.ToString();
                            while (tempS.Length > 0)
                            {
                                Program.MainForm.StatusText = sofar + tempS;
                                tempS = tempS.Substring(1);
                                Application.DoEvents();
                                Thread.Sleep(1);
                            }
                            Program.MainForm.StatusText = sofar + ch.ToString();
                        }
                        DynTimer.RunTimedDelegate(this, new Action(() => Program.MainForm.StatusText = ""), 3000);
                    }
                }
                // Ctrl shortcuts: F1–F5 apply themes, F6–F10 apply skins, plus/minus/R call
                // SetZoom with 0, 1 and 2, and the letters open tabs or run main-form menu
                // actions. Ctrl+L stores a bookmark under the tab title with '=' replaced by '-',
                // the same key rule as OnBookMarkClick. Ctrl+Left or Ctrl+Right with no history in
                // that direction fall through to handled = false, so the page receives the key.
                if (mod.HasFlag(CfxEventFlags.ControlDown))
                {
                    if (key == Keys.F1) Program.MainForm.ApplyTheme("Blue");
                    else if (key == Keys.F2) Program.MainForm.ApplyTheme("Green");
                    else if (key == Keys.F3) Program.MainForm.ApplyTheme("Red");
                    else if (key == Keys.F4) Program.MainForm.ApplyTheme("Dark");
                    else if (key == Keys.F5) Program.MainForm.ApplyTheme("None");
                    else if (key == Keys.F6) Program.MainForm.ApplySkin("Blue");
                    else if (key == Keys.F7) Program.MainForm.ApplySkin("Green");
                    else if (key == Keys.F8) Program.MainForm.ApplySkin("Red");
                    else if (key == Keys.F9) Program.MainForm.ApplySkin("Dark");
                    else if (key == Keys.F10) Program.MainForm.ApplySkin("None");
                    else if (key == Keys.Oemplus) Program.MainForm.SetZoom(0);
                    else if (key == Keys.OemMinus) Program.MainForm.SetZoom(1);
                    else if (key == Keys.R) Program.MainForm.SetZoom(2);
                    else if (key == Keys.F) webBrowser.FindToolbar.Visible = !webBrowser.FindToolbar.Visible;
                    else if (key == Keys.B) Program.MainForm.OpenBookmarkTab();
                    else if (key == Keys.L) Settings.WriteValue("Bookmarks", Text.Replace("=", "-"), webBrowser.Url);
                    else if (key == Keys.D) Program.MainForm.OpenDownloadsTab();
                    else if (key == Keys.Left && webBrowser.CanGoBack) webBrowser.GoBack();
                    else if (key == Keys.Right && webBrowser.CanGoForward) webBrowser.GoForward();
                    else if (key == Keys.N) Program.MainForm.OpenEmptyBrowserTab();
                    else if (key == Keys.O) Program.MainForm.OpenOptionsTab();
                    else if (key == Keys.U) Program.MainForm.checkForUpdateToolStripMenuItem_Click(null, null);
                    else if (key == Keys.M) Program.MainForm.openFileToolStripMenuItem_Click(null, null);
                    else if (key == Keys.S) Program.MainForm.savePageToolStripMenuItem_Click(null, null);
                    else handled = false;
                }
                else if (mod.HasFlag(CfxEventFlags.AltDown))
                {
                    // Alt+F6 to Alt+F10 call the main form's DNS menu actions directly with null
                    // arguments. Any other Alt combination is left to the page.
                    if (key == Keys.F6) Program.MainForm.setToGoogleToolStripMenuItem_Click(null, null);
                    else if (key == Keys.F7) Program.MainForm.setToFreeDNSToolStripMenuItem_Click(null, null);
                    else if (key == Keys.F8) Program.MainForm.setToDNSWatchToolStripMenuItem_Click(null, null);
                    else if (key == Keys.F9) Program.MainForm.setToUncensoredDNSToolStripMenuItem_Click(null, null);
                    else if (key == Keys.F10) Program.MainForm.resetToDefaultToolStripMenuItem_Click(null, null);
                    else handled = false;
                }
                else if (mod.HasFlag(CfxEventFlags.None) && (key == Keys.F4))
                {
                    // HasFlag with the zero-valued None is always true, so these branches depend
                    // only on the key and are reached whenever neither Ctrl nor Alt is held. F4
                    // loads the home page, F5 reloads ignoring the cache, and F12 is consumed with
                    // no action.
                    webBrowser.LoadUrl(Macros.HomePage);
                }
                else if (mod.HasFlag(CfxEventFlags.None) && (key == Keys.F5))
                {
                    webBrowser.Browser.ReloadIgnoreCache();
                }
                else if (mod.HasFlag(CfxEventFlags.None) && (key == Keys.F12))
                {
                }
                else
                {
                    handled = false;
                }
            });
            e.SetReturnValue(handled);
        }
        /// <summary>
        /// With the blocker on: popups without a user gesture are blocked, NewWindow popups are
        /// allowed as CEF windows, and NewBackgroundTab popups become application tabs unless the
        /// frame name contains "frame", in which case they are blocked. Every other disposition is
        /// blocked. With the blocker off, every popup is allowed.
        /// </summary>
        private void OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            if (Config.PopupBlocker)
            {
                if (!e.UserGesture)
                {
                    e.SetReturnValue(true);
                }
                else if (e.TargetDisposition == CfxWindowOpenDisposition.NewWindow)
                {
                    e.SetReturnValue(false);
                }
                else if (e.TargetDisposition == CfxWindowOpenDisposition.NewBackgroundTab)
                {
                    if (e.Frame.Name != null && e.Frame.Name.Contains("frame"))
                    {
                        e.SetReturnValue(true);
                    }
                    else
                    {
                        ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.OpenBrowserTab(e.TargetUrl));
                        e.SetReturnValue(true);
                    }
                }
                else
                    e.SetReturnValue(true);
            }
            else
                e.SetReturnValue(false);
        }

        /// <summary>
        /// IsLoading is copied into a local before invoking, so the UI-thread lambda uses that
        /// value and not the event args object. The progress indicator simply follows the loading
        /// state.
        /// </summary>
        private void OnLoadingStateChange(object sender, CfxOnLoadingStateChangeEventArgs e)
        {
            bool show = e.IsLoading;
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                UpdateControlStates();
                Program.MainForm.ShowProgress = show;
            });
        }

        void OnLoadError(object sender, CfxOnLoadErrorEventArgs e)
        {
            if (!e.FailedUrl.StartsWith("iptb://") && e.ErrorCode != CfxErrorCode.Aborted)
            {
                m_Err_Code = e.ErrorCode.ToString();
                m_Err_Msg = string.IsNullOrEmpty(e.ErrorText) ? e.ErrorCode.ToString() : e.ErrorText;
                m_Err_Url = e.FailedUrl;
                e.Frame.LoadString(Macros.HtmlError.Replace("$code", m_Err_Code).Replace("$url",
                        WebUtility.HtmlEncode(m_Err_Url)).Replace("$msg", WebUtility.HtmlEncode(m_Err_Msg)), m_Err_Url);
            }

            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                {
                    UpdateControlStates();
                    Program.MainForm.ShowProgress = false;
                });
        }

        /// <summary>
        /// A 503 status on a non-iptb frame is replaced by the error page with a fixed message, and
        /// the stored m_Err fields are overwritten. Other status codes keep the page as loaded. The
        /// UI reset always runs.
        /// </summary>
        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            if (!e.Frame.Url.StartsWith("iptb://"))
            {
                if (e.HttpStatusCode == 503) //SERVICE UNAVAILABLE
                {
                    m_Err_Code = e.HttpStatusCode.ToString();
                    m_Err_Msg = "Resource unavailable or unsupported.";
                    m_Err_Url = e.Frame.Url;
                    e.Frame.LoadString(Macros.HtmlError.Replace("$code", m_Err_Code).Replace("$url",
                        WebUtility.HtmlEncode(m_Err_Url)).Replace("$msg", WebUtility.HtmlEncode(m_Err_Msg)), m_Err_Url);
                }
            }
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                UpdateControlStates();
                Program.MainForm.ShowProgress = false;
            });
        }

        /// <summary>
        /// Turns the progress indicator on and refreshes the toolbar at the start of each load.
        /// </summary>
        private void OnLoadStart(object sender, CfxOnLoadStartEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                {
                    UpdateControlStates();
                    Program.MainForm.ShowProgress = true;
                });
        }

        /// <summary>
        /// Pending cancels are checked first. On a match the download is cancelled, its id is
        /// removed and the method returns at once, so changing the list does not disturb the
        /// enumeration. Otherwise size and percent go to the main form, where a PercentComplete of
        /// -1 (unknown) becomes "0%" and 42 becomes "42%". On completion, .torrent files may be
        /// opened with the shell and a popup is shown. All exceptions are swallowed.
        /// </summary>
        private void OnDownloadUpdated(object sender, CfxOnDownloadUpdatedEventArgs e)
        {
            try
            {
                if (cancelIds.Count > 0)
                {
                    string id = e.DownloadItem.Id.ToString();
                    foreach (string s in cancelIds)
                    {
                        if (s == id)
                        {
                            e.Callback.Cancel();
                            cancelIds.Remove(s);
                            return;
                        }
                    }
                }
                string fp = e.DownloadItem.FullPath;
                string Size = e.DownloadItem.TotalBytes.GetFileSize();
                string Per = (e.DownloadItem.PercentComplete == -1 ? 0 : e.DownloadItem.PercentComplete) + "%";
                ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.UpdateDownload(e.DownloadItem.Id.ToString(), Size, Per));
                if (e.DownloadItem.IsComplete)
                {
                    if (Config.AutoOpenTorrents && e.DownloadItem.FullPath.ToLowerInvariant().EndsWith(".torrent"))
                    {
                        try { Process.Start(e.DownloadItem.FullPath); }
                        catch { }
                    }
                    ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.DisplayPopup(fp));
                }
            }
            catch { }
        }

        /// <summary>
        /// When SaveType is 1, a save dialog opens on the UI thread. Its filter uses the text after
        /// the last dot, so "report.final.pdf" gives "*.pdf" and "README" gives only "All files".
        /// OK remembers the folder, registers the download with the main form and continues to the
        /// chosen path; cancelling the dialog never continues the download. Any other SaveType
        /// saves straight into Config.DownloadPath, and Path.GetFileName strips any directory part
        /// of the suggested name.
        /// </summary>
        private void OnBeforeDownload(object sender, CfxOnBeforeDownloadEventArgs e)
        {
            if (Config.SaveType == 1)
            {
                ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                    {
                        try
                        {
                            using (SaveFileDialog dlg = new SaveFileDialog())
                            {
                                dlg.InitialDirectory = Config.DownloadPath;
                                dlg.FileName = e.SuggestedName;
                                string[] ext = dlg.FileName.Split('.');
                                if (ext.Length > 1)
                                    dlg.Filter = string.Format("Image files (*.{0})|*.{0}|All files (*.*)|*.*", ext[ext.Length - 1]);
                                else
                                    dlg.Filter = string.Format("All files (*.*)|*.*");

                                if (dlg.ShowDialog(this) == DialogResult.OK)
                                {
                                    Config.DownloadPath = Path.GetDirectoryName(dlg.FileName);
                                    ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.AddDownload(e.DownloadItem.Id.ToString(), dlg.FileName, e.DownloadItem.TotalBytes.GetFileSize()));
                                    e.Callback.Continue(dlg.FileName, false);
                                }
                            }
                        }
                        catch { }
                    });
            }
            else
            {
                try
                {
                    string target = Path.Combine(Config.DownloadPath, Path.GetFileName(e.SuggestedName));
                    ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.AddDownload(e.DownloadItem.Id.ToString(), target, e.DownloadItem.TotalBytes.GetFileSize()));
                    e.Callback.Continue(target, false);
                }
                catch { }
            }
        }
        /// <summary>
        /// Forwards CEF status messages to the main form's status text.
        /// </summary>
        void OnStatusMessage(object sender, CfxOnStatusMessageEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                {
                    Program.MainForm.StatusText = e.Value;
                });
        }
        /// <summary>
        /// Only the first favicon URL that CEF reports is used.
        /// </summary>
        void OnFaviconUrlchange(object sender, CfxOnFaviconUrlchangeEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                {
                    UpdateFavicon(e.IconUrls[0]);
                });
        }
        void OnTitleChange(object sender, CfxOnTitleChangeEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
                {
                    if (e.Title == null) return;
                    if (!e.Title.ToLower().Contains("iptb:") && !e.Title.ToLower().Contains(":blank"))
                        Text = e.Title;
                    else if (e.Title.ToLower().Contains("iptb://faq"))
                        Text = "FAQ";
                    else if (e.Title.ToLower().Contains("iptb://changelog"))
                        Text = "Change Log v" + Application.ProductVersion;
                    else
                        Text = "New Tab";

                    Program.MainForm.Title = Text;
                });
        }

        /// <summary>
        /// Blank addresses (":blank" or "://blank", compared case-insensitively) leave the previous
        /// address box text in place. iptb addresses are shown as they are.
        /// </summary>
        void OnAddressChange(object sender, CfxOnAddressChangeEventArgs e)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                if (e.Url == null) return;
                if (!e.Url.ToLower().Contains(":blank") && !e.Url.ToLower().Contains("://blank"))
                    urlBar.Url = e.Url;
            });
        }

        #endregion


        #region Context Menu

        /// <summary>
        /// Each navigation menu action checks for a missing or disposed browser and for CanGoBack,
        /// CanGoForward or not-loading before acting.
        /// </summary>
        private void backToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (webBrowser == null || webBrowser.IsDisposed) return;
            if (webBrowser.CanGoBack)
                webBrowser.GoBack();
        }

        private void forwardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (webBrowser == null || webBrowser.IsDisposed) return;
            if (webBrowser.CanGoForward)
                webBrowser.GoForward();
        }

        private void reloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (webBrowser == null || webBrowser.IsDisposed) return;
            if (!webBrowser.IsLoading)
                webBrowser.Browser.ReloadIgnoreCache();
        }

        /// <summary>
        /// Tag holds the link URL that DisplayWebMenu stored when the menu was opened. A null or
        /// empty link does nothing.
        /// </summary>
        private void openInNewTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openInNewTabToolStripMenuItem.Tag != null)
            {
                string url = openInNewTabToolStripMenuItem.Tag.ToString();
                if (!string.IsNullOrEmpty(url))
                    ControlInvoker.InvokeOnUiThreadIfRequired(this, () => Program.MainForm.OpenBrowserTab(url));
            }
        }

        /// <summary>
        /// Starts a CEF download of the image source URL, so it passes through OnBeforeDownload and
        /// OnDownloadUpdated like any other download.
        /// </summary>
        private void saveImageAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (webBrowser == null || webBrowser.IsDisposed) return;
            try
            {
                if (saveImageAsToolStripMenuItem.Tag != null)
                {
                    string item = saveImageAsToolStripMenuItem.Tag.ToString();
                    if (!string.IsNullOrEmpty(item))
                        webBrowser.BrowserHost.StartDownload(item);
                }
            }
            catch { }
        }

        private void viewSourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (webBrowser == null || webBrowser.IsDisposed) return;
            if (webBrowser.Browser.MainFrame != null)
                webBrowser.Browser.MainFrame.ViewSource();
        }

        /// <summary>
        /// The clipboard is cleared before the selection text is copied, so an empty selection
        /// leaves the clipboard empty.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.Clear();
            try
            {
                if (copyToolStripMenuItem.Tag != null)
                {
                    var item = copyToolStripMenuItem.Tag.ToString();
                    if (!string.IsNullOrEmpty(item)) Clipboard.SetText(item);
                }
            }
            catch { }
        }

        /// <summary>
        /// Pastes into the main frame of the page. Any failure, such as no browser yet, is ignored.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                webBrowser.Browser.MainFrame.Paste();
            }
            catch { }
        }

        private void copyImageLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (copyImageLocationToolStripMenuItem.Tag != null)
            {
                var item = copyImageLocationToolStripMenuItem.Tag.ToString();
                if (!string.IsNullOrEmpty(item))
                {
                    Clipboard.Clear();
                    Clipboard.SetText(item);
                }
            }
        }

        /// <summary>
        /// Reads the source URL from copyImageLocationToolStripMenuItem's Tag and downloads the
        /// image again through WebClient instead of taking it from the page. A clone is stored
        /// under the Image type's format name with copy set to true, so it stays on the clipboard
        /// after the application exits. The downloaded bitmap is then disposed.
        /// </summary>
        private void copyImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (copyImageLocationToolStripMenuItem.Tag != null)
            {
                string item = copyImageLocationToolStripMenuItem.Tag.ToString();
                if (!string.IsNullOrEmpty(item))
                {
                    Bitmap bit = GetImage(item);
                    if (bit != null)
                    {
                        try
                        {
                            Clipboard.Clear();
                            DataFormats.Format bmpFormat = DataFormats.GetFormat(typeof(Image).FullName);
                            IDataObject dataObj = new DataObject();
                            dataObj.SetData(bmpFormat.Name, false, bit.Clone());
                            Clipboard.SetDataObject(dataObj, true);
                            bit.Dispose();
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// The selection is escaped before it goes into the query, so "a b&amp;c" becomes
        /// "a%20b%26c". The search opens in a new tab.
        /// </summary>
        private void searchGoogleForToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (searchGoogleForToolStripMenuItem.Tag != null)
                {
                    var item = searchGoogleForToolStripMenuItem.Tag.ToString();
                    if (!string.IsNullOrEmpty(item))
                        Program.MainForm.OpenBrowserTab("https://www.google.com/#q=" + Uri.EscapeDataString(item));
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the image source URL stored by DisplayWebMenu in a new application tab.
        /// </summary>
        private void viewImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (viewImageToolStripMenuItem.Tag != null)
            {
                string item = viewImageToolStripMenuItem.Tag.ToString();
                if (!string.IsNullOrEmpty(item))
                {
                    Program.MainForm.OpenBrowserTab(item);
                }
            }
        }

        private void copyLinkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (copyLinkToolStripMenuItem.Tag != null)
            {
                var item = copyLinkToolStripMenuItem.Tag.ToString();
                if (!string.IsNullOrEmpty(item))
                {
                    Clipboard.Clear();
                    Clipboard.SetText(item);
                }
            }
        }

        /// <summary>
        /// Stores the link, source and selection in item Tags, then sets each item's visibility.
        /// Links count only on non-editable content, with a page URL and a non-empty link. Copy and
        /// search need a selection. Paste needs no selection, an editable target and text on the
        /// clipboard. Image items appear only for the Image media type, and Copy Link is hidden
        /// there. The menu opens at the current mouse position.
        /// </summary>
        void DisplayWebMenu(string link, string source, string selectionText, bool isEditable, CfxContextMenuMediaType type)
        {
            ControlInvoker.InvokeOnUiThreadIfRequired(this, () =>
            {
                try
                {
                    openInNewTabToolStripMenuItem.Tag = link;
                    saveImageAsToolStripMenuItem.Tag = source;
                    copyImageToolStripMenuItem.Tag = link;
                    copyImageLocationToolStripMenuItem.Tag = source;
                    viewImageToolStripMenuItem.Tag = source;
                    copyLinkToolStripMenuItem.Tag = link;
                    copyToolStripMenuItem.Tag = selectionText;
                    searchGoogleForToolStripMenuItem.Tag = selectionText;
                    searchGoogleForToolStripMenuItem.Text = "Search Google for '" + selectionText + "'";

                    bool canLink = !isEditable && webBrowser.Url != null && !string.IsNullOrEmpty(link);
                    openInNewTabToolStripMenuItem.Visible = canLink;
                    toolStripMenuItem1.Visible = canLink;
                    backToolStripMenuItem.Enabled = webBrowser.CanGoBack;
                    forwardToolStripMenuItem.Enabled = webBrowser.CanGoForward;
                    reloadToolStripMenuItem.Enabled = !webBrowser.IsLoading;

                    bool canCopy = false;
                    bool canPaste = false;
                    if (!string.IsNullOrEmpty(selectionText)) canCopy = (selectionText.Length > 0); else if (isEditable) canPaste = Clipboard.ContainsText();
                    copyToolStripMenuItem.Enabled = canCopy;
                    pasteToolStripMenuItem.Enabled = canPaste;
                    searchGoogleForToolStripMenuItem.Visible = canCopy;
                    toolStripMenuItem2.Visible = canCopy;
                    viewSourceToolStripMenuItem.Visible = !webBrowser.IsLoading;
                    toolStripSeparator1.Visible = !webBrowser.IsLoading;

                    saveImageAsToolStripMenuItem.Visible = (type == CfxContextMenuMediaType.Image);
                    copyImageToolStripMenuItem.Visible = (type == CfxContextMenuMediaType.Image);
                    copyImageLocationToolStripMenuItem.Visible = (type == CfxContextMenuMediaType.Image);
                    viewImageToolStripMenuItem.Visible = (type == CfxContextMenuMediaType.Image);
                    toolStripSeparator10.Visible = (type == CfxContextMenuMediaType.Image);
                    copyLinkToolStripMenuItem.Visible = (canLink && !(type == CfxContextMenuMediaType.Image));

                    mnuWeb.Show(Control.MousePosition.X, Control.MousePosition.Y);
                }
                catch { }
            });
        }
        /// <summary>
        /// Clears CEF's own menu model and returns true, so CEF draws no native menu and the
        /// WinForms menu is used instead. When Params is null, no menu appears at all.
        /// </summary>
        private void OnWebBrowserShowContextMenu(object sender, CfxRunContextMenuEventArgs e)
        {
            e.Model.Clear();
            if (e.Params != null)
            {
                string link = e.Params.LinkUrl;
                string source = e.Params.SourceUrl;
                string selectionText = e.Params.SelectionText;
                bool isEditable = e.Params.IsEditable;
                CfxContextMenuMediaType type = e.Params.MediaType;
                DisplayWebMenu(link, source, selectionText, isEditable, type);
            }
            e.SetReturnValue(true);
        }
        #endregion

        /// <summary>
        /// The toolbar has AutoSize off and no docking, so its width is set by hand to match the
        /// panel.
        /// </summary>
        private void pnlTbarContainer_Resize(object sender, EventArgs e)
        {
            pageToolStrip.Width = pnlTbarContainer.Width;
        }

        /// <summary>
        /// Opens DevTools as a separate top-level window of 800x600 at (200,200), with no parent
        /// window, for the current browser.
        /// </summary>
        private void ShowDevToolsButton_Click(object sender, EventArgs e)
        {
            // Customize DevTools appearance via CfxWindowInfo instance.
            CfxWindowInfo windowInfo = new CfxWindowInfo();
            windowInfo.Style = WindowStyle.WS_OVERLAPPEDWINDOW | WindowStyle.WS_CLIPCHILDREN | WindowStyle.WS_CLIPSIBLINGS | WindowStyle.WS_VISIBLE;
            windowInfo.ParentWindow = IntPtr.Zero;
            windowInfo.WindowName = "Dev Tools";
            windowInfo.X = 200;
            windowInfo.Y = 200;
            windowInfo.Width = 800;
            windowInfo.Height = 600;

            webBrowser.BrowserHost.ShowDevTools(windowInfo, new CfxClient(),
                new CfxBrowserSettings(), null);
        }

        #region TOOLBAR

        /// <summary>
        /// Rebuilt every time it opens, showing at most the first 5 entries from the main form's
        /// list. A right click opens the file's folder and any other button opens the file. The
        /// separator is added only when the list is non-empty, and the final item is named "open"
        /// for routing.
        /// </summary>
        private void tsbDownloads_DropDownOpening(object sender, EventArgs e)
        {
            List<string> items = Program.MainForm.DisplayedDownloads;
            tsbDownloads.DropDownItems.Clear();
            int counter = 1;
            foreach (string each in items)
            {
                if (counter > 5)
                {
                    break;
                }
                ToolStripMenuItem tmp = new ToolStripMenuItem(each)
                {
                    Image = Resources.down,
                    ToolTipText = "Right click to open folder, left to open file.",
                    Name = Path.GetFileName(each)
                };
                tmp.MouseUp += (a, b) =>
                {
                    if (b.Button == MouseButtons.Right)
                    {
                        try { Process.Start(Path.GetDirectoryName(each)); }
                        catch { }
                    }
                    else
                    {
                        try { Process.Start(each); }
                        catch { }
                    }
                };
                tsbDownloads.DropDownItems.Add(tmp);
                counter++;
            }
            if (items.Count > 0)
                tsbDownloads.DropDownItems.Add("-");
            tsbDownloads.DropDownItems.Add(new ToolStripMenuItem("Open Downloads", Resources.applications_system, OnDownloadsClick, "open"));
        }

        /// <summary>
        /// Guards against the main form not existing yet.
        /// </summary>
        private void OnDownloadsClick(object sender, EventArgs e)
        {
            if (Program.MainForm == null) return;
            Program.MainForm.OpenDownloadsTab();
        }

        /// <summary>
        /// Back and Forward do not check history themselves. They rely on UpdateControlStates
        /// having disabled the buttons.
        /// </summary>
        private void tsbBack_Click(object sender, EventArgs e)
        {
            webBrowser.GoBack();
        }

        private void tsbTab_Click(object sender, EventArgs e)
        {
            Program.MainForm.OpenEmptyBrowserTab();
        }

        private void tsbFwd_Click(object sender, EventArgs e)
        {
            webBrowser.GoForward();
        }

        /// <summary>
        /// Reloads ignoring the cache, the same as plain F5 in OnKeyEvent.
        /// </summary>
        private void tsbReload_Click(object sender, EventArgs e)
        {
            webBrowser.Browser.ReloadIgnoreCache();
        }

        private void tsbHome_Click(object sender, EventArgs e)
        {
            webBrowser.LoadUrl(Macros.HomePage);
        }

        /// <summary>
        /// Rebuilt on every opening. The keys are reversed so the last key returned by LoadKeys is
        /// listed first, and at most 5 are shown: keys A–G appear as G, F, E, D, C. A left click
        /// loads the bookmark in this tab and a right click opens a new tab. The URL is looked up
        /// by key at click time.
        /// </summary>
        private void tsbFav_DropDownOpening(object sender, EventArgs e)
        {
            tsbFav.DropDownItems.Clear();
            tsbFav.DropDownItems.Add(new ToolStripMenuItem("Add to Bookmarks", Resources.tab_new, OnBookMarkClick, "add"));
            tsbFav.DropDownItems.Add("-");
            int counter = 0;
            string[] urls = Settings.LoadKeys("Bookmarks");
            string[] reversed = new string[urls.Length];
            for (int i = urls.Length - 1; i >= 0; i--)
            {
                reversed[counter] = urls[i];
                counter++;
            }
            counter = 1;
            foreach (string each in reversed)
            {
                if (counter > 5)
                {
                    break;
                }
                ToolStripMenuItem tmp = new ToolStripMenuItem(each)
                {
                    Image = Resources.client_network,
                    ToolTipText = "Right click to open in new tab",
                    Name = each
                };
                tmp.MouseUp += (a, b) =>
                {
                    if (b.Button == MouseButtons.Right) Program.MainForm.OpenBrowserTab(Settings.StringValue("Bookmarks", each, ""));
                    else
                        webBrowser.LoadUrl(Settings.StringValue("Bookmarks", each, ""));
                };
                tsbFav.DropDownItems.Add(tmp);
                counter++;
            }
            tsbFav.DropDownItems.Add("-");
            tsbFav.DropDownItems.Add(new ToolStripMenuItem("Manage Bookmarks", Resources.applications_system, OnBookMarkClick, "open"));
            tsbFav.DropDownItems.Add(new ToolStripMenuItem("Import Bookmarks", Resources.down, OnBookMarkClick, "import"));
        }

        /// <summary>
        /// Routes by the clicked item's Name. "add" saves the page URL under the title with '='
        /// replaced by '-'. If the bookmark window is open, rows are also added to both of its
        /// lists, showing the unmodified title, and errors there are ignored. "import" shows the
        /// Importer modally and then asks the main form to refresh its bookmarks.
        /// </summary>
        private void OnBookMarkClick(object sender, EventArgs e)
        {
            string key = ((ToolStripItem)sender).Name;
            if (key == "add")
            {
                Settings.WriteValue("Bookmarks", this.Text.Replace("=", "-"), webBrowser.Url);
                try
                {
                    if (Program.MainForm.BookmarkWindow != null)
                    {
                        ListViewItem item = Program.MainForm.BookmarkWindow.lvFavs2.IListView.Items.Add(this.Text);
                        item.SubItems.Add(webBrowser.Url.ToString());

                        item = Program.MainForm.BookmarkWindow.lvFavs.Items.Add(this.Text);
                        item.SubItems.Add(webBrowser.Url.ToString());
                    }
                }
                catch { }
            }
            else if (key == "open")
            {
                Program.MainForm.OpenBookmarkTab();
            }
            else if (key == "import")
            {
                using (Importer win = new Importer())
                {
                    win.Icon = base.Icon;
                    win.ShowDialog();
                    Program.MainForm.UpdateBookmarks();
                }
            }
        }

        /// <summary>
        /// Loads whatever URL the address box reports, with no further checks here.
        /// </summary>
        void addressBox1_Navigate(object sender, AddressBox.NaviageEventArgs e)
        {
            this.webBrowser.LoadUrl(e.Url);
        }

        #endregion

        /// <summary>
        /// Disposes the designer container, which holds mnuWeb and the binding source. webBrowser
        /// and urlBar are child controls, so base disposal handles them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the context menu items in display order, the toolbar buttons (Downloads, Home and
        /// Bookmarks aligned right) and the toolbar panel docked at the top. The browser and
        /// address box are not created here, which is why CreateBrowser must run afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserForm));
            this.mnuWeb = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openInNewTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.backToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forwardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.viewSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyLinkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.saveImageAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyImageLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.searchGoogleForToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlTbarContainer = new System.Windows.Forms.Panel();
            this.pageToolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbTab = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbBack = new System.Windows.Forms.ToolStripButton();
            this.tsbFwd = new System.Windows.Forms.ToolStripButton();
            this.tsbReload = new System.Windows.Forms.ToolStripButton();
            this.tsbDownloads = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbHome = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbFav = new System.Windows.Forms.ToolStripDropDownButton();
            this.addressBoxBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.mnuWeb.SuspendLayout();
            this.pnlTbarContainer.SuspendLayout();
            this.pageToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addressBoxBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // mnuWeb
            // 
            this.mnuWeb.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openInNewTabToolStripMenuItem,
            this.toolStripMenuItem1,
            this.backToolStripMenuItem,
            this.forwardToolStripMenuItem,
            this.reloadToolStripMenuItem,
            this.toolStripSeparator1,
            this.viewSourceToolStripMenuItem,
            this.copyLinkToolStripMenuItem,
            this.toolStripSeparator10,
            this.saveImageAsToolStripMenuItem,
            this.copyImageToolStripMenuItem,
            this.viewImageToolStripMenuItem,
            this.copyImageLocationToolStripMenuItem,
            this.toolStripSeparator3,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripMenuItem2,
            this.searchGoogleForToolStripMenuItem});
            this.mnuWeb.Name = "contextMenuStrip1";
            this.mnuWeb.Size = new System.Drawing.Size(188, 320);
            // 
            // openInNewTabToolStripMenuItem
            // 
            this.openInNewTabToolStripMenuItem.Image = global::weldaTix.Properties.Resources.tab_new;
            this.openInNewTabToolStripMenuItem.Name = "openInNewTabToolStripMenuItem";
            this.openInNewTabToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.openInNewTabToolStripMenuItem.Text = "Open in new tab";
            this.openInNewTabToolStripMenuItem.Click += new System.EventHandler(this.openInNewTabToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(184, 6);
            // 
            // backToolStripMenuItem
            // 
            this.backToolStripMenuItem.Image = global::weldaTix.Properties.Resources.prev;
            this.backToolStripMenuItem.Name = "backToolStripMenuItem";
            this.backToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left)));
            this.backToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.backToolStripMenuItem.Text = "Back";
            this.backToolStripMenuItem.Click += new System.EventHandler(this.backToolStripMenuItem_Click);
            // 
            // forwardToolStripMenuItem
            // 
            this.forwardToolStripMenuItem.Image = global::weldaTix.Properties.Resources.next;
            this.forwardToolStripMenuItem.Name = "forwardToolStripMenuItem";
            this.forwardToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right)));
            this.forwardToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.forwardToolStripMenuItem.Text = "Forward";
            this.forwardToolStripMenuItem.Click += new System.EventHandler(this.forwardToolStripMenuItem_Click);
            // 
            // reloadToolStripMenuItem
            // 
            this.reloadToolStripMenuItem.Image = global::weldaTix.Properties.Resources.refresh;
            this.reloadToolStripMenuItem.Name = "reloadToolStripMenuItem";
            this.reloadToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.reloadToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.reloadToolStripMenuItem.Text = "Reload";
            this.reloadToolStripMenuItem.Click += new System.EventHandler(this.reloadToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(184, 6);
            // 
            // viewSourceToolStripMenuItem
            // 
            this.viewSourceToolStripMenuItem.Name = "viewSourceToolStripMenuItem";
            this.viewSourceToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.viewSourceToolStripMenuItem.Text = "View Source";
            this.viewSourceToolStripMenuItem.Click += new System.EventHandler(this.viewSourceToolStripMenuItem_Click);
            // 
            // copyLinkToolStripMenuItem
            // 
            this.copyLinkToolStripMenuItem.Name = "copyLinkToolStripMenuItem";
            this.copyLinkToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.copyLinkToolStripMenuItem.Text = "Copy Link Location";
            this.copyLinkToolStripMenuItem.Click += new System.EventHandler(this.copyLinkToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(184, 6);
            // 
            // saveImageAsToolStripMenuItem
            // 
            this.saveImageAsToolStripMenuItem.Image = global::weldaTix.Properties.Resources.down;
            this.saveImageAsToolStripMenuItem.Name = "saveImageAsToolStripMenuItem";
            this.saveImageAsToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.saveImageAsToolStripMenuItem.Text = "Save Image as";
            this.saveImageAsToolStripMenuItem.Click += new System.EventHandler(this.saveImageAsToolStripMenuItem_Click);
            // 
            // copyImageToolStripMenuItem
            // 
            this.copyImageToolStripMenuItem.Name = "copyImageToolStripMenuItem";
            this.copyImageToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.copyImageToolStripMenuItem.Text = "Copy Image";
            this.copyImageToolStripMenuItem.Click += new System.EventHandler(this.copyImageToolStripMenuItem_Click);
            // 
            // viewImageToolStripMenuItem
            // 
            this.viewImageToolStripMenuItem.Image = global::weldaTix.Properties.Resources.theme;
            this.viewImageToolStripMenuItem.Name = "viewImageToolStripMenuItem";
            this.viewImageToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.viewImageToolStripMenuItem.Text = "View Image";
            this.viewImageToolStripMenuItem.Click += new System.EventHandler(this.viewImageToolStripMenuItem_Click);
            // 
            // copyImageLocationToolStripMenuItem
            // 
            this.copyImageLocationToolStripMenuItem.Name = "copyImageLocationToolStripMenuItem";
            this.copyImageLocationToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.copyImageLocationToolStripMenuItem.Text = "Copy Image Location";
            this.copyImageLocationToolStripMenuItem.Click += new System.EventHandler(this.copyImageLocationToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(184, 6);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
            // 
            // searchGoogleForToolStripMenuItem
            // 
            this.searchGoogleForToolStripMenuItem.Image = global::weldaTix.Properties.Resources.googleg_lodp;
            this.searchGoogleForToolStripMenuItem.Name = "searchGoogleForToolStripMenuItem";
            this.searchGoogleForToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.searchGoogleForToolStripMenuItem.Text = "Search Google for";
            this.searchGoogleForToolStripMenuItem.Click += new System.EventHandler(this.searchGoogleForToolStripMenuItem_Click);
            // 
            // pnlTbarContainer
            // 
            this.pnlTbarContainer.Controls.Add(this.pageToolStrip);
            this.pnlTbarContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTbarContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlTbarContainer.Name = "pnlTbarContainer";
            this.pnlTbarContainer.Size = new System.Drawing.Size(701, 25);
            this.pnlTbarContainer.TabIndex = 4;
            this.pnlTbarContainer.Resize += new System.EventHandler(this.pnlTbarContainer_Resize);
            // 
            // pageToolStrip
            // 
            this.pageToolStrip.AutoSize = false;
            this.pageToolStrip.CanOverflow = false;
            this.pageToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.pageToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.pageToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbTab,
            this.toolStripSeparator4,
            this.tsbBack,
            this.tsbFwd,
            this.tsbReload,
            this.tsbDownloads,
            this.toolStripSeparator2,
            this.tsbHome,
            this.toolStripSeparator5,
            this.tsbFav});
            this.pageToolStrip.Location = new System.Drawing.Point(0, 0);
            this.pageToolStrip.Name = "pageToolStrip";
            this.pageToolStrip.Size = new System.Drawing.Size(683, 25);
            this.pageToolStrip.Stretch = true;
            this.pageToolStrip.TabIndex = 1;
            // 
            // tsbTab
            // 
            this.tsbTab.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTab.Image = global::weldaTix.Properties.Resources.tab_new;
            this.tsbTab.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTab.Name = "tsbTab";
            this.tsbTab.Size = new System.Drawing.Size(23, 22);
            this.tsbTab.Text = "New Tab";
            this.tsbTab.ToolTipText = "New Tab (ctrl + N)";
            this.tsbTab.Click += new System.EventHandler(this.tsbTab_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbBack
            // 
            this.tsbBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsbBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbBack.Image = global::weldaTix.Properties.Resources.prev;
            this.tsbBack.Name = "tsbBack";
            this.tsbBack.Size = new System.Drawing.Size(23, 22);
            this.tsbBack.Text = "&Back";
            this.tsbBack.ToolTipText = "Back (ctrl + left arrow)";
            this.tsbBack.Click += new System.EventHandler(this.tsbBack_Click);
            // 
            // tsbFwd
            // 
            this.tsbFwd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsbFwd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFwd.Image = global::weldaTix.Properties.Resources.next;
            this.tsbFwd.Name = "tsbFwd";
            this.tsbFwd.Size = new System.Drawing.Size(23, 22);
            this.tsbFwd.Text = "&Forward";
            this.tsbFwd.ToolTipText = "Forward  (ctrl + right arrow)";
            this.tsbFwd.Click += new System.EventHandler(this.tsbFwd_Click);
            // 
            // tsbReload
            // 
            this.tsbReload.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsbReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbReload.Image = global::weldaTix.Properties.Resources.refresh;
            this.tsbReload.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsbReload.Name = "tsbReload";
            this.tsbReload.Size = new System.Drawing.Size(23, 22);
            this.tsbReload.Text = "&Refresh";
            this.tsbReload.ToolTipText = "Refresh (F5)";
            this.tsbReload.Click += new System.EventHandler(this.tsbReload_Click);
            // 
            // tsbDownloads
            // 
            this.tsbDownloads.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbDownloads.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsbDownloads.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDownloads.Image = global::weldaTix.Properties.Resources.down;
            this.tsbDownloads.Name = "tsbDownloads";
            this.tsbDownloads.Size = new System.Drawing.Size(29, 22);
            this.tsbDownloads.Text = "&Downloads";
            this.tsbDownloads.ToolTipText = "Downloads (ctrl + D)";
            this.tsbDownloads.DropDownOpening += new System.EventHandler(this.tsbDownloads_DropDownOpening);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbHome
            // 
            this.tsbHome.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbHome.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsbHome.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbHome.Image = global::weldaTix.Properties.Resources.home;
            this.tsbHome.Name = "tsbHome";
            this.tsbHome.Size = new System.Drawing.Size(23, 22);
            this.tsbHome.Text = "&Home";
            this.tsbHome.ToolTipText = "Home (F4)";
            this.tsbHome.Click += new System.EventHandler(this.tsbHome_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbFav
            // 
            this.tsbFav.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbFav.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFav.Image = global::weldaTix.Properties.Resources.Image4;
            this.tsbFav.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbFav.Name = "tsbFav";
            this.tsbFav.Size = new System.Drawing.Size(29, 22);
            this.tsbFav.Text = "Bookmarks";
            this.tsbFav.ToolTipText = "Bookmarks (ctrl + B)";
            this.tsbFav.DropDownOpening += new System.EventHandler(this.tsbFav_DropDownOpening);
            // 
            // BrowserForm
            // 
            this.ClientSize = new System.Drawing.Size(701, 325);
            this.Controls.Add(this.pnlTbarContainer);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BrowserForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Loading...";
            this.mnuWeb.ResumeLayout(false);
            this.pnlTbarContainer.ResumeLayout(false);
            this.pageToolStrip.ResumeLayout(false);
            this.pageToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addressBoxBindingSource)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Owns mnuWeb and addressBoxBindingSource for disposal.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Shared by every page right-click. Its item Tags are rewritten by DisplayWebMenu each
        /// time it opens, and WndProc hides it.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip mnuWeb;
        private System.Windows.Forms.ToolStripMenuItem backToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem forwardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem saveImageAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem openInNewTabToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyImageLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem copyLinkToolStripMenuItem;
        /// <summary>
        /// Hosts the toolbar and the address box, and is hidden while the page is in fullscreen.
        /// </summary>
        internal System.Windows.Forms.Panel pnlTbarContainer;
        /// <summary>
        /// Created in CreateBrowser, not in InitializeComponent. It is internal so other forms can
        /// reach the tab's browser.
        /// </summary>
        internal ChromiumWebBrowser webBrowser;
        /// <summary>
        /// Created in CreateBrowser and placed on pnlTbarContainer. OnAddressChange keeps its Url
        /// current.
        /// </summary>
        internal AddressBox urlBar;
        private System.Windows.Forms.ToolStrip pageToolStrip;
        private System.Windows.Forms.ToolStripButton tsbBack;
        private System.Windows.Forms.ToolStripButton tsbFwd;
        private System.Windows.Forms.ToolStripButton tsbReload;
        private System.Windows.Forms.ToolStripButton tsbHome;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbTab;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        /// <summary>
        /// Its drop-down items are rebuilt on each opening by tsbFav_DropDownOpening, and WndProc
        /// closes it.
        /// </summary>
        private System.Windows.Forms.ToolStripDropDownButton tsbFav;
        private System.Windows.Forms.BindingSource addressBoxBindingSource;
        /// <summary>
        /// Its drop-down is rebuilt from the main form's download list on each opening.
        /// </summary>
        private System.Windows.Forms.ToolStripDropDownButton tsbDownloads;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        /// <summary>
        /// Its Text is rewritten with the current selection each time the menu opens.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem searchGoogleForToolStripMenuItem;
    }
}
