/*
 * Holds the state of the panel docked beside the Lync main window: which content it shows (login
 * or function container), whether it is visible, and its position and height. The constructor
 * fetches services, subscribes to WindowMonitor events and to Lync sign-in/out and platform auth
 * events, then sets the first height, location, visibility and content. Position is derived from
 * Lync's window bounds in AdjustLocation. The view pushes its width back through Width, which
 * re-docks while signed in. Every setter except Width raises PropertyChanged, which MainWindow
 * applies to the real window.
 */
using System;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Model;
using System.Timers;

namespace TelraRio.LyncIntegration
{
	public class MainWindowViewModel : BaseViewModel
	{
		private static readonly ILogger Log = LogFactory.GetLogger();

		private BaseViewModel _content;
		private LoginViewModel _loginViewModel;
		private FunctionContainerViewModel _functionContainerViewModel;
		private bool _isVisible;
		private bool _toTop;
		private double _width;
		private double _height;
		private double _locationX;
		private double _locationY;
		private bool _activate;
		private IntPtr _foregroundWindowChangeHook;
		private Win32.WinEventDelegate _winForegroundWindowChangeDelegate;

		public MainWindowViewModel(ILyncIntegrationServiceManager serviceManager, WindowMonitor windowMonitor)
		{
			_functionContainerViewModel = new FunctionContainerViewModel(serviceManager);
			_loginViewModel = new LoginViewModel(serviceManager);
			ApplicationEnvironment = serviceManager.GetService<IApplicationEnvironment>("ApplicationEnvironment");
			PlatformService = serviceManager.GetService<IPlatformService>("PlatformService");
			LyncProxy = serviceManager.GetService<ILyncProxy>("LyncProxy");

			WindowMonitor = windowMonitor;
			RegisterLyncWindowMonitorEvents();
			// Height is taken from Lync's window even while the panel is hidden, so it is sized
			// before it is first shown.
			AdjustHeight();
			// The panel starts visible only if Lync's window is on screen and a user is signed in;
			// otherwise the sign-in or show events turn it on later.
			if (WindowMonitor.IsLyncWindowOnScreen && LyncProxy.IsSignedIn)
			{
				this.IsVisible = true;
				AdjustLocation();
			}

			// Content switches between the two child view models built above; the same instances
			// are reused when auth completes or is revoked.
			if (PlatformService.IsAuthenticated)
			{
				this.Content = _functionContainerViewModel;
			}
			else
			{
				this.Content = _loginViewModel;
			}

			this.LyncProxy.UserSignIn += (o, e) =>
			{
				AdjustHeight();
				AdjustLocation();
				// Visibility follows whether Lync's window is on screen at sign-in time, so the
				// panel stays hidden if it is not.
				this.IsVisible = windowMonitor.IsLyncWindowOnScreen;
			};

			this.LyncProxy.UserSignOut += (o, e) => this.IsVisible = false;

			this.PlatformService.AuthenticateCompleted += (o, e) => this.Content = _functionContainerViewModel;

			this.PlatformService.RevokeCompleted += (o, e) => this.Content = _loginViewModel;
		}

		public IApplicationEnvironment ApplicationEnvironment { get; set; }
		public IPlatformService PlatformService { get; set; }
		public ILyncProxy LyncProxy { get; set; }
		public WindowMonitor WindowMonitor { get; set; }

		public BaseViewModel Content
		{
			get { return _content; }
			set
			{
				_content = value;
				OnPropertyChanged("Content");
			}
		}

		public bool ToTop
		{
			get { return _toTop; }
			set
			{
				_toTop = value;
				OnPropertyChanged("ToTop");
			}
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				_isVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}

		public double Width
		{
			get { return _width; }
			set
			{
				_width = value;

				// Re-docking happens only while signed in. The first assignment comes from
				// MainWindow once its data context is set.
				if (LyncProxy.IsSignedIn)
				{
					AdjustLocation();
				}
			}
		}

		public double Height
		{
			get { return _height; }
			set
			{
				_height = value;
				OnPropertyChanged("Height");
			}
		}

		public double LocationX
		{
			get { return _locationX; }
			set
			{
				_locationX = value;
				OnPropertyChanged("LocationX");
			}
		}

		public double LocationY
		{
			get { return _locationY; }
			set
			{
				_locationY = value;
				OnPropertyChanged("LocationY");
			}
		}

		private void RegisterLyncWindowMonitorEvents()
		{
			// Each monitor event is ignored while no user is signed in, so the panel stays hidden
			// and unmoved while signed out.
			WindowMonitor.LyncWindowHideEvent += (o, e) => { if (LyncProxy.IsSignedIn) IsVisible = false; };
			WindowMonitor.LyncWindowShowEvent += (o, e) => { if (LyncProxy.IsSignedIn) IsVisible = true; };
			WindowMonitor.LyncWindowLocationSizeChangeEvent += (o, e) =>
			{
				if (LyncProxy.IsSignedIn)
				{
					AdjustLocation();
					AdjustHeight();
				}
			};
			// The ToTop setter raises PropertyChanged even when the value is already true, so each
			// focus event makes MainWindow raise both windows again.
			WindowMonitor.LyncWindowFocusedEvent += (o, e) => { if (LyncProxy.IsSignedIn)ToTop = true; };
		}

		private void AdjustHeight()
		{
			Height = WindowMonitor.LyncMainWindowSize.Height;
		}

		/// <summary>
		/// Docks to the left of Lync with a 1-pixel gap when there is at least Width plus 10 of
		/// room on that side, and to the right otherwise. For example, Lync at X=300 with a panel
		/// Width of 250 gives 300-250-10=40, so LocationX=300-250-1=49. Lync at X=200 and 400 wide
		/// gives 200-250-10&lt;0, so LocationX=200+400+1=601. LocationY always matches Lync's top.
		/// </summary>
		private void AdjustLocation()
		{
			LocationY = WindowMonitor.LyncMainWindowSize.Y;
			if (WindowMonitor.LyncMainWindowSize.X - Width - 10 < 0)
			{
				LocationX = WindowMonitor.LyncMainWindowSize.X + WindowMonitor.LyncMainWindowSize.Width + 1;
			}
			else
			{
				LocationX = WindowMonitor.LyncMainWindowSize.X - Width - 1;
			}
		}
	}
}
