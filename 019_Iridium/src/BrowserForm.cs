/*
 * Runs a tabbed web browser window in which each tab page holds one ChromiumWebBrowser, laid out
 * with MaterialSkin controls, plus a side list of media URLs captured from page requests.
 * AddBrowser creates a tab and passes its browser to HookWebBrowser, which registers the built-in
 * pages and wires title, download, request, popup, load and keyboard handlers. Those handlers fire
 * on CEF threads and reach the controls through the static DoInvoke, which needs Instance to have
 * been set in the constructor. Per-browser state such as loading flag, title, zoom and last mouse
 * button lives in each browser's bag. The bag's loading flag drives a spinner drawn by the tab
 * selector's paint hook and repainted by timer1.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using MaterialSkin;
using MaterialSkin.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Iridium
{
    public partial class BrowserForm : MaterialForm
    {
        /// <summary>
        /// The one form reference that DoInvoke marshals through; it is set before anything else in
        /// the constructor, and until then DoInvoke's null access is caught, so queued actions are
        /// silently dropped.
        /// </summary>
        public static BrowserForm Instance;
                
        /// <summary>
        /// Sets Instance, builds the designer controls, applies the shared MaterialSkin theme,
        /// installs the loading-spinner paint hook and subscribes to remote process creation; the
        /// first tab is only added later in BrowserForm_Load.
        /// </summary>
        public BrowserForm()
        {
            Instance = this;

            InitializeComponent();

            // MaterialSkinManager is a shared singleton, so the theme, color scheme and
            // FORM_PADDING set here apply to the manager as a whole, not only to this form.
            MaterialSkinManager materialSkinManager = MaterialSkinManager.Instance;
            materialSkinManager.AddFormToManage(this);
            materialSkinManager.FORM_PADDING = 0;

            materialSkinManager.Theme = MaterialSkinManager.Themes.DARK;
            // Configure color schema
            materialSkinManager.ColorScheme = new ColorScheme(
                Primary.BlueGrey900, Primary.BlueGrey900,
                Primary.BlueGrey300, Accent.DeepOrange100,
                TextShade.WHITE
            );

            // Captured once so the paint hook reuses the same image on every repaint; it is image
            // 0 of imageListTabs, the one entry loaded there.
            var rotImage = imageListTabs.Images[0];
            // Runs on each paint of the tab selector and, for every tab whose browser reports
            // loading, draws the spinner over the tab rectangle, rotated by that tab's
            // LoadingAnimIndex.
            materialTabSelector1._onPaint = (e) =>
            {
                               
                    // _tabRects holds the selector's tab rectangles and is rebuilt by
                    // UpdateTabRects, so index i here is assumed to match tab page i.
                    for (int i=0; i < materialTabSelector1._tabRects.Count; i++)
                {
                    if (this.tabs.TabCount >= i)
                    {
                        // Pages without controls are skipped; otherwise the first control is cast
                        // to ChromiumWebBrowser because AddBrowser adds the browser as the page's
                        // only control.
                        if (this.tabs.TabPages[i].Controls.Count>0)
                        {
                            var wb = (ChromiumWebBrowser)this.tabs.TabPages[i].Controls[0];
                            if (wb.bag.IsLoading)
                            {
                                var Frect = materialTabSelector1._tabRects[i];
                                {
                                    var gr = e.Graphics;
                                    // Moves the origin to 8 px right and 10 px down inside the
                                    // tab, so drawing at -8,-8 puts the image's point (8,8) on
                                    // that origin and the rotation spins around it rather than
                                    // around the image corner.
                                    gr.TranslateTransform(Frect.X + 8, Frect.Y + 10);
                                    gr.RotateTransform(wb.bag.LoadingAnimIndex);
                                    gr.DrawImage(rotImage, -8, -8);
                                    // Clears the translation and rotation so that later drawing on
                                    // the same Graphics, including other tabs, is not skewed.
                                    gr.ResetTransform();
                                    // Each paint advances the angle by 15 degrees, so 24 paints
                                    // make one full turn; at timer1's 20 ms interval that is
                                    // roughly half a second per turn when paints keep pace.
                                    wb.bag.LoadingAnimIndex += 15;
                                }
                            }
                        }
                    }
                }

            };

            // HostsWall.MustBlock is consulted by the resource and load-start handlers in
            // HookWebBrowser whenever the BlockHosts setting is on.
            HostsWall.DownloadMVPSHosts();

            // RemoteProcessCreated is static, so each constructed form adds another subscription;
            // the render-process handlers attached here have empty bodies.
            ChromiumWebBrowser.RemoteProcessCreated += (RemoteProcessCreatedEventArgs e) =>
            {
                e.RenderProcessHandler.OnRenderThreadCreated += (object s, CfrOnRenderThreadCreatedEventArgs e1) =>
                {
                };

                e.RenderProcessHandler.OnBrowserDestroyed += (object s, CfrOnBrowserDestroyedEventArgs e1) =>
                {
                };

                e.RenderProcessHandler.OnBrowserCreated += (object s, CfrOnBrowserCreatedEventArgs e1) =>
                {
                };
            };

        }

        /// <summary>
        /// Runs ac on the UI thread of Instance, through the synchronous Invoke when called from
        /// another thread and directly otherwise. Every exception, whether thrown by ac or by the
        /// invoke itself, is swallowed, so failures leave no trace. Because Invoke blocks, a caller
        /// can read a variable that ac assigned as soon as DoInvoke returns.
        /// </summary>
        public static void DoInvoke(Action ac)
        {
            try
            {
                if (Instance.InvokeRequired)
                    Instance.Invoke(new MethodInvoker(() => { try { ac(); }catch(Exception) { } }));
                else
                    ac();
            }catch(Exception) { }
        }

        /// <summary>
        /// Returns the selected tab's browser by casting the page's first control, or null when no
        /// tab is selected; most toolbar handlers call members on the result directly and so
        /// require a selected tab.
        /// </summary>
        public ChromiumWebBrowser ActiveWB()
        {
            if (tabs.SelectedTab != null)

                return (ChromiumWebBrowser)tabs.SelectedTab.Controls[0];

            else
                return null;
        }

        /// <summary>
        /// Wires one browser into the form. Built-in pages, event handlers and the initial home
        /// navigation are set up at once; the keyboard handler and onBrowserCreated wait for the
        /// BrowserCreated event, when the native browser host exists.
        /// </summary>
        public void HookWebBrowser(ChromiumWebBrowser wb, Action onBrowserCreated = null)
        {
            // Maps fixed internal addresses to the static in-memory WebResource pages declared
            // with the designer fields, so home, about, logo, license and privacy pages are served
            // without network access.
            wb.SetWebResource("http://webraptor/home", RaptorHome);
            wb.SetWebResource("http://webraptor/raptor", RaptorLogo);
            wb.SetWebResource("http://webraptor/privacy", RaptorPolicy);
            wb.SetWebResource("http://webraptor/chromiumfx", ChromiumFXLicense);
            wb.SetWebResource("http://webraptor/materialskin", MaterialSkinLicense);
            wb.SetWebResource("http://webraptor/about", RaptorAbout);

            // Keeps the full title in bag.CurrentTitle, which AddDownloadable and the favorites
            // entry read, while the tab caption gets a shortened copy.
            wb.DisplayHandler.OnTitleChange += (object s, CfxOnTitleChangeEventArgs e) =>
            {
                try
                {
                    LogCallback(s, e);

                    String tit = e.Title;
                    wb.bag.CurrentTitle = tit;

                    DoInvoke(() =>
                    {
                        // Caption example: a 35-character title keeps its first 20 characters and
                        // then gets three trailing spaces appended; a 12-character title is kept
                        // whole plus the spaces.
                        if (tit.Length > 20)
                            tit = tit.Substring(0, 20);
                        tit += "   ";
                        (wb.Parent as TabPage).Text = tit;


                    });

                    // Recomputes the selector's tab rectangles after the caption changes; the
                    // spinner painter and middle-click closing both read those rectangles.
                    this.materialTabSelector1.UpdateTabRects();
                    
                    this.materialTabSelector1.Invalidate();

                }
                catch(Exception) { }
               
            };

            // Counter captured by this browser's download handler, shared by all its downloads and
            // never reset, so numbered suffixes keep growing across files.
            int CntDownload = 0;

            wb.DownloadHandler.OnBeforeDownload += (object s, CfxOnBeforeDownloadEventArgs e) =>
            {
                var suggestName = "";
                var countString = "";

                // Loop trace: the first pass tries the plain name and advances the counter to 1
                // even with no clash; if "file.zip" exists the next pass tries "file(0).zip", then
                // "file(1).zip", until a name that does not exist is found. A later clash in the
                // same browser starts from the current counter value.
                while (suggestName == "" || File.Exists(suggestName))
                {
                    suggestName = Path.Combine(Properties.Settings.Default.DownloadPath,
                        Path.GetFileNameWithoutExtension(e.SuggestedName) + countString + Path.GetExtension(e.SuggestedName));
                    countString = String.Format("({0})", CntDownload++);
                }

                // suggestName already contains the download folder, and Path.Combine returns its
                // second argument when that is rooted, so with an absolute folder this passes
                // suggestName unchanged; false means the download proceeds without a save dialog.
                e.Callback.Continue(Path.Combine(Properties.Settings.Default.DownloadPath, suggestName), false);
            };

            // Shows progress as one drop-down button per download on topBar, keyed by the download
            // Id stored as the item's Name; the first valid update only creates the button, later
            // ones update its text and colour.
            wb.DownloadHandler.OnDownloadUpdated += (object s, CfxOnDownloadUpdatedEventArgs e) =>
            {
                // Updates that arrive before CEF has assigned a target path carry an empty
                // FullPath and are ignored.
                if (e.DownloadItem.FullPath != "") {
                    // Values are copied into locals so the UI-thread lambda works with plain
                    // values rather than the event's download item.
                    var fullpath = e.DownloadItem.FullPath;
                    var percent = e.DownloadItem.PercentComplete;
                    var id = e.DownloadItem.Id.ToString();
                    if (e.DownloadItem.IsValid)
                    {
                        DoInvoke(() =>
                        {
                            var item = topBar.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Name == id);
                            if (item == null)
                            {
                                // Tag keeps the full path; the Open, Show in folder and
                                // progress-text code read it back from there.
                                var dropBtn = new ToolStripDropDownButton(Path.GetFileName(fullpath)) { Name = id, Tag = fullpath};

                                dropBtn.DropDownItems.Add("Open").Click += (sender, args) =>
                                {
                                    DoInvoke(() =>
                                    {
                                        try
                                        {
                                            // Process.Start on a file path opens it with the
                                            // shell's associated application; any error is
                                            // reported in a message box naming the path.
                                            Process.Start(dropBtn.Tag.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message, "Problem Opening " + dropBtn.Tag);
                                        }
                                    });
                                };

                                dropBtn.DropDownItems.Add("Show in folder").Click += (sender, args) =>
                                {
                                    DoInvoke(() =>
                                    {
                                        try
                                        {
                                            Process.Start(Path.GetDirectoryName(dropBtn.Tag.ToString()));
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message, "Problem Opening");
                                        }
                                    });
                                };

                                // The drop-down item order is fixed as Open, Show in folder,
                                // Remove this button, because the progress update enables item 0,
                                // Open, only at 100 percent.
                                topBar.Items.Add(dropBtn);

                                dropBtn.DropDownItems.Add("Remove this button").Click += (sender, args) =>
                                {
                                    DoInvoke(() => topBar.Items.Remove(dropBtn));
                                };

                                dropBtn.MouseUp += (sender, args) =>
                                {
                                    // A middle click on the button removes it, the same as the
                                    // Remove this button entry.
                                    if (args.Button == MouseButtons.Middle)
                                        DoInvoke(() => topBar.Items.Remove(dropBtn));
                                };

                                dropBtn.Image = Properties.Resources.download_icon_16;
                                dropBtn.ImageScaling = ToolStripItemImageScaling.None;

                                return;
                            }

                            // Example: 42 percent shows "name 42%" in Tomato, 75 percent in Gold,
                            // and 100 percent in Chartreuse with Open enabled.
                            item.Text = String.Format("{0} {1}%", Path.GetFileName(item.Tag.ToString()), percent);
                            item.BackColor = percent < 100 ? (percent < 50 ? Color.Tomato : Color.Gold) : Color.Chartreuse;
                            ((ToolStripDropDownButton)item).DropDownItems[0].Enabled = percent == 100;
                        });
                    }
                }

            };

            // Consulted for every resource request of this browser: blocked hosts get a
            // CfxResourceHandler with callbacks disabled as the return value, while other requests
            // fall through to default loading and may be recorded as downloadable media.
            wb.RequestHandler.GetResourceHandler += (object s, CfxGetResourceHandlerEventArgs e) =>
            {
                if (Properties.Settings.Default.BlockHosts && HostsWall.MustBlock(e.Request.Url))
                {
                    e.SetReturnValue(new CfxResourceHandler() { CallbacksDisabled = true });
                     return;
                }

                // Plain substring tests on the whole URL, so an extension anywhere, including
                // inside a query string, counts as media; matches go to AddDownloadable together
                // with this browser.
                if (e.Request.Url.Contains(".mp4") ||
                    e.Request.Url.Contains(".ts")  || 
                    e.Request.Url.Contains(".flv") ||
                    e.Request.Url.Contains(".ogv") ||
                    e.Request.Url.Contains(".webm")||
                    e.Request.Url.Contains(".aac") ||
                    Utils.IsGoogle(e.Request.Url)||
                    Utils.IsMSN(e.Request.Url))
                    AddDownloadable(e.Request.Url, wb);


            };

            // Asks the user before handing a link with an external scheme to the operating system;
            // since DoInvoke waits for the dialog, allowExecution is set before being copied, and
            // if the dialog throws, the initial false stands.
            wb.RequestHandler.OnProtocolExecution += delegate (object s, CfxOnProtocolExecutionEventArgs e)
            {
                LogCallback(s, e);
                var protocolUrl = e.Url;
                var allowExecution = false;
                DoInvoke(() =>
                {
                    allowExecution = MessageBox.Show(this,
                        "Open this link with an external application?\n\n" + protocolUrl,
                        "External Protocol",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes;
                });
                e.AllowOsExecution = allowExecution;
            };
                        
            // Continue(false, null) answers every alert, confirm or prompt as cancelled, and the
            // true return value tells CEF the dialog was handled, so no dialog window is shown.
            wb.JsDialogHandler.OnJsDialog += delegate (object s, CfxOnJsDialogEventArgs e)
            {
                // block all dialogs for stabilty. it's very unstable for now.
                this.LogCallback("OnJsDialog");
                this.LogCallback(s, e);
                e.Callback.Continue(false, null);
                e.SetReturnValue(true);
                return;
            };
                      
            // The true return value cancels every popup window; the target URL is then routed by
            // hand: the version page goes to the current tab, middle click or Ctrl opens a
            // background tab, and anything else shows a small choice menu.
            wb.LifeSpanHandler.OnBeforePopup += delegate (object s, CfxOnBeforePopupEventArgs e)
            {
                e.SetReturnValue(true);
                e.NoJavascriptAccess = true; // for added security
                var url = e.TargetUrl;

                // most of the time, it's just the custom context menu maybe. open in the current browser
                if (e.TargetUrl == "chrome://version/")
                {
                    DoInvoke(() =>
                    {
                        ActiveWB().LoadUrl(url);
                    });
                    return;
                }

                // bag.LastMouseButton is recorded elsewhere for this browser; either condition
                // opens the URL in a new tab that does not take focus.
                if (wb.bag.LastMouseButton == MouseButtons.Middle || Utils.IsControlPressed())
                {
                    DoInvoke(() =>
                    {
                        AddBrowser(false).LoadUrl(url);
                    });
                }
                else
                {
                    // The menu is built on the calling thread and shown at the cursor through
                    // DoInvoke; "Cancel" has no click handler, so choosing it only closes the
                    // menu.
                    var menu = new ContextMenuStrip();
                    var it = new ToolStripMenuItem("Open in new Tab");
                    it.Click += (sender, args) =>
                    {
                        DoInvoke(() =>
                        {
                            AddBrowser(false).LoadUrl(url);
                        });
                    };
                    menu.Items.Add(it);

                    it = new ToolStripMenuItem("Open here");
                    it.Click += (sender, args) =>
                    {
                        DoInvoke(() => ActiveWB().LoadUrl(url));
                    };
                    menu.Items.Add(it);

                    it = new ToolStripMenuItem("Cancel");
                    menu.Items.Add(it);

                    DoInvoke(() => menu.Show(Control.MousePosition.X, Control.MousePosition.Y));
                }                
                return;
            };

            // The true return value stops CEF's own handling, and the URL opens in a new tab that
            // does not take focus.
            wb.RequestHandler.OnOpenUrlfromTab += (sender, args) =>
            {
                args.SetReturnValue(true);
                var url = args.TargetUrl;
                DoInvoke(() =>
                {
                    AddBrowser(false).LoadUrl(url);
                });
            };

            wb.RequestHandler.OnBeforeBrowse += (sender, args) =>
            {
                Console.WriteLine(args);
            };

            // When the main frame's URL is on the block list, a page naming that URL is registered
            // under an internal address, replacing any earlier blocked page of this browser, the
            // load is stopped and the frame navigates there. This does not loop as long as
            // MustBlock does not match the internal address.
            wb.LoadHandler.OnLoadStart += delegate (object s, CfxOnLoadStartEventArgs e)
            {
                if (Properties.Settings.Default.BlockHosts && HostsWall.MustBlock(e.Browser.MainFrame.Url))
                {
                    var br = e.Browser;
                    var st = e.Browser.MainFrame.Url;
                    DoInvoke(() =>
                    {
                        var html = "<h4 style='font-family: arial, verdana, sans-serif;'>Probable Ads/Intrusive/Malicious page blocked:<br/>"
                            + st + "</h3>";

                        wb.SetWebResource("http://webraptor/blocked.html", new WebResource(html));
                        br.StopLoad();
                        br.MainFrame.LoadUrl("http://webraptor/blocked.html");
                    });
                }
            };

            // bag.IsLoading is the flag read by the spinner painter and by timer1; when loading
            // ends on the active tab, its URL is copied into the address bar and selected, except
            // for that one data URL.
            wb.LoadHandler.OnLoadingStateChange += delegate (object s, CfxOnLoadingStateChangeEventArgs e)
            {
                wb.bag.IsLoading = e.IsLoading;
                DoInvoke(() =>
                {
                    if (!wb.bag.IsLoading && wb == this.ActiveWB())
                        if (wb.Url.ToString() != "data:text/html,chromewebdata")
                        {
                            this.UrlTextBox.Text = wb.Url.ToString();
                            this.UrlTextBox.SelectAll();
                        }

                });
            };

            // Requested right after hooking, before BrowserCreated may have fired; a caller's own
            // LoadUrl on the returned browser replaces this navigation.
            wb.LoadUrl("http://webraptor/home");

            wb.ContextMenuHandler.OnBeforeContextMenu += (object sender, CfxOnBeforeContextMenuEventArgs args) =>
            {

            };

            // Starts hidden; btnFindInPage_Click toggles it per browser.
            wb.FindToolbar.Visible = false;

            wb.OnV8ContextCreated += (object s, CfrOnContextCreatedEventArgs e) =>
            {

            };


            // Runs once the native browser exists: attaches the keyboard shortcut check and then
            // the caller's callback, which AddBrowser uses for zoom, selection and focus.
            wb.BrowserCreated += (object sender, BrowserCreatedEventArgs a) =>
            {
                // Polls the keyboard each time CEF asks for a keyboard handler. GetAsyncKeyState
                // returning -32767, bits 0x8001, means the key is down and was pressed since the
                // previous query, and ModifierKeys must be exactly Control, so Ctrl+Shift+T does
                // not match.
                wb.BrowserHost.Client.GetKeyboardHandler += (object s, CfxGetKeyboardHandlerEventArgs args) =>
                {
                    var nKey = GetAsyncKeyState((int)'N');
                    if (ModifierKeys == Keys.Control && nKey == -32767)
                    {
                        // Ctrl+N starts another process of the program rather than opening a tab.
                        RunNewInstance();
                    }


                    var tKey = GetAsyncKeyState((int)'T');
                    if (ModifierKeys == Keys.Control && tKey == -32767)
                    {
                        // Ctrl+T behaves like the new-tab toolbar button, opening a focused tab.
                        DoInvoke(()=> { btnAddTab_Click(null, null); });
                        
                    }

                    var f4Key = GetAsyncKeyState((int)Keys.F4);
                    if (ModifierKeys == Keys.Control && f4Key == -32767)
                    {
                        DoInvoke(() =>
                        {
                            
                            // Ctrl+F4 closes the selected tab; the helper thread marshals back,
                            // and the 10 ms sleep and the close both run on the UI thread, doing
                            // nothing when no tab is selected.
                            new Thread(()=>
                            {
                                DoInvoke(() =>
                                {
                                    Thread.Sleep(10);

                                    var currentIndex = tabs.SelectedIndex;

                                    if (currentIndex > -1)
                                    {
                                        CloseTab(currentIndex);
                                    }
                                });


                            }).Start();

                        });
                    }
                };

                if (onBrowserCreated != null)
                    onBrowserCreated();
            };
        }

        /// <summary>
        /// Win32 call that returns a short whose high bit is set while the key is held.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// Starts another copy of the program by the current AppDomain's FriendlyName, with no
        /// arguments.
        /// </summary>
        void RunNewInstance()
        {
            
            Process instance = new Process();
            instance.StartInfo.FileName = AppDomain.CurrentDomain.FriendlyName;
            instance.Start();
        }


        /// <summary>
        /// Called from the resource handler on a CEF thread, so it re-enters itself on the UI
        /// thread through DoInvoke before touching the list.
        /// </summary>
        public void AddDownloadable(string url, ChromiumWebBrowser wb)
        {
            if (InvokeRequired)
            {

                try { DoInvoke(() => AddDownloadable(url, wb)); }catch(Exception) { }
                return;
            }

            if (this.listView1 == null) return;

            // Downloaditem.CreateOrUpdateDownloadItem keys the entry on the URL and labels it with
            // the tab's current title; a null result means no new label is needed.
            var item = Downloaditem.CreateOrUpdateDownloadItem(url, wb.bag.CurrentTitle, this.listView1);
            if (item != null)
            {
                // When the title is still about:blank, a background thread polls it every 5 ms for
                // at most 1000 rounds, about five seconds, then writes whatever title it has by
                // then into the item.
                if (wb.bag.CurrentTitle == "about:blank")
                {
                    new Thread(() =>
                    {
                        int cnt = 0;
                        while (wb.bag.CurrentTitle == "about:blank" && cnt<1000)
                        {
                            cnt++;
                            Thread.Sleep(5);
                        }
                        DoInvoke(() =>
                        {
                            item.Text = wb.bag.CurrentTitle;
                        });
                    }).Start();
                }
            }
        }

        /// <summary>
        /// Every selected list item is cast to Downloaditem, so the list is expected to hold only
        /// Downloaditem entries.
        /// </summary>
        public void PreviewSelected()
        {
            foreach (var i in listView1.SelectedItems)
            {
                (i as Downloaditem).Preview();
            }
        }

        /// <summary>
        /// Example: an absolute URL whose path is /media/clip.mp4 yields clip.mp4; the query is
        /// excluded because AbsolutePath omits it, a path ending in a slash yields an empty string,
        /// and a relative or malformed URL makes the Uri constructor throw.
        /// </summary>
        public static string GetFileNameFromUrl(string url)
        {
            var uri = new Uri(url);
            return Path.GetFileName(uri.AbsolutePath);
        }

        /// <summary>
        /// Finds the first list item whose Name equals the URL, or null.
        /// </summary>
        public ListViewItem FindVideoListItem(string url)
        {
            return listView1.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Name == url);
        }

        /// <summary>
        /// Runs action only when an item was found, and returns the item either way.
        /// </summary>
        public ListViewItem FindVideoListItem(string url, Action<ListViewItem> action)
        {
            var item = FindVideoListItem(url);
            if (item != null && action != null)
                action.Invoke(item);
            return item;
        }

        private void LoadUrlButton_Click(object sender, EventArgs e)
        {
            this.ActiveWB().Browser.Reload();
        }

        private void LogCallback(params object[] parameters)
        {
            // get caller's name via reflection
            var caller = new StackFrame(1, false).GetMethod();

            // a string builder for composing the log line
            var output = new StringBuilder();

            // let's display the callback name
            output.Append("Callback: ");
            output.Append(caller.Name);
            output.Append("(");

            // get parameter names via reflection
            var names = caller.GetParameters();

            // for each parameter, display its name and values
            for (int i = 0; i <= names.Length - 1; i++)
            {
                output.Append(names[i].Name);

                if (parameters.Length > i)
                {
                    output.Append(" = {");

                    if (parameters[i] != null)
                    {
                        output.Append(parameters[i].ToString());
                    }
                    else
                    {
                        output.Append("null");
                    }

                    output.Append("}");
                }

                if (i < names.Length - 1)
                    output.Append(", ");
            }
            output.Append(")");
        }

        /// <summary>
        /// Opens the active browser's developer tools in a separate visible top-level window, 800
        /// by 600 at screen position 200,200, with no parent and a new CfxClient that has no
        /// handlers.
        /// </summary>
        private void ShowDevToolsButton_Click(object sender, EventArgs e)
        {
            // show devtools of this browser
            var f = new CfxWindowInfo();
            f.Style = WindowStyle.WS_OVERLAPPEDWINDOW | WindowStyle.WS_CLIPCHILDREN |
                WindowStyle.WS_CLIPSIBLINGS | WindowStyle.WS_VISIBLE;
            f.ParentWindow = IntPtr.Zero;
            f.WindowName = "Dev Tools";
            f.X = 200;
            f.Y = 200;
            f.Width = 800;
            f.Height = 600;

            this.ActiveWB().BrowserHost.ShowDevTools(f, new CfxClient(), new CfxBrowserSettings(), null);
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            this.ActiveWB().GoBack();
        }

        private void FwdButton_Click(object sender, EventArgs e)
        {
            this.ActiveWB().GoForward();
        }

        private void LoadGoogleButton_Click(object sender, EventArgs e)
        {

            this.ActiveWB().LoadUrl("google.com");
        }
               
        private void printButton_Click(object sender, EventArgs e)
        {
            // start printing
            this.ActiveWB().BrowserHost.Print();
        }

        /// <summary>
        /// Checks for a selected tab before stopping the load.
        /// </summary>
        private void stopbtn_Click(object sender, EventArgs e)
        {
            if (ActiveWB() != null)
                ActiveWB().Browser.StopLoad();
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {

        }

        private void toolStripPreview_Click(object sender, EventArgs e)
        {
            PreviewSelected();
        }

        /// <summary>
        /// false selects the normal download; btnDownloadAudio_Click passes true for the audio-only
        /// variant.
        /// </summary>
        private void toolStripDownload_Click(object sender, EventArgs e)
        {
            foreach (var i in listView1.SelectedItems)
            {
                (i as Downloaditem).Download(false);
            }
        }

        private void listView1_Click(object sender, EventArgs e)
        {

        }

        private void clearToolStripClear_Click(object sender, EventArgs e)
        {
            listView1.Items.Clear();
        }

        /// <summary>
        /// A double-click previews the selected items, the same as the Preview menu entry.
        /// </summary>
        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            toolStripPreview_Click(sender, e);
        }

        /// <summary>
        /// Only the first selected item's VideoUrlBase is copied, which is the address the Edit URL
        /// box writes to.
        /// </summary>
        private void copyURLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                Clipboard.SetText((listView1.SelectedItems[0] as Downloaditem).VideoUrlBase);
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            this.ActiveWB().LoadUrl("youtube.com");
        }

        /// <summary>
        /// Restores the saved window bounds, double-buffers the media list, then opens the first,
        /// focused tab; no browser exists before this point.
        /// </summary>
        private void BrowserForm_Load(object sender, EventArgs ev)
        {

            this.LoadWindowPos();

            Utils.DoubleBuffer(this.listView1);

            listView1.FullRowSelect = true;

            this.AddBrowser(true);

        }

        /// <summary>
        /// Applies the saved bounds only if they overlap some screen's working area, so a window
        /// saved on a monitor that is now gone opens at the default position.
        /// </summary>
        void LoadWindowPos()
        {
            // Checking if window appears in any screen
            if (Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(Properties.Settings.Default.WindowPosition)))
            {
                this.StartPosition = FormStartPosition.Manual;
                this.DesktopBounds = Properties.Settings.Default.WindowPosition;
                this.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Saves only when both width and height differ from the virtual screen; with a 1920 by
        /// 1080 virtual screen, a 1920 by 1040 window has equal width and is not saved.
        /// </summary>
        void SaveWindowsPos()
        {
            if (SystemInformation.VirtualScreen.Width != DesktopBounds.Width &&
                SystemInformation.VirtualScreen.Height != DesktopBounds.Height)
            {
                Properties.Settings.Default.WindowPosition = this.DesktopBounds;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Inserts a tab right after the selected one, or at the end when none is active, and
        /// returns its browser at once, before the native browser exists. Example: with three tabs
        /// and index 1 selected, the new tab goes to index 2. Zoom reset, optional selection and
        /// address-bar focus run later in the BrowserCreated callback.
        /// </summary>
        public ChromiumWebBrowser AddBrowser(bool setFocus)
        {
            var page = new TabPage("");
            // Uses imageListTabs' single image as the page icon.
            page.ImageIndex = 0;

            
            int idx = this.ActiveWB() == null ? tabs.TabCount : tabs.SelectedIndex + 1;

            tabs.TabPages.Insert(idx, page);
            materialTabSelector1.Refresh();
            var brow = new ChromiumWebBrowser(true);
            
            page.Controls.Add(brow);
            brow.Dock = DockStyle.Fill;
            
            this.HookWebBrowser(brow, () =>
            {
                DoInvoke(() =>
                {
                    try
                    {
                        
                        // CEF zoom level 0 is the default 100 percent scale.
                        brow.BrowserHost.ZoomLevel = 0;
                        if (setFocus)
                            tabs.SelectedIndex = idx;

                        // The short delay lets the tab switch finish before the address bar takes
                        // focus.
                        new Task(() =>
                        {
                            System.Threading.Thread.Sleep(100);
                            DoInvoke(() =>
                            {
                                this.UrlTextBox.Focus();
                            });
                        }).Start();
                    }
                    catch (Exception) { }
                });
            });

            return brow;
        }

        private void btnAddTab_Click(object sender, EventArgs e)
        {
            AddBrowser(true);
        }

        /// <summary>
        /// Keeps the address bar in step with the newly selected tab, clearing it when no tab is
        /// active.
        /// </summary>
        private void tabs_Selected(object sender, TabControlEventArgs e)
        {

            DoInvoke(() =>
            {
                if (ActiveWB() != null && ActiveWB().Url.ToString() != "")
                {
                    UrlTextBox.Text = ActiveWB().Url.AbsoluteUri;
                }
                else
                {
                    UrlTextBox.Text = "";
                }
            });
        }
        
        /// <summary>
        /// Edits the URL of the first selected row in place. The text box is placed over the third
        /// column, its left edge the first two column widths minus 1 from the row's left: with
        /// widths 200 and the default 60 that is 259 px in. Its width is clipped to what remains of
        /// the list, and Tag keeps the original text for Escape.
        /// </summary>
        private void EditUrlMenuItem_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                txtEdit.Parent = listView1;

                var rect = listView1.SelectedItems[0].Bounds;
                var width = listView1.Columns[0].Width + listView1.Columns[1].Width - 1;

                txtEdit.AutoSize = false;
                txtEdit.Bounds = new Rectangle(rect.Left + width, rect.Top, Math.Min(listView1.Columns[2].Width, listView1.Width - width) - 1, rect.Height);
                txtEdit.Text = listView1.SelectedItems[0].SubItems[2].Text;
                txtEdit.SelectAll();
                txtEdit.Visible = true;
                txtEdit.Focus();
                txtEdit.Tag = txtEdit.Text;
            }
        }

        private void txtEdit_Leave(object sender, EventArgs e)
        {
            txtEditSetUrl();
        }

        /// <summary>
        /// Commits the edit to both the visible URL column and the item's VideoUrlBase, then hides
        /// the box.
        /// </summary>
        void txtEditSetUrl()
        {
            if (listView1.SelectedItems.Count > 0)
            {
                var item = listView1.SelectedItems[0] as Downloaditem;
                listView1.SelectedItems[0].SubItems[2].Text = txtEdit.Text;
                item.VideoUrlBase = txtEdit.Text;
                txtEdit.Visible = false;
            }
        }

        /// <summary>
        /// Hiding the focused box moves focus away, which fires txtEdit_Leave; so Enter commits the
        /// typed text, while Escape first restores the original text and the commit then writes it
        /// back unchanged.
        /// </summary>
        private void txtEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                txtEdit.Text = (string)txtEdit.Tag;
                txtEdit.Visible = false;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Return)
            {
                txtEdit.Visible = false;
                e.Handled = true;
            }
        }

        private void deleteSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (var i in listView1.SelectedItems)
            {
                listView1.Items.Remove(i as ListViewItem);
            }
        }

        /// <summary>
        /// Opens FrmWorkbench without blocking, for the active browser; its toolbar button is
        /// hidden in the designer.
        /// </summary>
        public void CreateWorkbenchForm()
        {
            var frm = new FrmWorkbench(this.ActiveWB());
            frm.Show();
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            CreateWorkbenchForm();
        }

        /// <summary>
        /// Rows whose top is within 10 px of the list's top use default drawing; other rows draw
        /// the icon from imageListDownloadItems at the item's ImageIndex and the text 120 px to the
        /// right.
        /// </summary>
        private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            var r = e.Bounds;

            if (r.Top < 10)
            {
                e.DrawDefault = true;
                return;
            }

            imageListDownloadItems.Draw(e.Graphics, r.Location, e.Item.ImageIndex);

            e.Graphics.DrawString(e.Item.Text, listView1.Font, Brushes.Black,
                new PointF(r.X + 120, r.Y));
        }

      

        /// <summary>
        /// A hit counts when the press falls inside the square, sized like imageListTabs' images,
        /// that starts 7 px into the tab, or anywhere on the tab while the middle button is held,
        /// as read from the static MouseButtons state.
        /// </summary>
        private void tabs_MouseDown(object sender, MouseEventArgs e)
        {

            for (int i = 0; i < tabs.TabPages.Count; i++)
            {
                Rectangle r = tabs.GetTabRect(i);
                Rectangle closeButton = new Rectangle(r.Left + 7, r.Top, imageListTabs.ImageSize.Width, imageListTabs.ImageSize.Height);
                if (closeButton.Contains(e.Location) || (MouseButtons == MouseButtons.Middle && r.Contains(e.Location)))
                {
                    CloseTab(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Selects a neighbour before removing: the next tab when one exists, otherwise the
        /// previous. Example: closing the last of three tabs selects index 1; closing index 0
        /// selects index 1, which shifts to 0 after removal. The browser is disposed before its
        /// page is removed, and closing the only tab opens a fresh one, so at least one tab
        /// remains.
        /// </summary>
        void CloseTab(int i)
        {
            
            if (i < tabs.TabCount - 1)
                tabs.SelectTab(i + 1);
            else if (i>0)
                tabs.SelectTab(i - 1);

            tabs.TabPages[i].Controls[0].Dispose();
            tabs.TabPages.RemoveAt(i);

            if (tabs.TabCount == 0)
            {
                AddBrowser(true);
            }
        }

        private void tabs_DrawItem(object sender, DrawItemEventArgs e)
        {
        }

        /// <summary>
        /// Middle-click on the MaterialSkin selector closes the first tab whose rectangle contains
        /// the pointer.
        /// </summary>
        private void materialTabSelector1_MouseUp(object sender, MouseEventArgs e)
        {
           
            if (e.Button == MouseButtons.Middle)
            {
                DoInvoke(() =>
                {
                    for (int i = 0; i < materialTabSelector1._tabRects.Count; i++)
                    {
                        if (materialTabSelector1._tabRects[i].Contains(new Point(e.X, e.Y)))
                        {
                            CloseTab(i);
                            break;
                        }
                    }
                });
                

            }
        }

        /// <summary>
        /// Set while any tab is loading so that one more repaint happens after loading stops,
        /// erasing the spinner's last frame.
        /// </summary>
        bool oneMoreRepaint = false;
        /// <summary>
        /// Runs every 20 ms and casts each page's first control to the browser. It invalidates and
        /// stops at the first loading tab; once none is loading, the pending flag triggers one
        /// final repaint.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            foreach (TabPage t in tabs.TabPages)
            {
                if (((ChromiumWebBrowser)t.Controls[0]).bag.IsLoading)
                {
                    oneMoreRepaint = true;

                    materialTabSelector1.Invalidate();

                    return;
                }

                if (oneMoreRepaint)
                {
                    oneMoreRepaint = false;
                    materialTabSelector1.Invalidate();
                }
            }
        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            var frm = new FrmSettings();
            frm.ShowDialog();
        }

        /// <summary>
        /// The timer is stopped before the tabs are torn down, and the window bounds are saved for
        /// LoadWindowPos.
        /// </summary>
        private void BrowserForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.timer1.Enabled = false;
            SaveWindowsPos();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            AddBrowser(true).LoadUrl("http://webraptor/about");
        }

        /// <summary>
        /// Process.Start on a folder path opens it in the shell.
        /// </summary>
        private void btnDownloads_Click(object sender, EventArgs e)
        {
            Process.Start(Properties.Settings.Default.DownloadPath);
        }

        /// <summary>
        /// Toggles this browser's find toolbar and, when it becomes visible, focuses its first
        /// child control.
        /// </summary>
        private void btnFindInPage_Click(object sender, EventArgs e)
        {
            ActiveWB().FindToolbar.Visible = !ActiveWB().FindToolbar.Visible;
            if (ActiveWB().FindToolbar.Visible)
                ActiveWB().FindToolbar.Controls[0].Focus();
        }

        /// <summary>
        /// bag.zoom is the per-tab level applied to CEF, where each step scales by 1.2, so two
        /// clicks give level 2, about 144 percent.
        /// </summary>
        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            ActiveWB().bag.zoom++;
            ActiveWB().BrowserHost.ZoomLevel = ActiveWB().bag.zoom;
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            ActiveWB().bag.zoom--;
            ActiveWB().BrowserHost.ZoomLevel = ActiveWB().bag.zoom;

        }

        private void btnDownloadAudio_Click(object sender, EventArgs e)
        {
            foreach (var i in listView1.SelectedItems)
            {
                (i as Downloaditem).Download(true);
            }
        }

        /// <summary>
        /// Enter loads text that looks like a URL as typed and sends anything else to a web search
        /// with the text escaped, for example "cats dogs" as cats%20dogs; marking the key handled
        /// and suppressed keeps it out of the text box.
        /// </summary>
        private void UrlTextBox_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (IsUrl(UrlTextBox.Text))
                {
                    ActiveWB().LoadUrl(UrlTextBox.Text);
                }
                else
                {
                    ActiveWB().LoadUrl("https://www.google.com?q=" + Uri.EscapeDataString(UrlTextBox.Text));
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// True when the text contains "://" or has a letter or digit on each side of a dot:
        /// "example.com" and "v1.2" match, "hello world" does not.
        /// </summary>
        bool IsUrl(string st)
        {
            if (st.Contains("://")) return true;
            var rx = new Regex("[a-z,A-Z,0-9]\\.[a-z,A-Z,0-9]");
            return rx.Match(st).Success;
        }

        private void btnFavs_Click(object sender, EventArgs e)
        {
            FrmFavs.OpenUp();
        }

        /// <summary>
        /// Sets the cancelled flag on each selected Downloaditem.
        /// </summary>
        private void btnCancelDownload_Click(object sender, EventArgs e)
        {
            foreach (var i in listView1.SelectedItems)
            {
                (i as Downloaditem).cancelled = true;
            }
        }

        /// <summary>
        /// Saves the open favorites window's state before adding, so Populate afterwards shows the
        /// new entry. An entry is "title, separator, URL, space", and the duplicate test looks for
        /// the URL followed by a space: a page ending /page is not mistaken for a stored /page2.
        /// </summary>
        private void btnAddToFavs_Click(object sender, EventArgs e)
        {
            FrmFavs.Instance?.SaveFavs();
            
            if (!Properties.Settings.Default.Favs.Cast<string>().Any(fav => fav.Contains(ActiveWB().Url + " ")))

                Properties.Settings.Default.Favs.Add(ActiveWB().bag.CurrentTitle + FrmFavs.sepUrl.ToString() + ActiveWB().Url + " ");

            FrmFavs.Instance?.Populate();

        }

        private void BrowserForm_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void menuTabs_Opening(object sender, CancelEventArgs e)
        {
        }
        
        /// <summary>
        /// Same path as Ctrl+F4, closing the selected tab through CloseTab.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseTab(tabs.SelectedIndex);
        }
    }
}
