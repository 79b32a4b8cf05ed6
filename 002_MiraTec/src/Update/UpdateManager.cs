using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace MiraTec.Update
{
	/// <summary>Content of update.json (Config.UpdateURL): the offered version, its notes and its zip beside update.json.</summary>
	public class UpdateData
	{
		public string version;
		public string description;
		public string filenameZip;
	}

	/// <summary>
	/// Fetches update.json and tells whether its version is newer than a given one.
	/// </summary>
	public class ApplicationUpdateCheck
	{
		public UpdateData updateData;

		public bool Check(string currentVersion)
		{
			using (WebClient client = new WebClient())
			{
				client.Encoding = System.Text.Encoding.UTF8;
				updateData = JsonConvert.DeserializeObject<UpdateData>(client.DownloadString(Config.UpdateURL));
			}
			return updateData != null && !string.IsNullOrEmpty(updateData.filenameZip) && new Version(updateData.version.Trim()) > new Version(currentVersion.Trim());
		}
	}

	/// <summary>
	/// Application updates. Only the standalone edition updates itself (UpdateStandalone: app on a
	/// read-only part, else the book); the other editions are updated by their installer.
	/// </summary>
	public class UpdateManager
	{
		public GARDEVEL parentForm;
		public bool needToUpdate;
		public UpdateData updateData;

		public UpdateManager(GARDEVEL form)
		{
			parentForm = form;
		}

		public void CheckUpdate()
		{
			if (Properties.Settings.Default.ModeStandalone)
			{
				new UpdateStandalone(this).Show();
			}
		}

		/// <summary>
		/// Checks update.json off the UI thread, sets needToUpdate/updateData, then calls back on the
		/// calling (UI) thread. A failed check counts as no update.
		/// </summary>
		public void CheckAppUpdate(string version, ApplicationUpdateCheckDelegate cb)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			ThreadPool.QueueUserWorkItem(state =>
			{
				ApplicationUpdateCheck check = new ApplicationUpdateCheck();
				try
				{
					needToUpdate = check.Check(version);
					updateData = check.updateData;
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Update check error : " + ex.Message);
					needToUpdate = false;
				}
				if (context != null)
				{
					context.Post(s => cb(), null);
				}
				else
				{
					cb();
				}
			});
		}
	}
}
