/*
 * Groups hashrate statistics by a tuple of the miner's coin and whether it is a GPU miner. Tuples
 * compare by value, so CPU and GPU miners of the same coin land in separate groups.
 */
using System;
using Miner.Model.Models.Mining;
using Miner.Utils;

namespace Miner.Utils
{
    public class CoinAndPuHashrateStatCollector : BaseHashrateCollector<Tuple<CoinType, bool>>
    {
        protected override Tuple<CoinType, bool> MinerToT(MinerType minerType)
        {
            return new Tuple<CoinType, bool>(minerType.Coin(), minerType.IsGpuMiner());
        }
    }
}
