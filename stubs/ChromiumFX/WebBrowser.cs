// Stand-in for ChromiumFX's WinForms control (namespaces Chromium.WebBrowser, Chromium.WebBrowser.Event): ChromiumWebBrowser
// renders nothing; it runs initialisation, queues navigations and raises on the UI thread the events a browser raises for
// them, in order, with values computed from the calls (main-frame requests go through the IO thread's handler lifecycle).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser.Event;

namespace Chromium.WebBrowser
{
    public enum JSInvokeMode { Inherit = 0, Invoke = 1, DontInvoke = 2 }

    public class JSFunction
    {
        internal JSFunction() { }
        /// <summary>Never raised: no script runs.</summary>
        public event CfrV8HandlerExecuteEventHandler Execute;
    }

    public class JSObject
    {
        readonly Dictionary<string, JSFunction> functions = new Dictionary<string, JSFunction>();
        internal JSObject() { }
        public JSFunction AddFunction(string functionName)
        {
            lock (functions)
            {
                if (!functions.TryGetValue(functionName, out var f)) functions[functionName] = f = new JSFunction();
                return f;
            }
        }
    }

    public class WebResource
    {
        internal readonly byte[] Data;
        internal readonly string MimeType;
        public WebResource(string html) { Data = Encoding.UTF8.GetBytes(html); MimeType = "text/html"; }
        public WebResource(byte[] data) { Data = data; MimeType = "application/octet-stream"; }
        public WebResource(Image image)
        {
            using (var ms = new MemoryStream()) { image.Save(ms, ImageFormat.Png); Data = ms.ToArray(); }
            MimeType = "image/png";
        }
    }

    public class ChromiumWebBrowser : Control
    {
        public static event OnBeforeCfxInitializeEventHandler OnBeforeCfxInitialize;
        public static event CfxOnBeforeCommandLineProcessingEventHandler OnBeforeCommandLineProcessing;
        public static event CfxOnRegisterCustomSchemesEventHandler OnRegisterCustomSchemes;
        public static event RemoteProcessCreatedEventHandler RemoteProcessCreated;

        /// <summary>The settings of the browsers created from now on.</summary>
        public static CfxBrowserSettings DefaultBrowserSettings { get; } = new CfxBrowserSettings();

        static int initialized;
        static CfrRenderProcessHandler renderProcess;
        static readonly List<ChromiumWebBrowser> live = new List<ChromiumWebBrowser>();

        /// <summary>Raises OnBeforeCfxInitialize, OnBeforeCommandLineProcessing and OnRegisterCustomSchemes on the calling
        /// thread, then starts the IO thread and the loopback listener. Only the first call does anything.</summary>
        public static void Initialize()
        {
            if (Interlocked.Exchange(ref initialized, 1) != 0) return;
            var settings = new OnBeforeCfxInitializeEventArgs(new CfxSettings());
            OnBeforeCfxInitialize?.Invoke(settings);
            CfxRuntime.Settings = settings.Settings;
            var commandLine = new CfxOnBeforeCommandLineProcessingEventArgs(new CfxCommandLine());
            OnBeforeCommandLineProcessing?.Invoke(commandLine);
            CfxRuntime.CommandLine = commandLine.CommandLine;
            OnRegisterCustomSchemes?.Invoke(new CfxOnRegisterCustomSchemesEventArgs(new CfxSchemeRegistrar()));
            IoThread.Start();
            Loopback.Start();
        }

        internal static ChromiumWebBrowser LastCreated { get { lock (live) return live.Count > 0 ? live[live.Count - 1] : null; } }

        internal static string FixUrl(string url) => Uri.TryCreate(url, UriKind.Absolute, out _) ? url : "http://" + url;

        sealed class Nav
        {
            internal string Url, Html;
            internal int Offset;               // history move: -1 back, +1 forward, 0 reload
            internal bool History, FromString, Stopped, Committed, Waiting, Done;
            internal int Target;
            internal CfxTransitionType Transition = CfxTransitionType.Explicit;
        }

        sealed class Entry { internal string Url, Html; }

        readonly SynchronizationContext ui;
        readonly Queue<Nav> pending = new Queue<Nav>();
        readonly List<Entry> history = new List<Entry>();
        readonly Dictionary<string, WebResource> resources = new Dictionary<string, WebResource>();
        int index = -1;
        bool created;
        Nav current;
        internal string DocumentText = "";

        public Bag bag = new Bag();

        public ChromiumWebBrowser() : this(null, true) { }
        public ChromiumWebBrowser(string initialUrl) : this(initialUrl, true) { }
        public ChromiumWebBrowser(bool createImmediately) : this(null, createImmediately) { }

        ChromiumWebBrowser(string initialUrl, bool createImmediately)
        {
            Browser = new CfxBrowser(this);
            BrowserHost = new CfxBrowserHost(this);
            var findBox = new Panel { Dock = DockStyle.Top, Height = 26, Visible = false };
            findBox.Controls.Add(new TextBox { Dock = DockStyle.Fill });
            FindToolbar = findBox;
            Controls.Add(findBox);
            // A reload of the current Url before creation (006's proxy update) keeps the initial URL.
            if (initialUrl != null) pending.Enqueue(new Nav { Url = (Url = new Uri(FixUrl(initialUrl))).OriginalString });
            lock (live) live.Add(this);
            ui = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
            ui.Post(_ => Create(), null);
        }

        public CfxBrowser Browser { get; }
        public CfxBrowserHost BrowserHost { get; }
        public CfxContextMenuHandler ContextMenuHandler { get; } = new CfxContextMenuHandler();
        public CfxLifeSpanHandler LifeSpanHandler { get; } = new CfxLifeSpanHandler();
        public CfxRequestHandler RequestHandler { get; } = new CfxRequestHandler();
        public CfxLoadHandler LoadHandler { get; } = new CfxLoadHandler();
        public CfxDisplayHandler DisplayHandler { get; } = new CfxDisplayHandler();
        public CfxDownloadHandler DownloadHandler { get; } = new CfxDownloadHandler();
        public CfxKeyboardHandler KeyboardHandler { get; } = new CfxKeyboardHandler();
        public CfxJsDialogHandler JsDialogHandler { get; } = new CfxJsDialogHandler();
        public JSObject GlobalObject { get; } = new JSObject();
        /// <summary>A hidden bar with a TextBox as Controls[0]; it only shows and hides.</summary>
        public Control FindToolbar { get; }
        public JSInvokeMode RemoteCallbackInvokeMode { get; set; }
        public Uri Url { get; private set; } = new Uri("about:blank");
        public bool IsLoading { get; private set; }
        public bool CanGoBack => index > 0;
        public bool CanGoForward => index < history.Count - 1;

        public event CfxOnLoadingStateChangeEventHandler OnLoadingStateChange;
        public event BrowserCreatedEventHandler BrowserCreated;
        public event CfrOnContextCreatedEventHandler OnV8ContextCreated;

        public void LoadUrl(string url) => Queue(new Nav { Url = FixUrl(url) });
        public void GoBack() => Queue(new Nav { History = true, Offset = -1 });
        public void GoForward() => Queue(new Nav { History = true, Offset = 1 });
        internal void Reload() => Queue(new Nav { History = true, Offset = 0 });
        internal void QueueLoadString(string html, string url) => Queue(new Nav { Url = FixUrl(url), Html = html ?? "", FromString = true });

        /// <summary>Runs nothing: the script goes to standard output.</summary>
        public bool ExecuteJavascript(string code)
        {
            Console.Out.WriteLine(code);
            Console.Out.Flush();
            return true;
        }

        public void SetWebResource(string url, WebResource resource) { lock (resources) resources[url] = resource; }

        internal WebResource FindWebResource(string url) { lock (resources) return resources.TryGetValue(url, out var r) ? r : null; }

        internal void PostToUi(Action action) => ui.Post(_ => action(), null);

        void Queue(Nav nav)
        {
            lock (pending) pending.Enqueue(nav);
            PostToUi(Pump);
        }

        void Create()
        {
            if (IsDisposed) return;
            Initialize();
            if (renderProcess == null)
            {
                renderProcess = new CfrRenderProcessHandler();
                RemoteProcessCreated?.Invoke(new RemoteProcessCreatedEventArgs(renderProcess));
                renderProcess.Raise(new CfrOnRenderThreadCreatedEventArgs());
            }
            renderProcess.Raise(new CfrOnBrowserCreatedEventArgs());
            BrowserCreated?.Invoke(this, new BrowserCreatedEventArgs());
            created = true;
            Pump();
        }

        void Pump()
        {
            if (!created || current != null || IsDisposed) return;
            while (true)
            {
                Nav nav;
                lock (pending) { if (pending.Count == 0) return; nav = pending.Dequeue(); }
                if (nav.History)
                {
                    nav.Target = index + nav.Offset;
                    if (index < 0 || nav.Target < 0 || nav.Target >= history.Count) continue;
                    nav.Url = history[nav.Target].Url;
                    nav.Html = history[nav.Target].Html;
                    nav.FromString = nav.Html != null;
                    nav.Transition = CfxTransitionType.Link;
                }
                current = nav;
                Run(nav);
                return;
            }
        }

        void Run(Nav nav)
        {
            SetLoading(true);
            if (Check(nav)) return;
            if (!nav.FromString)
            {
                var browse = new CfxOnBeforeBrowseEventArgs(Browser.MainFrame, new CfxRequest(nav.Url, "GET", nav.Transition));
                RequestHandler.Raise(browse);
                if (Check(nav)) return;
                if (browse.ReturnValue) { Finish(nav); return; }
            }
            if (nav.FromString) { Commit(nav, 200, "text/html", Encoding.UTF8.GetBytes(nav.Html)); return; }
            string scheme = nav.Url.Substring(0, Math.Max(0, nav.Url.IndexOf(':'))).ToLowerInvariant();
            if (scheme == "about") { Commit(nav, 200, "text/html", new byte[0]); return; }
            if (scheme == "data") { Commit(nav, 200, DataMime(nav.Url), DataBytes(nav.Url)); return; }
            if (scheme != "http" && scheme != "https" && scheme != "file" && !CfxRuntime.IsSchemeKnown(scheme) && FindWebResource(nav.Url) == null)
            {
                RequestHandler.Raise(new CfxOnProtocolExecutionEventArgs(nav.Url));
                if (Check(nav)) return;
                LoadError(nav);
                return;
            }
            nav.Waiting = true;
            RequestJob.Run(this, new CfxRequest(nav.Url, "GET", nav.Transition), job => PostToUi(() =>
            {
                if (nav.Done || !nav.Waiting || IsDisposed) return;
                nav.Waiting = false;
                if (job.Result == RequestJob.Outcome.Cancelled) LoadError(nav);
                else Commit(nav, job.Status, job.MimeType, job.Body);
            }));
        }

        void Commit(Nav nav, int status, string mimeType, byte[] body)
        {
            if (nav.History) index = nav.Target;
            else
            {
                if (index + 1 < history.Count) history.RemoveRange(index + 1, history.Count - index - 1);
                history.Add(new Entry { Url = nav.Url, Html = nav.FromString ? nav.Html : null });
                index = history.Count - 1;
            }
            nav.Committed = true;
            Url = new Uri(nav.Url);
            Browser.MainFrame.Url = nav.Url;
            DocumentText = Encoding.UTF8.GetString(body);
            DisplayHandler.Raise(new CfxOnAddressChangeEventArgs(Browser.MainFrame, nav.Url));
            if (Check(nav)) return;
            LoadHandler.Raise(new CfxOnLoadStartEventArgs(Browser, Browser.MainFrame));
            if (Check(nav)) return;
            OnV8ContextCreated?.Invoke(this, new CfrOnContextCreatedEventArgs());
            if (Check(nav)) return;
            Match title = Regex.Match(DocumentText, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            bool html = string.IsNullOrEmpty(mimeType) || mimeType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase);
            DisplayHandler.Raise(new CfxOnTitleChangeEventArgs(html && title.Success ? System.Net.WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : nav.Url));
            if (Check(nav)) return;
            LoadHandler.Raise(new CfxOnLoadEndEventArgs(Browser, Browser.MainFrame, nav.FromString ? 200 : status));
            if (Check(nav)) return;
            Finish(nav);
        }

        /// <summary>After each event: a disposed browser stops silently; StopLoad ends the navigation (with an error before commit).</summary>
        bool Check(Nav nav)
        {
            if (nav.Done) return true;
            if (IsDisposed) { nav.Done = true; current = null; return true; }
            if (!nav.Stopped) return false;
            if (nav.Committed) Finish(nav); else LoadError(nav);
            return true;
        }

        void LoadError(Nav nav)
        {
            if (nav.Done) return;
            LoadHandler.Raise(new CfxOnLoadErrorEventArgs(Browser.MainFrame, CfxErrorCode.Aborted, "", nav.Url));
            if (IsDisposed) { nav.Done = true; current = null; return; }
            Finish(nav);
        }

        void Finish(Nav nav)
        {
            if (nav.Done) return;
            nav.Done = true;
            SetLoading(false);
            current = null;
            PostToUi(Pump);
        }

        void SetLoading(bool loading)
        {
            IsLoading = loading;
            var e = new CfxOnLoadingStateChangeEventArgs(Browser, loading, CanGoBack, CanGoForward);
            LoadHandler.Raise(e);
            OnLoadingStateChange?.Invoke(this, e);
        }

        internal void StopLoad()
        {
            var nav = current;
            if (nav == null || nav.Done) return;
            nav.Stopped = true;
            if (nav.Waiting) { nav.Waiting = false; LoadError(nav); }
        }

        static string DataMime(string url)
        {
            string meta = url.Substring(5, Math.Max(0, url.IndexOf(',') - 5));
            return meta.Split(';')[0];
        }

        static byte[] DataBytes(string url)
        {
            int comma = url.IndexOf(',');
            if (comma < 0) return new byte[0];
            string data = Uri.UnescapeDataString(url.Substring(comma + 1));
            return url.Substring(0, comma).EndsWith(";base64", StringComparison.OrdinalIgnoreCase) ? Convert.FromBase64String(data) : Encoding.UTF8.GetBytes(data);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            bag.LastMouseButton = e.Button;
            if (e.Button == MouseButtons.Right)
            {
                var model = new CfxMenuModel();
                ContextMenuHandler.Raise(new CfxOnBeforeContextMenuEventArgs(model));
                ContextMenuHandler.Raise(new CfxRunContextMenuEventArgs(model, new CfxContextMenuParams()));
            }
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e) { RaiseKey(e, CfxKeyEventType.RawKeyDown); base.OnKeyDown(e); }
        protected override void OnKeyUp(KeyEventArgs e) { RaiseKey(e, CfxKeyEventType.KeyUp); base.OnKeyUp(e); }

        void RaiseKey(KeyEventArgs e, CfxKeyEventType type)
        {
            var flags = (e.Shift ? CfxEventFlags.ShiftDown : 0) | (e.Control ? CfxEventFlags.ControlDown : 0) | (e.Alt ? CfxEventFlags.AltDown : 0);
            BrowserHost.Client.Raise(new CfxGetKeyboardHandlerEventArgs());
            var key = new CfxOnKeyEventEventArgs(new CfxKeyEvent(type, (int)e.KeyCode, (uint)flags));
            KeyboardHandler.Raise(key);
            if (key.ReturnValue) e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (live) live.Remove(this);
                lock (pending) pending.Clear();
                if (current != null) { current.Done = true; current = null; }
                if (created) renderProcess?.Raise(new CfrOnBrowserDestroyedEventArgs());
                created = false;
            }
            base.Dispose(disposing);
        }
    }
}

namespace Chromium.WebBrowser.Event
{
    public delegate void OnBeforeCfxInitializeEventHandler(OnBeforeCfxInitializeEventArgs e);
    public delegate void RemoteProcessCreatedEventHandler(RemoteProcessCreatedEventArgs e);
    public delegate void BrowserCreatedEventHandler(object sender, BrowserCreatedEventArgs e);

    public class OnBeforeCfxInitializeEventArgs : EventArgs
    {
        internal OnBeforeCfxInitializeEventArgs(CfxSettings settings) { Settings = settings; }
        public CfxSettings Settings { get; }
    }

    public class RemoteProcessCreatedEventArgs : EventArgs
    {
        internal RemoteProcessCreatedEventArgs(CfrRenderProcessHandler renderProcessHandler) { RenderProcessHandler = renderProcessHandler; }
        public CfrRenderProcessHandler RenderProcessHandler { get; }
    }

    public class BrowserCreatedEventArgs : EventArgs
    {
        internal BrowserCreatedEventArgs() { }
    }
}
