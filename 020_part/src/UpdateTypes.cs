// Types UpdateChecker uses that were missing from the fragment (written from its calls).
using System;

public enum LogLevel
{
	ConsoleLog,
	ErrorLog
}

public enum CheckResult
{
	Nothing,
	NoUpgrade,
	NextUpgrade,
	NextUpgradeFITS,
	OutFow,
	KseRepoUnreachable
}

public class StatusEventArgs : EventArgs
{
	private string message;

	private LogLevel level;

	public void SetMessage(string message)
	{
		this.message = message;
	}

	public void SetLevel(LogLevel level)
	{
		this.level = level;
	}

	public string GetMessage()
	{
		return message;
	}

	public LogLevel GetLevel()
	{
		return level;
	}
}

/// <summary>Update manifest (JSON); the installed one sits beside the program, the latest one comes from the repository.</summary>
public class Manifest
{
	public string version { get; set; }

	/// <summary>Regex over installed versions that may take the next upgrade.</summary>
	public string recommendUpgrade { get; set; }

	/// <summary>Regex over installed versions that may take the full upgrade.</summary>
	public string fullUpgrade { get; set; }

	public string fullInstallerUrl { get; set; }

	public object whatsnew { get; set; }
}
