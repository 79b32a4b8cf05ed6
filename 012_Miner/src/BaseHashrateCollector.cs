/*
 * Collects hashrate samples per key, where a subclass maps each MinerType to its key, and hands
 * them out as per-key averages or medians. Every Take call empties the collection, so each result
 * covers the samples since the previous Take. One lock object guards the dictionary and the flag
 * across both adding and taking.
 */
using System.Collections.Generic;
using System.Linq;
using Miner.Utils;
using Miner.Utils.Base;

namespace Miner
{
	public abstract class BaseHashrateCollector<T> : IHashrateStatCollector<T>
	{
		Dictionary<T, List<double>> hashrates = new Dictionary<T, List<double>>();
		bool gotHashrate = false;
		object obj = new object();


		/// <summary>
		/// Several MinerType values may map to the same key, in which case their samples are
		/// pooled.
		/// </summary>
		protected abstract T MinerToT(MinerType minerType);

		/// <summary>
		/// Returns how many samples that key holds since the last Take, e.g. 3 after three calls
		/// for the same miner.
		/// </summary>
		public int CountHashrate(MinerType minerType, double hashrate)
		{
			return countHashrate(MinerToT(minerType), hashrate);
		}

		int countHashrate(T hashrateType, double hashrate)
		{
			lock (obj)
			{
				if (!hashrates.ContainsKey(hashrateType)) hashrates[hashrateType] = new List<double>();
				hashrates[hashrateType].Add(hashrate);
				gotHashrate = true;
				return hashrates[hashrateType].Count;
			}
		}

		/// <summary>
		/// Returns null when nothing was counted since the last Take; otherwise e.g. samples 10, 12
		/// and 14 give 12, and the samples are then cleared.
		/// </summary>
		public Dictionary<T, double> TakeAverageHashrates() {
			lock (obj)
			{
				if (!gotHashrate)
				{
					return null;
				}
				var averageHashrates = new Dictionary<T, double>();
				foreach (var hrType in hashrates.Keys)
				{
					averageHashrates[hrType] = hashrates[hrType].Count != 0 ? hashrates[hrType].Average() : 0;
				}
				resetHashrates();
				return averageHashrates;
			}
		}

		public Dictionary <T, double> TakeMedianHashrates()
		{
			lock (obj)
			{
				if (!gotHashrate)
				{
					return null;
				}
				var medianHashrates = new Dictionary<T, double>();
				foreach (var hrType in hashrates.Keys)
				{
					medianHashrates[hrType] = hashrates[hrType].Count != 0 ? hashrates[hrType].Median() : 0;
				}
				resetHashrates();
				return medianHashrates;
			}
		}

		/// <summary>
		/// Called only while the lock is held; a new dictionary is created, leaving earlier results
		/// untouched.
		/// </summary>
		void resetHashrates()
		{
			hashrates = new Dictionary<T, List<double>>();
			gotHashrate = false;
		}
	}
}
