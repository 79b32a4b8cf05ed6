/*
 * Chooses a full-mode GPU miner, a light-mode GPU miner and a CPU miner from benchmark results.
 * Decide ranks miners by profitability when balance data is present and at least two GPU miners
 * benchmarked with a nonzero hashrate. Otherwise, or if that path throws, it falls back to a fixed
 * priority order limited to miners the benchmark reports as working. Profitability is hashrate
 * times a per-coin coefficient taken from the BTC entry of the balance's currency info. GPU
 * choices stay null when no candidate fits, while a CPU miner is always set.
 */
using Miner.Models;
using Miner.Utils;
using Miner.Utils.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miner
{
    public class MinerDecider : IMinerDecider
    {
        public IDecidedMiners Decide(BenchmarkResult benchmarkResult,
            BalanceResponse balance,
            IEnumerable<MinerType> excludedMiners = null)
        {
            // Both paths dereference the benchmark result, so a null one is rejected before any
            // path is chosen.
            if (benchmarkResult == null) throw new ArgumentNullException(nameof(benchmarkResult));

            if (balance != null)
                try
                {
                    // The two-miner count is taken before exclusions are applied. Any exception
                    // from the ranked path, for example a missing BTC currency entry, is logged
                    // and control drops through to the fallback.
                    if (benchmarkResult.WorkingMiners.Gpu().WithNonzeroHashrate().Count() >= 2)
                        return DecideMain(benchmarkResult, balance, excludedMiners);
                }
                catch (NullReferenceException nre)
                {
                    logger.Warn(nre);
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                }

            // Reached when the balance is null, fewer than two GPU miners produced a hashrate, or
            // the ranked path threw.
            return DecideFallback(benchmarkResult, excludedMiners);
        }

        private DecidedMiners DecideMain(BenchmarkResult benchmarkResult,
            BalanceResponse balance,
            IEnumerable<MinerType> excludedMiners)
        {
            var workingMiners = benchmarkResult.WorkingMiners.Gpu();
            // This is the WorkingMiner overload of Except, and it filters lazily, so exclusions
            // apply to both picks below.
            if (excludedMiners != null) workingMiners = workingMiners.Except(excludedMiners);

            var decision = new DecidedMiners();

            Func<WorkingMiner, double> getProfitability =
                x => ProfitabilityFor(balance, CurrencyTicker.BTC, x.MinerType, x.Hashrate);

            try
            {
                // First throws on an empty sequence, and the empty catch then leaves FullModeMiner
                // null.
                decision.FullModeMiner =
                    workingMiners
                        .OrderByDescending(getProfitability)
                        .First()
                        .MinerType;
            }
            catch (Exception)
            {
            }

            try
            {
                // Same ranking, limited to miners with a lite mode; if none qualify,
                // LightModeMiner stays null.
                decision.LightModeMiner =
                    workingMiners.WithLiteMode()
                        .OrderByDescending(getProfitability)
                        .First()
                        .MinerType;
            }
            catch (Exception)
            {
            }

            // This call has no local try, so an exception here reaches Decide's catch and the
            // whole decision is redone by the fallback. The CPU choice ignores the exclusion list.
            decision.CpuMiner = DecideCpuMiner(benchmarkResult, balance);

            return decision;
        }

        /// <summary>
        ///     Decide the CPU miner based on profitability, preferring the higher miner type on ties.
        /// </summary>
        private MinerType DecideCpuMiner(BenchmarkResult benchmarkResult, BalanceResponse balance)
        {
            Func<WorkingMiner, double> getProfitability =
                x => ProfitabilityFor(balance, CurrencyTicker.BTC, x.MinerType, x.Hashrate);

            // Every CPU miner type is scored, and one that did not work gets hashrate 0. Ties are
            // broken by the larger enum value, so if all candidates score 0, the highest-valued
            // type is still returned.
            Func<MinerType, WorkingMiner> minerTypeSelector = x => new WorkingMiner
            {
                MinerType = x,
                Hashrate = benchmarkResult.DoesWork(x) ? benchmarkResult.GetHashrate(x) : 0
            };

            Func<WorkingMiner, int> levelSelector = x => (int) x.MinerType;

            var cpuMiner = Miners.Cpu
                .Select(minerTypeSelector)
                .OrderByDescending(getProfitability)
                .ThenByDescending(levelSelector)
                .First()
                .MinerType;
            return cpuMiner;
        }

        /// <summary>
        /// First throws when no entry matches the ticker. The Xmr coefficient is divided by 100: a
        /// hashrate of 500 with a coefficient of 2 scores 10. Coins not listed here score 0.
        /// </summary>
        private double ProfitabilityFor(BalanceResponse balance, CurrencyTicker currencyTicker, MinerType minerType,
            double hashrate)
        {
            var currencyInfo =
                balance
                    .currency_info
                    .First(i => i.currency == currencyTicker.ToString());

            if (minerType.Coin() == CoinType.Eth) return hashrate * currencyInfo.eth_hashing_coeff;
            if (minerType.Coin() == CoinType.Exp) return hashrate * currencyInfo.exp_hashing_coeff;
            if (minerType.Coin() == CoinType.Xmr) return hashrate * currencyInfo.xmr_hashing_coeff / 100;
            if (minerType.Coin() == CoinType.Zec) return hashrate * currencyInfo.zec_hashing_coeff;
            if (minerType.Coin() == CoinType.Grin) return hashrate * currencyInfo.grin_hashing_coeff;
            if (minerType.Coin() == CoinType.Rvn) return hashrate * currencyInfo.rvn_hashing_coeff;

            return 0;
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// In the fallback, the first entry of this list that passes the filters wins, so the order
        /// here is the preference order.
        /// </summary>
        private static List<MinerType> minersPrioritized = new List<MinerType>
        {
            MinerType.EthereumGpuCuda80,
            MinerType.EthereumGpu,
            MinerType.ExpanseGpu,
            MinerType.MoneroGpuNvidia,
            MinerType.MoneroGpuAmdStak,
            MinerType.GrinGpuNvidia,
            MinerType.RvnGpuNvidia,
            MinerType.ZcashGpuNvidia,
            MinerType.MoneroCpuNew
        };

        private DecidedMiners DecideFallback(BenchmarkResult benchmarkResult, IEnumerable<MinerType> excludedMiners)
        {
            // The shared static list is copied before filtering, so the static list itself is
            // never modified.
            var minersToPickFrom = new List<MinerType>(minersPrioritized).Gpu();
            if (excludedMiners != null) minersToPickFrom = minersToPickFrom.Except(excludedMiners);

            var decision = new DecidedMiners();
            try
            {
                // Picks the first working miner in priority order. When none work, First throws
                // and FullModeMiner stays null.
                decision.FullModeMiner =
                    minersToPickFrom.Working(benchmarkResult)
                        .First();
            }
            catch (Exception)
            {
            }

            try
            {
                decision.LightModeMiner =
                    minersToPickFrom.Working(benchmarkResult)
                        .WithLiteMode()
                        .First();
            }
            catch (Exception)
            {
            }

            decision.CpuMiner = DecideCpuMinerFallback(benchmarkResult);

            return decision;
        }

        private static MinerType DecideCpuMinerFallback(BenchmarkResult benchmarkResult)
        {
            // Ordering below prefers working CPU miner types, then the largest enum value, so the
            // working type with the largest value is chosen.
            Func<MinerType, WorkingMiner> minerTypeSelector = x => new WorkingMiner
            {
                MinerType = x,
                Hashrate = benchmarkResult.DoesWork(x) ? 1 : 0
            };

            Func<WorkingMiner, int> levelSelector = x => (int) x.MinerType;

            MinerType cpuMiner;
            try
            {
                cpuMiner = Miners.Cpu
                    .Select(minerTypeSelector)
                    .OrderByDescending(x => x.Hashrate)
                    .ThenByDescending(levelSelector)
                    .First()
                    .MinerType;
            }
            catch (Exception e)
            {
                logger.Warn(e);
                // If enumerating or ordering the CPU miners fails, this fixed type is used so that
                // a CPU miner is always returned.
                cpuMiner = MinerType.MoneroCpuNew;
            }

            return cpuMiner;
        }
    }
}
