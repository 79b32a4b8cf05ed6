/*
 * Builds and wires the app's windows. Initialize starts a WindowMonitor before creating
 * MainWindowViewModel, whose constructor reads Lync's window bounds and on-screen state from it.
 * It then sets up the tray icon window and its view model, creates MainWindow with the view model
 * as DataContext, and shows it only if the view model already marked it visible. ServiceManager
 * must be set before Initialize, since every service is fetched from it by name.
 */
using System.Collections.Concurrent;
using System.Windows;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Model;
using TelraRio.LyncIntegration.Service;
using System.Windows.Interop;

namespace TelraRio.LyncIntegration
{
	public class WindowController : IWindowController
	{
		private static readonly ILogger Log = LogFactory.GetLogger();
		private MainWindowViewModel _mainWindowViewModel;
		private SystemTrayIconViewModel _systemTrayIconViewModel;
		private WindowMonitor _windowMonitor;

		private MainWindow _mainWindow;

		public ILyncIntegrationServiceManager ServiceManager { get; set; }

		public void Initialize()
		{
			InitializeWindowMonitor();
			_mainWindowViewModel = new MainWindowViewModel(ServiceManager, _windowMonitor);

			InitializeSystemTrayIcon();

			_mainWindow = new MainWindow();
			_mainWindow.DataContext = _mainWindowViewModel;

			RegisterWindowMonitorHandler();
			if (_mainWindowViewModel.IsVisible)
			{
				_mainWindow.Show();
			}

			// The AppWindowFocusedEvent handler also uses Application.Current.MainWindow to find
			// the panel's handle.
			Application.Current.MainWindow = _mainWindow;
		}

		private void InitializeSystemTrayIcon()
		{
			SystemTrayMockWindow mockWindow = new SystemTrayMockWindow();
			_systemTrayIconViewModel = new SystemTrayIconViewModel();
			_systemTrayIconViewModel.PlatformService = ServiceManager.GetService<IPlatformService>("PlatformService");
			_systemTrayIconViewModel.WindowController = this;
			_systemTrayIconViewModel.LyncProxy = ServiceManager.GetService<ILyncProxy>("LyncProxy");
			_systemTrayIconViewModel.ApplicationEnvironment = ServiceManager.GetService<IApplicationEnvironment>("ApplicationEnvironment");
			// The parameter setter is fetched under the same "ApplicationEnvironment" name as the
			// environment, as a different interface.
			_systemTrayIconViewModel.ParameterSetter = ServiceManager.GetService<IApplicationParameterNotification>("ApplicationEnvironment");
            _systemTrayIconViewModel.ActiveCallMonitor = ServiceManager.GetService<IActiveMonitor>("ActiveMonitor");
		    _systemTrayIconViewModel.ChromiumFXController = ServiceManager.GetService<IChromiumFXController>("ChromiumFXController");
			mockWindow.DataContext = _systemTrayIconViewModel;
			mockWindow.Show();
		}

		private void InitializeWindowMonitor()
        {
            _windowMonitor = new WindowMonitor();
            _windowMonitor.LyncProxy = ServiceManager.GetService<ILyncProxy>("LyncProxy");
            _windowMonitor.StartMonitor();
		}

		/// <summary>
		/// Restores the panel if its close handler collapsed it, then asks Lync's main window to
		/// show and brings it forward.
		/// </summary>
		public void ShowMainWindow()
		{
			if (_mainWindow.Visibility == Visibility.Collapsed)
			{
				_mainWindow.Visibility = Visibility.Visible;
			}
			Win32.ShowWindow(_windowMonitor.LyncMainWindowHandle, 1);
			Win32.BringWindowToFront(_windowMonitor.LyncMainWindowHandle);
		}

		private void RegisterWindowMonitorHandler()
		{
			// When the app's own window gains focus, the panel and then Lync's window are raised,
			// so both come forward together with Lync frontmost.
			_windowMonitor.AppWindowFocusedEvent += (o, e) =>
			{
				Win32.BringWindowToFront(new WindowInteropHelper(Application.Current.MainWindow).Handle);
				Win32.BringWindowToFront(_windowMonitor.LyncMainWindowHandle);
			};
		}
	}
}
