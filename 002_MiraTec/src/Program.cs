/*
 * Starts a desktop application that hosts an embedded Chromium browser. Main sets the working
 * directory, registers the CEF setup handlers, and initializes CEF. In standalone mode it seeds a
 * per-user shelf.db from a bundled copy, then opens the database and runs SingleInstanceController
 * only when the USB check passes. In single-instance mode the controller handles later launches:
 * it either offers to switch to a different launcher or forwards a protocol URL's parameters to
 * the browser. The database is closed and CEF shut down whether or not the UI ran.
 */
using Chromium;
using Chromium.CefGen;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using MiraTec.Locale;
using MiraTec.USB;
using Microsoft.VisualBasic.ApplicationServices;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace MiraTec
{
    static class Program
    {

        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
			// Changer le répertoire de travail actif sur le répertoire de l'application.
			Environment.CurrentDirectory = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			// Chemin de la DLL CEF.
			CfxRuntime.LibCefDirPath = "cef\\Release";

			// Initialisation de CEF.
			ChromiumWebBrowser.OnBeforeCfxInitialize += ChromiumWebBrowser_OnBeforeCfxInitialize;
			// Both handlers are subscribed before Initialize so they are in place when CEF is set
			// up.
			ChromiumWebBrowser.OnBeforeCommandLineProcessing += ChromiumWebBrowser_OnBeforeCommandLineProcessing;

			ChromiumWebBrowser.Initialize();

			// Créer un shelf.db s'il n'existe pas si l'application s'exécute en mode standalone.
			if (Properties.Settings.Default.ModeStandalone)
			{
				// The database lives under the per-user data root, not beside the executable.
				var currentShelfPath = System.IO.Path.Combine(PathHelper.GetUsersDataRootFolder(), "shelf.db");
				if (!System.IO.File.Exists(currentShelfPath))
				{
					System.IO.Directory.CreateDirectory(System.IO.Directory.GetParent(currentShelfPath).ToString());
					// The copy happens only when the file is missing, so existing user data is
					// never overwritten; the source is .data/shelf.db in the parent of the
					// executable's folder.
					System.IO.File.Copy(System.IO.Path.Combine(System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).Parent.FullName, ".data/shelf.db"), currentShelfPath);
				}
				// This runs even for a pre-existing file, clearing attributes such as read-only.
				System.IO.File.SetAttributes(currentShelfPath, System.IO.FileAttributes.Normal);
			}

			// Créer l'interface SQLite.
			DatabaseHelper db = new DatabaseHelper(PathHelper.GetUsersDataRootFolder());
			db.preferences.updateMode();
			db.preferences.updateContext();

			// Activer Tls 1.2.
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

			// Tester la clé de déverrouillage USB.
			if (USBManager.CheckUSBID(db))
			{
				// Exécuter l'application.
				Application.EnableVisualStyles();
				// arguments[0] is the executable path, kept as the launcher so later launches can
				// be compared against it.
				String[] arguments = System.Environment.GetCommandLineArgs();
				var application = new SingleInstanceController(db, arguments[0]);
				application.Run(arguments);
			}

			// This runs whether or not the USB check passed.
			db.Close();
			CfxRuntime.Shutdown();
		}

		private static void ChromiumWebBrowser_OnBeforeCommandLineProcessing(CfxOnBeforeCommandLineProcessingEventArgs e)
		{
			System.Console.WriteLine("ChromiumWebBrowser_OnBeforeCommandLineProcessing");
			System.Console.WriteLine(e.CommandLine.CommandLineString);
			e.CommandLine.AppendSwitch("allow-file-access-from-files");
			e.CommandLine.AppendSwitch("--enable-media-stream");

			var d = System.Globalization.CultureInfo.CurrentCulture;
			// Passes a two-letter code, e.g. "fr" for fr-FR.
			e.CommandLine.AppendSwitchWithValue("--lang", d.TwoLetterISOLanguageName);

			Trace.WriteLine(e.CommandLine.CommandLineString);
		}

		private static void ChromiumWebBrowser_OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
		{
			// GetFullPath resolves against the CurrentDirectory set at the start of Main, so that
			// assignment must come first.
			e.Settings.LocalesDirPath = Path.GetFullPath("cef\\Resources\\locales");
			e.Settings.ResourcesDirPath = Path.GetFullPath("cef\\Resources");
		}
	}

	public class SingleInstanceController : WindowsFormsApplicationBase
    {
        private DatabaseHelper databaseHelper;
        private String initialLauncher;

        /// <summary>
        /// Ajouter les gestionnaires d'événements.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="launcher"></param>
        public SingleInstanceController(DatabaseHelper db, String launcher)
        {
            this.databaseHelper = db;

            // En mode permanent, permettre le lancement de plusieurs JDP.
            if (Properties.Settings.Default.ModeStandalone) { IsSingleInstance = false; } else { IsSingleInstance = true; }

            this.initialLauncher = launcher;
            this.StartupNextInstance += this_StartupNextInstance;
        }

        void this_StartupNextInstance(object sender, StartupNextInstanceEventArgs e)
        {
            Trace.WriteLine("Another application launch detected !");

            // En mode permanent, permettre le lancement de plusieurs JDP.
            if (Properties.Settings.Default.ModeStandalone) { return; }

            // Treated as the launcher path, matching arguments[0] passed to the constructor in
            // Main.
            String launcher = e.CommandLine[0];
            if (this.initialLauncher != launcher)
			{
                // Used only for the message: for C:\A\B\C\run.exe this gives C:\A\B\run.exe.
                var realLauncherPath = System.IO.Path.Combine(System.IO.Directory.GetParent(System.IO.Directory.GetParent(launcher).ToString()).ToString(), System.IO.Path.GetFileName(launcher));
                if (System.Windows.Forms.MessageBox.Show(string.Format(Resource.app_launch_error, Config.Title, realLauncherPath), Resource.warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // On Yes, the other launcher is started and this instance exits; either way
                    // the event stops here.
                    var process = new Process { StartInfo = new ProcessStartInfo(launcher) };
                    process.Start();
                    System.Windows.Forms.Application.Exit();
                }
                return;
            }
			
            // Récupérer le paramètre.
            if (e.CommandLine.Count == 2 && !Properties.Settings.Default.ModeUSB && !Properties.Settings.Default.ModeStandalone && !Properties.Settings.Default.ModeDemo)
            {
                var parameters = e.CommandLine[1];
                var startIndex = 3 + parameters.IndexOf("://");
                parameters = parameters.Substring(startIndex, parameters.Length - startIndex);

                Trace.WriteLine("Protocol parameters :" + parameters);

                // Notifier le navigateur avec les nouveaux paramètres du protocole.
                JSData protocol = new JSData
                {
                    type = "PROTOCOL",
                    detail = { parameters = parameters }
                };

                // This pushes the payload into the already open browser instead of opening a new
                // window.
                JSHelper.executeJS(protocol);
            }
        }

        protected override void OnCreateMainForm()
        {
            // The form receives the same DatabaseHelper created in Main, which Main closes after
            // Run returns.
            this.MainForm = new GARDEVEL(databaseHelper);
            this.MainForm.Show();
        }
    }
}
