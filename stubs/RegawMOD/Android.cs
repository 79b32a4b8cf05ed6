// Stand-in for RegawMOD.Android (Android device library). It hands the work to the `adb` tool found on PATH
// (Debian package adb): devices are listed with `adb devices`, commands such as `forward` are run for real.
using System;
using System.Diagnostics;
using System.Linq;

namespace RegawMOD.Android
{
    public sealed class AndroidController : IDisposable
    {
        static AndroidController instance;
        static readonly object sync = new object();

        public static AndroidController Instance
        {
            get
            {
                lock (sync) return instance ?? (instance = new AndroidController());
            }
        }

        // True when `adb devices` lists at least one device in state "device".
        public bool HasConnectedDevices
        {
            get
            {
                string output = Adb.Run(Adb.FormAdbCommand("devices"));
                return output.Split('\n')
                    .Select(line => line.Trim().Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    .Any(f => f.Length >= 2 && f[1] == "device");
            }
        }

        public void Dispose()
        {
            lock (sync) instance = null;
        }
    }

    public class AdbCommand
    {
        internal readonly string Arguments;

        internal AdbCommand(string arguments)
        {
            Arguments = arguments;
        }
    }

    public static class Adb
    {
        public static AdbCommand FormAdbCommand(string command, params string[] args)
        {
            return new AdbCommand(string.Join(" ", new[] { command }.Concat(args)));
        }

        public static void ExecuteAdbCommandNoReturn(AdbCommand command)
        {
            Run(command);
        }

        // Runs adb with the command's arguments, waits for it and returns its standard output.
        internal static string Run(AdbCommand command)
        {
            var info = new ProcessStartInfo("adb", command.Arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(info))
            {
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
