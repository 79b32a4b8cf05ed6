/*
 * Holds the service's page and download addresses and opens a page in the user's browser.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace Miner {
	class BrowserUtil {
		public const string BaseUrl = "https://www.mining-service.example/";
		public const string BaseApiUrl = "https://www.mining-service.example/api/";
		public const string RegisterUrl = "https://www.mining-service.example/register";
		public const string RestoreUrl = "https://www.mining-service.example/forgot-password";
		
		public const string FaqUrl = "https://www.mining-service.example/site/faq";
		public const string DashboardUrl = "https://www.mining-service.example/site/dashboard";
		public const string SecretUrl = "https://www.mining-service.example/site/profile";
		public const string UpdateUrl = "https://www.mining-service.example/download?source=update";
		
		public const string MinerPackUrl = "https://www.mining-service.example/installer/miners/minerpack2130-reintroduced-rvn.zip";
		
		/// <summary>
		/// Starts the URL through the shell's default handler; when that throws Win32Exception, it
		/// retries by passing the URL to explorer.exe, whose exceptions are not caught.
		/// </summary>
		public static void OpenPage(string url) {
			try {
				Process.Start(url);
			} catch (Win32Exception) {
				Process.Start("explorer.exe", url);
			}
		}
	}
}
