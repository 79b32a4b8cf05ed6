/*
 * Drives the client's lifetime as an endless loop over states. The constructor wires one shared
 * miner controller and notification manager into the per-state models, runs first-install and
 * first-run setup, subscribes to pause and settings events, and starts the loop. Each state is
 * handed to its model's BeInState. A normal return follows the state's NextState chain, a
 * TaskCanceledException takes the target stored by a manual switch, and a failure while preparing
 * leads to a 30-second pause. Start, Pause, Benchmark and Logout build a new chain and end the
 * current state, while Daily and Monthly estimate earnings from hashrates and server coefficients.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Miner;
using Miner.Common.Interfacies;
using Miner.Model.Models.Mining.Data;
using Miner.Models;
using Miner.Models.Base;
using Miner.Notifications;
using Miner.Utils;
using Miner.Utils.Base;
using NLog;

namespace Miner
{
    public class MainModel : BindableBase
    {
        public AuthorizingModel AuthorizingModel;
        public BenchmarkingModel BenchmarkingModel;
        public MinersDownloadModel MinersDownloadModel;
        public UpdateModel UpdateModel;
        public MiningModel MiningModel;
        public InitialModel InitialModel;

        public LoadingModel LoadingModel;

        public PausedModel PausedModel;

        public SettingsModel SettingsModel;

        public NotificationsModel NotificationsModel;

        /// <summary>
        /// Target of the next manual switch. ChangeStateManually writes it before the current state
        /// is ended, and the loop reads it when that state ends with TaskCanceledException.
        /// </summary>
        private IState newStateManualChange;
        private SettingsStorage Settings = SettingsStorage.Instance;
        /// <summary>
        /// Starts as InitialState so the first logged switch and the SentryTarget previous state
        /// have a value before the loop assigns anything.
        /// </summary>
        private IState state = new InitialState();
        
        /// <summary>
        /// Order matters: later models take earlier ones as constructor arguments, and setup must
        /// run before startWorking, which reads the WhenUserIsActiveMode that first-run setup
        /// writes.
        /// </summary>
        public MainModel()
        {
            IMinerController minerController = Program.Controller;
            IMinerExcluder minerExcluder = new MinerExcluder();
            IMinerDecider minerDecider = new MinerDecider();
            INotificationStorage notificationStorage = new NotificationStorage();
            var notificationManager = new NotificationManager(notificationStorage);

            InitialModel = new InitialModel();
            AuthorizingModel = new AuthorizingModel();
            BenchmarkingModel = new BenchmarkingModel(minerController);
            MinersDownloadModel = new MinersDownloadModel();
            UpdateModel = new UpdateModel();

            LoadingModel = new LoadingModel(this, AuthorizingModel, BenchmarkingModel, MinersDownloadModel, UpdateModel);

            MiningModel = new MiningModel(this, LoadingModel, minerController, minerExcluder, minerDecider);

            PausedModel = new PausedModel();

            SettingsModel = new SettingsModel(this, LoadingModel);

            NotificationsModel = new NotificationsModel(notificationManager, notificationManager, this, SettingsModel);

            // First-run setup sets LiteMode, so on a fresh install startWorking takes the
            // timed-pause branch rather than pause-while-active.
            firstSetup();

            setUpEventHandlers();

            startWorking();
        }

        private void firstSetup()
        {
            FirstRunUtil.FirstInstallationSetup();
            FirstRunUtil.FirstRunSetup();
        }

        private void setUpEventHandlers()
        {
            MiningModel.PauseRequired += MiningModel_PauseRequired;

            SettingsModel.WhenUserIsActiveModeChanged += SettingsModel_WhenUserIsActiveModeChanged;
        }

        /// <summary>
        /// Builds Preparing → Paused → Preparing → Mining. With mode Pause, the pause waits on user
        /// activity. Otherwise it is a Definite pause of 3 minutes when launched from startup while
        /// already authorized and benchmarked, else 5 seconds. E.g. an autostart on a benchmarked
        /// PC in LiteMode starts mining about 3 minutes after preparation.
        /// </summary>
        private void startWorking()
        {
            bool isFirstStateFromStartup = StartupItem.IsFromStartup && AuthorizingModel.Authorized &&
                                           BenchmarkingModel.Benchmarked;
            var firstState =
                new PreparingState()
                {
                    NextState = Settings.WhenUserIsActiveMode == WhenUserIsActiveMode.Pause
                        ? (IState) new PausedState()
                        {
                            NextState = new PreparingState() {NextState = new MiningState()},
                            PauseType = PauseType.WhileUserIsActive
                        }
                        : new PausedState()
                        {
                            NextState = new PreparingState() {NextState = new MiningState()},
                            PauseType = PauseType.Definite,
                            Delay = isFirstStateFromStartup ? TimeSpan.FromMinutes(3) : TimeSpan.FromSeconds(5)
                        }
                };
            // stateLoop is async void and never returns, so the constructor continues once the
            // loop's first await yields.
            stateLoop(firstState);
        }

        public IState State
        {
            get { return state; }
            set { SetProperty(ref state, value); }
        }

        /// <summary>
        /// Records the target first, then asks the current state's model to leave; the loop picks
        /// up newStateManualChange when BeInState ends with TaskCanceledException. Callers return
        /// before the switch has happened.
        /// </summary>
        private async void ChangeStateManually(IState newState)
        {
            var oldState = State;
            IStateModel oldStateModel = StateToStateModel(oldState);
            newStateManualChange = newState;
            await oldStateModel.LeaveState();
        }

        /// <summary>
        /// Any state type other than these four throws NotImplementedException.
        /// </summary>
        private IStateModel StateToStateModel(IState state)
        {
            if (state is InitialState) return InitialModel;
            if (state is PreparingState) return LoadingModel;
            if (state is MiningState) return MiningModel;
            if (state is PausedState) return PausedModel;
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only Preparing and Paused states carry a NextState; a Mining or Initial state that exits
        /// normally reaches the NotImplementedException.
        /// </summary>
        private IState NextStateOnExited(IState state)
        {
            try
            {
                if (state is PreparingState) return ((PreparingState) state).NextState;
                if (state is PausedState) return ((PausedState) state).NextState;
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            throw new NotImplementedException();
        }

        private IState NextStateOnTerminatedManually()
        {
            return newStateManualChange;
        }

        /// <summary>
        /// Only a failure during preparation has a recovery: a Definite 30-second pause, then
        /// prepare and mine again. Any other failing state reaches the NotImplementedException.
        /// </summary>
        private IState NextStateOnThrownException(IState state, Exception ex)
        {
            try
            {
                if (state is PreparingState)
                {
                    return new PausedState()
                    {
                        NextState = new PreparingState() {NextState = new MiningState()},
                        PauseType = PauseType.Definite,
                        Delay = TimeSpan.FromSeconds(30)
                    };
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            throw new NotImplementedException();
        }

        private BalanceResponse currentBalance;

        public BalanceResponse CurrentBalance
        {
            get { return currentBalance; }
            set { SetProperty(ref currentBalance, value); }
        }

        /// <summary>
        /// Sums, over coin types, the chosen currency's server coefficient times the summed
        /// hashrate of that coin's miners. Returns 0 until both a hashrate and a balance exist;
        /// First throws if the balance has no entry for the chosen ticker.
        /// </summary>
        public double Daily
        {
            get
            {
                var hashrate = MiningModel.Hashrate;
                var balance = CurrentBalance;
                if (hashrate == null || balance == null) return 0;
                var currency = SettingsModel.ChosenCurrency;
                var currencyInfo = balance.currency_info.First(info => info.currency == currency.Ticker.ToString());
                // The division binds only to the Xmr term: eth coefficient 0.02 with Eth hashrate
                // 30, plus xmr coefficient 0.5 with Xmr hashrate 200, gives 0.6 + 0.5*200/100 =
                // 1.6 when other terms are zero.
                var daily = currencyInfo.eth_hashing_coeff * MinerTypeExtensions.Miners(CoinType.Eth).Sum(x => hashrate[x])
                            + currencyInfo.exp_hashing_coeff * MinerTypeExtensions.Miners(CoinType.Exp).Sum(x => hashrate[x])
                            + currencyInfo.xmr_hashing_coeff * MinerTypeExtensions.Miners(CoinType.Xmr).Sum(x => hashrate[x]) / 100
                            + currencyInfo.zec_hashing_coeff * MinerTypeExtensions.Miners(CoinType.Zec).Sum(x => hashrate[x])
                            + currencyInfo.grin_hashing_coeff * MinerTypeExtensions.Miners(CoinType.Grin).Sum(x => hashrate[x])
                            + currencyInfo.rvn_hashing_coeff * MinerTypeExtensions.Miners(CoinType.Rvn).Sum(x => hashrate[x]);
                return daily;
            }
        }

        public double Monthly
        {
            // A month counts as 31 days: Daily 1.6 gives 49.6.
            get { return Daily * 31; }
        }

        public string Version => Application.ProductVersion;
        public string Release => Application.ProductVersion;

        /// <summary>
        /// Mining asks for a pause when the user becomes active; the pause has no fixed end
        /// (TimeSpan.MaxValue).
        /// </summary>
        private void MiningModel_PauseRequired(object sender, EventArgs e)
        {
            Pause(PauseType.WhileUserIsActive);
        }

        /// <summary>
        /// Resumes only when the client sits in a pause waiting on user activity and the new mode
        /// is no longer Pause; other pauses and other states are left alone.
        /// </summary>
        private void SettingsModel_WhenUserIsActiveModeChanged(object sender, EventArgs e)
        {
            IState curState = State;
            if (curState is PausedState)
            {
                PausedState curPausesState = (PausedState) curState;
                if (curPausesState.PauseType == PauseType.WhileUserIsActive &&
                    !(Settings.WhenUserIsActiveMode == WhenUserIsActiveMode.Pause))
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Ignored while preparing. Otherwise it prepares with a fresh benchmark, pauses 5 seconds,
        /// then prepares again and mines.
        /// </summary>
        public void Benchmark()
        {
            if (!(State is PreparingState))
            {
                var newState = new PreparingState()
                {
                    RedoBenchmark = true,
                    NextState = new PausedState()
                    {
                        NextState = new PreparingState() {NextState = new MiningState()},
                        Delay = TimeSpan.FromSeconds(5)
                    }
                };
                ChangeStateManually(newState);
            }
        }

        /// <summary>
        /// Forces reauthorization in a new preparing phase, then a Definite 5-second pause before
        /// the usual prepare-and-mine chain.
        /// </summary>
        public void Logout()
        {
            var newState = new PreparingState()
            {
                RedoAuthorization = true,
                NextState = new PausedState()
                {
                    NextState = new PreparingState() {NextState = new MiningState()},
                    PauseType = PauseType.Definite,
                    Delay = TimeSpan.FromSeconds(5)
                }
            };
            ChangeStateManually(newState);
        }

        /// <summary>
        /// Ends the current state and goes straight to preparing and then mining.
        /// </summary>
        public void Start()
        {
            var newState = new PreparingState() {NextState = new MiningState()};
            ChangeStateManually(newState);
        }

        public void Pause(PauseType pauseType, TimeSpan delay)
        {
            var newState = new PausedState()
            {
                NextState = new PreparingState() {NextState = new MiningState()},
                PauseType = pauseType,
                Delay = delay
            };
            ChangeStateManually(newState);
        }

        /// <summary>
        /// A Definite pause needs an explicit delay, so it is rejected here with ArgumentException;
        /// other pause types get TimeSpan.MaxValue.
        /// </summary>
        public void Pause(PauseType pauseType)
        {
            if (pauseType == PauseType.Definite) throw new ArgumentException();
            Pause(pauseType, TimeSpan.MaxValue);
        }

        /// <summary>
        /// Publishes each state through State, awaits its model, then picks the next state by how
        /// BeInState ended. prevState is read before the assignment, so it holds the state being
        /// left.
        /// </summary>
        async void stateLoop(IState firstState)
        {
            IState state = firstState;
            while (true)
            {
                IState prevState = this.State;
                logger.Debug($"State switch {prevState.GetType().Name} -> {state.GetType().Name}");
                var curStateModel = StateToStateModel(state);

                Program.SentryTarget.State = state.ToString();
                Program.SentryTarget.StatePrevious = prevState.ToString();
                try
                {
                    this.State = state;
                    // Returns when the state finishes on its own; the TaskCanceledException catch
                    // below is the route for switches made through ChangeStateManually.
                    await curStateModel.BeInState(state);
                    logger.Debug($"State exited: {state.GetType().Name}");
                    state = NextStateOnExited(state);
                }
                catch (TaskCanceledException)
                {
                    logger.Debug($"State terminated manually: {state.GetType().Name}");
                    state = NextStateOnTerminatedManually();
                }
                catch (Exception ex)
                {
                    logger.Debug($"State failed: {state.GetType().Name}");
                    state = NextStateOnThrownException(state, ex);
                }
            }
        }

        /// <summary>
        /// One-time setup, run by the constructor before the loop starts.
        /// </summary>
        class FirstRunUtil
        {
            private static SettingsStorage Settings = SettingsStorage.Instance;

            /// <summary>
            /// Generates the installation id only when none is stored, so later runs keep the first
            /// one.
            /// </summary>
            public static void FirstInstallationSetup()
            {
                if (Settings.InstallationId == null)
                {
                    Settings.InstallationId = RandomUtil.RandomSha256();
                }
            }

            /// <summary>
            /// On first run it enables launch at startup and clears the flag so this runs once. It
            /// also sets LiteMode with the default timeout.
            /// </summary>
            public static void FirstRunSetup()
            {
                if (Settings.ItIsFirstRun)
                {
                    StartupUtil.StartupEnabled = true;
                    Settings.ItIsFirstRun = false;
                    Settings.WhenUserIsActiveMode = WhenUserIsActiveMode.LiteMode;
                    Settings.LightModeTimeout = UserIsActiveUtil.DefaultTimeoutChoice;
                }
            }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
