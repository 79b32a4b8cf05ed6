/*
 * Exposes each application setting as a typed property over Storage, mapping constant key names to
 * values and applying a per-setting default when nothing is stored. Most setters compare with the
 * current value and skip both the write and the PropertyChanged event when they are equal. Some
 * getters also write: ClientId creates an id on first read, and LightModeTimeout replaces a stored
 * value that is not among the allowed choices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Miner.Model.Models.Mining.Data;
using Miner.Utils;
using Miner.Utils.Base;
using NLog;

namespace Miner
{
    public class SettingsStorage
    {
        private static SettingsStorage instance = new SettingsStorage();

        private Storage Storage = Storage.Instance;

        private SettingsStorage()
        {
        }

        public static SettingsStorage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SettingsStorage();
                }
                return instance;
            }
        }

        /// <summary>
        /// These strings are registry value names; renaming one leaves the value stored under the
        /// old name unread.
        /// </summary>
        public const string FirstRunStorageFlag = "FirstRunStorageFlag";

        /// <summary>
        /// Missing or "True" means first run; any other stored text means it is over.
        /// </summary>
        public bool ItIsFirstRun
        {
            get
            {
                var val = Storage.get(FirstRunStorageFlag);
                if (val == null || val == bool.TrueString)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (ItIsFirstRun == value)
                {
                    return;
                }
                Storage.set(FirstRunStorageFlag, value.ToString());
                NotifyPropertyChanged(nameof(ItIsFirstRun));
            }
        }

        public const string AuthTokenStorageKey = "AuthTokenStorageKey";
        public const string EmailStorageKey = "EmailStorageKey";

        public const string BenchmarkResultKey = "BenchmarkResultV30Key";

        public const string MiningSettingsKey = "MiningSettingsV4Key";
        public const string LightModeIsEnabledKey = "LightModeIsEnabledKey";
        public const string WhenUserIsActiveModeKey = "WhenUserIsActiveModeKey";
        public const string UseCpuKey = "UseCpuKey";
        public const string LightModeTimeoutStorageKey = "LightModeTimeoutStorageKey";

        public const string DontShowTrayBalloonFlag = "DontShowTrayBalloonFlag";

        public const string InstallationIdKey = "InstallationIdKey";
        public const string ComputerIdKey = "ComputerIdKey";
        public const string ChosenCurrencyStorageKey = "ChosenCurrencyStorageKey";
        public const string ClientIdStorageKey = "ClientId";
        public const string ProfileStorageKey = "ProfileStorageKey";
        public const string TotalMiningTimeStorageKey = "TotalMiningTime";

        public const string InstalledLanguageKey = "InstalledLanguage";
        public const string ChosenLanguageKey = "ChosenLanguage";

        public const string InstalledMinersVersionKey = "InstalledMinersVersionKey";
        public const string RequiredMinersVersionKey = "RequiredMinersVersionKey";

        /// <summary>
        /// Read only as the fallback for WhenUserIsActiveMode.
        /// </summary>
        private bool LightModeIsEnabled
        {
            get { return Storage.getBoolFlag(LightModeIsEnabledKey); }
            set
            {
                if (LightModeIsEnabled == value) return;
                Storage.setBoolFlag(LightModeIsEnabledKey, value);
                NotifyPropertyChanged(nameof(LightModeIsEnabled));
            }
        }

        /// <summary>
        /// Stored as JSON. When absent, it defaults to LiteMode if the LightModeIsEnabled flag is
        /// set, otherwise to Pause; the fallback is not saved.
        /// </summary>
        public WhenUserIsActiveMode WhenUserIsActiveMode
        {
            get
            {
                return Storage.getObjectOrDefault(WhenUserIsActiveModeKey,
                    LightModeIsEnabled ? WhenUserIsActiveMode.LiteMode : WhenUserIsActiveMode.Pause);
            }
            set
            {
                if (WhenUserIsActiveMode == value) return;
                Storage.setObject(WhenUserIsActiveModeKey, value);
                NotifyPropertyChanged(nameof(WhenUserIsActiveMode));
            }
        }

        /// <summary>
        /// Defaults to true: missing or "True" enables the CPU, and any other text disables it.
        /// </summary>
        public bool UseCpu
        {
            get
            {
                var val = Storage.get(UseCpuKey);
                if (val == null || val == bool.TrueString)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (UseCpu == value) return;
                Storage.set(UseCpuKey, value.ToString());
                NotifyPropertyChanged(nameof(UseCpu));
            }
        }

        public const string UseBetaChannelKey = "UseBetaChannelKey";

        public bool UseBetaChannel
        {
            get { return Storage.getBoolFlag(UseBetaChannelKey); }
            set
            {
                if (UseBetaChannel == value) return;
                Storage.setBoolFlag(UseBetaChannelKey, value);
                NotifyPropertyChanged(nameof(UseBetaChannel));
            }
        }

        public const string ExcludedAlgosKey = "ExcludedAlgosKey";

        /// <summary>
        /// Never null for callers, since a missing value yields a new empty list. Each read
        /// deserializes a new list, so changing it stores nothing; the setter always writes and
        /// notifies.
        /// </summary>
        public List<AlgoType> ExcludedAlgos
        {
            get { return Storage.getObject<List<AlgoType>>(ExcludedAlgosKey) ?? new List<AlgoType>(); }
            set
            {
                Storage.setObject(ExcludedAlgosKey, value);
                NotifyPropertyChanged(nameof(ExcludedAlgos));
            }
        }

        public const string AdminSetupDoneKey = "AdminSetupDoneKey";

        public bool AdminSetupDone
        {
            get { return Storage.getBoolFlag(AdminSetupDoneKey); }
            set
            {
                if (AdminSetupDone == value) return;
                Storage.setBoolFlag(AdminSetupDoneKey, value);
                NotifyPropertyChanged(nameof(AdminSetupDone));
            }
        }

        public const string GotUnreadNotificationsKey = "GotUnreadNotificationsKey";

        public const string EnabledGpusKey = "EnabledGpusKey";

        /// <summary>
        /// Null when nothing is stored.
        /// </summary>
        public EnabledGpus EnabledGpus
        {
            get
            {
                var enabledGpus = Storage.getObject<EnabledGpus>(EnabledGpusKey);
                if (enabledGpus == null)
                {
                    enabledGpus = null;
                }
                return enabledGpus;
            }
            set
            {
                Storage.setObject(EnabledGpusKey, value);
                NotifyPropertyChanged(nameof(EnabledGpus));
            }
        }

        /// <summary>
        /// Stored as "g" text in en-US, e.g. 5 minutes as "0:05:00"; missing gives TimeSpan.Zero. A
        /// parsed value not in UserIsActiveUtil.TimeoutChoices is replaced by DefaultTimeoutChoice,
        /// which is saved before being returned. Text that fails to parse throws.
        /// </summary>
        public TimeSpan LightModeTimeout
        {
            get
            {
                var timeoutString = Storage.get(LightModeTimeoutStorageKey);
                if (timeoutString == null)
                {
                    return new TimeSpan();
                }
                else
                {
                    var timeout = TimeSpan.Parse(timeoutString, new CultureInfo("en-US"));
                    var firstOrDefault = UserIsActiveUtil.TimeoutChoices.Any(x => x == timeout);
                    if (firstOrDefault)
                    {
                        return timeout;
                    }
                    TimeSpan def = UserIsActiveUtil.DefaultTimeoutChoice;
                    Storage.set(LightModeTimeoutStorageKey, def.ToString("g", new CultureInfo("en-US")));
                    return def;
                }
            }
            set
            {
                if (LightModeTimeout == value) return;
                // A fixed culture keeps the saved text parseable under any regional settings.
                var stringEvaluable = value.ToString("g", new CultureInfo("en-US"));
                Storage.set(LightModeTimeoutStorageKey, stringEvaluable);
                NotifyPropertyChanged(nameof(LightModeTimeout));
            }
        }

        /// <summary>
        /// Same text format as LightModeTimeout, without a check against allowed values; missing
        /// means zero.
        /// </summary>
        public TimeSpan TotalMiningTime
        {
            get
            {
                var timeString = Storage.get(TotalMiningTimeStorageKey);
                if (timeString == null)
                {
                    return new TimeSpan();
                }
                return TimeSpan.Parse(timeString,new CultureInfo("en-US"));
            }
            set
            {
                if (TotalMiningTime == value) return;
                var stringEvaluable = value.ToString("g",new CultureInfo("en-US"));
                Storage.set(TotalMiningTimeStorageKey,stringEvaluable);
                NotifyPropertyChanged(TotalMiningTimeStorageKey);
            }
        }

        /// <summary>
        /// Only the ticker is stored, and CurrencyUtil rebuilds the Currency from it; the default
        /// is not saved.
        /// </summary>
        public Currency ChosenCurrency
        {
            get
            {
                var val = Storage.get(ChosenCurrencyStorageKey);
                if (val == null)
                {
                    return CurrencyUtil.GetDefaultCurrency();
                }
                else
                {
                    return CurrencyUtil.CurrencyFromTickerString(val);
                }
            }
            set
            {
                if (ChosenCurrency == value) return;
                Storage.set(ChosenCurrencyStorageKey, value.Ticker.ToString());
                NotifyPropertyChanged(nameof(ChosenCurrency));
            }
        }

        public string AuthToken
        {
            get { return Storage.get(AuthTokenStorageKey); }
            set
            {
                if (AuthToken == value) return;
                Storage.set(AuthTokenStorageKey, value);
                NotifyPropertyChanged(nameof(AuthToken));
            }
        }

        public string Email
        {
            get { return Storage.get(EmailStorageKey); }
            set
            {
                if (Email == value) return;
                Storage.set(EmailStorageKey, value);
                NotifyPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// The first read creates a lowercase GUID and stores it without raising PropertyChanged,
        /// so later reads return the same id.
        /// </summary>
        public string ClientId
        {
            get
            {
                var val = Storage.get(ClientIdStorageKey);
                if (val == null)
                {
                    val = Guid.NewGuid().ToString().ToLower();
                    Storage.set(ClientIdStorageKey, val);
                }
                return val;
            }
            set
            {
                if (ClientId == value) return;
                Storage.set(ClientIdStorageKey, value);
                NotifyPropertyChanged(ClientIdStorageKey);
            }
        }

        public string InstallationId
        {
            get { return Storage.get(InstallationIdKey); }
            set
            {
                if (InstallationId == value) return;
                Storage.set(InstallationIdKey, value);
                NotifyPropertyChanged(nameof(InstallationId));
            }
        }

        public string ComputerId
        {
            get { return Storage.get(ComputerIdKey); }
            set
            {
                if (ComputerId == value) return;
                Storage.set(ComputerIdKey, value);
                NotifyPropertyChanged(nameof(ComputerId));
            }
        }

        public string InstalledLanguage
        {
            get { return Storage.get(InstalledLanguageKey); }
            set
            {
                if (InstalledLanguage == value) return;
                Storage.set(InstalledLanguageKey, value);
                NotifyPropertyChanged(InstalledLanguageKey);
            }
        }

        public string ChosenLanguage
        {
            get { return Storage.get(ChosenLanguageKey); }
            set
            {
                if (ChosenLanguage == value) return;
                Storage.set(ChosenLanguageKey, value);
                NotifyPropertyChanged(ChosenLanguageKey);
            }
        }

        public string InstalledMinersVersion
        {
            get { return Storage.get(InstalledMinersVersionKey); }
            set
            {
                if (InstalledMinersVersion == value) return;
                Storage.set(InstalledMinersVersionKey, value);
                NotifyPropertyChanged(nameof(InstalledMinersVersion));
            }
        }

        public bool DontShowTrayBalloon
        {
            get { return Storage.getBoolFlag(DontShowTrayBalloonFlag); }
            set
            {
                if (DontShowTrayBalloon == value) return;
                Storage.setBoolFlag(DontShowTrayBalloonFlag, value);
                NotifyPropertyChanged(nameof(DontShowTrayBalloon));
            }
        }

        /// <summary>
        /// Each read deserializes a new object from the stored JSON; missing gives null.
        /// </summary>
        public ProfileResponse Profile
        {
            get { return Storage.getObject<ProfileResponse>(ProfileStorageKey); }
            set
            {
                if (Profile == value) return;
                Storage.setObject(ProfileStorageKey, value);
                NotifyPropertyChanged(nameof(Profile));
            }
        }

        public MiningSettingsResponse MiningSettings
        {
            get { return Storage.getObject<MiningSettingsResponse>(MiningSettingsKey); }
            set
            {
                if (MiningSettings == value) return;
                Storage.setObject(MiningSettingsKey, value);
                NotifyPropertyChanged(nameof(MiningSettings));
            }
        }

        public BenchmarkResult BenchmarkResult
        {
            get { return Storage.getObject<BenchmarkResult>(BenchmarkResultKey); }
            set
            {
                if (BenchmarkResult == value) return;
                Storage.setObject(BenchmarkResultKey, value);
                NotifyPropertyChanged(nameof(BenchmarkResult));
            }
        }

        public const string ComputerNameKey = "ComputerNameKey";

        /// <summary>
        /// Raised by NotifyPropertyChanged with a null sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public bool GotUnreadNotifications
        {
            get { return Storage.getBoolFlag(GotUnreadNotificationsKey); }
            set
            {
                if (GotUnreadNotifications == value) return;
                Storage.setBoolFlag(GotUnreadNotificationsKey, value);
                NotifyPropertyChanged(nameof(GotUnreadNotifications));
            }
        }

        public string ComputerName
        {
            get { return Storage.get(ComputerNameKey); }
            set
            {
                if (ComputerName == value) return;
                Storage.set(ComputerNameKey, value);
                NotifyPropertyChanged(nameof(ComputerName));
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
