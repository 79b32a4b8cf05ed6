// The jobs of the Selbera model layer, run under Mono against the loopback fake API and the fake
// miner executable (the WPF window itself does not run here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Miner.Model.Models.Mining.Data;
using Miner.Models;
using Miner.Models.Base;
using Xunit;

namespace Miner.Tests
{
    public class AuthorizationTests
    {
        [Fact]
        public async Task SignInAsksForTheSecondFactorAndStoresTheToken()
        {
            Env.Reset();
            var auth = new AuthorizingModel();
            Assert.False(auth.Authorized);
            var pending = auth.Authorize(false);

            // A server error is reported, not taken as a sign-in with no token.
            Env.Api.Routes["POST /api/v1/auth-token"] = r => Tuple.Create(500, "{\"detail\":\"Server error\"}");
            auth.EmailInput = "a@example.test";
            auth.PasswordInput = "pw";
            await auth.VerifyEmailPassword();
            Assert.IsType<ApiException>(auth.AuthException);
            Assert.False(auth.Authorized);
            Env.Api.SetDefaults();

            auth.EmailInput = "2fa@example.test";
            auth.PasswordInput = "wrong";
            await auth.VerifyEmailPassword();
            Assert.IsType<ApiAuthInvalidCredentialsException>(auth.AuthException);

            auth.PasswordInput = "pw";
            await auth.VerifyEmailPassword();
            Assert.True(auth.SecretRequired);
            Assert.False(pending.IsCompleted);

            auth.SecretInput = "123456";
            await auth.VerifyEmailPassword();
            Assert.True(auth.Authorized);
            Assert.Null(auth.AuthException);
            Assert.Equal("123456", Env.Api.Find("POST", "v1/auth-token").Last().Form["secret"]);
            Assert.Equal("tok", Env.RegistryValue(SettingsStorage.AuthTokenStorageKey));
            Assert.Equal("2fa@example.test", Env.RegistryValue(SettingsStorage.EmailStorageKey));
            Assert.True(pending.Wait(5000));
        }

        [Fact]
        public async Task RefusedTokenSignsOutOnBalanceLoad()
        {
            Env.Reset();
            SettingsStorage.Instance.AuthToken = "old";
            var auth = new AuthorizingModel();
            Assert.True(auth.Authorized);
            Env.Api.Routes["GET /api/v1/balance"] = r => Tuple.Create(401, "{\"detail\":\"Invalid token.\"}");
            var loading = new LoadingModel(null, auth, null, null, null);
            await loading.LoadBalance();
            Assert.False(auth.Authorized);
            Assert.Null(Env.RegistryValue(SettingsStorage.AuthTokenStorageKey));
            Assert.Equal("Token old", Env.Api.Find("GET", "v1/balance").Single().Headers["Authorization"]);
        }

        [Fact]
        public async Task ReloadsMiningSettingsWithoutAnOptionalBlock()
        {
            Env.Reset();
            Miner.Api.SetAuthToken("tok");
            var settings = Newtonsoft.Json.Linq.JObject.Parse(FakeApi.MiningSettingsJson);
            settings.Remove("grin_gpu");
            Env.Api.Routes["GET /api/v1/mining-settings"] = r => Tuple.Create(200, settings.ToString());
            var loading = new LoadingModel(null, null, null, null, null);
            Assert.True(await loading.LoadMiningSettings());
            Assert.False(await loading.LoadMiningSettings());
            Assert.Null(SettingsStorage.Instance.MiningSettings.grin_gpu);
        }
    }

    public class MinerPackTests
    {
        [Fact]
        public void DownloadsAndInstallsTheMinerPack()
        {
            Env.Reset();
            var model = new MinersDownloadModel();
            // On the UI thread, as in the program: the download's progress events come in order before its end.
            Env.Ui.Await(model.DownloadMiners);
            Assert.Null(model.MinersDownloadException);
            Assert.Equal(MinersDownloadStatus.Ready, model.MinersDownloadStatus);
            Assert.Equal(100, model.MinersDownloadProgress);
            Assert.Equal("selbera2130-reintroduced-rvn.zip", Env.RegistryValue(SettingsStorage.InstalledMinersVersionKey));
            Assert.True(File.Exists(Path.Combine(Env.MinersDir, "selbera5", "selbera5.exe")));
        }

        [Fact]
        public void RefusesEntriesOutsideTheMinersFolder()
        {
            Env.Reset();
            var model = new MinersDownloadModel();
            var zip = Env.Zip(new Dictionary<string, byte[]> { { "../escaped.exe", new byte[] { 1 } } });
            Assert.Throws<InvalidDataException>(() => model.ExtractMinersFromBytes(zip, p => { }));
            Assert.False(File.Exists(Path.Combine(Env.AppData, "escaped.exe")));
        }

        [Fact]
        public void InstallsAPackWithFolderEntries()
        {
            Env.Reset();
            var model = new MinersDownloadModel();
            var zip = Env.Zip(new Dictionary<string, byte[]> { { "extra/", new byte[0] }, { "extra/tool.exe", new byte[] { 1 } } });
            model.ExtractMinersFromBytes(zip, p => { });
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(Env.MinersDir, "extra", "tool.exe")));
        }
    }

    public class LifecycleTests
    {
        /// <summary>
        /// Preparation (settings, balance, profile, miner pack), benchmark with the fake miner,
        /// mining with hashrates, heartbeat and earnings, pause and resume, logout.
        /// </summary>
        [Fact]
        public void PreparesBenchmarksMinesPausesAndResumes()
        {
            Env.Reset();
            SettingsStorage.Instance.AuthToken = "tok";
            SettingsStorage.Instance.ChosenCurrency = Utils.CurrencyUtil.CurrencyFromTicker(CurrencyTicker.USD);
            var lines = new ConcurrentQueue<string>();
            Program.Controller.LogLine += (s, l) => lines.Enqueue(s + ": " + l);
            var model = Env.Ui.Invoke(() => new MainModel());
            // NotificationsModel starts its checkers through Rx's ObserveOnDispatcher, which needs WPF's
            // Dispatcher (Mono's WindowsBase throws NotImplementedException): unhook it here; the
            // checkers are tested on their own below.
            model.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)Delegate.CreateDelegate(
                typeof(System.ComponentModel.PropertyChangedEventHandler), model.NotificationsModel, "MainModel_PropertyChanged");
            model.BenchmarkingModel.TestDuration = TimeSpan.FromSeconds(1.5);
            model.MiningModel.HeartbeatInterval = TimeSpan.FromSeconds(1);
            model.MiningModel.HashrateInterval = TimeSpan.FromSeconds(0.5);
            try
            {
                Env.WaitFor(() => model.BenchmarkingModel.Benchmarking, "the benchmark screen");
                // First run: autostart on, lite mode while the user is active.
                using (var run = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                    Assert.EndsWith(" --from-startup", (string)run.GetValue("Selbera"));
                Assert.Equal(WhenUserIsActiveMode.LiteMode, SettingsStorage.Instance.WhenUserIsActiveMode);
                Assert.NotNull(SettingsStorage.Instance.MiningSettings);
                Assert.Equal(10.5f, model.CurrentBalance.credits_total);
                Assert.Equal("u1", SettingsStorage.Instance.Profile.user_id);
                Assert.True(File.Exists(Path.Combine(Env.MinersDir, "selbera0", "selbera0.exe")));

                Env.Ui.Await(() => model.BenchmarkingModel.StartBenchmarking());
                Assert.Null(model.BenchmarkingModel.BenchmarkException);
                Assert.True(model.BenchmarkingModel.BenchmarkSummary.CpuWorks);
                Assert.Equal(120, SettingsStorage.Instance.BenchmarkResult.GetHashrate(MinerType.MoneroCpuNew));
                Assert.Equal("pc-1", SettingsStorage.Instance.ComputerId);
                Assert.Contains("\"miner_xmr_claymore_cpu\":true", Env.Api.Find("POST", "v1/stats/hardware").Single().Body);

                while (lines.TryDequeue(out _)) { }
                Env.Ui.Invoke(() => model.BenchmarkingModel.FinishBenchmark());
                Env.WaitFor(() => model.State is MiningState && model.MiningModel.MiningStatus == MiningStatus.Mining, "mining", 40);
                Env.WaitFor(() => lines.Any(l => l.StartsWith("MoneroCpuNew: args: ") && l.Contains("-o pool.test:3333 -u W -p x --rig-id w1")), "the miner's arguments");
                Assert.All(lines, l => Assert.StartsWith("MoneroCpuNew: ", l));

                Env.WaitFor(() => model.MiningModel.Hashrate?[MinerType.MoneroCpuNew] == 120, "the hashrate");
                Assert.Equal(0, model.MiningModel.Hashrate[MinerType.EthereumGpu]);
                // USD: xmr coefficient 5 * 120 H/s / 100.
                Assert.Equal(6, model.Daily, 3);
                Assert.Equal(186, model.Monthly, 3);
                Env.WaitFor(() => Env.Api.Find("POST", "v1/stats/heartbeat").Any(r => r.Form["hashrate_xmr_cpu"] == "120"), "a heartbeat");
                var heartbeat = Env.Api.Find("POST", "v1/stats/heartbeat").First(r => r.Form["hashrate_xmr_cpu"] == "120");
                Assert.Equal("pc-1", heartbeat.Headers["X-App-Computer-Id"]);
                Assert.Equal(model.MiningModel.InLightMode ? "0" : "100", heartbeat.Form["mode"]);

                Env.Ui.Invoke(() => model.Pause(PauseType.Indefinite));
                Env.WaitFor(() => model.State is PausedState && model.MiningModel.MiningStatus == MiningStatus.Stopped, "the pause");
                Assert.True(SettingsStorage.Instance.TotalMiningTime > TimeSpan.Zero);

                // The settings are loaded again; a pool the miner cannot reach is reported to the logs endpoint.
                Env.Api.Routes["GET /api/v1/mining-settings"] = r => Tuple.Create(200, FakeApi.MiningSettingsJson.Replace("pool.test:3333", "unreachable:3333"));
                Env.Ui.Invoke(() => model.Start());
                Env.WaitFor(() => model.State is MiningState && model.MiningModel.MiningStatus == MiningStatus.Mining, "mining again");
                Env.WaitFor(() => Env.Api.Find("POST", "v2/logs").Any(), "a log report");
                Assert.Contains("\"miner\":5,\"reason\":" + (int)LogReason.MinerCouldntConnect, Env.Api.Find("POST", "v2/logs").First().Body);

                Env.Ui.Invoke(() => model.Logout());
                Env.WaitFor(() => model.State is PreparingState && !model.AuthorizingModel.Authorized, "the login form");
                Assert.Null(Env.RegistryValue(SettingsStorage.AuthTokenStorageKey));
                Assert.Equal(MiningStatus.Stopped, model.MiningModel.MiningStatus);
            }
            finally
            {
                Program.ShutdownMiners().Wait();
            }
        }
    }

    public class MinerControllerTests
    {
        [Fact]
        public void MissingMinerExecutableFailsAsFileNotFound()
        {
            Env.Reset();
            SettingsStorage.Instance.MiningSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<MiningSettingsResponse>(FakeApi.MiningSettingsJson);
            Directory.CreateDirectory(Path.Combine(Env.MinersDir, "selbera3"));
            File.Delete(Path.Combine(Env.MinersDir, "selbera3", "selbera3.exe"));
            Directory.CreateDirectory(Path.Combine(Env.MinersDir, "selbera4"));
            Directory.Delete(Path.Combine(Env.MinersDir, "selbera4"), true);
            var e = Assert.Throws<Mining.Miners.MinersFailedToStart>(() =>
                Program.Controller.StartMiners(false, null, MinerType.MoneroGpuNvidia, MinerType.MoneroGpuAmdStak).GetAwaiter().GetResult());
            Assert.Equal(new[] { "selbera3.exe", "selbera4.exe" }, e.Miners.Select(m => m.ExeName).ToArray());
            Assert.IsType<FileNotFoundException>(e.Miners.First().Exception);
            Assert.IsType<DirectoryNotFoundException>(e.Miners.Last().Exception);
        }
    }

    public class NotificationTests
    {
        [Fact]
        public void CheckersReportMissingMinersAndTheManagerKeepsOneNotificationPerKey()
        {
            Env.Reset();
            Directory.CreateDirectory(Path.Combine(Env.MinersDir, "selbera3"));
            File.Delete(Path.Combine(Env.MinersDir, "selbera3", "selbera3.exe"));
            List<string> missing = null;
            var checker = new Utils.MinerPresenseChecker();
            checker.MinerPresenseChanged += (s, m) => missing = m;
            checker.Watch();
            Assert.Contains("selbera3.exe", missing);
            bool? oldWindows = null;
            var windows = new Utils.WindowsVersionChecker();
            windows.WindowsVersionChecked += (s, old) => oldWindows = old;
            windows.Watch();
            Env.WaitFor(() => oldWindows != null, "the Windows check");
            Assert.False(oldWindows);

            var manager = new Notifications.NotificationManager(new Notifications.NotificationStorage());
            var added = 0;
            ((System.Collections.Specialized.INotifyCollectionChanged)manager.Notifications).CollectionChanged += (s, e) => { if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) added++; };
            manager.NotificationProvider.SendNotification(new Notifications.Notification { Key = "missingMiners", Title = "a" });
            manager.NotificationProvider.SendNotification(new Notifications.Notification { Key = "missingMiners", Title = "b" });
            manager.NotificationProvider.SendNotification(new Notifications.Notification { Key = "oldDriver", Title = "c" });
            manager.NotificationProvider.RevokeNotification("oldDriver");
            Assert.Equal(2, added);
            Assert.Equal("b", Assert.Single(manager.Notifications).Title);
            Assert.Equal("b", Assert.Single(new Notifications.NotificationManager(new Notifications.NotificationStorage()).Notifications).Title);
        }
    }

    public class UpdateTests
    {
        [Fact]
        public void ChecksTheChannelAndAppliesTheRelease()
        {
            Env.Reset();
            var feed = Path.Combine(Env.Root, "releases");
            Directory.CreateDirectory(feed);
            var package = Env.Zip(new Dictionary<string, byte[]> { { "lib/net45/Selbera.exe", Encoding.UTF8.GetBytes("new version") } });
            File.WriteAllBytes(Path.Combine(feed, "Selbera-2.15.0-full.nupkg"), package);
            var sha1 = BitConverter.ToString(SHA1.Create().ComputeHash(package)).Replace("-", "");
            File.WriteAllText(Path.Combine(feed, "RELEASES"), $"{sha1} Selbera-2.15.0-full.nupkg {package.Length}\n");
            Env.Api.Routes["GET /api/v2/last_version"] = r => Tuple.Create(200,
                "{\"stable\":{\"url\":\"" + feed + "\",\"version\":\"2.13.0\",\"changelog\":\"old\"},\"beta\":{\"url\":\"" + feed + "\",\"version\":\"2.15.0\",\"changelog\":\"new\"},\"miner_pack_version\":7}");

            var update = new UpdateModel();
            var loading = new LoadingModel(null, null, null, null, update);
            Env.Ui.Await(() => loading.LoadLastVersion());
            Assert.Null(update.UpdateInfo.VersionToUpdateTo);
            Assert.Equal(7, update.UpdateInfo.MinerPackVersion);

            SettingsStorage.Instance.UseBetaChannel = true;
            Env.Ui.Await(() => loading.LoadLastVersion());
            Assert.Equal("2.15.0", update.UpdateInfo.VersionToUpdateTo.ToString());
            Assert.True(update.UpdateInfo.IsBeta);
            Assert.Equal("new", update.UpdateInfo.Changelog);

            var closing = false;
            update.ClosingRequest += (s, e) => closing = true;
            Env.Ui.Await(() => update.Update());
            Assert.Null(update.UpdateException);
            Assert.Equal(UpdateStatus.Ready, update.UpdateStatus);
            Assert.True(closing);
            var installed = Directory.GetFiles(Path.Combine(Env.Root, "data"), "Selbera.exe", SearchOption.AllDirectories);
            Assert.Equal("new version", File.ReadAllText(Assert.Single(installed)));
        }
    }

    public class SettingsTests
    {
        [Fact]
        public void SettingsLiveInTheRegistry()
        {
            Env.Reset();
            var settings = new SettingsModel(null, null);
            var modeChanged = false;
            settings.WhenUserIsActiveModeChanged += (s, e) => modeChanged = true;

            settings.CryptoNightEnabled = false;
            settings.LightModeTimeout = TimeSpan.FromMinutes(15);
            settings.WhenUserIsActiveMode = WhenUserIsActiveMode.LiteMode;
            Assert.True(modeChanged);
            Assert.Equal("0:15:00", Env.RegistryValue("LightModeTimeoutStorageKey"));
            Assert.Equal("MoneroGpuNvidia,MoneroGpuAmdStak,MoneroCpuNew", string.Join(",", new MinerExcluder().ExcludedMiners()));
            Assert.NotNull(settings.EnabledGpus);

            // A fresh process reads what the registry holds; a timeout that is not offered falls back to 5 minutes.
            Env.Reset();
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Env.AppKey))
            {
                key.SetValue("ExcludedAlgosKey", "[4]");
                key.SetValue("LightModeTimeoutStorageKey", "0:07:00");
            }
            Assert.False(settings.EquihashEnabled);
            Assert.True(settings.CryptoNightEnabled);
            Assert.Equal(TimeSpan.FromMinutes(5), settings.LightModeTimeout);
            Assert.Equal("0:05:00", Env.RegistryValue("LightModeTimeoutStorageKey"));
        }
    }

    public class DeciderTests
    {
        static BenchmarkResult Result(params (MinerType, double)[] miners) =>
            new BenchmarkResult { WorkingMiners = miners.Select(m => new WorkingMiner { MinerType = m.Item1, Hashrate = m.Item2 }).ToList() };

        [Fact]
        public void PicksTheMostProfitableMinersOrFallsBackToThePriorityList()
        {
            var balance = new Newtonsoft.Json.JsonSerializer().Deserialize<BalanceResponse>(new Newtonsoft.Json.JsonTextReader(new StringReader(FakeApi.BalanceJson)));
            // BTC: eth 0.02 * 30 = 0.6 against xmr 0.5 * 500 / 100 = 2.5.
            var result = Result((MinerType.EthereumGpu, 30), (MinerType.MoneroGpuNvidia, 500), (MinerType.MoneroCpuNew, 100));
            var decided = new MinerDecider().Decide(result, balance);
            Assert.Equal(MinerType.MoneroGpuNvidia, decided.FullModeMiner);
            Assert.Equal(MinerType.MoneroGpuNvidia, decided.LightModeMiner);
            Assert.Equal(MinerType.MoneroCpuNew, decided.CpuMiner);
            Assert.Equal(MinerType.EthereumGpu, new MinerDecider().Decide(result, balance, new[] { MinerType.MoneroGpuNvidia }).FullModeMiner);

            var fallback = new MinerDecider().Decide(result, null);
            Assert.Equal(MinerType.EthereumGpu, fallback.FullModeMiner);
            Assert.Equal(new List<MinerType> { MinerType.MoneroGpuNvidia }, fallback.MinersToStart(new Utils.Base.MiningMode { InLightMode = true }));
            Assert.Equal(new List<MinerType> { MinerType.MoneroCpuNew }, new MinerDecider().Decide(Result((MinerType.MoneroCpuNew, 100)), balance)
                .MinersToStart(new Utils.Base.MiningMode { InLightMode = true }));
        }
    }
}
