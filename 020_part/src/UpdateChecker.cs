/*
 * Checks a remote repository for a newer version of the running application by downloading the
 * latest manifest into a per-user update folder and comparing it with the manifest beside the
 * executable. CheckForUpdate clears that folder, downloads the manifest, loads both through the
 * shared Serializer, then classifies the installed version using regex patterns carried by the
 * latest manifest. Handlers added through AddStatusHandler receive its messages and errors. The
 * version, installer and what's-new accessors reload a manifest from disk on every call.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

public delegate void StatusHandler(object sender, StatusEventArgs e);

public sealed class UpdateChecker
{
	private StatusHandler statusChanged;

	private string repositoryUrl;

	private string applicationFolder = Path.GetDirectoryName(Application.ExecutablePath);

	private string updateFolder;

	private string installedManifestPath;

	private string latestManifestPath;

	public UpdateChecker(string repositoryUrl, string folderName)
	{
		this.repositoryUrl = repositoryUrl;
		// Both manifest paths use the same file name, one in the executable's folder and one in
		// the update folder under the user profile.
		updateFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), folderName, StringLookup.Get(-1288974080));
		installedManifestPath = Path.Combine(applicationFolder, StringLookup.Get(-1288972556));
		latestManifestPath = Path.Combine(updateFolder, StringLookup.Get(-1288972556));
	}

	public void AddStatusHandler(StatusHandler handler)
	{
		StatusHandler current = statusChanged;
		while (true)
		{
			StatusHandler previous = current;
			// Retries until no other thread replaced the delegate between the read and the swap,
			// so concurrent subscriptions are not lost.
			current = Interlocked.CompareExchange(ref statusChanged, (StatusHandler)Delegate.Combine(previous, handler), previous);
			if ((object)current != previous)
			{
				continue;
			}
			break;
		}
	}

	public void RemoveStatusHandler(StatusHandler handler)
	{
		StatusHandler current = statusChanged;
		while (true)
		{
			StatusHandler previous = current;
			current = Interlocked.CompareExchange(ref statusChanged, (StatusHandler)Delegate.Remove(previous, handler), previous);
			if ((object)current != previous)
			{
				continue;
			}
			break;
		}
	}

	private void ReportStatus(string message, LogLevel level)
	{
		// Copying to a local keeps a concurrent removal between the null check and the call from
		// invoking null.
		StatusHandler handler = statusChanged;
		if (handler != null)
		{
			StatusEventArgs args = new StatusEventArgs();
			args.SetMessage(message);
			args.SetLevel(level);
			handler(this, args);
		}
	}

	public CheckResult CheckForUpdate()
	{
		try
		{
			// Removing old downloads keeps a stale manifest from being compared; the URL is a
			// plain concatenation, so repositoryUrl must already end with its separator.
			ClearUpdateFolder();
			if (!WebRequestHelper.DownloadToFile(repositoryUrl + StringLookup.Get(-1288972556), latestManifestPath))
			{
				throw new Exception(StringLookup.Get(-1288974035));
			}
			Manifest installed = LoadManifest(latest: false);
			Manifest latest = LoadManifest(latest: true);
			if (installed == null)
			{
				return CheckResult.KseRepoUnreachable;
			}
			// Plain string equality, so "1.2" and "1.2.0" count as different versions.
			if (installed.version.Equals(latest.version))
			{
				ReportStatus(StringLookup.Get(-1288974018), LogLevel.ConsoleLog);
				return CheckResult.NoUpgrade;
			}
			// Patterns from the latest manifest are tested against the installed version; IsMatch
			// finds a match anywhere unless the pattern is anchored, so "1\.2" also matches
			// "1.2.5".
			Regex regex = new Regex(latest.recommendUpgrade);
			bool recommended = regex.IsMatch(installed.version);
			Regex regex2 = new Regex(latest.fullUpgrade);
			bool full = regex2.IsMatch(installed.version);
			if (recommended && full)
			{
				return CheckResult.NextUpgradeFITS;
			}
			if (recommended && !full)
			{
				return CheckResult.NextUpgrade;
			}
			if (!recommended && full)
			{
				return CheckResult.KseRepoUnreachable;
			}
			if (!recommended && !full)
			{
				return CheckResult.OutFow;
			}
			return CheckResult.KseRepoUnreachable;
		}
		catch (Exception ex)
		{
			ReportStatus(ex.Message, LogLevel.ErrorLog);
			return CheckResult.Nothing;
		}
	}

	public void ClearUpdateFolder()
	{
		if (Directory.Exists(updateFolder))
		{
			Directory.Delete(updateFolder, recursive: true);
		}
	}

	public string GetInstallerUrl()
	{
		// Reads the file downloaded by CheckForUpdate, which ClearUpdateFolder deletes.
		return LoadManifest(latest: true).fullInstallerUrl;
	}

	public string GetInstalledVersion()
	{
		return LoadManifest(latest: false).version;
	}

	public string GetLatestVersion()
	{
		return LoadManifest(latest: true).version;
	}

	internal object GetWhatsNew()
	{
		return LoadManifest(latest: true).whatsnew;
	}

	public Manifest LoadManifest(bool latest)
	{
		if (!latest)
		{
			return Serializer.GetInstance().Load<Manifest>(installedManifestPath);
		}
		return Serializer.GetInstance().Load<Manifest>(latestManifestPath);
	}

	public string GetUpdateFolder()
	{
		return updateFolder;
	}

	internal string GetInstalledManifestPath()
	{
		return installedManifestPath;
	}

	internal string GetLatestManifestPath()
	{
		return latestManifestPath;
	}
}
