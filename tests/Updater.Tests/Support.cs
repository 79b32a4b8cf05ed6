using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    /// <summary>A temporary program folder: the build output copied, programs started from it with mono.</summary>
    sealed class Sandbox : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "updtests-" + Guid.NewGuid().ToString("N"));
        readonly List<Process> started = new List<Process>();

        public Sandbox()
        {
            Directory.CreateDirectory(Dir);
            foreach (string f in Directory.GetFiles(Path.GetDirectoryName(typeof(Sandbox).Assembly.Location)))
                if (!Path.GetFileName(f).StartsWith("xunit") && !Path.GetFileName(f).StartsWith("Microsoft.")) File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
        }

        public string this[string name] => Path.Combine(Dir, name);

        /// <summary>Writes an executable shell script (a native program the code starts or kills).</summary>
        public void Script(string name, string body)
        {
            File.WriteAllText(this[name], "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x \"" + this[name] + "\"").WaitForExit();
        }

        /// <summary>Starts mono on a program of this folder, HOME pointing into the folder.</summary>
        public Process Start(string program, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + this[program] + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir
            };
            psi.EnvironmentVariables["HOME"] = Dir;
            var p = Process.Start(psi);
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            started.Add(p);
            return p;
        }

        /// <summary>Runs a program to its end (or kills it after timeoutMs) and returns its output.</summary>
        public string Run(int timeoutMs, string program, params string[] args)
        {
            var p = Start(program, args);
            var output = p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(timeoutMs)) p.Kill();
            return output.Result;
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public void Track(Process p) => started.Add(p);

        public void Dispose()
        {
            foreach (var p in started) try { if (!p.HasExited) p.Kill(); } catch (Exception) { }
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }
    }

    /// <summary>Loopback HTTP server answering fixed paths (others: 404).</summary>
    sealed class Loopback : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string Url;

        public Loopback()
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var c = listener.GetContext();
                        byte[] body;
                        if (Files.TryGetValue(c.Request.Url.AbsolutePath, out body)) { c.Response.ContentLength64 = body.Length; c.Response.OutputStream.Write(body, 0, body.Length); }
                        else c.Response.StatusCode = 404;
                        c.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Put(string path, string text) => Files[path] = Encoding.UTF8.GetBytes(text);

        public void Dispose() => listener.Close();
    }
}
