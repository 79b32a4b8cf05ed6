/*
 * Starts the application. It sets the working directory to the executable's folder and configures
 * and initializes the embedded Chromium runtime. It then prepares the standalone shelf database if
 * needed, opens the database and, if the USB check passes, runs the single-instance controller.
 * Database closing and Chromium shutdown run whether or not the check passed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using Chromium.Event;
using System.IO;
using Microsoft.Win32;
using Chromium.Remote.Event;
using System.Globalization;
using System.Diagnostics;


namespace MiraTec
{
	static class Program
	{
		/// <summary>
		/// Point d'entrée principal pour l'application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Relative paths such as cef\Release and the GetFullPath calls in the initialize
			// handler resolve against this folder, not the folder the app was launched from.
			string path = Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			Environment.CurrentDirectory = path;

			CfxRuntime.LibCefDirPath = @"cef\Release";
			ChromiumWebBrowser.OnBeforeCfxInitialize += ChromiumWebBrowser_OnBeforeCfxInitialize;
			ChromiumWebBrowser.OnBeforeCommandLineProcessing += ChromiumWebBrowser_OnBeforeCommandLineProcessing;
			ChromiumWebBrowser.Initialize();

			// standalone mode init shelf database in user data location if not here
			if (Properties.Settings.Default.ModeStandalone) {
				string standaloneShelf = Path.Combine (PathHelper.GetUsersDataRootFolder (), "shelf.db");

				// The template comes from .data/shelf.db in the folder above the executable's
				// folder and is copied only when no copy exists yet.
				if (!File.Exists (standaloneShelf)) {
					Directory.CreateDirectory (Directory.GetParent (standaloneShelf).ToString ());
					File.Copy (Path.Combine (Directory.GetParent (Assembly.GetExecutingAssembly().Location).Parent.FullName, PathHelper.USB_DATA_FOLDER + "/shelf.db"), standaloneShelf);
				}
				// Reset on every standalone launch, whether or not the file was just copied.
				File.SetAttributes (standaloneShelf, FileAttributes.Normal);
			}

			var databaseHelper = new DatabaseHelper (PathHelper.GetUsersDataRootFolder ());

			//Update Mode in preferences
			databaseHelper.preferences.updateMode();

			// When the check fails no window opens, but the cleanup at the end still runs.
			if (USBManager.CheckUSBID(databaseHelper))
			{
				// Windows Forms standard init (to start right once single instance is valided)
				Application.EnableVisualStyles();

				var args = Environment.GetCommandLineArgs();

				// args[0] is the executable path, kept so later launches can be compared with it.
				var controller = new SingleInstanceController(databaseHelper, args[0]);
				controller.Run(args);
			}

			databaseHelper.Close ();
			CfxRuntime.Shutdown();
		}

		private static void ChromiumWebBrowser_OnBeforeCommandLineProcessing(CfxOnBeforeCommandLineProcessingEventArgs e)
		{
			Console.WriteLine("ChromiumWebBrowser_OnBeforeCommandLineProcessing");
			Console.WriteLine(e.CommandLine.CommandLineString);

			e.CommandLine.AppendSwitch("allow-file-access-from-files");
			e.CommandLine.AppendSwitch("--enable-media-stream");
			
			//Add language switch to default language
			CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
			// Two-letter code of the current culture, e.g. fr for fr-FR.
			e.CommandLine.AppendSwitchWithValue("--lang", ci.TwoLetterISOLanguageName);

			Trace.WriteLine(e.CommandLine.CommandLineString);
		}

		private static void ChromiumWebBrowser_OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
		{
			e.Settings.LocalesDirPath = Path.GetFullPath(@"cef\Resources\locales");
			e.Settings.ResourcesDirPath = Path.GetFullPath(@"cef\Resources");
		}
	}
}
