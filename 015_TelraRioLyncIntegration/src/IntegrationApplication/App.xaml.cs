using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using TelraRio.LyncIntegration;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Window = System.Windows.Window;

namespace IntegrationApplication
{
    /// <summary>
    /// Interaction logic for "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        private ApplicationStartListener _listener = null;
        private ApplicationInstance _instance = null;

        private string _executableDirectory;
        private static readonly ILogger Logger = LogFactory.GetLogger();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Handles current thread application-wide unhandled exception
            AppDomain.CurrentDomain.UnhandledException += (obj, eve) =>
                {
                    Logger.Error("Unhandled exception in application domain", eve.ExceptionObject as Exception ?? new Exception(Convert.ToString(eve.ExceptionObject)));
                };
            // Handles every UI thread unhandled exception
            Application.Current.DispatcherUnhandledException += (obj, eve) =>
                {
                    Logger.Error("Error occurs in Application main thread", eve.Exception);
                };
            try
            {
                InitializeCFX();

                _instance = new ApplicationInstance();

                WindowController windowController = new WindowController();
                windowController.ServiceManager = _instance.ServiceManager;
                windowController.Initialize();

                IApplicationParameterNotification parameterSetter = _instance.ServiceManager
                .GetService<IApplicationParameterNotification>("ApplicationEnvironment");
                _listener = new ApplicationStartListener(windowController);
                _listener.ParameterSetter = parameterSetter;
                _listener.StartListeningFailed += (o, ev) =>
                {
                    Logger.Error("Application exits with fail to listen for starting application command.", null);
                    Application.Current.Dispatcher.Invoke(new System.Action(() => { Application.Current.Shutdown(); }));
                };

           
                _listener.StartListenning();

                // The first launch carries the chat client's arguments on the command line; later
                // launches arrive through the listener.
                if (e.Args.Length > 0)
                {
                    try { parameterSetter.Notify(e.Args); }
                    catch (Exception excpt) { Logger.Error("Fail to read the launch arguments.", excpt); }
                }
            }
            catch (Exception excp)
            {
                Logger.Error("Application exits with errors!", excp);
                System.Windows.Application.Current.Shutdown();
                return;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_listener != null)
            {
                _listener.Dispose();
            }

            try
            {
                _instance.Dispose();
            }
            catch { }

            try { CfxRuntime.Shutdown(); }
            catch { }
            

            base.OnExit(e);
        }

        void InitializeCFX()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            var location = executingAssembly.Location;

            var codeBase = new Uri(executingAssembly.CodeBase);
            _executableDirectory = Path.GetDirectoryName(codeBase.LocalPath.ToString());

            CfxRuntime.LibCefDirPath = Path.Combine(_executableDirectory, "cef");

            ChromiumWebBrowser.OnBeforeCfxInitialize += ChromiumWebBrowser_OnBeforeCfxInitialize;
            ChromiumWebBrowser.OnBeforeCommandLineProcessing += ChromiumWebBrowser_OnBeforeCommandLineProcessing;

            ChromiumWebBrowser.Initialize();
        }

        private void ChromiumWebBrowser_OnBeforeCommandLineProcessing(CfxOnBeforeCommandLineProcessingEventArgs e)
        {
            //enable media stream and webrtc
            e.CommandLine.AppendSwitchWithValue("enable-media-stream", "enable-media-stream");
#if DEBUG
            e.CommandLine.AppendSwitchWithValue("remote-debugging-port", "2222");
#endif
        }

        private void ChromiumWebBrowser_OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
        {
            string fullCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    ConfigurationManager.AppSettings["cache"], "browserCache");
            if (!Directory.Exists(fullCachePath))
            {
                Directory.CreateDirectory(fullCachePath);
            }

            e.Settings.CachePath = fullCachePath;

            e.Settings.BrowserSubprocessPath = Path.Combine(_executableDirectory, "CfxRenderProcess.exe");
        }
    }
}
