// Example for 020_part's UpdateChecker: checks a repository for an update and prints the statuses and the result,
// then the versions, the installer URL and what's new.
// Usage: UpdateCheckerExample [repositoryUrl [folderName]]. Without a URL it serves a loopback repository itself
// (latest 1.1.0) and, when none is there, writes an installed manifest (1.0.0) beside this program.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

static class Program
{
    static int Main(string[] args)
    {
        string manifestName = StringLookup.Get(-1288972556);
        string url = args.Length > 0 ? args[0] : null;
        HttpListener server = null;
        if (url == null)
        {
            string installed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, manifestName);
            if (!File.Exists(installed))
                File.WriteAllText(installed, "{\"version\":\"1.0.0\"}");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/repo/";
            probe.Stop();
            server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            byte[] latest = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(new
            {
                version = "1.1.0", recommendUpgrade = @"^1\.0\.", fullUpgrade = @"^1\.",
                fullInstallerUrl = url + "setup-1.1.0.exe", whatsnew = new[] { "1.1.0: example change" }
            }));
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        HttpListenerContext c = server.GetContext();
                        bool found = c.Request.Url.AbsolutePath.EndsWith("/" + manifestName);
                        c.Response.StatusCode = found ? 200 : 404;
                        if (found) c.Response.OutputStream.Write(latest, 0, latest.Length);
                        c.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        UpdateChecker checker = new UpdateChecker(url, args.Length > 1 ? args[1] : "UpdateCheckerExample");
        checker.AddStatusHandler((s, e) => Console.WriteLine("status " + e.GetLevel() + ": " + e.GetMessage()));
        CheckResult result = checker.CheckForUpdate();
        Console.WriteLine("result: " + result);
        if (checker.LoadManifest(false) != null && checker.LoadManifest(true) != null)
        {
            Console.WriteLine("installed: " + checker.GetInstalledVersion());
            Console.WriteLine("latest: " + checker.GetLatestVersion());
            Console.WriteLine("installer: " + checker.GetInstallerUrl());
            Console.WriteLine("whatsnew: " + new JavaScriptSerializer().Serialize(checker.LoadManifest(true).whatsnew));
        }
        if (server != null) server.Stop();
        return 0;
    }
}
