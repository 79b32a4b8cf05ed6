/*
 * The contracts between MinerController and the miner engines: one engine per MinerType built by
 * MinerFactory, the server's settings block for each type picked by MiningSettingFactory, the
 * event payloads an engine raises, and the errors a start or a benchmark ends with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Miner.ClayMore9;
using Miner.Mining.Miners;
using Miner.Mining.Miners.Controller;

namespace Miner
{
    public interface IMinerController
    {
        event EventHandler Started;
        event EventHandler Stopped;
        event EventHandler<string> LogLine;
        event EventHandler<object> Hashrate;
        event EventHandler<MinerAliveReason> Alive;
        event EventHandler<MinerFailReason> Failed;
        event EventHandler<object> Info;

        Task StartMiners(bool liteMode, EnabledGpus enabledGpus, params MinerType[] types);
        Task StopMiners(bool force = false);
    }
}

namespace Miner.Mining.Miners.Controller
{
    public interface IMiner
    {
        event EventHandler Started;
        event EventHandler Stopped;
        event EventHandler<string> LogLine;
        /// <summary>The hashrate (a double) read from the miner's output.</summary>
        event EventHandler<object> Hashrate;
        event EventHandler<MinerAliveReason> Alive;
        event EventHandler<MinerFailReason> Failed;
        event EventHandler<object> Info;

        /// <param name="attempt">Which start this is in a row of retries (0 for the first).</param>
        Task Start(bool liteMode, MiningSetting setting, EnabledGpus enabledGpus, int attempt);
        Task Stop();
        bool Running { get; }
        string FileName { get; }
    }

    public enum MinerAliveReason
    {
        Output,
        Hashrate,
    }

    public enum MinerFailReason
    {
        Exited,
        CouldntConnect,
    }

    public interface IMinerFactory
    {
        IMiner GetMiner(MinerType type);
        MinerType GetMinerType(IMiner miner);
    }

    public class MinerFactory : IMinerFactory
    {
        private readonly Dictionary<MinerType, IMiner> miners = new Dictionary<MinerType, IMiner>();

        public IMiner GetMiner(MinerType type)
        {
            if (!miners.TryGetValue(type, out var miner))
                miners[type] = miner = Create(type);
            return miner;
        }

        public MinerType GetMinerType(IMiner miner) => miners.First(x => x.Value == miner).Key;

        private static IMiner Create(MinerType type)
        {
            switch (type.Coin())
            {
                case CoinType.Eth:
                case CoinType.Exp:
                    return new ClaymoreMiner(type);
                case CoinType.Xmr:
                    return type == MinerType.MoneroCpuNew ? new MoneroCpuNewMiner() : (IMiner)new XmrGpuMiner(type);
                default:
                    return new PortPoolMiner(type);
            }
        }
    }

    public interface IMiningSettingFactory
    {
        MiningSetting GetMiningSetting(MinerType type);
    }

    /// <summary>Picks the block of the stored server settings that a miner type mines with.</summary>
    public class MiningSettingFactory : IMiningSettingFactory
    {
        public MiningSetting GetMiningSetting(MinerType type)
        {
            var s = SettingsStorage.Instance.MiningSettings;
            if (s == null) throw new InvalidOperationException("No mining settings loaded.");
            switch (type)
            {
                case MinerType.EthereumGpu:
                case MinerType.EthereumGpuCuda80:
                    return s.eth_gpu;
                case MinerType.ExpanseGpu:
                    return s.exp_gpu;
                case MinerType.MoneroGpuNvidia:
                    return s.xmr_gpu_nvidia;
                case MinerType.MoneroGpuAmdStak:
                    return s.xmr_gpu_amd;
                case MinerType.MoneroCpuNew:
                    return s.xmr_cpu;
                case MinerType.ZcashGpuNvidia:
                    return s.zec_gpu_nvidia;
                case MinerType.ZcashGpuAmd:
                    return s.zec_gpu_amd;
                case MinerType.GrinGpuNvidia:
                    return s.grin_gpu;
                case MinerType.RvnGpuNvidia:
                    return s.rvn_gpu;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}

namespace Miner.Mining.Miners
{
    public class MinersFailedToStart : Exception
    {
        public class FailedStartInfo
        {
            public FailedStartInfo(MinerType minerType, string exeName, Exception exception)
            {
                MinerType = minerType;
                ExeName = exeName;
                Exception = exception;
            }

            public MinerType MinerType { get; }
            public string ExeName { get; }
            public Exception Exception { get; }
        }

        public MinersFailedToStart(List<FailedStartInfo> miners)
            : base("Miners failed to start: " + string.Join(", ", miners.Select(x => x.ExeName)), miners.Select(x => x.Exception).FirstOrDefault())
        {
            Miners = miners;
        }

        public IEnumerable<FailedStartInfo> Miners { get; }
    }

    /// <summary>The benchmark found no miner that gave a hashrate.</summary>
    public class NoMinerWorkedException : Exception
    {
        public NoMinerWorkedException() : base("No miner worked.") { }
    }

    /// <summary>The benchmarked miners started but could not reach their pools.</summary>
    public class MinerCouldntConnect : Exception
    {
        public MinerCouldntConnect() : base("Miners could not connect to their pools.") { }
    }
}
