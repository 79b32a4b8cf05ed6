/*
 * Exposes the mining app's state to the web-based view and turns the view's commands into calls on
 * a single MainModel and its sub-models for authorization, benchmarking, downloads, updates,
 * mining, settings and notifications. Every sub-model's PropertyChanged goes through one handler,
 * which looks the changed name up in propertyMappings and raises change notifications for the view
 * properties derived from it. Most getters compute their value on each read from the model, often
 * mapping exceptions or enum states to localized strings. Actions the view model cannot perform
 * itself, such as opening pages, closing, showing balloons or bringing the window forward, go out
 * as events for the hosting window to handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Timers;
using Miner.Mining.Miners;
using Miner.Models.Base;
using Miner.Notifications;
using Miner.Utils;
using Miner.Utils.Gpu;
using Neutronium.MVVMComponents;
using Neutronium.MVVMComponents.Relay;
using NLog;
using Miner.Model.Models.Mining.Data;
using System.IO;
using System.Net;

namespace Miner
{
    /// <summary>
    /// Almost all state lives in the MainModel created in the constructor. The only exceptions are
    /// window visibility, the update dialog flag, the about flag, the current tab and a local copy
    /// of the enabled GPU list.
    /// </summary>
    public class MainViewModel : BindableBase
    {
        /// <summary>
        /// Carries the address for OpenPageRequest; the view model only passes it on and never
        /// opens the page itself.
        /// </summary>
        public class OpenPageRequestEventArgs : EventArgs
        {
            public string Url;
        }

        /// <summary>
        /// Option rows for the drop-downs below, in which the view gets the option list and selects
        /// by its position as a string.
        /// </summary>
        public class LiteModeTimeout
        {
            public TimeSpan value { get; set; }
            public string text { get; set; }
        }
        public class WhenUserIsActiveModeItem
        {
            public WhenUserIsActiveMode value { get; set; }
            public string text { get; set; }
        }
        public class Language
        {
            public string value { get; set; }
            public string text { get; set; }
        }
        public class CurrencyItem
        {
            public Currency value { get; set; }
            public string text { get; set; }
        }

        /// <summary>
        /// Each read of a command property builds a new RelaySimpleCommand bound to the matching
        /// public method, so the commands hold no state of their own.
        /// </summary>
        public RelaySimpleCommand AuthorizeCommand
     => new RelaySimpleCommand(Authorize);

        public RelaySimpleCommand LogoutCommand
            => new RelaySimpleCommand(Logout);

        public RelaySimpleCommand BenchmarkCommand
            => new RelaySimpleCommand(Benchmark);

        public RelaySimpleCommand StartBenchmarkingCommand
            => new RelaySimpleCommand(StartBenchmarking);

        public RelaySimpleCommand FinishBenchmarkCommand
            => new RelaySimpleCommand(FinishBenchmark);

        public RelaySimpleCommand RetryDownloadingMinersCommand
            => new RelaySimpleCommand(RetryDownloadingMiners);

        public RelaySimpleCommand ShowUpdateCommand
            => new RelaySimpleCommand(ShowUpdate);

        public RelaySimpleCommand UpdateCommand
            => new RelaySimpleCommand(Update);

        public RelaySimpleCommand UpdateCancelCommand
            => new RelaySimpleCommand(UpdateCancel);

        public RelaySimpleCommand RetryUpdateCommand
            => new RelaySimpleCommand(RetryUpdate);

        public RelaySimpleCommand ShowCommand
            => new RelaySimpleCommand(Show);

        public RelaySimpleCommand HideCommand
            => new RelaySimpleCommand(Hide);
        /// <summary>
        /// The parameterized commands pass the view's string argument straight through: a URL for
        /// OpenLink and OpenLocalLink, and a notification key for the two notification commands.
        /// </summary>
        public RelaySimpleCommand<string> OpenLinkCommand
            => new RelaySimpleCommand<string>((s) => OpenLink(s));
        public RelaySimpleCommand<string> CloseNotificationCommand
            => new RelaySimpleCommand<string>((s) => CloseNotification(s));
        public RelaySimpleCommand<string> ActionNotificationCommand
            => new RelaySimpleCommand<string>((s) => ActionNotification(s));
        public RelaySimpleCommand ReadNotificationsCommand
            => new RelaySimpleCommand(ReadNotifications);
        public RelaySimpleCommand<string> OpenLocalLinkCommand
            => new RelaySimpleCommand<string>((s) => OpenLocalLink(s));
        /// <summary>
        /// Raised by Quit and whenever the update model asks to close, so the host decides how the
        /// application actually exits.
        /// </summary>
        public event EventHandler ClosingRequest;

        protected void OnClosingRequest()
        {
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by Hide unless DontShowTrayBalloon is set, so the host can tell the user the app
        /// keeps running.
        /// </summary>
        public event EventHandler WorkingInBackgroundBalloonRequest;

        protected void OnWorkingInBackgroundBalloonRequest()
        {
            WorkingInBackgroundBalloonRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised for external addresses from OpenLink, OpenFaqPage and ActionNotification.
        /// </summary>
        public event EventHandler<OpenPageRequestEventArgs> OpenPageRequest;

        protected void OnOpenPageRequest(string url)
        {
            OpenPageRequest?.Invoke(this, new OpenPageRequestEventArgs() { Url = url });
        }

        

        /// <summary>
        /// Raised once for each Add to the notifications collection, carrying the last added item.
        /// </summary>
        public event EventHandler<Notification> NotificationRequest;

        protected void OnNotificationRequest(Notification n)
        {
            NotificationRequest?.Invoke(this, n);
        }

        /// <summary>
        /// Raised by Show only when the window is already visible, because making it visible is
        /// handled through the Visible property instead.
        /// </summary>
        public event EventHandler BringToFrontRequest;

        protected void OnBringToFrontRequest()
        {
            BringToFrontRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by ActionNotification for a page packed inside the application.
        /// </summary>
        public event EventHandler<string> OpenLocalPageRequest;

        protected void OnOpenLocalPageRequest(string n)
        {
            OpenLocalPageRequest?.Invoke(this, n);
        }
        
        /// <summary>
        /// Created once in the constructor and never replaced, so the event subscriptions made
        /// there stay valid for the view model's lifetime.
        /// </summary>
        MainModel model;
        /// <summary>
        /// Copy of the settings list taken at construction; the view edits this collection and each
        /// change is written back as a whole list.
        /// </summary>
        ObservableCollection<int> enabledGpus;
        /// <summary>
        /// Starts as true but the constructor recalculates it, and it is changed afterwards only
        /// through Visible, Show and Hide.
        /// </summary>
        bool visible = true;
        public bool showingUpdate = false;

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps a model property name to the view properties that must be refreshed when it
        /// changes. Direct entries refresh the property of the same name, and ToMany entries
        /// refresh every listed name. Only names listed here reach the view, so a new bound
        /// property derived from model data needs an entry, or its getter will not be re-read.
        /// Because all sub-models share one handler, the first entry with a matching name applies
        /// whichever sub-model raised it.
        /// </summary>
        List<PropertyMapping> propertyMappings = new List<PropertyMapping>()
        {
            PropertyMapping.Direct("UseCpu"),
            PropertyMapping.Direct("UseCpuCheckboxEnabled"),
            PropertyMapping.Direct("Authorized"),
            PropertyMapping.Direct("Email"),
            PropertyMapping.Direct("EmailInput"),
            PropertyMapping.Direct("PasswordInput"),
            PropertyMapping.Direct("SecretInput"),
            PropertyMapping.Direct("AuthException"),
            PropertyMapping.Direct("SecretRequired"),
            PropertyMapping.Direct("Benchmarking"),
            PropertyMapping.Direct("BenchmarkStage"),
            PropertyMapping.Direct("Progress"),
            PropertyMapping.Direct("TestNumber"),
            PropertyMapping.Direct("TotalTests"),
            PropertyMapping.Direct("DownloadingMiners"),
            PropertyMapping.Direct("MinersDownloadStatus"),
            PropertyMapping.Direct("MinersDownloadProgress"),
            PropertyMapping.Direct("MinersDownloadException"),
            PropertyMapping.Direct("UpdateStatus"),
            PropertyMapping.Direct("UpdateProgress"),
            PropertyMapping.Direct("MiningException"),
            PropertyMapping.Direct("BenchmarkException"),
            PropertyMapping.Direct("Notifications"),
            PropertyMapping.Direct("GotUnreadNotifications"),

            PropertyMapping.ToMany("State", new string[] { "Status", "StatusComment", "StartPauseMenuEnabled", "StartMenuActive", "PauseMenuActive", "Daily", "Monthly", "IsWorking" }),
            PropertyMapping.ToMany("TimeLeft", new string[] { "StatusComment" }),
            PropertyMapping.ToMany("InLightMode", new string[] { "StatusComment" }),
            
            PropertyMapping.ToMany("CurrentBalance", new string[] { "Balance", "CreditsBalance", "WithdrawableBalance" }),
            PropertyMapping.ToMany("ChosenCurrency", new string[] { "Balance", "CreditsBalance", "WithdrawableBalance", "Daily", "Monthly" }),
            PropertyMapping.ToMany("Hashrate", new string[] { "Daily", "Monthly" }),

            PropertyMapping.ToMany("MiningStatus", new string[] { "StartingOrStoppingInProgress", "StartPauseMenuEnabled", "StartMenuActive", "PauseMenuActive" }),

            PropertyMapping.ToMany("SecondsElapsed", new string[] { "BenchmarkTimeElapsed" }),

            PropertyMapping.ToMany("BenchmarkSummary", new string[] {"CpuWorks", "GpuWorks", "ProblemsList" }),
            PropertyMapping.ToMany("UpdateInfo", new string[] {"NewVersionAvailable", "NewVersion", "Changelog" }),
            PropertyMapping.ToMany("ChosenLanguage", new string[] {"Locale", "Balance", "CreditsBalance", "WithdrawableBalance", "Daily", "Monthly", "LiteModeTimeoutOptions", "LiteModeTimeoutSelected", "ChosenLanguageOptions", "ChosenLanguageSelected", "ChosenCurrencyOptions", "ChosenCurrencySelected", "Version", "Status", "StatusComment", "NewVersionAvailable", "NewVersion", "Changelog", "WhenUserIsActiveModeOptions", "WhenUserIsActiveModeSelected"}),
            PropertyMapping.ToMany("Updating", new string[] {"Updating", "UpdatingStage" }),
            PropertyMapping.ToMany("UpdateException", new string[] {"UpdateException", "UpdatingStage"}),

            PropertyMapping.ToMany("BenchmarkResult", new string[] {"DaggerHashimotoEnabled", "CuckooCycleEnabled", "X16REnabled", "CryptoNightEnabled", "EquihashEnabled", "DaggerHashimotoCheckboxEnabled", "CuckooCycleCheckboxEnabled", "X16RCheckboxEnabled", "CryptoNightCheckboxEnabled", "EquihashCheckboxEnabled"}),
        };

        /// <summary>
        /// Subscriptions must be made before anything calls Start, because later model changes only
        /// reach the view through Model_PropertyChanged.
        /// </summary>
        public MainViewModel()
        {
            model = new MainModel();
            // The root model and each sub-model raise their own PropertyChanged, so each one needs
            // its own subscription to the same handler.
            model.PropertyChanged += Model_PropertyChanged;
            model.AuthorizingModel.PropertyChanged += Model_PropertyChanged;
            model.BenchmarkingModel.PropertyChanged += Model_PropertyChanged;
            model.PausedModel.PropertyChanged += Model_PropertyChanged;
            model.MinersDownloadModel.PropertyChanged += Model_PropertyChanged;
            model.UpdateModel.PropertyChanged += Model_PropertyChanged;
            model.MiningModel.PropertyChanged += Model_PropertyChanged;
            model.SettingsModel.PropertyChanged += Model_PropertyChanged;
            model.UpdateModel.ClosingRequest += Model_ClosingRequest;
            ((INotifyCollectionChanged)model.NotificationsModel.Notifications).CollectionChanged += MainViewModel_CollectionChanged;

            // The handler is attached after the copy is filled, so building the copy never writes
            // the settings back.
            enabledGpus = new ObservableCollection<int>(model.SettingsModel.EnabledGpus);
            enabledGpus.CollectionChanged += EnabledGpus_CollectionChanged;

            // The window starts hidden only when the app was launched from startup, the user is
            // authorized and benchmarking has been done. If any of these is false it is shown. For
            // example, from startup and authorized but not benchmarked gives !(true) || !false =
            // true.
            this.visible = !(StartupItem.IsFromStartup && model.AuthorizingModel.Authorized) || !model.BenchmarkingModel.Benchmarked;
        }
        
        /// <summary>
        /// Bound to window visibility; SetProperty raises the change only when the value differs,
        /// which Show relies on.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }
        }

        public bool UseCpu
        {
            get { return model.SettingsModel.UseCpu; }
            set
            {
                model.SettingsModel.UseCpu = value;
            }
        }

        public bool UseCpuCheckboxEnabled
        {
            get { return model.SettingsModel.UseCpuCheckboxEnabled; }
            set
            {
                model.SettingsModel.UseCpuCheckboxEnabled = value;
            }
        }

        public bool UseBetaChannel
        {
            get { return model.SettingsModel.UseBetaChannel; }
            set { model.SettingsModel.UseBetaChannel = value; }
        }

        public string ComputerName
        {
            get { return model.SettingsModel.ComputerName; }
            set { model.SettingsModel.ComputerName = value; }
        }

        /// <summary>
        /// Per-algorithm mining switches stored in settings. They are refreshed through the
        /// BenchmarkResult mapping, because that result decides which switches are enabled.
        /// </summary>
        public bool DaggerHashimotoEnabled
        {
            get { return model.SettingsModel.DaggerHashimotoEnabled; }
            set { model.SettingsModel.DaggerHashimotoEnabled = value; }
        }

        public bool CuckooCycleEnabled
        {
            get { return model.SettingsModel.CuckooCycleEnabled; }
            set { model.SettingsModel.CuckooCycleEnabled = value; }
        }
        public bool X16REnabled
        {
            get { return model.SettingsModel.X16REnabled; }
            set { model.SettingsModel.X16REnabled = value; }
        }
        public bool CryptoNightEnabled
        {
            get { return model.SettingsModel.CryptoNightEnabled; }
            set { model.SettingsModel.CryptoNightEnabled = value; }
        }
        public bool EquihashEnabled
        {
            get { return model.SettingsModel.EquihashEnabled; }
            set { model.SettingsModel.EquihashEnabled = value; }
        }
        /// <summary>
        /// Read-only flags that tell the view whether the matching algorithm switch can be toggled.
        /// They come from settings and are refreshed on BenchmarkResult.
        /// </summary>
        public bool DaggerHashimotoCheckboxEnabled
        {
            get { return model.SettingsModel.DaggerHashimotoCheckboxEnabled; }
        }
        public bool CuckooCycleCheckboxEnabled
        {
            get { return model.SettingsModel.CuckooCycleCheckboxEnabled; }
        }
        public bool X16RCheckboxEnabled
        {
            get { return model.SettingsModel.X16RCheckboxEnabled; }
        }
        public bool CryptoNightCheckboxEnabled
        {
            get { return model.SettingsModel.CryptoNightCheckboxEnabled; }
        }
        public bool EquihashCheckboxEnabled
        {
            get { return model.SettingsModel.EquihashCheckboxEnabled; }
        }

        public Utils.Cpu.Cpu Cpu
        {
            get { return model.SettingsModel.Cpu; }
        }

        public List<IGpu> Gpus
        {
            get { return model.SettingsModel.Gpus; }
        }

        /// <summary>
        /// Returns the local copy, not the settings list, so edits from the view raise
        /// CollectionChanged and reach EnabledGpus_CollectionChanged.
        /// </summary>
        public ObservableCollection<int> EnabledGpus
        {
            get { return enabledGpus; }
        }

        /// <summary>
        /// Replaces the settings list with a fresh snapshot on every add, remove or move, so the
        /// settings never share the observable instance.
        /// </summary>
        private void EnabledGpus_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            model.SettingsModel.EnabledGpus = enabledGpus.ToList();
        }

        /// <summary>
        /// Read from and written to StartupUtil on each access rather than kept in settings, and it
        /// has no entry in propertyMappings.
        /// </summary>
        public bool StartupEnabled
        {
            get { return StartupUtil.StartupEnabled; }
            set { StartupUtil.StartupEnabled = value; }
        }

        public bool DontShowTrayBalloon
        {
            get { return model.SettingsModel.DontShowTrayBalloon; }
            set { model.SettingsModel.DontShowTrayBalloon = value; }
        }

        /// <summary>
        /// Built fresh on each read with localized text, so a language change shows new labels. The
        /// order is fixed because the selection is stored as a position in this list.
        /// </summary>
        public List<LiteModeTimeout> LiteModeTimeoutOptions
        {
            get
            {
                // The three-argument TimeSpan constructor is hours, minutes, seconds, so (0, 5, 0)
                // is five minutes and (1, 0, 0) is one hour. TimeSpan.MaxValue stands for never.
                return new List<LiteModeTimeout>() {
                    new LiteModeTimeout() { value = new TimeSpan(0, 5, 0), text = Strings.In5MinutesOfIndleness },
                    new LiteModeTimeout() { value = new TimeSpan(0, 15, 0), text = Strings.In15MinutesOfIdleness },
                    new LiteModeTimeout() { value = new TimeSpan(1, 0, 0), text = Strings.In1HourOfIndeness },
                    new LiteModeTimeout() { value = new TimeSpan(3, 0, 0), text = Strings.In3HoursOfIndleness },
                    new LiteModeTimeout() { value = TimeSpan.MaxValue, text = Strings.Never }
                };
            }
        }

        /// <summary>
        /// The view sends and receives the option's position as a string. For example, a 15 minute
        /// timeout reads as "1", and choosing "3" stores three hours.
        /// </summary>
        public string LiteModeTimeoutSelected
        {
            get
            {
                // Matches the stored TimeSpan by value equality; a stored timeout not in the list
                // gives IndexOf -1, returned as "-1".
                return LiteModeTimeoutOptions.Select(c => c.value).ToList().IndexOf(model.SettingsModel.LightModeTimeout).ToString();
            }
            set
            {
                // int.Parse and the list indexer expect a decimal index inside 0 to 4; any other
                // text throws.
                model.SettingsModel.LightModeTimeout = LiteModeTimeoutOptions[int.Parse(value)].value;
            }
        }

        /// <summary>
        /// The order here defines the positions used by WhenUserIsActiveModeSelected, so reordering
        /// changes what stored indexes mean.
        /// </summary>
        public List<WhenUserIsActiveModeItem> WhenUserIsActiveModeOptions
        {
            get
            {
                return new List<WhenUserIsActiveModeItem>()
                {
                    new WhenUserIsActiveModeItem() { value = WhenUserIsActiveMode.FullMode, text = Strings.FullMode },
                    new WhenUserIsActiveModeItem() { value = WhenUserIsActiveMode.LiteMode, text = Strings.ComfortableMode },
                    new WhenUserIsActiveModeItem() { value = WhenUserIsActiveMode.Pause, text = Strings.Pause },
                };
            }
        }

        /// <summary>
        /// Same position-as-string scheme as LiteModeTimeoutSelected, matching the enum value in
        /// settings.
        /// </summary>
        public string WhenUserIsActiveModeSelected
        {
            get
            {
                return WhenUserIsActiveModeOptions.Select(c => c.value).ToList().IndexOf(model.SettingsModel.WhenUserIsActiveMode).ToString();
            }
            set
            {
                model.SettingsModel.WhenUserIsActiveMode = WhenUserIsActiveModeOptions[int.Parse(value)].value;
            }
        }

        /// <summary>
        /// Language codes with their native names. The code is what gets stored in settings and
        /// what Locale is derived from.
        /// </summary>
        public List<Language> ChosenLanguageOptions
        {
            get
            {
                return new List<Language>() {
                    new Language() { value = "en", text = "English" },
                    new Language() { value = "es", text = "Español" },
                    new Language() { value = "pt-BR", text = "Português (Brasil)" },
                    new Language() { value = "ru", text = "Русский" },
                    new Language() { value = "zh-CN", text = "中文" },
                };
            }
        }

        /// <summary>
        /// A code that is not among the listed options, for example one only reported by the
        /// system, reads as "-1".
        /// </summary>
        public string ChosenLanguageSelected
        {
            get
            {
                // Falls back from the user's choice to the installed language and then to the
                // system language, the same chain Locale uses.
                return ChosenLanguageOptions.Select(c => c.value).ToList().IndexOf(model.SettingsModel.ChosenLanguage ?? model.SettingsModel.InstalledLanguage ?? LanguageUtil.GetCurrentLanguageCode()).ToString();
            }
            set
            {
                model.SettingsModel.ChosenLanguage = ChosenLanguageOptions[int.Parse(value)].value;
            }
        }
        
        /// <summary>
        /// Gives the view the active language code with hyphens replaced by underscores. For
        /// example, "pt-BR" becomes "pt_BR" and "en" stays "en".
        /// </summary>
        public string Locale
        {
            get
            {
                return (model.SettingsModel.ChosenLanguage ?? model.SettingsModel.InstalledLanguage ?? LanguageUtil.GetCurrentLanguageCode()).Replace("-", "_");
            }
            set {
                // Stores the value as given without turning underscores back into hyphens.
                model.SettingsModel.ChosenLanguage = value;
            }
        }

        /// <summary>
        /// Built from CurrencyUtil.CurrencyChoices on each read, with each currency's FullName as
        /// the label.
        /// </summary>
        public List<CurrencyItem> ChosenCurrencyOptions
        {
            get
            {
                return CurrencyUtil.CurrencyChoices.Select(c =>
                    new CurrencyItem() { value = c, text = c.FullName }).ToList();
            }
        }

        public string ChosenCurrencySelected
        {
            get
            {
                // Finds the chosen currency in a freshly built list with IndexOf, so the match
                // depends on the Currency type's equality.
                return ChosenCurrencyOptions.Select(c => c.value).ToList().IndexOf(model.SettingsModel.ChosenCurrency).ToString();
            }
            set
            {
                model.SettingsModel.ChosenCurrency = ChosenCurrencyOptions[int.Parse(value)].value;
            }
        }

        public string Version
        {
            get { return model.Version; }
        }

        public string Release
        {
            get { return model.Release; }
        }

        #region Auth

        public string Email { get { return model.AuthorizingModel.Email; } }

        public string EmailInput
        {
            get { return model.AuthorizingModel.EmailInput; }
            set { model.AuthorizingModel.EmailInput = value; }
        }

        public string PasswordInput
        {
            get { return model.AuthorizingModel.PasswordInput; }
            set { model.AuthorizingModel.PasswordInput = value; }
        }

        public string SecretInput
        {
            get { return model.AuthorizingModel.SecretInput; }
            set { model.AuthorizingModel.SecretInput = value; }
        }

        public bool Authorized
        {
            get { return model.AuthorizingModel.Authorized; }
        }

        /// <summary>
        /// Converts the last sign-in exception into a localized message; null means no error to
        /// show.
        /// </summary>
        public string AuthException
        {
            get
            {
                var ex = model.AuthorizingModel.AuthException;
                if (ex == null)
                    return null;

                // The specific exception types are tested before the general ApiAuthException and
                // ApiException, so an exception matching several gets the more specific message.
                if (ex is ApiNetworkException)
                    return Strings.NetworkError;
                if (ex is ApiAuthInvalidCredentialsException)
                    return Strings.InvalidCredentials;
                if (ex is ApiAuthSecretRequiredException)
                    return Strings.SecretRequired;
                if (ex is ApiAuthException || ex is ApiException)
                    return Strings.InvalidCredentials;

                // Anything not recognized, including non-API exceptions, gets the generic unknown
                // error text.
                return Strings.UnknownError;
            }
        }

        public bool SecretRequired
        {
            get { return model.AuthorizingModel.SecretRequired; }
        }

        #endregion

        #region Benchmarking

        public bool Benchmarking
        {
            get { return model.BenchmarkingModel.Benchmarking; }
        }

        public double Progress
        {
            get { return model.BenchmarkingModel.Progress; }
        }

        public int TestNumber
        {
            get { return model.BenchmarkingModel.TestNumber; }
        }

        public int TotalTests
        {
            get { return model.BenchmarkingModel.TotalTests; }
        }

        /// <summary>
        /// Sent to the view as the enum member's name, so renaming a member changes the string the
        /// view receives.
        /// </summary>
        public string BenchmarkStage
        {
            get { return model.BenchmarkingModel.BenchmarkStage.ToString(); }
        }

        #endregion

        #region Miners Downloading

        public bool DownloadingMiners
        {
            get { return model.MinersDownloadModel.DownloadingMiners; }
        }

        /// <summary>
        /// Turns the download stage into localized text; any stage not listed gives null, so the
        /// view shows no text.
        /// </summary>
        public string MinersDownloadStatus
        {
            get
            {
                switch (model.MinersDownloadModel.MinersDownloadStatus)
                {
                    case Miner.MinersDownloadStatus.DownloadingAdditionalFiles:
                        return Strings.DownloadingAdditionalFiles;
                    case Miner.MinersDownloadStatus.InstallingAdditionalFiles:
                        return Strings.InstallingAdditionalFiles;
                    case Miner.MinersDownloadStatus.Ready:
                        return Strings.Ready;
                    case Miner.MinersDownloadStatus.Error:
                        return Strings.Error;
                    default:
                        return null;
                }
            }
        }

        public int MinersDownloadProgress
        {
            get { return model.MinersDownloadModel.MinersDownloadProgress; }
        }

        /// <summary>
        /// Groups download failures into three localized hints by exception type; null means no
        /// error or an unrecognized type.
        /// </summary>
        public String MinersDownloadException
        {
            get
            {
                var ex = model.MinersDownloadModel.MinersDownloadException;

                if (ex == null)
                    return null;

                // Tested first, so any exception deriving from IOException gets this message
                // before the later checks are reached.
                if (ex is IOException)
                    return Strings.MinersDownloadFilesInUseOrAntivirus;

                if (ex is UnauthorizedAccessException || ex is FileNotFoundException)
                    return Strings.MinersDownloadAntivirus;

                // Socket and web failures both count as network problems.
                if (ex is SocketException || ex is WebException)
                    return Strings.MinersDownloadNetworkError;

                return null;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Set by ShowUpdate and cleared by UpdateCancel; the model never changes it.
        /// </summary>
        public bool ShowingUpdate
        {
            get {
                return showingUpdate;
            }
            set {
                SetProperty(ref showingUpdate, value);
            }
        }

        public bool Updating
        {
            get { return model.UpdateModel.Updating; }
        }

        /// <summary>
        /// Stays true after a failed update as well as during one, so the update panel remains open
        /// to show the error and the retry option.
        /// </summary>
        public bool UpdatingStage
        {
            get { return model.UpdateModel.Updating || model.UpdateModel.UpdateException != null; }
        }

        /// <summary>
        /// Same mapping as MinersDownloadStatus, from the update model's stage to localized text,
        /// with null for any other stage.
        /// </summary>
        public string UpdateStatus
        {
            get
            {
                switch (model.UpdateModel.UpdateStatus)
                {
                    case Miner.UpdateStatus.Downloading:
                        return Strings.Downloading;
                    case Miner.UpdateStatus.Installing:
                        return Strings.Installing;
                    case Miner.UpdateStatus.Ready:
                        return Strings.Ready;
                    case Miner.UpdateStatus.Error:
                        return Strings.Error;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Every update failure gets the same generic message; only whether an exception exists
        /// matters.
        /// </summary>
        public String UpdateException
        {
            get
            {
                var ex = model.UpdateModel.UpdateException;

                if (ex == null)
                    return null;

                return Strings.UnknownError;
            }
        }

        public int UpdateProgress
        {
            get { return model.UpdateModel.UpdateProgress; }
        }

        #endregion

        #region Main Window

        /// <summary>
        /// Chooses the status label by the model's current state object. Preparing shows as paused
        /// because mining has not started yet; an unknown state gives null.
        /// </summary>
        public string Status
        {
            get
            {
                if (model.State is PreparingState)
                    return Strings.Paused;
                if (model.State is PausedState)
                    return Strings.Paused;
                if (model.State is MiningState)
                    return Strings.Working;

                return null;
            }
        }

        /// <summary>
        /// True only in MiningState; refreshed through the State mapping.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return model.State is MiningState;
            }
        }

        /// <summary>
        /// Refreshed through the MiningStatus mapping together with the menu flags that depend on
        /// it.
        /// </summary>
        public bool StartingOrStoppingInProgress
        {
            get
            {
                return model.MiningModel.MiningStatus == MiningStatus.Starting || model.MiningModel.MiningStatus == MiningStatus.Stopping;
            }
        }

        /// <summary>
        /// Second status line, which depends on the state. Preparing shows a loading message,
        /// Paused shows time information, and Mining shows which mode is running.
        /// </summary>
        public string StatusComment
        {
            get
            {
                if (model.State is PreparingState)
                    return Strings.LoadingDataFromServer;

                if (model.State is PausedState)
                {
                    // A countdown from the paused model takes precedence over the pause state's
                    // own delay.
                    var timeLeft = model.PausedModel.TimeLeft;
                    if (timeLeft == null)
                    {
                        var state = ((PausedState)model.State);
                        // With no countdown, a definite pause shows its full delay; an indefinite
                        // pause has no time to show.
                        if (state.PauseType == PauseType.Definite)
                        {
                            return state.Delay.ToString();
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return timeLeft.ToString();
                    }
                }

                // Light mode is labelled with the ComfortableMode text, matching the
                // WhenUserIsActiveMode options.
                if (model.State is MiningState)
                    return model.MiningModel.InLightMode ? Strings.ComfortableMode : Strings.FullMode;

                return null;
            }
        }

        /// <summary>
        /// Both pause and resume are disabled while mining is starting or stopping, and while data
        /// is still loading.
        /// </summary>
        public bool StartPauseMenuEnabled
        {
            get
            {
                return !StartingOrStoppingInProgress && !(model.State is PreparingState);
            }
        }

        /// <summary>
        /// Decides whether the menu offers resume. Together with PauseMenuActive it always gives
        /// exactly one of the two. Paused and unknown states offer resume; Preparing and Mining
        /// offer pause.
        /// </summary>
        public bool StartMenuActive
        {
            get
            {
                if (model.State is PreparingState)
                    return false;
                if (model.State is PausedState)
                    return true;
                if (model.State is MiningState)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Always the opposite of StartMenuActive across all four branches.
        /// </summary>
        public bool PauseMenuActive
        {
            get
            {
                if (model.State is PreparingState)
                    return true;
                if (model.State is PausedState)
                    return false;
                if (model.State is MiningState)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Formats the balance in the chosen currency, or a placeholder while no balance has
        /// arrived yet.
        /// </summary>
        public string Balance
        {
            get
            {
                var currency = model.SettingsModel.ChosenCurrency;
                var b = model.CurrentBalance;
                if (b != null)
                {
                    // Finds the entry whose currency string equals the chosen ticker's name; First
                    // throws if CurrentBalance has no entry for that ticker.
                    var curInfo = b.currency_info.First(info => info.currency == currency.Ticker.ToString());
                    return currency.FormatAmount(curInfo.balance);
                }
                else
                {
                    // AmountPlaceholder formats the given dashes in the currency's style, so the
                    // layout matches a real amount.
                    return currency.AmountPlaceholder("--");
                }
            }
        }

        /// <summary>
        /// Shows the credits total from the balance, which does not depend on the chosen currency,
        /// inside the localized credits format.
        /// </summary>
        public string CreditsBalance
        {
            get
            {
                var currency = model.SettingsModel.ChosenCurrency;
                var b = model.CurrentBalance;
                if (b != null)
                {
                    var curInfo = b.currency_info.FirstOrDefault(info => info.currency == currency.Ticker.ToString());
                    return string.Format(Strings.BalanceCreditsFormatString, b.credits_total);
                }
                else
                {
                    return string.Format(Strings.BalanceCreditsFormatString, "----");
                }
            }
        }

        /// <summary>
        /// Same lookup as Balance, but formats the withdrawable amount inside the localized
        /// withdrawable format.
        /// </summary>
        public string WithdrawableBalance
        {
            get
            {
                var currency = model.SettingsModel.ChosenCurrency;
                var b = model.CurrentBalance;
                if (b != null)
                {
                    var curInfo = b.currency_info.First(info => info.currency == currency.Ticker.ToString());
                    return string.Format(Strings.BalanceWithdrawableFormatString, currency.FormatAmount(curInfo.withdrawable));
                }
                else
                {
                    return string.Format(Strings.BalanceWithdrawableFormatString, currency.AmountPlaceholder("--"));
                }
            }
        }

                /// <summary>
                /// Estimated earnings per day, shown only while mining; in every other state the
                /// currency placeholder is shown. Refreshed on State, Hashrate, ChosenCurrency and
                /// ChosenLanguage.
                /// </summary>
                public string Daily
        {
            get
            {
                if (model.State is MiningState)
                    return string.Format(Strings.PerDay, model.SettingsModel.ChosenCurrency.FormatAmount(
                        model.Daily
                    ));
                else 
                    return string.Format(Strings.PerDay, model.SettingsModel.ChosenCurrency.AmountPlaceholder("--"));
            }
        }

        /// <summary>
        /// Monthly counterpart of Daily, using a longer placeholder when not mining.
        /// </summary>
        public string Monthly
        {
            get
            {
                if (model.State is MiningState)
                    return string.Format(Strings.PerMonth, model.SettingsModel.ChosenCurrency.FormatAmount(
                        model.Monthly
                    ));
                else
                    return string.Format(Strings.PerMonth, model.SettingsModel.ChosenCurrency.AmountPlaceholder("----"));
            }
        }

        #endregion

        #region Benchmark notifications

        /// <summary>
        /// Formats the elapsed seconds as minutes and seconds; for example, 125 seconds shows as
        /// "02:05".
        /// </summary>
        public string BenchmarkTimeElapsed
        {
            get { return TimeSpan.FromSeconds(model.BenchmarkingModel.SecondsElapsed).ToString(@"mm\:ss"); }
        }

        /// <summary>
        /// Both flags read false until a benchmark summary exists.
        /// </summary>
        public bool CpuWorks
        {
            get { var summary = model.BenchmarkingModel.BenchmarkSummary; if (summary == null) return false; return summary.CpuWorks; }
        }

        public bool GpuWorks
        {
            get { var summary = model.BenchmarkingModel.BenchmarkSummary; if (summary == null) return false; return summary.GpuWorks; }
        }

        /// <summary>
        /// Builds the benchmark problems list, or null before a summary exists. Worked cases: GPU
        /// failed and CPU passed gives the GPU message; both failed gives the CPU message followed
        /// by the general one; both passed with light mode supported gives only the all-clear
        /// message.
        /// </summary>
        public List<string> ProblemsList
        {
            get
            {
                var summary = model.BenchmarkingModel.BenchmarkSummary;
                if (summary == null)
                    return null;
                var result = new List<string>();

                // Light mode is only a concern when the GPU works at all.
                if (summary.GpuWorks && !summary.LightModeSupported)
                    result.Add(Strings.GpuLightModeNotSupported);

                // The CPU message is added whenever the CPU failed, whatever the GPU did; the GPU
                // message is added only when the CPU passed.
                if (!summary.GpuWorks || !summary.CpuWorks) {

                    if (!summary.GpuWorks && summary.CpuWorks)
                        result.Add(Strings.GpuTestsNotPassedMessage);
                    else if (!summary.CpuWorks)
                        result.Add(Strings.CpuTestsNotPassedMessage);

                    if (!summary.CpuWorks && !summary.GpuWorks)
                        result.Add(Strings.TestsNotPassedMessage);
                }

                // An empty list is replaced by a single all-clear entry, so a non-null result
                // always has at least one item.
                if (result.Count() == 0)
                    result.Add(Strings.EverythingIsOk);

                return result;
            }
        }

        /// <summary>
        /// Converts a benchmark failure into a localized message, giving more detail for miners
        /// that failed to start.
        /// </summary>
        public string BenchmarkException
        {
            get
            {
                var ex = model.BenchmarkingModel.BenchmarkException;
                if (ex == null)
                    return null;

                if (ex is NoMinerWorkedException)
                    return Strings.TestsNotPassedMessage;

                if (ex is MinersFailedToStart)
                {
                    var startEx = (MinersFailedToStart)ex;
                    // A missing directory is reported on its own, before any file-level check.
                    if (startEx.Miners.Any(failedInfo => failedInfo.Exception is DirectoryNotFoundException))
                        return Strings.ComponentsNotFoundMessage;
                    // A missing file lists the executable names of all failed miners.
                    if (startEx.Miners.Any(failedInfo => failedInfo.Exception is FileNotFoundException))
                    {
                        // Distinct removes repeated names and Aggregate joins the rest with ", ",
                        // for example two failures of the same exe plus another give "a.exe,
                        // b.exe". Aggregate has at least one item here because Any just matched.
                        var names = startEx.Miners.Select(x => x.ExeName).Distinct().Aggregate((a, b) => a + ", " + b);
                        return String.Format(Strings.ComponentsNotFoundMultipleMessage, names);
                    }
                }
                else if (ex is MinerCouldntConnect)
                    return Strings.NoServerConnectionMessage;
                else if (ex != null)
                {
                    return Strings.UnknownErrorMessage;
                }

                return null;
            }
        }

        #endregion

        #region Update notifications

        /// <summary>
        /// Requires both an update info object and a target version; update info alone is not
        /// enough.
        /// </summary>
        public bool NewVersionAvailable
        {
            get
            {
                return model.UpdateModel.UpdateInfo != null && model.UpdateModel.UpdateInfo.VersionToUpdateTo != null;
            }
        }

        /// <summary>
        /// The target version, followed by a space and the localized beta label when the update is
        /// a beta.
        /// </summary>
        public string NewVersion
        {
            get
            {
                var u = model.UpdateModel.UpdateInfo;
                if (u != null)
                {
                    return u.VersionToUpdateTo + (u.IsBeta ? " " + Strings.Beta : String.Empty);
                }
                else
                {
                    return null;
                }
            }
        }

        public string Changelog
        {
            get
            {
                var u = model.UpdateModel.UpdateInfo;
                if (u != null)
                {
                    return u.Changelog;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Passes Program.SendRavenReportFromJs to the view as a read-only value.
        /// </summary>
        public bool SendRavenReportFromJs
        {
            get { return Program.SendRavenReportFromJs; }
        }

        #region About window
        /// <summary>
        /// Set by OpenAbout, and can be set back by the view; the model does not track it.
        /// </summary>
        public bool AboutOpened
        {
            get { return aboutOpened; }
            set { SetProperty(ref aboutOpened, value); }
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Exposes the model's read-only collection itself, so the view sees additions and removals
        /// made by the notifications model.
        /// </summary>
        public ReadOnlyObservableCollection<Notification> Notifications
        {
            get { return model.NotificationsModel.Notifications; }
        }
        
        public bool GotUnreadNotifications
        {
            get
            {
                return model.SettingsModel.GotUnreadNotifications;
            }
            set
            {
                model.SettingsModel.GotUnreadNotifications = value;
            }
        }

        #endregion

        bool aboutOpened;
        /// <summary>
        /// Changed only through SwitchToTab; it starts at the enum's default value.
        /// </summary>
        Tabs tab;

        /// <summary>
        /// Converts the tab enum to the name the view routes on; Stats maps to "home", and any
        /// other value gives an empty string.
        /// </summary>
        public string Tab
        {
            get {
                switch (tab)
                {
                    case Tabs.Notifications:
                        return "notifications";
                    case Tabs.Stats:
                        return "home";
                    case Tabs.Settings:
                        return "settings";
                    case Tabs.Profile:
                        return "profile";
                    default:
                        return "";
                }
            }
        }
        
        /// <summary>
        /// If the window was hidden, setting Visible is enough to show it. If it was already
        /// visible, SetProperty raises nothing, so a bring-to-front request is sent instead.
        /// </summary>
        public void Show()
        {
            bool wasVisible = Visible;
            Visible = true;
            if (wasVisible)
            {
                OnBringToFrontRequest();
            }
        }

        /// <summary>
        /// Hides the window without stopping anything in the model; the balloon tells the user the
        /// app is still working unless they turned it off.
        /// </summary>
        public void Hide()
        {
            Visible = false;
            if (!DontShowTrayBalloon)
                OnWorkingInBackgroundBalloonRequest();
        }

        /// <summary>
        /// Starts the model's work; the view model's subscriptions are already in place from the
        /// constructor.
        /// </summary>
        public void Start()
        {
            model.Start();
        }

        public void OpenLink(string url)
        {
            OnOpenPageRequest(url);
        }

        /// <summary>
        /// Opens the help page through the same OpenPageRequest path as other links.
        /// </summary>
        public void OpenFaqPage()
        {
            OnOpenPageRequest("https://www.selbera.example/site/faq");
        }

        public void OpenAbout()
        {
            AboutOpened = true;
        }

        /// <summary>
        /// Removal from the model's collection raises Remove, which MainViewModel_CollectionChanged
        /// ignores.
        /// </summary>
        public void CloseNotification(string key)
        {
            model.NotificationsModel.CloseNotification(key);
        }

        /// <summary>
        /// Maps a notification's action key to a page to open. Keys not listed are ignored.
        /// </summary>
        public void ActionNotification(string key)
        {
            // The packed page name includes Locale, so for "pt-BR" it becomes
            // missingfiles-pt_BR.html.
            if (key == "missingMinersAction")
                OnOpenLocalPageRequest("pack://application:,,,/View/Main/dist/missingfiles-" + Locale + ".html");
            else if (key == "updateDriverNvidiaAction")
                OnOpenPageRequest("http://www.nvidia.com/Download/index.aspx?lang=" + Locale);
            else if (key == "updateWindowsAction")
                OnOpenPageRequest("https://support.microsoft.com/help/4027667/windows-update-windows-10");
        }

        /// <summary>
        /// Passes the read action to the notifications model; GotUnreadNotifications reaches the
        /// view through its Direct mapping when settings raise it.
        /// </summary>
        public void ReadNotifications()
        {
            model.NotificationsModel.ReadNotifications();
        }

        /// <summary>
        /// Opens a new BrowserWindow on each call rather than reusing one.
        /// </summary>
        public void OpenLocalLink(string url)
        {
            BrowserWindow window = new BrowserWindow(url);
            window.Show();
        }

        /// <summary>
        /// The fixed-length pauses all call the model with PauseType.Definite and their own
        /// duration, which StatusComment later shows as the delay or countdown.
        /// </summary>
        public void Pause30Minutes()
        {
            model.Pause(PauseType.Definite, TimeSpan.FromMinutes(30));
        }
        public void Pause1Hour()
        {
            model.Pause(PauseType.Definite, TimeSpan.FromHours(1));
        }
        public void Pause2Hours()
        {
            model.Pause(PauseType.Definite, TimeSpan.FromHours(2));
        }
        public void Pause4Hours()
        {
            model.Pause(PauseType.Definite, TimeSpan.FromHours(4));
        }
        public void Pause8Hours()
        {
            model.Pause(PauseType.Definite, TimeSpan.FromHours(8));
        }
        /// <summary>
        /// An indefinite pause has no duration, so StatusComment shows no time for it unless the
        /// paused model reports a countdown.
        /// </summary>
        public void PauseIndefinitely()
        {
            model.Pause(PauseType.Indefinite);
        }

        /// <summary>
        /// Only raises the closing event; shutting down is left to the host.
        /// </summary>
        public void Quit()
        {
            OnClosingRequest();
        }

        /// <summary>
        /// Persists through settings, so later calls to Hide skip the balloon.
        /// </summary>
        public void StopShowingBalloon()
        {
            DontShowTrayBalloon = true;
        }

        /// <summary>
        /// The result of sign-in is not returned here; it reaches the view through the Authorized,
        /// AuthException and SecretRequired mappings.
        /// </summary>
        public async void Authorize()
        {
            await model.AuthorizingModel.VerifyEmailPassword();
        }

        public void Logout()
        {
            model.Logout();
        }
        
        /// <summary>
        /// Calls model.Benchmark and does not wait for anything.
        /// </summary>
        public async void Benchmark()
        {
            model.Benchmark();
        }

        /// <summary>
        /// Progress, stage and summary reach the view through the benchmarking model's property
        /// changes while the task runs.
        /// </summary>
        public async void StartBenchmarking()
        {
            await model.BenchmarkingModel.StartBenchmarking();
        }

        /// <summary>
        /// Passes the call to the benchmarking model; the view learns any resulting state through
        /// the mapped property changes.
        /// </summary>
        public void FinishBenchmark()
        {
            model.BenchmarkingModel.FinishBenchmark();
        }

        /// <summary>
        /// Restarts the component download; its stage, progress and errors reach the view through
        /// the MinersDownloadModel mappings.
        /// </summary>
        public async void RetryDownloadingMiners()
        {
            await model.MinersDownloadModel.StartDownloading();
        }

        /// <summary>
        /// Only opens the update dialog; downloading starts with Update.
        /// </summary>
        public void ShowUpdate()
        {
            ShowingUpdate = true;
        }

        /// <summary>
        /// Progress, stage and failures come back through the UpdateModel mappings.
        /// </summary>
        public async void Update()
        {
            await model.UpdateModel.Update();
        }

        /// <summary>
        /// Closes the dialog before asking the update model to cancel.
        /// </summary>
        public async void UpdateCancel()
        {
            ShowingUpdate = false;
            model.UpdateModel.Cancel();
        }

        /// <summary>
        /// Retries a failed update; UpdatingStage keeps the panel open while the retry runs.
        /// </summary>
        public async void RetryUpdate()
        {
            await model.UpdateModel.StartUpdating();
        }
        

        /// <summary>
        /// Raises the change by hand because the Tab property has no setter.
        /// </summary>
        public void SwitchToTab(Tabs tab)
        {
            this.tab = tab;
            OnPropertyChanged("Tab");
        }

        /// <summary>
        /// Single handler for every model and sub-model; it finds the mapping for the changed name
        /// and raises change notifications for the view properties it lists.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sends the work through DispatchUtil.Invoke, because models may raise changes from
            // the threads their work runs on.
            DispatchUtil.Invoke(() =>
            {
                // Only the first mapping with this name is used; names with no mapping are
                // dropped.
                var propertyMapping = propertyMappings.FirstOrDefault(pm => pm.ModelProperty == e.PropertyName);
                if (propertyMapping == null)
                    return;
                // A Direct mapping has no target list, so the model property's own name is raised
                // on the view model.
                if (propertyMapping.ModelProperty != null && propertyMapping.ModelViewProperties == null)
                {
                    OnPropertyChanged(propertyMapping.ModelProperty);
                }
                else if (propertyMapping.ModelProperty != null && propertyMapping.ModelViewProperties != null)
                {
                    // A ToMany mapping raises each listed name in turn; a list may include the
                    // source name itself, as Updating and UpdateException do.
                    foreach (string modelViewProperty in propertyMapping.ModelViewProperties)
                    {
                        OnPropertyChanged(modelViewProperty);
                    }
                }
            });
        }

        /// <summary>
        /// Entry type for propertyMappings; ModelViewProperties stays null for Direct entries, and
        /// the handler uses that to tell the two kinds apart.
        /// </summary>
        public class PropertyMapping
        {
            public string ModelProperty { get; set; }
            public List<string> ModelViewProperties { get; set; }

            public static PropertyMapping Direct(string modelProperty)
            {
                return new PropertyMapping() { ModelProperty = modelProperty };
            }

            /// <summary>
            /// Called with an explicit string array, which C# accepts as the params array itself;
            /// ToList copies it into the list the handler walks.
            /// </summary>
            public static PropertyMapping ToMany(string propName, params string[] modelViewProperties)
            {
                return new PropertyMapping() { ModelProperty = propName, ModelViewProperties = modelViewProperties.ToList() };
            }
        }


        /// <summary>
        /// Passes the update model's closing request on through the same event Quit raises.
        /// </summary>
        private void Model_ClosingRequest(object sender, EventArgs e)
        {
            OnClosingRequest();
        }

        /// <summary>
        /// Turns each addition to the model's notifications into a NotificationRequest; removals,
        /// resets and other changes raise nothing.
        /// </summary>
        private void MainViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // If several notifications arrive in one Add, only the last of them is raised.
                var notification = e.NewItems.Cast<Notification>().Last();
                OnNotificationRequest(notification);
            }
        }
    }
}
