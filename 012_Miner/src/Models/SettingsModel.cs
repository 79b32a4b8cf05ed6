/*
 * The user's settings as the view edits them, over SettingsStorage. Storage changes are passed on
 * as this model's PropertyChanged (with the derived checkbox states when the benchmark result
 * changes). A computer name change is sent to the server, a language change switches the UI
 * culture, and the algorithm toggles edit the excluded algorithms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Miner.Model.Models.Mining.Data;
using Miner.Utils;
using Miner.Utils.Gpu;
using NLog;

namespace Miner
{
    public class SettingsModel : BindableBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private SettingsStorage Settings = SettingsStorage.Instance;
        private bool? useCpuCheckboxEnabled;

        public SettingsModel(MainModel mainModel, LoadingModel loadingModel)
        {
            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        public event EventHandler WhenUserIsActiveModeChanged;

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
            if (e.PropertyName == nameof(SettingsStorage.BenchmarkResult))
            {
                useCpuCheckboxEnabled = null;
                foreach (var name in new[] { nameof(UseCpuCheckboxEnabled), nameof(Cpu), nameof(Gpus), nameof(EnabledGpus) })
                    OnPropertyChanged(name);
            }
            if (e.PropertyName == nameof(SettingsStorage.ExcludedAlgos))
                OnPropertyChanged("BenchmarkResult");
        }

        public Currency ChosenCurrency
        {
            get { return Settings.ChosenCurrency; }
            set { Settings.ChosenCurrency = value; }
        }

        public string ChosenLanguage
        {
            get { return Settings.ChosenLanguage; }
            set
            {
                if (value != null)
                {
                    var culture = new CultureInfo(value);
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                    CultureInfo.DefaultThreadCurrentCulture = culture;
                    CultureInfo.DefaultThreadCurrentUICulture = culture;
                }
                Settings.ChosenLanguage = value;
            }
        }

        public string InstalledLanguage => Settings.InstalledLanguage;

        public string ComputerName
        {
            get { return Settings.ComputerName ?? Environment.MachineName; }
            set
            {
                if (Settings.ComputerName == value) return;
                Settings.ComputerName = value;
                SendComputerName(value);
            }
        }

        private async void SendComputerName(string name)
        {
            try
            {
                await Api.Computer(Settings.ComputerId, name);
            }
            catch (Exception e)
            {
                logger.Debug(e);
            }
        }

        public bool UseCpu
        {
            get { return Settings.UseCpu || !UseCpuCheckboxEnabled; }
            set { Settings.UseCpu = value; }
        }

        /// <summary>The CPU may be left out only when a GPU miner works.</summary>
        public bool UseCpuCheckboxEnabled
        {
            get { return useCpuCheckboxEnabled ?? Settings.BenchmarkResult?.WorkingMiners.Gpu().Any() ?? false; }
            set
            {
                if (useCpuCheckboxEnabled == value) return;
                useCpuCheckboxEnabled = value;
                OnPropertyChanged(nameof(UseCpuCheckboxEnabled));
            }
        }

        public bool UseBetaChannel
        {
            get { return Settings.UseBetaChannel; }
            set { Settings.UseBetaChannel = value; }
        }

        private bool AlgoEnabled(AlgoType algo) => !Settings.ExcludedAlgos.Contains(algo);

        private void SetAlgoEnabled(AlgoType algo, bool enabled)
        {
            var excluded = Settings.ExcludedAlgos;
            if (enabled == !excluded.Contains(algo)) return;
            if (enabled) excluded.Remove(algo); else excluded.Add(algo);
            Settings.ExcludedAlgos = excluded;
        }

        /// <summary>An algorithm's checkbox is enabled when the benchmark found a working miner for it.</summary>
        private bool AlgoWorks(AlgoType algo) => Settings.BenchmarkResult?.WorkingMiners.Any(x => x.MinerType.Algo() == algo) ?? false;

        public bool DaggerHashimotoEnabled { get => AlgoEnabled(AlgoType.DaggerHashimoto); set => SetAlgoEnabled(AlgoType.DaggerHashimoto, value); }
        public bool CuckooCycleEnabled { get => AlgoEnabled(AlgoType.CuckooCycle); set => SetAlgoEnabled(AlgoType.CuckooCycle, value); }
        public bool X16REnabled { get => AlgoEnabled(AlgoType.X16R); set => SetAlgoEnabled(AlgoType.X16R, value); }
        public bool CryptoNightEnabled { get => AlgoEnabled(AlgoType.CryptoNight); set => SetAlgoEnabled(AlgoType.CryptoNight, value); }
        public bool EquihashEnabled { get => AlgoEnabled(AlgoType.Equihash); set => SetAlgoEnabled(AlgoType.Equihash, value); }

        public bool DaggerHashimotoCheckboxEnabled => AlgoWorks(AlgoType.DaggerHashimoto);
        public bool CuckooCycleCheckboxEnabled => AlgoWorks(AlgoType.CuckooCycle);
        public bool X16RCheckboxEnabled => AlgoWorks(AlgoType.X16R);
        public bool CryptoNightCheckboxEnabled => AlgoWorks(AlgoType.CryptoNight);
        public bool EquihashCheckboxEnabled => AlgoWorks(AlgoType.Equihash);

        public bool DontShowTrayBalloon
        {
            get { return Settings.DontShowTrayBalloon; }
            set { Settings.DontShowTrayBalloon = value; }
        }

        public bool GotUnreadNotifications
        {
            get { return Settings.GotUnreadNotifications; }
            set { Settings.GotUnreadNotifications = value; }
        }

        public TimeSpan LightModeTimeout
        {
            get { return Settings.LightModeTimeout; }
            set { Settings.LightModeTimeout = value; }
        }

        public WhenUserIsActiveMode WhenUserIsActiveMode
        {
            get { return Settings.WhenUserIsActiveMode; }
            set
            {
                if (Settings.WhenUserIsActiveMode == value) return;
                Settings.WhenUserIsActiveMode = value;
                WhenUserIsActiveModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Utils.Cpu.Cpu Cpu
        {
            get
            {
                var info = Settings.BenchmarkResult?.HardwareInfo?.Cpu;
                return info == null ? null : new Utils.Cpu.Cpu(info);
            }
        }

        public List<IGpu> Gpus
        {
            get
            {
                var info = Settings.BenchmarkResult?.HardwareInfo?.Gpu;
                if (info == null) return new List<IGpu>();
                return Enumerable.Range(0, Math.Max(1, info.GpuNumber)).Select(i => (IGpu)new Gpu(i, info)).ToList();
            }
        }

        /// <summary>The stored choice, or every GPU when nothing is stored.</summary>
        public List<int> EnabledGpus
        {
            get { return Settings.EnabledGpus?.ToList() ?? Gpus.Select(x => x.Index).ToList(); }
            set { Settings.EnabledGpus = value == null ? null : new EnabledGpus(value); }
        }
    }
}
