using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class ApplicationStarterTests
{
    /// <summary>ApplicationStarter.exe with its config and library, copied to a folder of its own.</summary>
    static string Deploy()
    {
        string built = Path.GetDirectoryName(new Uri(typeof(ApplicationStarterTests).Assembly.CodeBase).LocalPath);
        string folder = Path.Combine(Path.GetTempPath(), "starter-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string file in new[] { "ApplicationStarter.exe", "ApplicationStarter.exe.config", "TelraRio.LyncIntegration.Core.dll" })
            File.Copy(Path.Combine(built, file), Path.Combine(folder, file));
        return folder;
    }

    static void Run(string folder, string arguments)
    {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "ApplicationStarter.exe") + "\" " + arguments) { UseShellExecute = false };
        using (Process starter = Process.Start(start))
            Assert.True(starter.WaitForExit(20000));
    }

    /// <summary>Port 11000 is the program's own; another test run may hold it for a moment.</summary>
    static TcpListener ListenOnCommandPort()
    {
        for (int i = 0; ; i++)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Loopback, 11000);
                listener.Start();
                return listener;
            }
            catch (SocketException) when (i < 100)
            {
                Thread.Sleep(300);
            }
        }
    }

    [Fact]
    public void StartsTheIntegrationApplicationWithTheArgumentsWhenNoneRuns()
    {
        string folder = Deploy();
        string received = Path.Combine(folder, "arguments");
        File.WriteAllText(Path.Combine(folder, "LyncIntegrationApplication.exe"),
            "#!/bin/sh\nfor a in \"$@\"; do echo \"[$a]\"; done > \"" + received + "\"\n");
        Process.Start(new ProcessStartInfo("chmod", "+x \"" + Path.Combine(folder, "LyncIntegrationApplication.exe") + "\"") { UseShellExecute = false }).WaitForExit();

        Run(folder, "\"a b\" \"sip:bob@example.test;opaque=1\" Call");

        const string expected = "[a b]\n[sip:bob@example.test;opaque=1]\n[Call]\n";
        string text = null;
        for (int i = 0; i < 100 && text != expected; i++)
        {
            Thread.Sleep(100);
            text = File.Exists(received) ? File.ReadAllText(received) : null;
        }
        Assert.Equal(expected, text);
    }

    [Fact]
    public void ForwardsTheArgumentsToTheRunningApplicationOverPort11000()
    {
        string folder = Deploy();
        // A process named LyncIntegrationApplication stands for the running application.
        string running = Path.Combine(folder, "LyncIntegrationApplication");
        File.Copy("/bin/sleep", running);
        using (Process application = Process.Start(running, "30"))
        {
            TcpListener listener = ListenOnCommandPort();
            try
            {
                IAsyncResult accepted = listener.BeginAcceptTcpClient(null, null);

                Run(folder, "x \"sip:bob@example.test;opaque=1\" Call");

                Assert.True(accepted.AsyncWaitHandle.WaitOne(5000));
                using (TcpClient client = listener.EndAcceptTcpClient(accepted))
                using (var reader = new StreamReader(client.GetStream(), Encoding.Unicode))
                    Assert.Equal("x|sip:bob@example.test;opaque=1|Call<EOF>", reader.ReadToEnd());
            }
            finally
            {
                listener.Stop();
                application.Kill();
            }
        }
    }
}
