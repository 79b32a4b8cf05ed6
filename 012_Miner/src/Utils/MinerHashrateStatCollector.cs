/*
 * Groups hashrate statistics by the miner type itself, since MinerToT returns its argument
 * unchanged.
 */
using Miner.Model.Models.Mining;
using Miner.Utils;

namespace Miner.Utils
{
    public class MinerHashrateStatCollector : BaseHashrateCollector<MinerType>
    {
        protected override MinerType MinerToT(MinerType minerType)
        {
            return minerType;
        }
    }
}
