using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Updater.Tests
{
    /// <summary>001_EvdeVan: runs from a temporary program folder (restart, kill, settings) or in this process (tray).</summary>
    public class EvdeVanTests
    {
        static void GuardedScript(Sandbox box) =>
            box.Script("Guarded.exe", "echo \"$$ $1\" >> \"" + box["started.txt"] + "\"\nexec sleep 60");

        static void KillStarted(Sandbox box)
        {
            if (File.Exists(box["started.txt"]))
                foreach (var line in File.ReadAllLines(box["started.txt"]))
                    try { Process.GetProcessById(int.Parse(line.Split(' ')[0])).Kill(); } catch (Exception) { }
        }

        static string[] Started(Sandbox box) =>
            File.Exists(box["started.txt"]) ? File.ReadAllLines(box["started.txt"]) : new string[0];

        [Fact]
        public void Monitor_RestartsProgramEachTimeItDies()
        {
            using (var box = new Sandbox())
            {
                GuardedScript(box);
                var program = Process.Start(box["Guarded.exe"], "first");
                box.Track(program);
                var watchdog = box.Start("Driver.exe", "EvdeVan.exe", "-", program.Id.ToString(), "Guarded");
                try
                {
                    // The watchdog has seen the program running (status printed, then a few passes of its loop).
                    Assert.True(Sandbox.WaitFor(() => watchdog.StandardOutput.ReadLine()?.StartsWith("LblStatus") ?? true, 20000));
                    Thread.Sleep(3000);
                    program.Kill();
                    Assert.True(Sandbox.WaitFor(() => Started(box).Length == 2, 30000));
                    Assert.EndsWith(" restart", Started(box)[1]);

                    Thread.Sleep(3000);
                    Process.GetProcessById(int.Parse(Started(box)[1].Split(' ')[0])).Kill();
                    Assert.True(Sandbox.WaitFor(() => Started(box).Length == 3, 30000));
                    Assert.EndsWith(" restart", Started(box)[2]);
                }
                finally { KillStarted(box); }
            }
        }

        [Fact]
        public void RestartButton_StartsProgramBesideWatchdog()
        {
            using (var box = new Sandbox())
            {
                GuardedScript(box);
                box.Start("Driver.exe", "EvdeVan.exe", "BtnRestart", Process.GetCurrentProcess().Id.ToString(), "Guarded");
                try
                {
                    Assert.True(Sandbox.WaitFor(() => File.Exists(box["started.txt"]), 20000));
                }
                finally { KillStarted(box); }
            }
        }

        [Fact]
        public void KillButton_EndsQuabetraProcesses()
        {
            using (var box = new Sandbox())
            {
                File.Copy("/bin/sleep", box["Quabetra"]);
                var program = Process.Start(box["Quabetra"], "60");
                box.Track(program);
                box.Start("Driver.exe", "EvdeVan.exe", "BtnKill");
                Assert.True(program.WaitForExit(20000));
            }
        }

        [Fact]
        public void MonitoringSwitch_IsSavedAcrossRuns()
        {
            using (var box = new Sandbox())
            {
                var first = box.Start("Driver.exe", "EvdeVan.exe", "CbOpen");
                Assert.True(Sandbox.WaitFor(() => first.StandardOutput.ReadLine()?.StartsWith("CbOpen=") ?? true, 20000));
                Assert.True(Sandbox.WaitFor(() => Directory.GetFiles(box.Dir, "user.config", SearchOption.AllDirectories)
                    .Any(f => File.ReadAllText(f).Contains("</configuration>")), 20000));
                first.Kill();
                first.WaitForExit();

                var second = box.Start("Driver.exe", "EvdeVan.exe", "-");
                string line = null;
                Sandbox.WaitFor(() => (line = second.StandardOutput.ReadLine()) == null || line.StartsWith("CbOpen="), 20000);
                second.Kill();
                Assert.Equal("CbOpen=False", line);
            }
        }

        static void OnSta(Action action)
        {
            Exception error = null;
            var t = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null) throw new Exception("UI thread failed", error);
        }

        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void CloseGoesToTray_TrayMenuOpensAndExits()
        {
            OnSta(() =>
            {
                var form = new EvdeVan.FormMain(new string[0]);
                form.Show();
                Application.DoEvents();

                form.Close();
                Assert.False(form.Visible);
                Assert.False(form.IsDisposed);

                var menu = Field<ContextMenu>(form, "mNotifyIconMenu");
                menu.MenuItems[0].PerformClick();
                Assert.True(form.Visible);

                menu.MenuItems[2].PerformClick();
                Assert.True(form.IsDisposed);
                Assert.False(Field<NotifyIcon>(form, "NiMain").Visible);
            });
        }
    }
}
