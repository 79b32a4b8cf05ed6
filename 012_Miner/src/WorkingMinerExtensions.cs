/*
 * Lazy LINQ filters the decider uses to narrow candidates by exclusion list, device kind, nonzero
 * hashrate, benchmark success and lite-mode support. Because every filter is deferred, a result is
 * re-evaluated each time it is enumerated.
 */
using Miner.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Miner
{
    public static class WorkingMinerExtensions
    {
        public static IEnumerable<WorkingMiner> Except(this IEnumerable<WorkingMiner> workingMiners,
            IEnumerable<MinerType> excludedMiners)
        {
            // Contains scans the exclusion sequence once per miner, and that sequence is re-read
            // on every enumeration.
            return workingMiners.Where(x => !excludedMiners.Contains(x.MinerType));
        }

        public static IEnumerable<WorkingMiner> Gpu(this IEnumerable<WorkingMiner> workingMiners)
        {
            return workingMiners.Where(x => x.MinerType.IsGpuMiner());
        }

        public static IEnumerable<WorkingMiner> Cpu(this IEnumerable<WorkingMiner> workingMiners)
        {
            return workingMiners.Where(x => x.MinerType.IsCpuMiner());
        }

        public static IEnumerable<WorkingMiner> WithNonzeroHashrate(this IEnumerable<WorkingMiner> workingMiners)
        {
            // Compares against exactly zero, so any positive or negative hashrate passes.
            return workingMiners.Where(x => x.Hashrate != 0);
        }

        public static IEnumerable<MinerType> Working(this IEnumerable<MinerType> miners, BenchmarkResult benchmarkResult)
        {
            // Keeps the miner types the benchmark reports as working, without regard to hashrate.
            return miners.Where(x => benchmarkResult.DoesWork(x));
        }

        public static IEnumerable<MinerType> WithLiteMode(this IEnumerable<MinerType> miners)
        {
            return miners.Where(x => x.HasLiteMode());
        }

        public static IEnumerable<WorkingMiner> WithLiteMode(this IEnumerable<WorkingMiner> miners)
        {
            return miners.Where(x => x.MinerType.HasLiteMode());
        }
    }
}
