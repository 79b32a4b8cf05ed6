using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using TelraRio.LyncIntegration;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Service;

/// <summary>
/// One LyncIntegrationApplication service set per test run (its browser registry is static), built by the
/// program's own ApplicationInstance on a WinForms UI thread, with every URL setting pointed at a loopback fake.
/// </summary>
sealed class TestApp
{
    static TestApp _program;
    public static TestApp Get() { return _program ?? (_program = new TestApp()); }

    public readonly FakeServer Server;
    public ILyncIntegrationServiceManager Services;
    public string ReleaseIndex = "<ul></ul>";
    SynchronizationContext _ui;

    public static string Folder
    {
        get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "LyncIntegrationApplication.Tests"); }
    }

    TestApp()
    {
        Server = FakeServer.Shared("PLATFORM_URL", "", "PLATFORM_URL_AUTH", "authorize", "REDIRECT_URL", "redirect",
            "ZOOM_BASE_URL", "zoom/", "contenturl", "portal/", "SERVER_URL", "server");
        Server.Reply = Reply;
        StartReleaseIndex();
        foreach (string name in new[] { "AuthenticationInfo", "AccountInfo", "UpdateInfo" })
            File.Delete(Path.Combine(Folder, name));
        // The chat client is signed in before the program starts, so no later sign-in revokes the tests' platform token.
        Microsoft.Lync.Model.LyncClient.GetClient().SignIn("sip:me@example.test");
        Exception error = null;
        var ready = new ManualResetEvent(false);
        var thread = new Thread(() =>
        {
            try
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                _ui = SynchronizationContext.Current;
                Services = new ApplicationInstance().ServiceManager;
            }
            catch (Exception e) { error = e; }
            ready.Set();
            if (error == null) Application.Run();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.WaitOne();
        if (error != null) throw error;
        Wait(() => Environment.LyncUserId == "sip:me@example.test");
        Thread.Sleep(200);
    }

    Tuple<int, string> Reply(FakeServer.Request r)
    {
        switch (r.Path)
        {
            case "/oauth/token":
                return Tuple.Create(200, "{\"access_token\":\"A-" + r.Form("code") + r.Form("refresh_token") + "\",\"refresh_token\":\"R1\",\"expires_in\":3600}");
            case "/oauth/revoke": return Tuple.Create(200, "");
            case "/v1.0/account/~": return Tuple.Create(200, "{\"id\":\"acc9\",\"mainNumber\":\"+15550100\"}");
            case "/v1.0/account/~/extension/~": return Tuple.Create(200, "{\"id\":\"ext7\",\"extensionNumber\":\"101\",\"name\":\"Ann Lee\"}");
            case "/zoom/login": return Tuple.Create(200, "{\"result\":{\"zpk\":\"zpk1\"}}");
            case "/zoom/schedule": return Tuple.Create(200, "{\"result\":{\"joinUrl\":\"https://join.test/j/42\",\"number\":\"42\"}}");
            case "/zoom/logout": return Tuple.Create(200, "{}");
        }
        return Tuple.Create(404, "");
    }

    /// <summary>The release index page (text/html, which HtmlWeb needs) on its own loopback listener.</summary>
    void StartReleaseIndex()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/releases.html";
        listener.Stop();
        var http = new HttpListener();
        http.Prefixes.Add(url.Replace("releases.html", ""));
        http.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = http.GetContext();
                Interlocked.Increment(ref IndexRequests);
                byte[] page = Encoding.UTF8.GetBytes(ReleaseIndex);
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        object system = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", hidden).GetValue(null);
        ((Configuration)system.GetType().GetProperty("Configuration", hidden).GetValue(system)).AppSettings.Settings["UPDATE_INDEX_URL"].Value = url;
    }

    public int IndexRequests;

    public T Get<T>(string name) { return Services.GetService<T>(name); }
    public IPlatformService Platform { get { return Get<IPlatformService>("PlatformService"); } }
    public ApplicationEnvironment Environment { get { return Get<ApplicationEnvironment>("ApplicationEnvironment"); } }

    public void Ui(Action action)
    {
        Exception error = null;
        _ui.Send(_ => { try { action(); } catch (Exception e) { error = e; } }, null);
        if (error != null) throw error;
    }

    public void SignIn()
    {
        if (!Platform.IsAuthenticated) Platform.Authenticate("c0");
        Wait(() => Get<IAccountService>("AccountService").GetAccountInfo() != null);
    }

    public static void Wait(Func<bool> done)
    {
        for (int i = 0; i < 200; i++)
        {
            try { if (done()) return; } catch (Exception) { }
            Thread.Sleep(50);
        }
        throw new TimeoutException();
    }

    /// <summary>Calls a function the Function browser exposes to the page, as the page's script would, and returns its value.</summary>
    public static object Js(string name, params object[] args)
    {
        const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        JSFunction function = ChromiumFXController.GetWebBrowser("Function").GlobalObject.AddFunction(name);
        var values = Array.ConvertAll(args, V8);
        var e = (CfrV8HandlerExecuteEventArgs)Activator.CreateInstance(typeof(CfrV8HandlerExecuteEventArgs), hidden, null, new object[] { values }, null);
        ((CfrV8HandlerExecuteEventHandler)typeof(JSFunction).GetField("Execute", hidden).GetValue(function))(function, e);
        object result = typeof(CfrV8HandlerExecuteEventArgs).GetField("ReturnValue", hidden).GetValue(e);
        return result is CfrV8Value ? ((CfrV8Value)result).StringValue : result;
    }

    /// <summary>A script value: string, int, bool, or an object given as name/value pairs.</summary>
    static CfrV8Value V8(object value)
    {
        const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        var pairs = value as object[];
        var v8 = (CfrV8Value)Activator.CreateInstance(typeof(CfrV8Value), hidden, null, new[] { pairs == null ? value : null }, null);
        var members = (System.Collections.Generic.Dictionary<string, CfrV8Value>)typeof(CfrV8Value).GetField("members", hidden).GetValue(v8);
        for (int i = 0; pairs != null && i < pairs.Length; i += 2)
            members[(string)pairs[i]] = V8(pairs[i + 1]);
        return v8;
    }
}

class FakeWindowController : IWindowController
{
    public int Shown;
    public void ShowMainWindow() { Interlocked.Increment(ref Shown); }
}
