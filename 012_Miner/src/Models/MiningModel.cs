/*
 * The mining session. BeInState picks the mode for the user's activity (Pause asks MainModel to
 * pause), lets the decider choose the miners from the benchmark and the balance, starts them and
 * then, until LeaveState: collects their hashrates (Hashrate for the view, per coin and device for
 * the heartbeat), sends a heartbeat every HeartbeatInterval, reports miner failures to the logs
 * endpoint, switches between full and lite mode when the user's activity changes, and adds up
 * the mining time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Miner.Common.Interfacies;
using Miner.Model.Models.Mining.Data;
using Miner.Mining.Miners;
using Miner.Mining.Miners.Controller;
using Miner.Models.Base;
using Miner.Utils;
using Miner.Utils.Base;
using NLog;

namespace Miner
{
    /// <summary>Hashrate per miner type; 0 for a type that is not mining.</summary>
    public class HashrateTable
    {
        private readonly Dictionary<MinerType, double> hashrates;

        public HashrateTable(Dictionary<MinerType, double> hashrates)
        {
            this.hashrates = hashrates ?? new Dictionary<MinerType, double>();
        }

        public double this[MinerType type] => hashrates.TryGetValue(type, out var h) ? h : 0;
    }

    public class MiningModel : BindableBase, IStateModel
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private SettingsStorage Settings = SettingsStorage.Instance;

        private readonly MainModel mainModel;
        private readonly LoadingModel loadingModel;
        private readonly IMinerController minerController;
        private readonly IMinerExcluder minerExcluder;
        private readonly IMinerDecider minerDecider;

        private readonly SemaphoreSlim minersLock = new SemaphoreSlim(1, 1);
        private TaskCompletionSource<object> miningSource;
        private List<IDisposable> subscriptions = new List<IDisposable>();
        private MinerHashrateStatCollector minerHashrates = new MinerHashrateStatCollector();
        private CoinAndPuHashrateStatCollector heartbeatHashrates = new CoinAndPuHashrateStatCollector();
        private WhenUserIsActiveMode currentMode;
        private DateTime lastMiningTimeUpdate;

        HashrateTable hashrate;
        bool inLightMode;
        MiningStatus miningStatus;
        Exception miningException;

        public TimeSpan HeartbeatInterval { get; set; } = TimeSpan.FromMinutes(1);
        public TimeSpan HashrateInterval { get; set; } = TimeSpan.FromSeconds(10);
        public TimeSpan ModeCheckInterval { get; set; } = TimeSpan.FromSeconds(1);

        public MiningModel(MainModel mainModel, LoadingModel loadingModel, IMinerController minerController, IMinerExcluder minerExcluder, IMinerDecider minerDecider)
        {
            this.mainModel = mainModel;
            this.loadingModel = loadingModel;
            this.minerController = minerController;
            this.minerExcluder = minerExcluder;
            this.minerDecider = minerDecider;
        }

        public event EventHandler PauseRequired;

        public HashrateTable Hashrate { get { return hashrate; } private set { SetProperty(ref hashrate, value); } }
        public bool InLightMode { get { return inLightMode; } private set { SetProperty(ref inLightMode, value); } }
        public MiningStatus MiningStatus { get { return miningStatus; } private set { SetProperty(ref miningStatus, value); } }
        public Exception MiningException { get { return miningException; } private set { SetProperty(ref miningException, value); } }

        public async Task BeInState(IState state)
        {
            var source = miningSource = new TaskCompletionSource<object>();
            lastMiningTimeUpdate = DateTime.UtcNow;
            currentMode = UserIsActiveUtil.ModeToUseNow;
            if (currentMode == WhenUserIsActiveMode.Pause)
            {
                PauseRequired?.Invoke(this, EventArgs.Empty);
                await source.Task;
                return;
            }

            minerHashrates = new MinerHashrateStatCollector();
            heartbeatHashrates = new CoinAndPuHashrateStatCollector();
            minerController.Hashrate += MinerController_Hashrate;
            minerController.Failed += MinerController_Failed;
            subscriptions = new List<IDisposable>
            {
                Observable.Interval(HashrateInterval).Subscribe(_ => UpdateHashrate()),
                Observable.Interval(HeartbeatInterval).Subscribe(async _ => await SendHeartbeat()),
                Observable.Interval(ModeCheckInterval).Subscribe(async _ => await CheckMode()),
            };
            try
            {
                await StartMiners();
                await source.Task;
            }
            finally
            {
                minerController.Hashrate -= MinerController_Hashrate;
                minerController.Failed -= MinerController_Failed;
            }
        }

        /// <summary>Stops the miners and ends BeInState with TaskCanceledException.</summary>
        public async Task LeaveState()
        {
            foreach (var s in subscriptions) s.Dispose();
            subscriptions = new List<IDisposable>();
            try
            {
                var wasMining = MiningStatus == MiningStatus.Mining;
                await StopMiners();
                if (wasMining) AddMiningTime();
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
            Hashrate = null;
            miningSource?.TrySetCanceled();
        }

        private async Task StartMiners()
        {
            await minersLock.WaitAsync();
            try
            {
                MiningStatus = MiningStatus.Starting;
                MiningException = null;
                InLightMode = currentMode == WhenUserIsActiveMode.LiteMode;
                var decided = minerDecider.Decide(Settings.BenchmarkResult, mainModel.CurrentBalance, minerExcluder.ExcludedMiners());
                var miners = decided.MinersToStart(new MiningMode { InLightMode = InLightMode, UsingCpu = Settings.UseCpu });
                logger.Info($"Starting miners {string.Join(", ", miners)} (lite mode: {InLightMode})");
                try
                {
                    await minerController.StartMiners(InLightMode, Settings.EnabledGpus, miners.ToArray());
                }
                catch (MinersFailedToStart e)
                {
                    MiningException = e;
                    foreach (var failed in e.Miners)
                        await SendLog(failed.MinerType, LogReason.MinerFailedToStart, failed.Exception.ToString());
                }
                MiningStatus = MiningStatus.Mining;
            }
            catch (Exception e)
            {
                logger.Warn(e);
                MiningException = e;
                MiningStatus = MiningStatus.Mining;
            }
            finally
            {
                minersLock.Release();
            }
        }

        private async Task StopMiners()
        {
            await minersLock.WaitAsync();
            try
            {
                MiningStatus = MiningStatus.Stopping;
                await minerController.StopMiners();
                MiningStatus = MiningStatus.Stopped;
            }
            finally
            {
                minersLock.Release();
            }
        }

        private async Task RestartMiners()
        {
            if (miningSource == null || miningSource.Task.IsCompleted) return;
            await StopMiners();
            await StartMiners();
        }

        /// <summary>Full and lite mode follow the user's activity; Pause mode asks for a pause.</summary>
        private async Task CheckMode()
        {
            try
            {
                var mode = UserIsActiveUtil.ModeToUseNow;
                if (mode == currentMode) return;
                currentMode = mode;
                if (mode == WhenUserIsActiveMode.Pause)
                    PauseRequired?.Invoke(this, EventArgs.Empty);
                else
                    await RestartMiners();
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }

        private void MinerController_Hashrate(object sender, object e)
        {
            var type = (MinerType)sender;
            var value = Convert.ToDouble(e);
            minerHashrates.CountHashrate(type, value);
            heartbeatHashrates.CountHashrate(type, value);
        }

        private async void MinerController_Failed(object sender, MinerFailReason reason)
        {
            var type = (MinerType)sender;
            logger.Info($"{type} failed: {reason}");
            await SendLog(type, reason == MinerFailReason.CouldntConnect ? LogReason.MinerCouldntConnect : LogReason.MinerFailed, reason.ToString());
        }

        private void UpdateHashrate()
        {
            var medians = minerHashrates.TakeMedianHashrates();
            if (medians != null)
                Hashrate = new HashrateTable(medians);
        }

        private async Task SendHeartbeat()
        {
            try
            {
                AddMiningTime();
                var averages = heartbeatHashrates.TakeAverageHashrates() ?? new Dictionary<Tuple<CoinType, bool>, double>();
                Func<CoinType, bool, float> get = (coin, gpu) => averages.TryGetValue(Tuple.Create(coin, gpu), out var h) ? (float)h : 0f;
                await Api.Heartbeat(get(CoinType.Eth, true), get(CoinType.Exp, true), get(CoinType.Xmr, false), get(CoinType.Xmr, true),
                    get(CoinType.Zec, true), get(CoinType.Grin, true), get(CoinType.Rvn, true), Settings.ComputerId, InLightMode);
            }
            catch (Exception e)
            {
                logger.Debug(e);
            }
        }

        private async Task SendLog(MinerType? miner, LogReason reason, string text)
        {
            try
            {
                await Api.Logs(miner, reason, text, Settings.ComputerId);
            }
            catch (Exception e)
            {
                logger.Debug(e);
            }
        }

        private void AddMiningTime()
        {
            var now = DateTime.UtcNow;
            var elapsed = now - lastMiningTimeUpdate;
            lastMiningTimeUpdate = now;
            if (elapsed > TimeSpan.Zero && elapsed < TimeSpan.FromDays(1))
                Settings.TotalMiningTime += elapsed;
        }
    }
}
