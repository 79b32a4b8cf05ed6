using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Iridium;
using Xunit;
using Settings = Iridium.Properties.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Iridium.Tests
{
    /// <summary>Points the program at this machine: a loopback server that is also the proxy for the hosts list's host, and a temporary download folder.</summary>
    static class Env
    {
        public static readonly string Downloads = Path.Combine(Path.GetTempPath(), "webraptor-tests-" + Process.GetCurrentProcess().Id);
        public const string HostsList = "# MVPS-style hosts list\n\n0.0.0.0 ads.example.com\n0.0.0.0 tracker.example.net\n";
        public static string Server;

        static Env()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var http = new HttpListener();
            http.Prefixes.Add("http://*:" + port + "/");
            http.Start();
            new Thread(() =>
            {
                while (http.IsListening)
                {
                    var ctx = http.GetContext();
                    var body = ctx.Request.Url.AbsolutePath == "/clip.mp4" ? new byte[3000] : Encoding.ASCII.GetBytes(HostsList);
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            Directory.CreateDirectory(Downloads);
            Server = "http://127.0.0.1:" + port;
            WebRequest.DefaultWebProxy = new WebProxy(Server);
            Settings.Default.DownloadPath = Downloads;
            Settings.Default.BlockHosts = true;
            Settings.Default.Favs.Clear();
        }

        // Mono's WindowsFormsSynchronizationContext posts to the first thread that used it, so every test that
        // touches WinForms runs on this one thread.
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly Thread ui = StartUi();

        static Thread StartUi()
        {
            var t = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return t;
        }

        public static void Ui(Action test)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() => { try { test(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void Pump(Func<bool> done, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done(), "timed out");
        }

        public static T Get<T>(object o, string field) =>
            (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        public static object Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);

        /// <summary>The main window as Program starts it, shown, with its first tab on the home page.</summary>
        public static BrowserForm ShowBrowser()
        {
            var form = new BrowserForm();
            form.Show();
            Pump(() => form.ActiveWB() != null && form.ActiveWB().Url.ToString() == "http://webraptor/home");
            return form;
        }
    }

    /// <summary>
    /// Runs what an asynchronous job posts back (its completion) on the pumping thread and keeps what that throws,
    /// which Mono's WinForms context drops where Windows reports it as an unhandled exception.
    /// </summary>
    class CatchingContext : SynchronizationContext
    {
        readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        public Exception Thrown;
        public int Ran;

        public static CatchingContext Start(Action job)
        {
            var context = new CatchingContext();
            var old = Current;
            SetSynchronizationContext(context);
            try { job(); }
            finally { SetSynchronizationContext(old); }
            return context;
        }

        public override void Post(SendOrPostCallback d, object state) => posted.Enqueue(() => d(state));

        public void Pump(Func<bool> done)
        {
            Env.Pump(() =>
            {
                while (posted.TryDequeue(out var run))
                {
                    try { run(); } catch (Exception e) { Thrown = e; }
                    Ran++;
                }
                return Thrown != null || done();
            });
        }
    }

    public class BrowserJobTests
    {
        [Fact]
        public void FavouriteFromTabIsListedOpenedInNewTabAndSavedOnClose()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    var tabs = Env.Get<TabControl>(form, "tabs");
                    Env.Get<ToolStripButton>(form, "btnAddToFavs").PerformClick();
                    Assert.Equal(new[] { "http://webraptor/home\thttp://webraptor/home " }, Settings.Default.Favs.Cast<string>());

                    Env.Get<ToolStripButton>(form, "btnFavs").PerformClick();
                    var favs = FrmFavs.Instance;
                    var tree = Env.Get<TreeView>(favs, "Tree");
                    tree.SelectedNode = tree.Nodes[0];
                    Env.Call(favs, "btnNewFolder_Click", null, null);
                    Env.Call(favs, "btnOpen_Click", null, null);
                    Env.Pump(() => tabs.TabCount == 2 && form.ActiveWB().Url.ToString() == "http://webraptor/home");

                    favs.Close();
                    Assert.Null(FrmFavs.Instance);
                    Settings.Default.Reload();
                    Assert.Equal(new[] { "http://webraptor/home\thttp://webraptor/home ", "New Folder" }, Settings.Default.Favs.Cast<string>());
                }
                finally
                {
                    Settings.Default.Favs.Clear();
                    form.Dispose();
                }
            });
        }

        [Fact]
        public void TabsOpenCloseAndLastTabIsReplaced()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    var tabs = Env.Get<TabControl>(form, "tabs");
                    Env.Get<ToolStripButton>(form, "btnAddTab").PerformClick();
                    Env.Pump(() => tabs.TabCount == 2 && tabs.SelectedIndex == 1);
                    Env.Call(form, "CloseTab", 1);
                    Assert.Equal(1, tabs.TabCount);
                    var first = form.ActiveWB();
                    Env.Call(form, "CloseTab", 0);
                    Assert.Equal(1, tabs.TabCount);
                    Assert.NotSame(first, form.ActiveWB());
                    Assert.True(first.IsDisposed);
                }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void AddressBoxLoadsUrlsAndSearchesText()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    var box = Env.Get<ToolStripTextBox>(form, "UrlTextBox");
                    box.Text = "hello world";
                    Env.Call(form, "UrlTextBox_KeyDown_1", box, new KeyEventArgs(Keys.Return));
                    Env.Pump(() => form.ActiveWB().Url.AbsoluteUri == "https://www.google.com/?q=hello%20world");
                    box.Text = "example.com";
                    Env.Call(form, "UrlTextBox_KeyDown_1", box, new KeyEventArgs(Keys.Return));
                    Env.Pump(() => box.Text == "http://example.com/");
                }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void MediaRequestIsListedAndDownloadedFromTheList()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    var list = Env.Get<ListView>(form, "listView1");
                    form.ActiveWB().LoadUrl(Env.Server + "/clip.mp4");
                    Env.Pump(() => list.Items.Count == 1);
                    var row = (Downloaditem)list.Items[0];
                    Assert.Equal(ItemKind.Mp4, row.Kind);
                    Assert.Equal(Env.Server + "/clip.mp4", row.VideoUrlBase);

                    row.Selected = true;
                    Env.Get<ToolStripMenuItem>(form, "toolStripDownload").PerformClick();
                    Env.Pump(() => row.SubItems[1].Text == "100%" && File.Exists(row.DownloadChunks[0].Filename));
                    Assert.EndsWith("_http___webraptor_home.mp4", row.DownloadChunks[0].Filename);
                    Env.Pump(() => new FileInfo(row.DownloadChunks[0].Filename).Length == 3000);
                }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void TedTalkWithOnlyItsVideoIsDownloadedAndKept()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    var list = Env.Get<ListView>(form, "listView1");
                    var row = Downloaditem.CreateOrUpdateDownloadItem("http://pc.tedcdn.com/talk/stream/talk-1-x.ts", "Talk", list);
                    var download = CatchingContext.Start(() => row.Download(false));
                    download.Pump(() => row.SubItems[1].Text == "100%");
                    // The completion, and with it the merge step, runs after the last progress report.
                    var sw = Stopwatch.StartNew();
                    download.Pump(() => sw.ElapsedMilliseconds > 1000);
                    Assert.Null(download.Thrown);
                    Assert.Equal(Env.HostsList.Length, new FileInfo(row.DownloadChunks[0].Filename).Length);
                }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void ZoomAndFindActOnActiveTab()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    Env.Get<ToolStripButton>(form, "btnZoomIn").PerformClick();
                    Env.Get<ToolStripButton>(form, "btnZoomIn").PerformClick();
                    Env.Get<ToolStripButton>(form, "btnZoomOut").PerformClick();
                    Assert.Equal(1, form.ActiveWB().BrowserHost.ZoomLevel);
                    Env.Get<ToolStripButton>(form, "btnFindInPage").PerformClick();
                    Assert.True(form.ActiveWB().FindToolbar.Visible);
                }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void WindowPositionIsSavedOnCloseAndRestoredAtNextStart()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                form.DesktopBounds = new System.Drawing.Rectangle(10, 20, 700, 500);
                form.Close();
                // Closing saves the settings to disk; the next start reads them back.
                Settings.Default.Reload();
                Assert.Equal(new System.Drawing.Rectangle(10, 20, 700, 500), Settings.Default.WindowPosition);
                form = Env.ShowBrowser();
                try { Assert.Equal(new System.Drawing.Rectangle(10, 20, 700, 500), form.DesktopBounds); }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void BrowserDownloadGetsFreeNameAndToolbarButton()
        {
            Env.Ui(() =>
            {
                var form = Env.ShowBrowser();
                try
                {
                    File.WriteAllText(Path.Combine(Env.Downloads, "raptor"), "taken");
                    var bar = Env.Get<ToolStrip>(form, "topBar");
                    form.ActiveWB().BrowserHost.StartDownload("http://webraptor/raptor");
                    Env.Pump(() => bar.Items.Cast<ToolStripItem>().Any(i => i.Text == "raptor(0) 100%"));
                    Assert.True(new FileInfo(Path.Combine(Env.Downloads, "raptor(0)")).Length > 0);
                }
                finally { form.Dispose(); }
            });
        }
    }

    public class RuleTests
    {
        [Theory]
        [InlineData("example.com", true)]
        [InlineData("ftp://host", true)]
        [InlineData("localhost:8080/x", false)]
        [InlineData("hello world", false)]
        public void AddressBoxTellsUrlsFromSearchText(string text, bool isUrl)
        {
            Env.Ui(() =>
            {
                var form = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(BrowserForm));
                GC.SuppressFinalize(form);
                Assert.Equal(isUrl, (bool)Env.Call(form, "IsUrl", text));
            });
        }

        static ListView NewList()
        {
            var images = new ImageList();
            images.Images.Add("youtube", new System.Drawing.Bitmap(16, 16));
            return new ListView { LargeImageList = images };
        }

        [Fact]
        public void MediaRowsPerUrlKind()
        {
            Env.Ui(() =>
            {
                var list = NewList();
                var yt = "https://r1.googlevideo.com/videoplayback?upn=K1&mime=video%2Fwebm&range=0-100";
                var row = Downloaditem.CreateOrUpdateDownloadItem(yt, "Clip", list);
                var same = Downloaditem.CreateOrUpdateDownloadItem(yt.Replace("video%2Fwebm", "audio%2Fwebm"), "Clip", list);
                Assert.Same(row, same);
                Assert.Equal(ItemKind.Youtube, row.Kind);
                Assert.EndsWith("range=0-9999999999", row.VideoUrlBase);
                Assert.Contains("audio%2Fwebm", row.AudioUrlBase);

                var ted = Downloaditem.CreateOrUpdateDownloadItem("https://pc.tedcdn.com/talk/stream/a-b-c.ts", "T", list);
                Assert.Equal(ItemKind.Ted, ted.Kind);
                Assert.Equal("ac.", ted.Name);
                Assert.Equal(ItemKind.Vimeo, Downloaditem.CreateOrUpdateDownloadItem("https://x.vimeocdn.com/v/1.mp4", "V", list).Kind);
                var yahoo = Downloaditem.CreateOrUpdateDownloadItem("https://vpg.cdn.yimg.com/file_12.mp4", "Y", list);
                Assert.Equal("file_", yahoo.Name);
                Assert.Same(yahoo, Downloaditem.CreateOrUpdateDownloadItem("https://vpg.cdn.yimg.com/file_34.mp4", "Y", list));
                Assert.Equal(ItemKind.Mp4, Downloaditem.CreateOrUpdateDownloadItem("http://x/a.flv", "M", list).Kind);
                Assert.Null(Downloaditem.CreateOrUpdateDownloadItem("http://x/page.html", "P", list));
                Assert.Equal(5, list.Items.Count);
                Assert.Throws<IndexOutOfRangeException>(() => Downloaditem.CreateOrUpdateDownloadItem("https://pc.tedcdn.com/talk/ab.ts", "T", list));
            });
        }

        [Fact]
        public void FavouritePathsBuildTreeAndSaveBack()
        {
            Env.Ui(() =>
            {
                var favs = Settings.Default.Favs;
                favs.Clear();
                favs.AddRange(new[] { "Work\\News\\One\thttp://a ", "work\\Two\thttp://b ", "Empty", "Three\thttp://c " });
                using (var form = new FrmFavs())
                {
                    var tree = Env.Get<TreeView>(form, "Tree");
                    Assert.Equal(new[] { "Work", "Empty", "Three\thttp://c" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    var work = (FrmFavs.FavNode)tree.Nodes[0];
                    Assert.True(work.IsFolder);
                    Assert.Equal(new[] { "http://a", "http://b" }, work.CollectLinks().Select(n => n.TitleAndUrl()[1]));
                    Assert.True(work.HasInChildren(work.CollectLinks()[0]));
                    ((FrmFavs.FavNode)tree.Nodes[2]).MoveUp();
                    form.SaveFavs();
                }
                Assert.Equal(new[] { "Work\\News\\One\thttp://a ", "Work\\Two\thttp://b ", "Three\thttp://c ", "Empty" }, favs.Cast<string>());
                favs.Clear();
            });
        }

        [Fact]
        public void HostsListIsParsedAndDecidesBlocking()
        {
            Env.Ui(() =>
            {
                HostsWall.Hosts.Clear();
                HostsWall.DownloadMVPSHosts();
                Env.Pump(() => HostsWall.Hosts.Count == 2);
                Assert.Contains(" ads.example.com ", HostsWall.Hosts);
                Assert.True(HostsWall.MustBlock("http://ads.example.com/banner.js"));
                Assert.False(HostsWall.MustBlock("http://x.ads.example.com/"));
                Assert.False(HostsWall.MustBlock("http://example.com/"));
                Assert.False(HostsWall.MustBlock("file:///tmp/ads.example.com"));
                Assert.False(HostsWall.MustBlock("not a url"));
            });
        }

        [Fact]
        public void HostsListThatCannotBeFetchedLeavesTheWallAsItWas()
        {
            Env.Ui(() =>
            {
                var closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
                closed.Stop();
                HostsWall.Hosts.Clear();
                HostsWall.Hosts.Add(" ads.example.com ");
                try
                {
                    var download = CatchingContext.Start(HostsWall.DownloadMVPSHosts);
                    download.Pump(() => download.Ran > 0);
                    Assert.Null(download.Thrown);
                    Assert.True(HostsWall.MustBlock("http://ads.example.com/banner.js"));
                }
                finally { WebRequest.DefaultWebProxy = new WebProxy(Env.Server); }
            });
        }
    }
}
