/*
 * Runs the startup sequence for the mining app after sign-in and then keeps the balance and update
 * info fresh in the background. BeInState authorizes first, then loads mining settings, balance,
 * update info and profile concurrently. Each loader catches and logs its own API errors, so a
 * failed request does not stop the sequence; instead, missing results are caught by the checks
 * that follow. Once the miners are downloaded and a benchmark result exists, setUpTimers starts
 * the periodic refreshes.
 */
using System;
using System.Linq;
using System.IO.Compression;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Miner.Models.Base;
using Miner.Models.Data;
using Miner.Squirrel;
using Miner.Utils;
using NLog;
using Miner.ClayMore9;

namespace Miner
{
    public class LoadingModel : BindableBase, IStateModel
    {
        /// <summary>
        /// Shared by all instances; the loaders log swallowed API errors to it at Debug level.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        SettingsStorage Settings = SettingsStorage.Instance;

        private MainModel mainModel;
        private AuthorizingModel authorizingModel;
        private BenchmarkingModel benchmarkingModel;
        private MinersDownloadModel minersDownloadModel;
        private UpdateModel updateModel;

        public bool Benchmarked { get; set; }

        public LoadingModel(MainModel mainModel, AuthorizingModel authorizingModel, BenchmarkingModel benchmarkingModel, MinersDownloadModel minersDownloadModel, UpdateModel updateModel)
        {
            this.mainModel = mainModel;
            this.authorizingModel = authorizingModel;
            this.benchmarkingModel = benchmarkingModel;
            this.minersDownloadModel = minersDownloadModel;
            this.updateModel = updateModel;
        }

        /// <summary>
        /// Disposed and replaced on each setUpTimers call, so entering the state again does not
        /// stack duplicate refresh timers.
        /// </summary>
        private System.IDisposable balanceTimerSubscription;
        private System.IDisposable lastVersionTimerSubscription;

        private void setUpTimers()
        {
            balanceTimerSubscription?.Dispose();
            lastVersionTimerSubscription?.Dispose();

            var interval = TimeSpan.FromMinutes(3);

            var inactivityTimeout = TimeSpan.FromMinutes(30);
            // Yields true at the moment the user becomes active again after 30 minutes of
            // inactivity.
            var toActive = IdleTimeUtil.WhenUserIsActiveChanged(inactivityTimeout)
                .Where(isActive => isActive);
            // First fires after 3 minutes and then every 3 minutes, but each tick is dropped
            // unless the user was active within the last 30 minutes.
            var afterIdle = Observable.Timer(interval, interval)
                .Where(_ => IdleTimeUtil.UserIsActive(inactivityTimeout));

            // Both triggers become Unit and are merged. Anything arriving in the first minute
            // after subscribing is ignored, and the result is passed through SampleFirst with a
            // 30-second window.
            var request = toActive.Select(_ => Unit.Default)
                .Merge(afterIdle.Select(_ => Unit.Default))
                .Skip(TimeSpan.FromMinutes(1))
                .SampleFirst(TimeSpan.FromSeconds(30));

            balanceTimerSubscription = request.Subscribe(OnUpdateBalance);

            var lastVersionTimeSpan = TimeSpan.FromHours(6);
            // The first update check happens 6 hours after setup, since BeInState has already
            // checked once.
            lastVersionTimerSubscription = Observable.Timer(lastVersionTimeSpan, lastVersionTimeSpan)
                .Subscribe(OnUpdateLastVersion);
        }

        public async Task BeInState(IState state)
        {
            // The cast throws InvalidCastException if the state is not a PreparingState.
            var ps = (PreparingState)state;

            // Sign-in finishes before any data request starts.
            await authorizingModel.Authorize(ps.RedoAuthorization);

            var loadMinerSettingsTask = LoadMiningSettings();
            var balanceTask = LoadBalance();
            var lastVersionTask = LoadLastVersion();
            var loadUserTask = loadUser();

            // All four loads run concurrently. WhenAll normally succeeds because each loader
            // handles its own API exceptions, so success is judged by the settings checks below.
            await Task.WhenAll(lastVersionTask, loadMinerSettingsTask, balanceTask, loadUserTask);

            // The download runs only after the data loads and is not part of the concurrent batch.
            await LoadMiners();

            // The expected version is the last path segment of the fixed address, which is the
            // .zip file name. The check passes only if the download recorded exactly that name.
            if (Settings.InstalledMinersVersion == null || Settings.InstalledMinersVersion != ("https://www.downloads.example/installer/miners/selbera2130-reintroduced-rvn.zip".Split('/')).Last()) {
                throw new LoadingMinersException("Failed to load miners.");
            }

            // The check passes when mining settings exist and either a balance was loaded or an
            // earlier benchmark result is stored. For example, if offline with a cached benchmark
            // but no balance, startup continues.
            if (Settings.MiningSettings == null || (mainModel.CurrentBalance == null && Settings.BenchmarkResult == null))
            {
                throw new LoadingDataException("Failed to load server data.");
            }

            // Benchmarked is true only when a benchmark actually ran during this startup.
            Benchmarked = await loadBenchmarkResult(ps.RedoBenchmark);

            if (Settings.BenchmarkResult == null)
            {
                throw new BenchmarkingException("Failed to benchmark.");
            }

            setUpTimers();
        }

        /// <summary>
        /// Completes immediately; leaving this state does not dispose the refresh timers.
        /// </summary>
        public async Task LeaveState()
        {
            // no-op
        }

        public async Task LoadLastVersion()
        {
            try {
                // On failure, UpdateInfo keeps its previous value.
                updateModel.UpdateInfo = await SquirrelUpdateUtil.CheckForUpdate();
            } catch (Exception e) {
                LoadingModel.logger.Debug(e);
            }
        }

        public async Task LoadMiners()
        {
            // A null installed version also differs from the expected name, which triggers a
            // download on first run.
            if (Settings.InstalledMinersVersion != ("https://www.downloads.example/installer/miners/selbera2130-reintroduced-rvn.zip".Split('/')).Last()) {
                await minersDownloadModel.DownloadMiners();
            }
        }

        public async Task LoadBalance()
        {
            try
            {
                mainModel.CurrentBalance = await Api.Balance();
            }
            catch (ApiAuthException e)
            {
                // An auth failure goes to ReauthOnError; CurrentBalance is left unchanged.
                await authorizingModel.ReauthOnError(e, Strings.AuthError);
            }
            catch (ApiNetworkException e)
            {
                LoadingModel.logger.Debug(e);
                // ignoring because we use last balance result
            }
            catch (ApiException e)
            {
                LoadingModel.logger.Debug(e);
            }
        }

        /**
         * Return true for changed model and false otherwise.
         */
        public async Task<bool> LoadMiningSettings()
        {
            try
            {
                var oldMiningSettings = Settings.MiningSettings;
                // Settings are stored only after the request succeeds, so a failed call leaves the
                // old settings in place.
                var newMiningSettings = await Api.MiningSettings(Settings.ComputerId);
                Settings.MiningSettings = newMiningSettings;

                // The static Equals handles nulls: with no previous settings and a fresh result,
                // old is null, so this returns true.
                return !Equals(oldMiningSettings, newMiningSettings);
            }
            catch (ApiAuthException e)
            {
                LoadingModel.logger.Debug(e);
                await authorizingModel.ReauthOnError(e, Strings.AuthError);
            }
            catch (ApiNetworkException e)
            {
                LoadingModel.logger.Debug(e);
                // ignoring because we use last mining settings result
            }
            catch (ApiException e)
            {
                LoadingModel.logger.Debug(e);
            }
            return false;
        }

        /// <summary>
        /// Used as the subscription callback for the balance trigger; the emitted Unit is ignored.
        /// </summary>
        private async void OnUpdateBalance(Unit unit)
        {
            await LoadBalance();
        }

        /// <summary>
        /// The timer's tick count is ignored.
        /// </summary>
        private async void OnUpdateLastVersion(long timeUpdated)
        {
            await LoadLastVersion();
        }

        private async Task<bool> loadBenchmarkResult(bool redoBenchmark)
        {
            // Runs when a redo is requested or no result is stored yet.
            if (redoBenchmark || Settings.BenchmarkResult == null)
            {
                // The excluded algorithms and enabled GPUs are cleared along with the result, so
                // the new benchmark starts without earlier choices.
                Settings.BenchmarkResult = null;
                Settings.ExcludedAlgos = null;
                Settings.EnabledGpus = null;
                
                await benchmarkingModel.Benchmark();
                return true;
            } else
            {
                return false;
            }
        }

        private async Task loadUser()
        {
            try
            {
                var profile = await Api.GetUser();

                // Profile is only replaced on success; every API error is logged and the old
                // profile is kept.
                Settings.Profile = profile;
            }
            catch (ApiAuthException e)
            {
                LoadingModel.logger.Debug(e);
            }
            catch (ApiNetworkException e)
            {
                LoadingModel.logger.Debug(e);
            }
            catch (ApiException e)
            {
                LoadingModel.logger.Debug(e);
            }
        }
    }

    public class LoadingModelException : Exception
    {
        public LoadingModelException(string message)
            : base(message)
        {
        }

        public LoadingModelException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown by BeInState when the installed miners version does not match the expected file name
    /// after LoadMiners.
    /// </summary>
    public class LoadingMinersException : Exception
    {
        public LoadingMinersException(string message)
            : base(message)
        {
        }

        public LoadingMinersException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown by BeInState when mining settings are missing, or when both the balance and the
    /// stored benchmark result are missing.
    /// </summary>
    public class LoadingDataException : Exception
    {
        public LoadingDataException(string message)
            : base(message)
        {
        }

        public LoadingDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class BenchmarkingException : Exception
    {
        public BenchmarkingException(string message)
            : base(message)
        {
        }

        public BenchmarkingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
