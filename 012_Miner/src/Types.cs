/*
 * The enums and small data classes the models, the decider and the API share: miner and coin
 * kinds, the mining algorithms a user can switch off, stored GPU choices and benchmark results,
 * download/update/mining statuses, and the bindable base of every model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Miner
{
    /// <summary>
    /// One engine per value. The value is also the miner's folder and executable number in the
    /// miner pack (selbera{N}\selbera{N}.exe), the int sent to the server in logs, and what a
    /// stored BenchmarkResult holds.
    /// </summary>
    public enum MinerType
    {
        EthereumGpu = 0,
        EthereumGpuCuda80 = 1,
        ExpanseGpu = 2,
        MoneroGpuNvidia = 3,
        MoneroGpuAmdStak = 4,
        MoneroCpuNew = 5,
        ZcashGpuNvidia = 6,
        ZcashGpuAmd = 7,
        GrinGpuNvidia = 8,
        RvnGpuNvidia = 9,
    }

    public enum CoinType
    {
        Eth,
        Exp,
        Xmr,
        Zec,
        Grin,
        Rvn,
    }

    /// <summary>Names equal the server's currency_info[].currency.</summary>
    public enum CurrencyTicker
    {
        BTC,
        USD,
        EUR,
        CNY,
        RUB,
        UAH,
        KZT,
        BRL,
        MXN,
        TRY,
    }

    public enum AlgoType
    {
        DaggerHashimoto,
        CuckooCycle,
        X16R,
        CryptoNight,
        Equihash,
    }

    public static class MinerTypeExtensions
    {
        public static bool IsGpuMiner(this MinerType type) => type != MinerType.MoneroCpuNew;

        public static bool IsCpuMiner(this MinerType type) => type == MinerType.MoneroCpuNew;

        /// <summary>Only XMR keeps mining in lite mode (the tray's "working in background" text).</summary>
        public static bool HasLiteMode(this MinerType type) => type.Coin() == CoinType.Xmr;

        public static bool NeedsNvidia(this MinerType type) =>
            type == MinerType.EthereumGpuCuda80 || type == MinerType.MoneroGpuNvidia || type == MinerType.ZcashGpuNvidia ||
            type == MinerType.GrinGpuNvidia || type == MinerType.RvnGpuNvidia;

        public static bool NeedsAmd(this MinerType type) => type == MinerType.MoneroGpuAmdStak || type == MinerType.ZcashGpuAmd;

        public static CoinType Coin(this MinerType type)
        {
            switch (type)
            {
                case MinerType.EthereumGpu:
                case MinerType.EthereumGpuCuda80:
                    return CoinType.Eth;
                case MinerType.ExpanseGpu:
                    return CoinType.Exp;
                case MinerType.MoneroGpuNvidia:
                case MinerType.MoneroGpuAmdStak:
                case MinerType.MoneroCpuNew:
                    return CoinType.Xmr;
                case MinerType.ZcashGpuNvidia:
                case MinerType.ZcashGpuAmd:
                    return CoinType.Zec;
                case MinerType.GrinGpuNvidia:
                    return CoinType.Grin;
                case MinerType.RvnGpuNvidia:
                    return CoinType.Rvn;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        public static AlgoType Algo(this MinerType type)
        {
            switch (type.Coin())
            {
                case CoinType.Eth:
                case CoinType.Exp:
                    return AlgoType.DaggerHashimoto;
                case CoinType.Xmr:
                    return AlgoType.CryptoNight;
                case CoinType.Zec:
                    return AlgoType.Equihash;
                case CoinType.Grin:
                    return AlgoType.CuckooCycle;
                default:
                    return AlgoType.X16R;
            }
        }

        public static IEnumerable<MinerType> Gpu(this IEnumerable<MinerType> types) => types.Where(x => x.IsGpuMiner());

        public static IEnumerable<MinerType> Miners(CoinType coin) => Miner.Miners.All.Where(x => x.Coin() == coin);
    }

    public static class Miners
    {
        public static IEnumerable<MinerType> All => Enum.GetValues(typeof(MinerType)).Cast<MinerType>();

        public static IEnumerable<MinerType> Cpu => All.Where(x => x.IsCpuMiner());
    }

    /// <summary>Indexes of the GPUs the user lets the miners use.</summary>
    [CollectionDataContract]
    public class EnabledGpus : List<int>
    {
        public EnabledGpus() { }
        public EnabledGpus(IEnumerable<int> gpus) : base(gpus) { }
    }

    /// <summary>What the benchmark found: the miners that worked with their hashrates, and the hardware.</summary>
    [DataContract]
    public class BenchmarkResult
    {
        [DataMember]
        public List<WorkingMiner> WorkingMiners { get; set; } = new List<WorkingMiner>();

        [DataMember]
        public HarwareInfoUtil.HardwareInfo HardwareInfo { get; set; }

        public bool DoesWork(MinerType type) => WorkingMiners != null && WorkingMiners.Any(x => x.MinerType == type);

        public double GetHashrate(MinerType type) => WorkingMiners?.FirstOrDefault(x => x.MinerType == type)?.Hashrate ?? 0;
    }

    public enum LogReason
    {
        MinerFailedToStart,
        MinerFailed,
        MinerCouldntConnect,
        MinerNoHashrate,
        Benchmark,
    }

    public enum CrashLevel
    {
        Warn,
        Error,
        Fatal,
    }

    public enum MinersDownloadStatus
    {
        DownloadingAdditionalFiles,
        InstallingAdditionalFiles,
        Ready,
        Error,
    }

    public enum UpdateStatus
    {
        Downloading,
        Installing,
        Ready,
        Error,
    }

    public enum MiningStatus
    {
        Stopped,
        Starting,
        Mining,
        Stopping,
    }

    public enum Tabs
    {
        Stats,
        Notifications,
        Settings,
        Profile,
    }

    public enum GpuVendor
    {
        Nvidia,
        Amd,
    }

    public class DriverCheckResult
    {
        public GpuVendor Vendor { get; set; }
        public bool ShouldBeUpdated { get; set; }
    }

    /// <summary>The update check's answer; with no newer version only MinerPackVersion is set.</summary>
    public class UpdateInfoExtended
    {
        public global::Squirrel.UpdateInfo UpdateInfo { get; set; }
        public NuGet.SemanticVersion VersionToUpdateTo { get; set; }
        public bool IsBeta { get; set; }
        public string Changelog { get; set; }
        public int MinerPackVersion { get; set; }
    }

    public class BenchmarkSummary
    {
        public bool CpuWorks { get; set; }
        public bool GpuWorks { get; set; }
        public bool LightModeSupported { get; set; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }

    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged only when the value changed.</summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

namespace Miner.Model.Models.Mining.Data
{
    /// <summary>What to do while the user is at the computer; stored as an int.</summary>
    public enum WhenUserIsActiveMode
    {
        FullMode,
        LiteMode,
        Pause,
    }
}

namespace Miner.Utils.Base
{
    public class MiningMode
    {
        public bool InLightMode { get; set; }
        public bool UsingCpu { get; set; }
    }

    public interface IDecidedMiners
    {
        MinerType? FullModeMiner { get; set; }
        MinerType? LightModeMiner { get; set; }
        MinerType? CpuMiner { get; set; }
        List<MinerType> MinersToStart(MiningMode miningMode);
    }

    public interface IMinerDecider
    {
        IDecidedMiners Decide(BenchmarkResult benchmarkResult, BalanceResponse balance, IEnumerable<MinerType> excludedMiners = null);
    }

    public interface IHashrateStatCollector<T>
    {
        int CountHashrate(MinerType minerType, double hashrate);
        Dictionary<T, double> TakeAverageHashrates();
        Dictionary<T, double> TakeMedianHashrates();
    }
}

namespace Miner.Common.Interfacies
{
    /// <summary>Turns the algorithms the user switched off into the miner types the decider skips.</summary>
    public interface IMinerExcluder
    {
        IEnumerable<MinerType> ExcludedMiners();
    }
}

namespace Miner.Models
{
    using Miner.Common.Interfacies;

    public class MinerExcluder : IMinerExcluder
    {
        public IEnumerable<MinerType> ExcludedMiners()
        {
            var excludedAlgos = SettingsStorage.Instance.ExcludedAlgos;
            return Miners.All.Where(x => excludedAlgos.Contains(x.Algo())).ToList();
        }
    }
}

// Namespaces the present files import that hold nothing of their own here.
namespace Miner.Model.Models.Mining { }
namespace Miner.Models.Data { }
namespace Miner.Squirrel { }
