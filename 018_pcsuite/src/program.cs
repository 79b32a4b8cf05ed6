/*
 * Entry point of the desktop application. It sets the working directory to the executable's folder
 * so that the relative "cef" paths resolve there, then configures and initializes the embedded
 * Chromium runtime. It starts the local web service, runs the Main window until it closes, and
 * then stops the service and shuts Chromium down. Unhandled exceptions are logged and shown to the
 * user.
 */
using Chromium;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using pcsuite.server;
using System;
using System.Configuration;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace pcsuite
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Use the executable's folder as working directory.
            var dir = Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            // Every relative path below, including the ones in
            // ChromiumWebBrowser_OnBeforeCfxInitialize, depends on this being set first.
            Environment.CurrentDirectory = string.Concat(dir);


            CfxRuntime.LibCefDirPath = Path.Combine("cef", "Release");


            // Initializes Cef with browser's settings.
            // Custom CfxSettings can be provided.
            ChromiumWebBrowser.OnBeforeCfxInitialize += ChromiumWebBrowser_OnBeforeCfxInitialize;
            // The handler must be subscribed before Initialize so that it can adjust the settings
            // used for initialization.
            ChromiumWebBrowser.Initialize();


            // Initialize server
            PCSuiteServer server = new PCSuiteServer(new Uri(ConfigurationManager.AppSettings.Get("LocalServerAddress")));
            server.Start();

            // Blocks until the main form closes. The server runs for the whole lifetime of the
            // window.
            Application.Run(new Main());

            // Stop server before ending
            server.Stop();

            // Required when using ChromiumWebBrowser.Initialize to deinitilizate Cfx before exiting.
            CfxRuntime.Shutdown();
        }

        /// <summary>
        /// GetFullPath turns these into absolute paths based on the working directory set in Main.
        /// </summary>
        private static void ChromiumWebBrowser_OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
        {
            e.Settings.LocalesDirPath = Path.GetFullPath(Path.Combine("cef", "Resources", "locales"));
            e.Settings.ResourcesDirPath = Path.GetFullPath(Path.Combine("cef", "Resources"));
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            UnhandledException(e.ExceptionObject);
        }

        private static void UnhandledException(object ex)
        {
            // Writes the exception text to the Application event log, then tells the user the
            // application will close.
            EventLog.WriteEntry("Application", ex.ToString(), EventLogEntryType.Error);
            MessageBox.Show("Ocurrió un error inesperado y la aplicación se cerrara. Si el problema persiste póngase en contacto con su proveedor.");
        }
    }
}
