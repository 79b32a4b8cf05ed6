namespace MiraTec
{
	/// <summary>
	/// Captures the tracking hits the web app sends to xiti: each hit URL is queued in the stats
	/// table (Model.Stats).
	/// </summary>
	public class XitiStatsManager
	{
		private DatabaseHelper db;

		public XitiStatsManager(DatabaseHelper databaseHelper)
		{
			db = databaseHelper;
		}

		public void AddStat(string url)
		{
			db.stats.addStat(url);
		}
	}
}
