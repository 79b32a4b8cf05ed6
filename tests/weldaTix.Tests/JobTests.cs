using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Chromium;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace weldaTix.Tests
{
    /// <summary>The main window running on its own UI thread, as Program.Main starts it.</summary>
    public sealed class MainWindow : IDisposable
    {
        public readonly MainForm Form;
        public readonly List<string> StartAddresses, StartTitles;
        private readonly Thread m_Thread;

        public MainWindow()
        {
            RuleTests.CreateCoreFolder();
            Settings.WriteValue("LastKnownVersion", null);
            Settings.WriteValue("Theme", "Blue");
            // The skin test changes the frame, and so the saved window size: each run starts from the default size.
            foreach (string key in new[] { "Width", "Height", "X", "Y" }) Settings.WriteValue(key, null);
            if (Program.WhiteList.Count == 0) Program.WhiteList.AddRange(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Core", "Resources", "ib_pbl.dat")));
            var ready = new ManualResetEvent(false);
            MainForm form = null;
            m_Thread = new Thread(() =>
            {
                Program.MainForm = form = new MainForm();
                form.Shown += (s, e) => ready.Set();
                Application.Run(form);
            });
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            Assert.True(ready.WaitOne(30000));
            Form = form;
            Ui(() => Application.DoEvents());
            StartAddresses = Tabs().Select(t => Ui(() => t.urlBar.Url)).ToList();
            StartTitles = Tabs().Select(t => Ui(() => t.Text)).ToList();
        }

        public T Ui<T>(Func<T> f) { return (T)Form.Invoke(f); }
        public void Ui(Action a) { Form.Invoke(a); }
        public DockPanel Dock { get { return (DockPanel)typeof(MainForm).GetField("dockPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Form); } }
        public List<BrowserForm> Tabs() { return Ui(() => Dock.Contents.OfType<BrowserForm>().ToList()); }

        public void Dispose()
        {
            Ui(() => Form.Close());
            m_Thread.Join(10000);
        }
    }

    public class JobTests : IClassFixture<MainWindow>
    {
        private readonly MainWindow w;
        public JobTests(MainWindow window) { w = window; }

        private static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
        private static void Handler(object o, string name) { o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty }); }

        private string Source(BrowserForm tab)
        {
            string text = null;
            var visitor = new CfxStringVisitor();
            visitor.Visit += (s, e) => text = e.String;
            w.Ui(() => tab.webBrowser.Browser.MainFrame.GetSource(visitor));
            w.Ui(() => Application.DoEvents());
            return text;
        }

        /// <summary>Lets the browsers finish what they were asked to load.</summary>
        private void Settle()
        {
            for (int i = 0; i < 100; i++)
            {
                w.Ui(() => Application.DoEvents());
                if (!w.Tabs().Any(t => w.Ui(() => t.webBrowser.IsLoading))) return;
                Thread.Sleep(50);
            }
        }

        /// <summary>Types the address into the tab's address box and presses Enter.</summary>
        private void Navigate(BrowserForm tab, string url)
        {
            w.Ui(() => tab.urlBar.Url = url);
            w.Ui(() => typeof(DorraRel.Controls.AddressBox).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(KeyEventArgs) }, null).Invoke(tab.urlBar, new object[] { null, new KeyEventArgs(Keys.Enter) }));
            Settle();
        }

        [Fact]
        public void NavigateBackForwardAndHome()
        {
            var tab = Open("iptb://blank");
            Navigate(tab, "127.0.0.1:9/one");
            Navigate(tab, "http://127.0.0.1:9/two");
            Assert.Equal("http://127.0.0.1:9/two", w.Ui(() => tab.webBrowser.Url.ToString()));
            w.Ui(() => Handler(tab, "tsbBack_Click"));
            Settle();
            Assert.Equal("http://127.0.0.1:9/one", w.Ui(() => tab.urlBar.Url));
            w.Ui(() => Handler(tab, "tsbFwd_Click"));
            w.Ui(() => Handler(tab, "tsbReload_Click"));
            Settle();
            Assert.Equal("http://127.0.0.1:9/two", w.Ui(() => tab.webBrowser.Url.ToString()));
            Assert.Contains("http://127.0.0.1:9/one", Settings.LoadKeys("History").Select(k => Settings.StringValue("History", k, "")));

            // The proxy is chosen for the address being opened: the white list (local addresses) bypasses it. The
            // preference is global, so it is read right after the program set it for this tab's navigation.
            var modes = new Dictionary<string, string>();
            w.Ui(() => tab.webBrowser.RequestHandler.OnBeforeBrowse += (s, e) => modes[e.Request.Url] = ProxyMode());
            Config.Location = 8;
            w.Ui(() => tab.UpdateProxy(VpnMode.BSEC, "proxy.test:443", "", ""));   // reloads the page
            Settle();
            Navigate(tab, "http://site.example/");
            Navigate(tab, "http://127.0.0.1:9/one");
            for (int i = 0; i < 100 && w.Ui(() => modes.Count) < 3; i++) { w.Ui(() => Application.DoEvents()); Thread.Sleep(50); }
            var chosen = w.Ui(() => new Dictionary<string, string>(modes));
            Assert.Equal("fixed_servers", chosen["http://site.example/"]);
            Assert.Equal("system", chosen["http://127.0.0.1:9/one"]);

            // Tabs opened from the Help menu get the location's proxy too.
            Assert.True(Program.Servers.TryParse("{\"uk\":{\"servers\":[{\"host\":\"uk1.test\",\"port\":443}]}}"));
            Program.InitVPN();
            foreach (string item in new[] { "fAQToolStripMenuItem_Click", "changeLogToolStripMenuItem_Click" })
            {
                w.Ui(() => Handler(w.Form, item));
                Settle();
                var page = w.Tabs().Last();
                w.Ui(() => page.webBrowser.RequestHandler.OnBeforeBrowse += (s, e) => modes[e.Request.Url] = ProxyMode());
                Navigate(page, "http://site.example/" + item);
                for (int i = 0; i < 100 && !w.Ui(() => modes.ContainsKey("http://site.example/" + item)); i++) { w.Ui(() => Application.DoEvents()); Thread.Sleep(50); }
                Assert.Equal("fixed_servers", w.Ui(() => modes["http://site.example/" + item]));
            }
            Config.Location = 10;
            Program.InitVPN();
        }

        /// <summary>The "mode" of the proxy preference the program last set on the global request context.</summary>
        private static string ProxyMode()
        {
            const BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
            var preferences = (Dictionary<string, CfxValue>)typeof(CfxRequestContext).GetField("preferences", f).GetValue(CfxRequestContext.GetGlobalContext());
            object dictionary = typeof(CfxValue).GetField("dictionary", f).GetValue(preferences["proxy"]);
            return ((Dictionary<string, string>)typeof(CfxDictionaryValue).GetField("values", f).GetValue(dictionary))["mode"];
        }

        private BrowserForm Open(string url)
        {
            w.Ui(() => w.Form.OpenBrowserTab(url));
            Settle();
            return w.Tabs().Last();
        }

        [Fact]
        public void StartOpensHomeAndChangeLogTabsWithDownloadsPanel()
        {
            string[] args = Environment.GetCommandLineArgs();        // the test host passes arguments of its own
            Assert.Contains(args.Length > 1 ? args[1].Split('|')[0] : Macros.HomePage, w.StartAddresses[0]);
            Assert.StartsWith("Change Log v", w.StartTitles[1]);
            Assert.NotNull(w.Ui(() => w.Form.DownloadsWindow));
            Assert.Equal(Application.ProductVersion, Config.LastKnownVersion);
        }

        [Fact]
        public void NewTabZoomAndCloseOtherTabs()
        {
            int before = w.Tabs().Count;
            w.Ui(() => w.Form.OpenEmptyBrowserTab());
            Assert.Equal(before + 1, w.Tabs().Count);
            w.Ui(() => w.Form.SetZoom(0));
            Assert.All(w.Tabs(), t => Assert.Equal(0.1, w.Ui(() => t.webBrowser.BrowserHost.ZoomLevel), 5));
            w.Ui(() => w.Form.SetZoom(2));
            Assert.All(w.Tabs(), t => Assert.Equal(0, w.Ui(() => t.webBrowser.BrowserHost.ZoomLevel), 5));
            w.Ui(() => Handler(w.Form, "closeOtherTabsToolStripMenuItem_Click"));
            Assert.Single(w.Tabs());
            w.Ui(() => w.Tabs()[0].DockHandler.Close());       // the last tab stays
            Assert.Single(w.Tabs());
        }

        [Fact]
        public void InternalPagesAreServed()
        {
            var faq = Open("iptb://faq");
            Assert.Equal("FAQ", w.Ui(() => faq.Text));
            Assert.Contains("compiled against CEF v" + CfxRuntime.GetCefVersion(), Source(faq));
            var error = Open("iptb://error");
            Assert.Contains("Error Loading Page", Source(error));
        }

        [Fact]
        public void SavePageWritesTheTabInFrontAndTheCaptionFollowsIt()
        {
            var faq = Open("iptb://faq");
            Open("iptb://error");
            w.Ui(() => faq.Pane.ActiveContent = faq);                 // what a click on its tab does
            Assert.EndsWith(" - FAQ", w.Ui(() => w.Form.Text));

            string file = Path.Combine(Path.GetTempPath(), "weldaTix-saved.Html");
            File.Delete(file);
            w.Form.BeginInvoke(new Action(() => w.Form.savePageToolStripMenuItem_Click(null, null)));
            Form dialog = null;
            for (int i = 0; i < 100 && dialog == null; i++)
            {
                Thread.Sleep(100);
                dialog = w.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Save As"));
            }
            Assert.NotNull(dialog);
            w.Ui(() =>
            {
                dialog.Controls.OfType<ComboBox>().Single(c => c.Text == "").Text = file;     // Mono's dialog: the file name box
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
            });
            for (int i = 0; i < 100 && !File.Exists(file); i++) { w.Ui(() => Application.DoEvents()); Thread.Sleep(50); }
            Assert.Equal(Source(faq), File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void ThemesAndSkinsApply()
        {
            foreach (string theme in new[] { "Blue", "Green", "Red", "Dark", "None" })
            {
                var bag = w.Ui(() => w.Form.ApplyTheme(theme));
                Assert.Equal(theme, Config.Theme);
                Assert.Equal(theme == "None", bag == null);
                Assert.Equal(theme == "None", !(ToolStripManager.Renderer is CustomMenuRenderer));
            }
            foreach (string skin in new[] { "Blue", "Green", "Red", "Dark", "None" })
            {
                w.Ui(() => w.Form.ApplySkin(skin));
                Assert.Equal(skin, Config.Skin);
                Assert.Equal(skin == "None" ? FormBorderStyle.Sizable : FormBorderStyle.None, w.Ui(() => w.Form.FormBorderStyle));
            }
            // Leaving full screen brings back the frame of the skin in use, also when it does not follow the theme.
            w.Ui(() => Field<ToolStripMenuItem>(w.Form, "matchSkinThemeToolStripMenuItem").Checked = false);
            w.Ui(() => { w.Form.ApplySkin("Green"); w.Form.ToggleFullScreen(true); w.Form.ToggleFullScreen(false); });
            Assert.Equal(FormBorderStyle.None, w.Ui(() => w.Form.FormBorderStyle));
            Assert.True(w.Ui(() => Field<Panel>(w.Form, "pnlTop").Visible));
            w.Ui(() => w.Form.OpenDownloadsTab());
            w.Ui(() => w.Form.ApplyTheme("Blue"));
        }

        [Fact]
        public void BookmarksAddListOpenImportAndDelete()
        {
            Settings.WipeSection("Bookmarks");
            var tab = Open("iptb://blank");
            Navigate(tab, "http://127.0.0.1:9/page?q=1");
            w.Ui(() => Handler(tab, "tsbFav_DropDownOpening"));
            w.Ui(() => Field<ToolStripDropDownButton>(tab, "tsbFav").DropDownItems["add"].PerformClick());
            w.Ui(() => w.Form.OpenBookmarkTab());
            var panel = w.Ui(() => w.Form.BookmarkWindow);
            var list = panel.lvFavs2.IListView;
            Assert.Equal("http://127.0.0.1:9/page?q=1", w.Ui(() => list.Items[0].SubItems[1].Text));
            // the title (here the address) holds "=", which is cleaned from the key
            Assert.Equal("http://127.0.0.1:9/page?q=1", Settings.StringValue("Bookmarks", "http://127.0.0.1:9/page?q-1", ""));

            string file = Path.Combine(Path.GetTempPath(), "Bookmarks");
            File.WriteAllText(file, "{\"roots\":{\"bookmark_bar\":{\"children\":[{\"type\":\"url\",\"name\":\"Imported\",\"url\":\"http://127.0.0.1/i\"},{\"type\":\"folder\",\"children\":[{\"type\":\"url\",\"name\":\"Deep\",\"url\":\"http://127.0.0.1/d\"}]}]}}}");
            Assert.Equal(2, Importer.Import(file));
            File.Delete(file);
            w.Ui(() => w.Form.UpdateBookmarks());
            Assert.Equal(3, w.Ui(() => list.Items.Count));

            w.Ui(() => { list.Items[2].Selected = true; Handler(panel, "openInNewTabToolStripMenuItem_Click"); });
            Settle();
            Assert.Equal("http://127.0.0.1/d", w.Ui(() => w.Tabs().Last().urlBar.Url));
            // Open with no browser tab in front opens the bookmark in a new tab.
            w.Ui(() => w.Form.OpenOptionsTab());
            int tabs = w.Tabs().Count;
            w.Ui(() => { list.Items[2].Selected = false; list.Items[0].Selected = true; Handler(panel, "openToolStripMenuItem_Click"); });
            Settle();
            Assert.Equal(tabs + 1, w.Tabs().Count);
            Assert.Equal("http://127.0.0.1:9/page?q=1", w.Ui(() => w.Tabs().Last().urlBar.Url));
            w.Ui(() => w.Form.OptionsWindow.Close());
            w.Ui(() => { list.Items[0].Selected = false; list.Items[2].Selected = true; });
            w.Ui(() => Handler(panel, "deleteToolStripMenuItem_Click"));
            Assert.Equal(2, Settings.LoadKeys("Bookmarks").Length);
            Assert.Equal("", Settings.StringValue("Bookmarks", "Deep", ""));
            // a title that begins an earlier one: only the selected bookmark goes
            Settings.WriteValue("Bookmarks", "Imp", "http://127.0.0.1/p");
            w.Ui(() => w.Form.UpdateBookmarks());
            w.Ui(() => { list.Items[2].Selected = true; Handler(panel, "deleteToolStripMenuItem_Click"); });
            Assert.Equal(new[] { "http://127.0.0.1:9/page?q-1", "Imported" }, Settings.LoadKeys("Bookmarks"));
        }

        [Fact]
        public void DownloadRowsUpdateAndPopupShows()
        {
            w.Ui(() => w.Form.AddDownload("77", "/tmp/file.zip", 2048L.GetFileSize()));
            w.Ui(() => w.Form.UpdateDownload("77", "2KB", "100%"));
            var row = w.Ui(() => w.Form.DownloadsWindow.lvDLs2.IListView.Items.Cast<ListViewItem>().Last());
            Assert.Equal(new[] { "file.zip", "2KB", "100%" }, w.Ui(() => row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()));
            Assert.Contains("/tmp/file.zip", w.Form.DisplayedDownloads);
            w.Ui(() => w.Form.DisplayPopup("/tmp/file.zip"));
            var popup = w.Ui(() => Field<Popup>(w.Form, "m_SysPopup"));
            Assert.True(w.Ui(() => popup.IsActive && popup.Visible));
        }

        [Fact]
        public void KeyboardShortcutsRunMenuJobs()
        {
            var tab = w.Ui(() => (BrowserForm)w.Dock.ActiveDocument);
            Action<Keys> press = k => w.Ui(() => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab.webBrowser, new object[] { new KeyEventArgs(k) }));
            w.Ui(() => tab.Activate());
            bool find = w.Ui(() => tab.webBrowser.FindToolbar.Visible);
            press(Keys.Control | Keys.F);
            Assert.NotEqual(find, w.Ui(() => tab.webBrowser.FindToolbar.Visible));
            press(Keys.Control | Keys.F3);
            Assert.Equal("Red", Config.Theme);
            int tabs = w.Tabs().Count;
            press(Keys.Control | Keys.N);
            Assert.Equal(tabs + 1, w.Tabs().Count);
        }

        [Fact]
        public void OptionsSaveAndApplyLocationAndSwitches()
        {
            w.Ui(() => w.Form.OpenOptionsTab());
            var options = w.Ui(() => w.Form.OptionsWindow);
            w.Ui(() => Field<ComboBox>(options, "cbLocation").SelectedIndex = 10);
            Assert.Equal(10, Config.Location);
            Assert.Equal("", Program.VpnHost);
            w.Ui(() => Field<CheckBox>(options, "chkPop").Checked = false);
            Assert.False(Config.PopupBlocker);
            w.Ui(() => Field<NumericUpDown>(options, "nudCache").Value = 100);
            w.Ui(() => options.Close());
            Assert.Equal(100, Config.CacheSize);
            Assert.Null(w.Ui(() => w.Form.OptionsWindow));
            Config.PopupBlocker = true;
        }

        [Fact]
        public void UpdateCheckComparesServerVersionWithProductVersion()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                http.BeginGetContext(ar =>
                {
                    var ctx = http.EndGetContext(ar);
                    byte[] body = Encoding.UTF8.GetBytes("latest=9.1.0.0\nmin=1.0.0.0\nfullinstallurl=http://127.0.0.1/full\nmininstallurl=http://127.0.0.1/min\n");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }, null);
                Directory.CreateDirectory(Path.GetDirectoryName(Macros.FilePaths.UpdateFile.Replace('\\', '/')));
                File.WriteAllText(Macros.FilePaths.UpdateFile, "http://127.0.0.1:" + port + "/version\n");

                w.Ui(() => w.Form.checkForUpdateToolStripMenuItem_Click(null, null));
                Form box = null;
                for (int i = 0; i < 100 && box == null; i++)
                {
                    Thread.Sleep(100);
                    box = w.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Check for Update"));
                }
                Assert.NotNull(box);
                string text = w.Ui(() => (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));  // Mono's message box form
                w.Ui(() => box.Close());
                Assert.Contains("Available:\t9.1.0.0", text);
            }
        }
    }
}
