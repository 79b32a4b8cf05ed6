/*
 * The benchmark: Benchmark shows the benchmark screen and waits until the user has run the tests
 * (StartBenchmarking) and closed the summary (FinishBenchmark). The tests start each miner that
 * fits the hardware alone for TestDuration and keep its average hashrate. The miners that gave
 * one, with the hardware info, become the stored BenchmarkResult; the result is reported to the
 * server, whose answer is this computer's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Miner.Mining.Miners;
using Miner.Mining.Miners.Controller;
using NLog;

namespace Miner
{
    public enum BenchmarkStage
    {
        Intro,
        Testing,
        Summary,
        Failed,
    }

    public class BenchmarkingModel : BindableBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private SettingsStorage Settings = SettingsStorage.Instance;
        private readonly IMinerController minerController;
        private TaskCompletionSource<object> finishedSource;

        bool benchmarking;
        double progress;
        int testNumber;
        int totalTests;
        BenchmarkStage benchmarkStage;
        int secondsElapsed;
        BenchmarkSummary benchmarkSummary;
        Exception benchmarkException;
        bool benchmarked;

        /// <summary>How long each miner runs in the test.</summary>
        public TimeSpan TestDuration { get; set; } = TimeSpan.FromSeconds(60);

        public BenchmarkingModel(IMinerController minerController)
        {
            this.minerController = minerController;
            benchmarked = Settings.BenchmarkResult != null;
        }

        public bool Benchmarking { get { return benchmarking; } private set { SetProperty(ref benchmarking, value); } }
        public double Progress { get { return progress; } private set { SetProperty(ref progress, value); } }
        public int TestNumber { get { return testNumber; } private set { SetProperty(ref testNumber, value); } }
        public int TotalTests { get { return totalTests; } private set { SetProperty(ref totalTests, value); } }
        public BenchmarkStage BenchmarkStage { get { return benchmarkStage; } private set { SetProperty(ref benchmarkStage, value); } }
        public int SecondsElapsed { get { return secondsElapsed; } private set { SetProperty(ref secondsElapsed, value); } }
        public BenchmarkSummary BenchmarkSummary { get { return benchmarkSummary; } private set { SetProperty(ref benchmarkSummary, value); } }
        public Exception BenchmarkException { get { return benchmarkException; } private set { SetProperty(ref benchmarkException, value); } }
        public bool Benchmarked { get { return benchmarked; } private set { SetProperty(ref benchmarked, value); } }

        public async Task Benchmark()
        {
            finishedSource = new TaskCompletionSource<object>();
            BenchmarkException = null;
            BenchmarkSummary = null;
            BenchmarkStage = BenchmarkStage.Intro;
            Benchmarking = true;
            try
            {
                await finishedSource.Task;
            }
            finally
            {
                Benchmarking = false;
            }
        }

        public async Task StartBenchmarking()
        {
            if (BenchmarkStage == BenchmarkStage.Testing) return;
            BenchmarkException = null;
            BenchmarkSummary = null;
            BenchmarkStage = BenchmarkStage.Testing;
            var started = DateTime.UtcNow;
            using (Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => SecondsElapsed = (int)(DateTime.UtcNow - started).TotalSeconds))
            {
                try
                {
                    SecondsElapsed = 0;
                    var hardware = await HarwareInfoUtil.GetCachedHardwareInfo();
                    var result = new BenchmarkResult { HardwareInfo = hardware };
                    result.WorkingMiners = await TestMiners(MinersToTest(hardware));
                    Settings.BenchmarkResult = result;
                    Benchmarked = true;
                    await SendHardware(result);
                    BenchmarkSummary = new BenchmarkSummary
                    {
                        CpuWorks = result.WorkingMiners.Cpu().Any(),
                        GpuWorks = result.WorkingMiners.Gpu().Any(),
                        LightModeSupported = result.WorkingMiners.Gpu().WithLiteMode().Any(),
                    };
                    BenchmarkStage = BenchmarkStage.Summary;
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                    BenchmarkException = e;
                    BenchmarkStage = BenchmarkStage.Failed;
                }
            }
        }

        /// <summary>Leaves the benchmark screen; without a stored result the preparation fails and is retried.</summary>
        public void FinishBenchmark()
        {
            finishedSource?.TrySetResult(null);
        }

        /// <summary>The CPU miner always; GPU miners only for a GPU of their vendor.</summary>
        private static List<MinerType> MinersToTest(HarwareInfoUtil.HardwareInfo hardware)
        {
            var gpuName = hardware?.Gpu?.Name?.ToUpperInvariant() ?? "";
            var nvidia = gpuName.Contains("NVIDIA");
            var amd = gpuName.Contains("AMD") || gpuName.Contains("ATI") || gpuName.Contains("RADEON");
            return Miners.All.Where(x => x.IsCpuMiner()
                || (x.NeedsNvidia() && nvidia) || (x.NeedsAmd() && amd)
                || (!x.NeedsNvidia() && !x.NeedsAmd() && (nvidia || amd))).ToList();
        }

        private async Task<List<WorkingMiner>> TestMiners(List<MinerType> types)
        {
            var working = new List<WorkingMiner>();
            var failedToStart = new List<MinersFailedToStart.FailedStartInfo>();
            var couldntConnect = 0;
            TotalTests = types.Count;
            Progress = 0;
            for (int i = 0; i < types.Count; i++)
            {
                TestNumber = i + 1;
                var type = types[i];
                var samples = new List<double>();
                var connectionFailed = false;
                EventHandler<object> onHashrate = (s, h) => { if ((MinerType)s == type) lock (samples) samples.Add((double)h); };
                EventHandler<MinerFailReason> onFailed = (s, r) => { if ((MinerType)s == type && r == MinerFailReason.CouldntConnect) connectionFailed = true; };
                minerController.Hashrate += onHashrate;
                minerController.Failed += onFailed;
                try
                {
                    await minerController.StartMiners(false, Settings.EnabledGpus, type);
                    await Task.Delay(TestDuration);
                }
                catch (MinersFailedToStart e)
                {
                    failedToStart.AddRange(e.Miners);
                }
                finally
                {
                    minerController.Hashrate -= onHashrate;
                    minerController.Failed -= onFailed;
                    await minerController.StopMiners();
                }
                double hashrate;
                lock (samples) hashrate = samples.Count > 0 ? samples.Average() : 0;
                logger.Info($"Benchmark {type}: {hashrate} ({samples.Count} samples)");
                if (hashrate > 0)
                    working.Add(new WorkingMiner { MinerType = type, Hashrate = hashrate });
                else if (connectionFailed)
                    couldntConnect++;
                Progress = 100.0 * (i + 1) / types.Count;
            }
            if (working.Count == 0)
            {
                if (failedToStart.Count == types.Count) throw new MinersFailedToStart(failedToStart);
                if (couldntConnect > 0) throw new MinerCouldntConnect();
                throw new NoMinerWorkedException();
            }
            return working;
        }

        private async Task SendHardware(BenchmarkResult result)
        {
            try
            {
                Settings.ComputerId = await Api.Hardware(Settings.InstallationId, result);
            }
            catch (Exception e)
            {
                logger.Debug(e);
            }
        }
    }
}
