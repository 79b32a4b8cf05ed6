// Shared test set-up: a temporary %APPDATA%, a loopback fake of the REST API and the miner pack
// host, the app's registry key cleared per test, and one thread with a synchronization context on
// which the models run (as on the app's UI thread, which also owns Program's mutex).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Win32;
using Miner;
using RestSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Miner.Tests
{
    public class Request
    {
        public string Method, Path, Body;
        public NameValueCollection Headers;
        public NameValueCollection Form => HttpUtility.ParseQueryString(Body ?? "");
    }

    /// <summary>HttpListener on 127.0.0.1 answering the API's endpoints and the miner pack download.</summary>
    public class FakeApi
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
        public readonly ConcurrentDictionary<string, Func<Request, Tuple<int, string>>> Routes = new ConcurrentDictionary<string, Func<Request, Tuple<int, string>>>();
        public byte[] MinerPack;

        public FakeApi()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (true)
            {
                var ctx = await listener.GetContextAsync();
                var req = new Request { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.AbsolutePath, Headers = ctx.Request.Headers };
                using (var r = new StreamReader(ctx.Request.InputStream)) req.Body = r.ReadToEnd();
                Requests.Enqueue(req);
                byte[] body;
                if (req.Path.EndsWith(".zip") && MinerPack != null)
                {
                    body = MinerPack;
                    ctx.Response.StatusCode = 200;
                }
                else
                {
                    var answer = Routes.TryGetValue(req.Method + " " + req.Path, out var route) ? route(req) : Tuple.Create(404, "{}");
                    ctx.Response.StatusCode = answer.Item1;
                    ctx.Response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(answer.Item2);
                }
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public List<Request> Find(string method, string path) => Requests.Where(r => r.Method == method && r.Path == "/api/" + path).ToList();

        public void SetDefaults()
        {
            Routes.Clear();
            Routes["POST /api/v1/auth-token"] = r =>
            {
                var f = r.Form;
                if (f["password"] != "pw") return Tuple.Create(400, "{\"non_field_errors\":[\"bad\"]}");
                if (f["username"].StartsWith("2fa") && f["secret"] == null) return Tuple.Create(400, "{\"secret_required\":true}");
                return Tuple.Create(200, "{\"token\":\"tok\"}");
            };
            Routes["GET /api/v1/profile"] = r => Tuple.Create(200, "{\"user_id\":\"u1\",\"is_confirmed\":true}");
            Routes["GET /api/v1/mining-settings"] = r => Tuple.Create(200, MiningSettingsJson);
            Routes["GET /api/v1/balance"] = r => Tuple.Create(200, BalanceJson);
            Routes["GET /api/v2/last_version"] = r => Tuple.Create(200, "{\"stable\":{\"url\":\"\",\"version\":\"1.0.0\",\"changelog\":\"\"},\"beta\":{\"url\":\"\",\"version\":\"1.0.0\",\"changelog\":\"\"},\"miner_pack_version\":1}");
            Routes["POST /api/v1/stats/hardware"] = r => Tuple.Create(200, "{\"computer_id\":\"pc-1\"}");
            foreach (var ignored in new[] { "POST /api/v1/stats/heartbeat", "POST /api/v1/stats/crash", "POST /api/v2/logs", "PUT /api/v2/computer" })
                Routes[ignored] = r => Tuple.Create(200, "{}");
        }

        const string Xmr = "{\"wallet\":\"W\",\"pass\":\"x\",\"pool\":\"pool.test:3333\",\"other_args\":\"--donate-level=0\",\"worker_id\":\"w1\"}";
        const string Eth = "{\"ewal\":\"E\",\"epool\":\"eth.test:4444\",\"other_args\":\"\",\"worker_id\":\"w1\"}";
        const string Port = "{\"wallet\":\"Z\",\"pass\":\"x\",\"pool\":\"zec.test\",\"port\":3357,\"other_args\":\"\",\"worker_id\":\"w1\"}";
        public static readonly string MiningSettingsJson = "{\"xmr_gpu_amd\":" + Xmr + ",\"xmr_gpu_nvidia\":" + Xmr + ",\"xmr_cpu\":" + Xmr + ",\"eth_gpu\":" + Eth + ",\"exp_gpu\":" + Eth
            + ",\"zec_gpu_nvidia\":" + Port + ",\"zec_gpu_amd\":" + Port + ",\"grin_gpu\":" + Port + ",\"rvn_gpu\":" + Port + "}";
        public const string BalanceJson = "{\"credits_total\":10.5,\"credits_confirmed\":10,\"credits_unconfirmed\":0.5,\"date\":1,\"chosen_currency\":\"USD\",\"currency_info\":["
            + "{\"currency\":\"BTC\",\"balance\":0.001,\"eth_hashing_coeff\":0.02,\"exp_hashing_coeff\":0.01,\"xmr_hashing_coeff\":0.5,\"zec_hashing_coeff\":0.1,\"grin_hashing_coeff\":0.1,\"rvn_hashing_coeff\":0.1,\"withdrawable\":0.0005},"
            + "{\"currency\":\"USD\",\"balance\":12,\"eth_hashing_coeff\":2,\"exp_hashing_coeff\":1,\"xmr_hashing_coeff\":5,\"zec_hashing_coeff\":1,\"grin_hashing_coeff\":1,\"rvn_hashing_coeff\":1,\"withdrawable\":6}]}";
    }

    /// <summary>A thread running posted work in order, with itself as SynchronizationContext.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

        public UiThread()
        {
            var thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in queue.GetConsumingEnumerable()) work.Item1(work.Item2);
            }) { IsBackground = true };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(Tuple.Create(d, state));

        public T Invoke<T>(Func<T> f)
        {
            var done = new TaskCompletionSource<T>();
            Post(_ => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } }, null);
            if (!done.Task.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("The UI thread is blocked.");
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action a) => Invoke(() => { a(); return 0; });

        /// <summary>Starts an async call on this thread and waits for it.</summary>
        public void Await(Func<Task> f, int seconds = 30) => Assert.True(Invoke(f).Wait(TimeSpan.FromSeconds(seconds)), "timed out");
    }

    public static class Env
    {
        public static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-run");
        public static readonly string AppData = Path.Combine(Root, "config");
        public static readonly string MinersDir = Path.Combine(AppData, "Selbera");
        public static readonly FakeApi Api;
        public static readonly UiThread Ui = new UiThread();
        public const string AppKey = @"Software\Selbera\Selbera";

        static Env()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            // Under Mono every running miner process holds pool threads (its pipe readers and exit wait).
            ThreadPool.SetMinThreads(32, 32);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("SELBERA_NO_SENTRY", "1");
            // No graphics adapters, whatever this machine has: the benchmark tests the CPU miner only.
            OpenHardwareMonitor.Hardware.Computer.DrmRoot = Path.Combine(Root, "no-drm");
            // Windows always has the Run key; a fresh Mono registry does not.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Dispose();
            Api = new FakeApi { MinerPack = MinerPack() };
            Api.SetDefaults();
            // Program's mutex belongs to the thread that initialises Program: the UI thread.
            Ui.Invoke(() => RuntimeHelpers.RunClassConstructor(typeof(Program).TypeHandle));
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Selbera", false);
                using (var run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true)) run?.DeleteValue("Selbera", false);
            };
            typeof(MinersDownloadModel).GetField("MINERS_URL", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Api.Url + "installer/miners/selbera2130-reintroduced-rvn.zip");
            var client = (RestClient)typeof(Miner.Api).GetField("client", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            client.BaseUrl = new Uri(Api.Url + "api/");
        }

        /// <summary>A miner pack whose selbera{N}\selbera{N}.exe are the fake miner.</summary>
        static byte[] MinerPack()
        {
            var exe = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(Env).Assembly.Location), "FakeMiner.exe"));
            return Zip(Enumerable.Range(0, 10).ToDictionary(i => $"selbera{i}/selbera{i}.exe", i => exe));
        }

        public static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    foreach (var e in entries)
                        using (var s = zip.CreateEntry(e.Key).Open()) s.Write(e.Value, 0, e.Value.Length);
                return ms.ToArray();
            }
        }

        /// <summary>Empties the app's registry key and the settings cache, drops the token.</summary>
        public static void Reset()
        {
            Registry.CurrentUser.DeleteSubKeyTree(AppKey, false);
            var storage = typeof(Storage).GetField("storage", BindingFlags.NonPublic | BindingFlags.Instance);
            ((Dictionary<string, string>)storage.GetValue(Storage.Instance)).Clear();
            Miner.Api.SetAuthToken(null);
            Api.SetDefaults();
            while (Api.Requests.TryDequeue(out _)) { }
        }

        public static string RegistryValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(AppKey))
                return key?.GetValue(name) as string;
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("Waited in vain for " + what);
                Thread.Sleep(50);
            }
        }
    }
}
