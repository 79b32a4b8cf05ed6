/*
 * Holds the three miner choices and turns them into the list of miners to launch for a given
 * mining mode.
 */
using Miner.Models;
using Miner.Utils.Base;
using System.Collections.Generic;

namespace Miner
{
    public class DecidedMiners : IDecidedMiners
    {
        public MinerType? FullModeMiner { get; set; }
        public MinerType? LightModeMiner { get; set; }
        public MinerType? CpuMiner { get; set; }

        public List<MinerType> MinersToStart(MiningMode miningMode)
        {
            var cpuMiner = CpuMiner;
            // Light mode takes the light-mode choice and every other mode takes the full-mode
            // choice.
            var gpuMiner = miningMode.InLightMode ? LightModeMiner : FullModeMiner;

            var minersToStart = new List<MinerType>();

            if (gpuMiner.HasValue)
                minersToStart.Add(gpuMiner.Value);

            // The CPU miner is added when the mode uses the CPU or when no GPU miner was chosen.
            // For example, light mode with no light-mode miner and UsingCpu false yields only the
            // CPU miner. Nothing is added for the CPU if CpuMiner is null.
            if (cpuMiner.HasValue && (miningMode.UsingCpu
                || !gpuMiner.HasValue))
                minersToStart.Add(cpuMiner.Value);

            return minersToStart;
        }
    }
}
