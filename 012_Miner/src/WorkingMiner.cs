/*
 * Pairs a miner type with its hashrate for serialization; equality uses only the type.
 */
using System.Runtime.Serialization;

namespace Miner
{
	[DataContract]
	public class WorkingMiner
	{
		[DataMember]
		public MinerType MinerType;
		[DataMember]
		public double Hashrate;

		/// <summary>
		/// Hashrate is ignored, so two entries for the same miner with different speeds are equal
		/// and collide in sets and dictionary keys.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			var other = (WorkingMiner) obj;
			return MinerType == other.MinerType;
		}

		public override int GetHashCode()
		{
			return MinerType.GetHashCode();
		}
	}
}
