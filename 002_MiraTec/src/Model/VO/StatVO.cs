namespace MiraTec.Model.VO
{
	/// <summary>One queued tracking hit: its rowid in the stats table and its URL.</summary>
	public class StatVO
	{
		public long rowId;
		public string url;
	}
}
