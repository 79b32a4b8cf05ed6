using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class ClearCacheTests
{
    static string RunMainOnTemporaryHome()
    {
        string home = Path.Combine(Path.GetTempPath(), "clearcache-" + Guid.NewGuid().ToString("N"));
        string cache = Path.Combine(home, ".webraptorCache");
        Directory.CreateDirectory(Path.Combine(cache, "Cache"));
        File.WriteAllText(Path.Combine(cache, "Cache", "data_0"), "x");
        // Mono reads HOME once per process, so Program.Main runs in a process of its own, as a user starts it.
        var start = new ProcessStartInfo("mono", "\"" + Type.GetType("ClearCache.Program, ClearCache").Assembly.Location + "\"") { UseShellExecute = false };
        start.EnvironmentVariables["HOME"] = home;
        using (Process program = Process.Start(start))
            Assert.True(program.WaitForExit(20000));
        return cache;
    }

    [Fact]
    public void DeletesTheCacheWhenTheBrowserIsNotRunning()
    {
        // Short-lived processes end while the program looks through the running ones, as on a busy machine.
        bool done = false;
        var churn = new Thread(() => { while (!done) { Process.Start("/bin/sleep", "0.02").Dispose(); Thread.Sleep(5); } });
        churn.Start();
        try { Assert.False(Directory.Exists(RunMainOnTemporaryHome())); }
        finally { done = true; churn.Join(); }
    }

    [Fact]
    public void KeepsTheCacheWhileAProcessNamedWebRaptorRuns()
    {
        string exe = Path.Combine(Path.GetTempPath(), "clearcache-" + Guid.NewGuid().ToString("N"), "WebRaptor");
        Directory.CreateDirectory(Path.GetDirectoryName(exe));
        File.Copy("/bin/sleep", exe);
        using (Process browser = Process.Start(exe, "30"))
        {
            try
            {
                Assert.True(Directory.Exists(RunMainOnTemporaryHome()));
            }
            finally
            {
                browser.Kill();
                browser.WaitForExit();
            }
        }
    }
}
