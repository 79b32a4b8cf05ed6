// WebRequestHelper: downloads the latest manifest for UpdateChecker (missing from the fragment; written from its call).
using System;
using System.IO;
using System.Net;

public static class WebRequestHelper
{
	/// <summary>Saves url to path (creating its folder); false when the download fails.</summary>
	public static bool DownloadToFile(string url, string path)
	{
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (WebClient client = new WebClient())
			{
				client.DownloadFile(url, path);
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
