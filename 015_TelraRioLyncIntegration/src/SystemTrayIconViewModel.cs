using System;
using System.Windows;
using System.Windows.Input;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Service;

namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// ViewModel class for system tray icon
    /// </summary>
    public class SystemTrayIconViewModel : BaseViewModel
    {
        bool _showLogin;
        IPlatformService _platformService;
        bool _showLoginBalloon;
        bool _showLogoutBalloon;
        bool _showSfBNotRunningWarning;
        IActiveMonitor _callMonitor;
        int _newTextMessageCount;

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemTrayIconViewModel()
        {
            this.ShowLoginBalloon = false;
            this.NewTextMessageCount = 0;
        }

        /// <summary>
        /// A value whether signin menu item of context menu should be shown
        /// </summary>
        public bool ShowLogin
        {
            get { return this._showLogin; }
            set
            {
                _showLogin = value;
                OnPropertyChanged("ShowLogin");
            }
        }

        /// <summary>
        /// A value whether the message when SfB hasn't been started should be shown for user
        /// </summary>
        public bool ShowSfBNotRunningWarning
        {
            get { return _showSfBNotRunningWarning; }
            set
            {
                _showSfBNotRunningWarning = value;
                OnPropertyChanged("ShowSfBNotRunningWarning");
            }
        }

        /// <summary>
        /// Command for open main window
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                // A new command object is created on each read of the property.
                return new RelayCommand(() => {
                    if (this.CheckSfBSigninStatus())
                    {
                        // While signed out, the login page is reloaded with the auth URL before
                        // showing the window.
                        if (ShowLogin)
                        {
                            ChromiumFXController.GetOperator("Login").Refresh(this.PlatformService.AuthURL);
                        }
                        WindowController.ShowMainWindow();
                    }
                    else
                        this.ShowSfBNotRunningWarning = true;
                });
            }
        }

        /// <summary>
        /// Command for sign out
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    PlatformService.Revoke();
                });
            }
        }

        /// <summary>
        /// Command for open about window
        /// </summary>
        public ICommand AboutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AboutViewModel vm = new AboutViewModel();
                    vm.ApplicationEnvironment = ApplicationEnvironment;
                    new AboutWindow() { DataContext = vm }.Show();
                });
            }
        }

        /// <summary>
        /// Command for exit
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    System.Windows.Application.Current.Shutdown();
                });
            }
        }

        /// <summary>
        /// Flag to indicate whether login balloon should be showed now
        /// </summary>
        public bool ShowLoginBalloon
        {
            get
            {
                return _showLoginBalloon;
            }
            set
            {
                _showLoginBalloon = value;
                OnPropertyChanged("ShowLoginBalloon");
            }
        }

        /// <summary>
        /// Flag to indicate whether logout balloon should be showed now
        /// </summary>
        public bool ShowLogoutBalloon
        {
            get
            {
                return _showLogoutBalloon;
            }
            set
            {
                _showLogoutBalloon = value;
                OnPropertyChanged("ShowLogoutBalloon");
            }
        }

        /// <summary>
        /// The total count of new text message
        /// </summary>
        public int NewTextMessageCount
        {
            get
            {
                return _newTextMessageCount;
            }
            set
            {
                _newTextMessageCount = value;
                OnPropertyChanged("NewTextMessageCount");
            }
        }

        /// <summary>
        /// To handle the main window
        /// </summary>
        public IWindowController WindowController { get; set; }

        /// <summary>
        /// Service for signin/signout/text counting
        /// </summary>
        public IPlatformService PlatformService
        {
            get
            {
                return _platformService;
            }
            set
            {
                _platformService = value;
                // Setting this property again attaches the handlers a second time, and the
                // balloons would then be set twice.
                if (_platformService.IsAuthenticated)
                    this.ShowLogin = false;
                else
                    this.ShowLogin = true;
                _platformService.AuthenticateCompleted += (o, e) => {
                    this.ShowLoginBalloon = true;
                    this.ShowLogin = false;
                };

                _platformService.RevokeCompleted += (o, e) => {
                    this.ShowLogoutBalloon = true;
                    this.ShowLogin = true;
                };
            }
        }

        /// <summary>
        /// Object to handle Lync
        /// </summary>
        public ILyncProxy LyncProxy { get; set; }

        /// <summary>
        /// Application Environment parameters
        /// </summary>
        public IApplicationEnvironment ApplicationEnvironment { get; set; }

        /// <summary>
        /// Application Parameter setter
        /// </summary>
        public IApplicationParameterNotification ParameterSetter { get; set; }

        /// <summary>
        /// Service object for handling the embedded browser
        /// </summary>
        public IChromiumFXController ChromiumFXController { get; set; }

        /// <summary>
        /// Call Monitor
        /// </summary>
        public IActiveMonitor ActiveCallMonitor
        {
            get
            {
                return _callMonitor;
            }
            set
            {
                _callMonitor = value;
                if (value != null)
                {
                    _callMonitor.NewCallArrived += (o, e) =>
                    {
                        // Incoming calls open the window only after the platform sign-in;
                        // otherwise they are ignored.
                        if (PlatformService.IsAuthenticated)
                            this.WindowController.ShowMainWindow();
                    };
                    _callMonitor.NewTextMessageUpdated += (o, e) =>
                    {
                        // An increase updates the bound value and notifies; a decrease writes the
                        // field only, so the displayed count keeps its old value until the next
                        // increase.
                        if (e.NewMessageCount > NewTextMessageCount)
                        {
                            NewTextMessageCount = e.NewMessageCount;
                        }
                        else
                            _newTextMessageCount = e.NewMessageCount;
                    };
                }
            }
        }

        /// <summary>
        /// Check whether Sfb has been signed in
        /// </summary>
        /// <returns></returns>
        private bool CheckSfBSigninStatus()
        {
            // Throws if LyncProxy has not been assigned before the open command runs.
            return this.LyncProxy.IsSignedIn;
        }
    }

}
