/*
 * Starts the desktop app and ties its process-wide services together. The static constructor
 * builds the logging setup before Main runs: an always-on trigger target, plus either debugger and
 * file logs in development or warning reports to the server in production, plus Sentry unless it
 * is turned off. Main hooks exception logging, runs installer setup, picks a culture, checks the
 * installed framework, enforces a single instance through a named mutex, and then runs the WPF
 * App. When App.Run returns it stops the miners through the shared Controller. Restart releases
 * the mutex before asking the updater to relaunch.
 */
using System;
using System.IO;
using NLog;
using System.Windows.Forms;
using System.Threading;
using NLog.Targets;
using NLog.Targets.Wrappers;
using NLog.Config;
using System.Security.Permissions;
using Miner.Mining.Miners.Controller;
using System.Threading.Tasks;
using Miner.Utils;
using System.Globalization;
using Microsoft.Win32;
using System.Linq;
using System.Text;

namespace Miner
{
    static class Program
    {
        /// <summary>
        /// Stays unassigned until initLogger finishes, so every handler below depends on the static
        /// constructor having run.
        /// </summary>
        private static Logger logger;
        /// <summary>
        /// Named system-wide mutex, requested with initial ownership. A second process that opens
        /// the same name does not get ownership, so its zero-timeout wait in checkMutexTaken fails.
        /// </summary>
        private static readonly Mutex sMutex = new Mutex(true, "{0xDEADC0DE-0xDEADBABE-0xCAFE-DEFECA7E}");
        private static SettingsStorage Settings = SettingsStorage.Instance;
        /// <summary>
        /// Single shared miner controller that other code reaches through Program; Exit and
        /// ShutdownMiners stop miners through it.
        /// </summary>
        public static IMinerController Controller = new MinerController(new MiningSettingFactory(), new MinerFactory());

        /// <summary>
        /// Read once at type initialization; the variable only has to be set, its value is never
        /// inspected, and the app must restart for a change to count.
        /// </summary>
        static bool InDevelopmentEnvironment = Environment.GetEnvironmentVariable("SELBERA_DEBUG") != null;
        static bool NoSentry = Environment.GetEnvironmentVariable("SELBERA_NO_SENTRY") != null; // useful for dev and testing purposes
        static string LogMessageFormat = "${longdate}|${level:uppercase=true}|${logger}:${callsite-linenumber} | ${message}";
        
        public static SentryTarget SentryTarget;
        public static TriggerTarget TriggerTarget;

        public static bool SendRavenReportFromJs = false;

        /// <summary>
        /// Static field initializers run before this body, so the two flags and the layout are set
        /// when initLogger reads them. Because Main belongs to this type, logging is configured
        /// before Main's first statement.
        /// </summary>
        static Program()
        {
            initLogger();
        }

        static void initLogger()
        {
            // Registers the two custom target classes under these names in NLog's factory.
            ConfigurationItemFactory.Default.Targets.RegisterDefinition("SentryTarget", typeof(SentryTarget));
            ConfigurationItemFactory.Default.Targets.RegisterDefinition("CrashToServerTarget", typeof(CrashToServerTarget));
         
            var config = new LoggingConfiguration();


            // Writes to data.bin in a folder named after the product under the roaming AppData
            // folder, encoded as UTF-8; it is wired up only in development.
            var fileTarget = new FileTarget
            {
                Name = "file",
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName, "data.bin"),
                Layout = LogMessageFormat,
                Encoding = Encoding.UTF8
            };

            var consoleTarget = new DebuggerTarget
            {
                Name = "console",
                Layout = LogMessageFormat
            };

            SentryTarget = new SentryTarget
            {
                Name = "sentry",
                Environment = InDevelopmentEnvironment ? "development" : "production",
                Dsn = "YOUR_SENTRY_DSN",
                Layout = LogMessageFormat,
                IgnoreEventsWithNoException = false,
                SendAsEventMinLevel = LogLevel.Info
            };
            var crashToServerTarget = new CrashToServerTarget
            {
                Name = "crashToServer",
                Layout = LogMessageFormat                
            };


            // Each async wrapper queues events and writes them on a background thread, so logging
            // calls return without waiting on disk, debugger or network.
            var fileTargetWrapper = new AsyncTargetWrapper
            {
                Name = "asyncFile",
                WrappedTarget = fileTarget
            };

            var consoleTargetWrapper = new AsyncTargetWrapper
            {
                Name = "asyncConsole",
                WrappedTarget = consoleTarget
            };
            
            var sentryTargetWrapper = new NLog.Targets.Wrappers.AsyncTargetWrapper
            {
                Name = "sentry",
                WrappedTarget = SentryTarget
            };

            var crashToServerTargetWrapper = new NLog.Targets.Wrappers.AsyncTargetWrapper
            {
                Name = "crashToServer",
                WrappedTarget = crashToServerTarget 
            };
            
            TriggerTarget = new TriggerTarget()
            {
                Name = "trigger"
            };


            // The trigger target gets Debug and above in every environment, whatever other targets
            // are added.
            config.AddTarget(TriggerTarget);
            config.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, TriggerTarget));

            // Development sends everything from Debug up to the debugger and the file; production
            // writes no local log and sends only Warn and above to the server.
            if (InDevelopmentEnvironment)
            {
                config.AddTarget(consoleTargetWrapper);
                config.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, consoleTargetWrapper));

                config.AddTarget(fileTargetWrapper);
                config.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, fileTargetWrapper));
            }
            else
            {
                config.AddTarget(crashToServerTargetWrapper);
                config.LoggingRules.Add(new LoggingRule("*", LogLevel.Warn, crashToServerTargetWrapper));
            }

            // Sentry stays on unless SELBERA_NO_SENTRY is set, even in development.
            if (!NoSentry)
            {
                config.AddTarget(sentryTargetWrapper);
                config.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, sentryTargetWrapper));
            }

            // Assigning Configuration activates every rule at once; the class logger is fetched
            // only afterwards.
            LogManager.Configuration = config;
            logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Must run before any window exists, because WinForms refuses to change the
        /// unhandled-exception mode once controls have been created.
        /// </summary>
        private static void setUpHandlingAllExceptions()
        {
            Application.ThreadException += new ThreadExceptionEventHandler(Program_UIThreadException);
            // CatchException routes UI-thread exceptions to ThreadException instead of ending the
            // process.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program_UnhandledException);
        }

        /// <summary>
        /// Handles exceptions on threads other than the UI thread; it logs them as Fatal, and the
        /// runtime still ends the process afterwards.
        /// </summary>
        private static void Program_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.Fatal(e.ExceptionObject);
        }

        /// <summary>
        /// Handles UI-thread exceptions: it logs them as Fatal, and the app keeps running.
        /// </summary>
        private static void Program_UIThreadException(object sender, ThreadExceptionEventArgs e)
        {
            logger.Fatal(e.Exception);
        }

        /// <summary>
        /// Returns true when another instance owns the mutex, after bringing that instance's window
        /// forward. The zero timeout makes the check return at once instead of blocking.
        /// </summary>
        private static bool checkMutexTaken()
        {
            try
            {
                if (!sMutex.WaitOne(TimeSpan.Zero, true))
                {
                    ShowMeUtil.ShowRunningInstanceWindow();
                    return true;
                }
                return false;
            }
            catch (AbandonedMutexException ex)
            {
                logger.Info(ex);
                return false;
            }
        }

        [STAThread]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
        static void Main()
        {
            setUpHandlingAllExceptions();
            // Makes relative paths resolve to the executable's folder even when the app is started
            // from elsewhere, such as by the updater.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // A true result means the admin setup failed, and the app quits before any UI or
            // culture work.
            bool adminFailed = SquirrelUpdateUtil.AdminSetupIfNeeded();
            if (adminFailed)
            {
                return;
            }

            // Uses the user's choice first, then the language recorded at install, then the system
            // language. If all three are null, the culture is left unchanged.
            string langCode = Settings.ChosenLanguage
                ?? Settings.InstalledLanguage
                ?? LanguageUtil.GetCurrentLanguageCode();

            if (langCode != null)
            {
                var lang = new CultureInfo(langCode);
                Thread.CurrentThread.CurrentCulture = lang;
                Thread.CurrentThread.CurrentUICulture = lang;
                // Setting the defaults too means threads created later, such as miner or network
                // workers, inherit the language.
                CultureInfo.DefaultThreadCurrentCulture = lang;
                CultureInfo.DefaultThreadCurrentUICulture = lang;
            }

            // Runs before Squirrel events and the mutex, so a machine without the framework only
            // gets the download prompt.
            bool isDotNetInstalled = checkDotNetVersion();
            if (!isDotNetInstalled)
                return;

            SquirrelUpdateUtil.HandleEvents();
            var conflict = checkMutexTaken();
            if (conflict) return;
            // On a 32-bit system the app exits silently without showing the window.
            if (!SquirrelUpdateUtil.Is64Bit())
            {
                return;
            }
            
            SleepUtil.PreventSleep();
            var app = new App();
            app.InitializeComponent();
            // Blocks until the WPF app shuts down; only then does Exit stop the miners.
            app.Run();
            Exit();
        }

        private static void Exit()
        {
            logger.Debug("Application exited");
            // Blocking on the task keeps Main from returning until the controller has stopped
            // every miner.
            ShutdownMiners().Wait();
        }

        /// <summary>
        /// Releases the mutex first so the relaunched process can take it and pass checkMutexTaken.
        /// </summary>
        public static void Restart(string path = null)
        {
            sMutex.ReleaseMutex();
            SquirrelUpdateUtil.Restart(path);
        }

        public static async Task ShutdownMiners()
        {
            await Controller.StopMiners(true);
        }

        /// <summary>
        /// Accepts a registry release value of 379893 or higher. For example, 379892 shows the
        /// download message, opens the download page and makes Main return.
        /// </summary>
        static bool checkDotNetVersion()
        {
            int release = Program.GetDotNet45PlusRelease();
            if (release >= 379893)
            {
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Strings.DownloadDotNet);
                BrowserUtil.OpenPage("https://www.microsoft.com/en-us/download/details.aspx?id=42642");
                return false;
            }
        }

        private static int GetDotNet45PlusRelease()
        {
            try
            {
                // Reads the 32-bit registry view. If the key is missing, OpenSubKey gives null,
                // and the resulting exception is caught and logged, so the method returns 0; a
                // missing Release value converts to 0 as well.
                using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
                        OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    int releaseKey = Convert.ToInt32(ndpKey.GetValue("Release"));
                    return releaseKey;
                }
            }
            catch(Exception ex)
            {
                logger.Warn(ex);
                return 0;
            }
        }

        public static string ShortVersion(string version)
        {
            return string.Join(".", version.Split('.').Take(3));
        }
    }
}
