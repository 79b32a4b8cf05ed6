using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using MiraTec.Model.VO;

namespace MiraTec
{
	/// <summary>
	/// Captures the tracking hits the web app sends to xiti: each hit URL is queued in the stats
	/// table (Model.Stats). A background thread sends the queue oldest first, a batch of 20 at a
	/// time, and deletes each hit once it is sent. A hit that cannot be sent stays queued, with
	/// those behind it, until the next round (a new hit, or a minute later).
	/// </summary>
	public class XitiStatsManager
	{
		private DatabaseHelper db;

		private AutoResetEvent queued = new AutoResetEvent(true);

		public XitiStatsManager(DatabaseHelper databaseHelper)
		{
			db = databaseHelper;
			new Thread(SendStats) { IsBackground = true, Name = "XitiStats" }.Start();
		}

		public void AddStat(string url)
		{
			db.stats.addStat(url);
			queued.Set();
		}

		private void SendStats()
		{
			while (true)
			{
				List<StatVO> batch = db.stats.loadStats();
				bool sent = true;
				try
				{
					foreach (StatVO stat in batch)
					{
						using (WebClient client = new WebClient())
						{
							client.DownloadData(stat.url);
						}
						db.stats.deleteStat(stat.rowId);
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Xiti : " + ex.Message);
					sent = false;
				}
				// A full batch that was sent is followed at once by the next one.
				if (!sent || batch.Count < 20)
				{
					queued.WaitOne(60000);
				}
			}
		}
	}
}
