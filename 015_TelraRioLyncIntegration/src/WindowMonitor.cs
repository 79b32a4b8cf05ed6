using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Diagnostics;
using TelraRio.LyncIntegration.Core;
using System.Windows.Media;

namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// Implementation of the monitoring of Lync/Skype/Sfb & this application window status
    /// </summary>
    public class WindowMonitor
    {
        /// <summary>
        /// Converts device pixels to WPF device-independent units; at 144 DPI the scale is 0.6667,
        /// so a device point of 300 becomes 200.
        /// </summary>
        private Matrix _transformFromDevice;
        private IntPtr _windowHideHook;
        private IntPtr _windowShowHook;
        private IntPtr _windowLocationSizeChangeHook;
        private IntPtr _windowMinimizeHook;
        private IntPtr _windowMinimizeEndHook;
        private IntPtr _foregroundWindowChangeHook;

        /// <summary>
        /// The delegates are kept in fields so the garbage collector cannot collect them while
        /// native code still holds the callback pointers from SetWinEventHook.
        /// </summary>
        private Win32.WinEventDelegate _winHideDelegate;
        private Win32.WinEventDelegate _winShowDelegate;
        private Win32.WinEventDelegate _winLocationSizeChangeDelegate;
        private Win32.WinEventDelegate _winMinimizeDelegate;
        private Win32.WinEventDelegate _winMinimizeEndDelegate;
        private Win32.WinEventDelegate _winForegroundWindowChangeDelegate;

        /// <summary>
        /// Foreground events whose thread id equals this value are checked only against the Lync
        /// main window handle.
        /// </summary>
        private int _lyncMainWindowThread;

        private static ILogger Log = LogFactory.GetLogger();

        /// <summary>
        /// Lync related objects
        /// </summary>
        public ILyncProxy LyncProxy { get; set; }

        /// <summary>
        /// Class contains the information about Lync/SfB/Skype window size
        /// </summary>
        public class LyncWindowSize
        {
            /// <summary>
            /// X axis of the window in this device
            /// </summary>
            public int X { get; internal set; }

            /// <summary>
            /// Y axis of the window in this device
            /// </summary>
            public int Y { get; internal set; }

            /// <summary>
            /// Width of the this device's window
            /// </summary>
            public int Width { get; internal set; }

            /// <summary>
            /// Height of the this device's window
            /// </summary>
            public int Height { get; internal set; }

            /// <summary>
            /// The width of the current screen 
            /// </summary>
            public int ScreenWidth { get; internal set; }

            /// <summary>
            /// The height of the current screen
            /// </summary>
            public int ScreenHeight { get; internal set; }
        }

        /// <summary>
        /// Properties about Lync/SfB Window Size
        /// </summary>
        public LyncWindowSize LyncMainWindowSize { get; private set; }

        /// <summary>
        /// To indicate whether Lync is on screen
        /// </summary>
        public bool IsLyncWindowOnScreen { get; private set; }

        /// <summary>
        /// To indicate whether this app is on screen
        /// </summary>
        public bool IsAppWindowOnScreen { get; private set; }

        /// <summary>
        /// To indicate whether Lync is focused now
        /// </summary>
        public bool IsLyncWindowFocused { get; private set; }

        /// <summary>
        /// To indicate whether this app window is focused now
        /// </summary>
        public bool IsAppWindowFocused { get; private set; }

        /// <summary>
        /// The process id of Lync/SfB/Skype
        /// </summary>
        public int LyncProcessId { get; private set; }

        /// <summary>
        /// The handle of Lync/SfB/Skype's main window
        /// </summary>
        public IntPtr LyncMainWindowHandle { get; private set; }

        #region Events

        /// <summary>
        /// Event for Lync/SfB/Skype hide event
        /// </summary>
        public event EventHandler LyncWindowHideEvent;

        /// <summary>
        /// Event for this app window hide event
        /// </summary>
        public event EventHandler AppWindowHideEvent;

        /// <summary>
        /// Event for both app window and Lync has been hide from view
        /// </summary>
        public event EventHandler BothWindowHideEvent;

        /// <summary>
        /// Event for Lync/SfB/Skype window show event
        /// </summary>
        public event EventHandler LyncWindowShowEvent;

        /// <summary>
        /// Event for both app window and Lync have been shown in the view
        /// </summary>
        public event EventHandler BothWindowShowEvent;

        /// <summary>
        /// Event for Lync/SfB/Skype window location size change event
        /// </summary>
        public event EventHandler LyncWindowLocationSizeChangeEvent;

        /// <summary>
        /// Event for Lync/SfB/Skype window focused event
        /// </summary>
        public event EventHandler LyncWindowFocusedEvent;

        /// <summary>
        /// Event for this App window focused event
        /// </summary>
        public event EventHandler AppWindowFocusedEvent;

        #endregion

        /// <summary>
        /// Constructor to specify the Lync window monitoring for the current device
        /// </summary>
        public WindowMonitor()
        {
            // Created before anything else so the size fields can be written even when no Lync
            // window is found.
            this.LyncMainWindowSize = new LyncWindowSize();

            //Obtain the Matrix to convert the the coordinate of the current device to the reference device's
            Window window = new Window();
            // A zero-sized, hidden, borderless window is shown only so that a PresentationSource
            // exists; FromVisual returns null for a window that has never been shown.
            window.Width = 0;
            window.Height = 0;
            window.ShowInTaskbar = false;
            window.WindowStyle = System.Windows.WindowStyle.None;
            window.ResizeMode = System.Windows.ResizeMode.NoResize;
            window.Visibility = Visibility.Hidden;
            window.Show();
            // The matrix is taken once here, so a later change of DPI setting is not reflected in
            // converted sizes.
            this._transformFromDevice = PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice;
        }

        /// <summary>
        /// Start to monitor the status of Lync
        /// </summary>
        public void StartMonitor()
        {
            // The sign-in handlers below are attached on every call, so calling StartMonitor twice
            // registers the hooks twice on each sign-in.
            if (LyncProxy.IsSignedIn == true)
            {
                InitializeLyncRelatedProperties();

                //When app login after lync/skype/sfb has been started, need to get the initial size and register listening handler
                this.GetCurrentLocationSize();

                this.RegisterLyncWindowMonitor();
            }
            //Need listen to Lync/SfB signin and signout events
            LyncProxy.UserSignOut += (o, e) =>
            {
                // Hooks were registered on the UI thread, and UnhookWinEvent must be called from
                // the thread that installed them, so this runs through the dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    //As Lync has been signed out, then need to unregister the monitor
                    UnRegisterLyncWindowMonitor();
                }));

            };
            LyncProxy.UserSignIn += (o, e) =>
            {
                // Process lookup runs on the event thread; only the size read and hook
                // registration are sent to the UI thread, because out-of-context hooks deliver
                // callbacks to the thread that installed them.
                InitializeLyncRelatedProperties();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.GetCurrentLocationSize();

                    this.RegisterLyncWindowMonitor();
                }));
            };
        }

        /// <summary>
        /// Initialize the Lync related properties
        /// </summary>
        private void InitializeLyncRelatedProperties()
        {
            // -1 marks "Lync not found"; RegisterLyncWindowMonitor and GetCurrentLocationSize skip
            // all work while it holds.
            this.LyncProcessId = -1;
            LyncMainWindowHandle = IntPtr.Zero;
            Process[] processes = Process.GetProcessesByName("lync");
            // With zero or several "lync" processes nothing is picked up, and the monitor stays
            // inactive.
            if (processes.Length == 1)
            {
                Process lyncProcess = processes[0];
                this.LyncProcessId = lyncProcess.Id;
                // MainWindowHandle is accepted only when its title contains the product name;
                // otherwise the thread scan below looks for the window.
                if (lyncProcess.MainWindowTitle.Contains("Skype for Business"))
                    LyncMainWindowHandle = lyncProcess.MainWindowHandle;

                //Try to find the thread of Lync window
                foreach (ProcessThread thread in Process.GetProcessById(this.LyncProcessId).Threads)
                {
                    // The callback returns false to stop enumerating once the main window is
                    // matched, and its thread id is stored for foreground filtering.
                    Win32.EnumThreadWindows(thread.Id, (hWnd, lParam) =>
                    {
                        //Sometimes the MainWindowHandle may not the main window of Lync/SfB, 
                        //if this happens, use the window title and height to identify it.
                        if (LyncMainWindowHandle == IntPtr.Zero &&
                            GetWindowTitleText(hWnd).Contains("Skype for Business"))
                        {
                            Win32.Rect rectangle = new Win32.Rect();
                            Win32.GetWindowRect(hWnd, ref rectangle);
                            // This overwrites LyncMainWindowSize and IsLyncWindowOnScreen with the
                            // candidate's values even when the candidate is rejected.
                            GetLyncMainWindowSize(hWnd);
                            // A height of at least 200 units separates the main window from
                            // smaller windows that share the title text.
                            if (this.LyncMainWindowSize.Height >= 200)
                            {
                                LyncMainWindowHandle = hWnd;
                            }
                        }

                        if (IsLyncMainWindowHandle(hWnd))
                        {
                            this._lyncMainWindowThread = thread.Id;
                            return false;
                        }

                        return true;
                    }, IntPtr.Zero);
                }

            }
        }

        /// <summary>
        /// Get the title text of the targeting window
        /// </summary>
        /// <param name="hWnd">The targeting window's handle</param>
        /// <returns>The title text of the window</returns>
        private string GetWindowTitleText(IntPtr hWnd)
        {
            int length;
            StringBuilder title = new StringBuilder();
            //WM_GETTEXTLENGTH, aborting if the window hangs longer than 500 ms
            Win32.SendMessageTimeout((int)hWnd, 14, 0, 0, 2, 500, out length);
            if (length > 0)
            {
                try
                {
                    // One extra character leaves room for the terminating null that WM_GETTEXT
                    // writes.
                    title = new StringBuilder(length + 1);
                    //WM_GETTEXT
                    Win32.SendMessage(hWnd, 13u, title.Capacity, title);
                }
                catch (Exception ex)
                {
                    Log.Error("Error occurs when get window text", ex);
                }
            }
            return title.ToString();
        }

        /// <summary>
        /// Register the Lync window monitor
        /// </summary>
        private void RegisterLyncWindowMonitor()
        {
            // Without a Lync process no hooks are created, and the hook fields stay IntPtr.Zero.
            if (LyncProcessId != -1)
            {
                _winHideDelegate = new Win32.WinEventDelegate(this.WinHideEventProc);
                // Process and thread ids of 0 hook these events for every window on the desktop;
                // the handlers filter by handle.
                _windowHideHook = Win32.SetWinEventHook(Win32.EVENT_OBJECT_HIDE, Win32.EVENT_OBJECT_HIDE, IntPtr.Zero,
                    _winHideDelegate, 0, 0, Win32.WINEVENT_OUTOFCONTEXT);

                _winShowDelegate = new Win32.WinEventDelegate(this.WinShowEventProc);
                _windowShowHook = Win32.SetWinEventHook(Win32.EVENT_OBJECT_SHOW, Win32.EVENT_OBJECT_SHOW, IntPtr.Zero,
                    _winShowDelegate, 0, 0, Win32.WINEVENT_OUTOFCONTEXT);

                _winLocationSizeChangeDelegate = new Win32.WinEventDelegate(this.WinLocationSizeChangeEventProc);
                _windowLocationSizeChangeHook = Win32.SetWinEventHook(Win32.EVENT_OBJECT_LOCATIONCHANGE,
                    Win32.EVENT_OBJECT_LOCATIONCHANGE, IntPtr.Zero, _winLocationSizeChangeDelegate, 0, 0, Win32.WINEVENT_OUTOFCONTEXT);

                _winMinimizeDelegate = new Win32.WinEventDelegate(this.WinMinimizeEventProc);
                _windowMinimizeHook = Win32.SetWinEventHook(Win32.EVENT_SYSTEM_MINIMIZESTART, Win32.EVENT_SYSTEM_MINIMIZESTART, IntPtr.Zero,
                    _winMinimizeDelegate, 0, 0, Win32.WINEVENT_OUTOFCONTEXT);

                _winMinimizeEndDelegate = new Win32.WinEventDelegate(this.WinMinimizeEndEventProc);
                _windowMinimizeEndHook = Win32.SetWinEventHook(Win32.EVENT_SYSTEM_MINIMIZEEND, Win32.EVENT_SYSTEM_MINIMIZEEND, IntPtr.Zero,
                    _winMinimizeEndDelegate, 0, 0, Win32.WINEVENT_OUTOFCONTEXT);

                _winForegroundWindowChangeDelegate = new Win32.WinEventDelegate(this.ForegroundWinChangeEventProc);
                _foregroundWindowChangeHook = Win32.SetWinEventHook(Win32.EVENT_SYSTEM_FOREGROUND, Win32.EVENT_SYSTEM_FOREGROUND,
                    IntPtr.Zero, _winForegroundWindowChangeDelegate, 0, 0, Win32.WINEVENT_OUTOFCONTEXT);
            }
        }

        /// <summary>
        /// Unregister the Lync window monitor
        /// </summary>
        private void UnRegisterLyncWindowMonitor()
        {
            //Whenever Lync signs out, we should be able to unregister all listeners
            Win32.UnhookWinEvent(_windowHideHook);
            // Each hook is removed, but the handle fields keep their old values; a later sign-in
            // overwrites them.
            Win32.UnhookWinEvent(_windowShowHook);
            Win32.UnhookWinEvent(_windowLocationSizeChangeHook);
            Win32.UnhookWinEvent(_windowMinimizeHook);
            Win32.UnhookWinEvent(_windowMinimizeEndHook);
            Win32.UnhookWinEvent(_foregroundWindowChangeHook);
        }

        /// <summary>
        /// Check whether the handle is relate to the main window of Lync/SfB/Skype
        /// </summary>
        /// <param name="hWnd">The targeting window handle</param>
        /// <returns>True: The handle is related to Lync main window;False:The handle is not</returns>
        private bool IsLyncMainWindowHandle(IntPtr hWnd)
        {
            return hWnd == LyncMainWindowHandle;
        }

        /// <summary>
        /// Check whether the handle is relate to the main window of this app
        /// </summary>
        /// <param name="hWnd">The targeting window handle</param>
        /// <returns>True: The handle is related to this app main window;False:The handle is not</returns>
        private bool IsAppMainWindowHandle(IntPtr hWnd)
        {
            // Compared against the live MainWindow handle on every event, so it follows a replaced
            // main window; before the window has a handle it is IntPtr.Zero.
            return new WindowInteropHelper(Application.Current.MainWindow).Handle == hWnd;
        }

        /// <summary>
        /// Get the Lync/SfB/Skype window's size
        /// </summary>
        private void GetCurrentLocationSize()
        {
            if (LyncProcessId != -1)
            {
                IntPtr hWnd = this.LyncMainWindowHandle;
                GetLyncMainWindowSize(hWnd);
            }
        }

        /// <summary>
        /// Get the Lync/SfB/Skype window size
        /// </summary>
        /// <param name="hWnd">The targeting window's handle</param>
        private void GetLyncMainWindowSize(IntPtr hWnd)
        {
            //Obtain the Lync/SfB/Skype main window's size
            Win32.Rect rectangle = new Win32.Rect();
            Win32.GetWindowRect(hWnd, ref rectangle);
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hWnd);
            // Both corners are converted separately so the width and height are in
            // device-independent units, e.g. at 0.6667 scale a 900-pixel-wide window gives Width
            // 600.
            Point LowerRight = this._transformFromDevice.Transform(new Point(rectangle.Right, rectangle.Bottom));
            Point TopLeft = this._transformFromDevice.Transform(new Point(rectangle.Left, rectangle.Top));

            //record the information about the current window's screen size
            this.LyncMainWindowSize.ScreenWidth = screen.Bounds.Width;
            this.LyncMainWindowSize.ScreenHeight = screen.Bounds.Height;
            this.LyncMainWindowSize.X = (int)TopLeft.X;
            this.LyncMainWindowSize.Y = (int)TopLeft.Y;
            this.LyncMainWindowSize.Width = (int)(LowerRight.X - TopLeft.X);
            this.LyncMainWindowSize.Height = (int)(LowerRight.Y - TopLeft.Y);

            this.IsLyncWindowOnScreen = IsLyncMainWindowVisible(hWnd);
        }

        /// <summary>
        /// Check whether the Lync main window is visible
        /// </summary>
        /// <param name="hWnd">Lync main window's handle</param>
        /// <returns>True:Lync main window is visible;False:Lync main window is invisible</returns>
        private bool IsLyncMainWindowVisible(IntPtr hWnd)
        {
            // A minimized window still reports visible, so IsIconic is needed to treat it as off
            // screen.
            return Win32.IsWindowVisible(hWnd.ToInt32()) && !Win32.IsIconic(hWnd);
        }

        /// <summary>
        /// Handle Lync window hide event
        /// </summary>
        /// <param name="hWinEventHook"></param>
        /// <param name="eventType"></param>
        /// <param name="hwnd"></param>
        /// <param name="idObject"></param>
        /// <param name="idChild"></param>
        /// <param name="dwEventThread"></param>
        /// <param name="dwmsEventTime"></param>
        private void WinHideEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            // Exceptions are swallowed because an exception leaving a native WinEvent callback
            // cannot be handled by the caller.
            try
            {
                this.HandleWindowHideEvent(hwnd);
            }
            catch { }
        }

        /// <summary>
        /// Handle Lync window show event
        /// </summary>
        /// <param name="hWinEventHook"></param>
        /// <param name="eventType"></param>
        /// <param name="hwnd"></param>
        /// <param name="idObject"></param>
        /// <param name="idChild"></param>
        /// <param name="dwEventThread"></param>
        /// <param name="dwmsEventTime"></param>
        private void WinShowEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            try
            {
                this.HandleWindowShowEvent(hwnd);
            }
            catch { }
        }

        /// <summary>
        /// Handle Lync window location size change event
        /// </summary>
        /// <param name="hWinEventHook"></param>
        /// <param name="eventType"></param>
        /// <param name="hwnd"></param>
        /// <param name="idObject"></param>
        /// <param name="idChild"></param>
        /// <param name="dwEventThread"></param>
        /// <param name="dwmsEventTime"></param>
        private void WinLocationSizeChangeEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            try
            {
                // Location change fires for every window and many child objects system-wide, so
                // only the Lync main window handle is processed.
                if (IsLyncMainWindowHandle(hwnd))
                {
                    GetLyncMainWindowSize(hwnd);
                    if (this.LyncWindowLocationSizeChangeEvent != null)
                        this.LyncWindowLocationSizeChangeEvent(this, new EventArgs());

                }
            }
            catch { }
        }

        /// <summary>
        /// Handle Lync window minimize event (means hide)
        /// </summary>
        /// <param name="hWinEventHook"></param>
        /// <param name="eventType"></param>
        /// <param name="hwnd"></param>
        /// <param name="idObject"></param>
        /// <param name="idChild"></param>
        /// <param name="dwEventThread"></param>
        /// <param name="dwmsEventTime"></param>
        private void WinMinimizeEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            try
            {
                this.HandleWindowHideEvent(hwnd);
            }
            catch { }
        }

        /// <summary>
        /// Handle Lync window minimize end event (means shown)
        /// </summary>
        /// <param name="hWinEventHook"></param>
        /// <param name="eventType"></param>
        /// <param name="hwnd"></param>
        /// <param name="idObject"></param>
        /// <param name="idChild"></param>
        /// <param name="dwEventThread"></param>
        /// <param name="dwmsEventTime"></param>
        private void WinMinimizeEndEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            try
            {
                this.HandleWindowShowEvent(hwnd);
            }
            catch { }
        }

        /// <summary>
        /// Handle the event to check whether Lync and this App has changed to be focused
        /// </summary>
        /// <param name="hWinEventHook"></param>
        /// <param name="eventType"></param>
        /// <param name="hwnd"></param>
        /// <param name="idObject"></param>
        /// <param name="idChild"></param>
        /// <param name="dwEventThread"></param>
        /// <param name="dwmsEventTime"></param>
        private void ForegroundWinChangeEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            try
            {
                // Events from the Lync thread for other Lync windows are ignored completely, so
                // they never clear the focus flags.
                if (dwEventThread == _lyncMainWindowThread)
                    if (IsLyncMainWindowHandle(hwnd))
                    {
                        this.IsLyncWindowFocused = true;
                        if (!this.IsAppWindowFocused)
                        {
                            if (this.LyncWindowFocusedEvent != null)
                                this.LyncWindowFocusedEvent(this, new EventArgs());
                        }
                    }
                    else
                        return;
                else
                {
                    if (IsAppMainWindowHandle(hwnd))
                    {
                        this.IsAppWindowFocused = true;
                        if (!this.IsLyncWindowFocused)
                        {
                            if (this.AppWindowFocusedEvent != null)
                                this.AppWindowFocusedEvent(this, new EventArgs());
                        }
                    }
                    else
                    {
                        // When a third window takes focus, any focus flag that is set is cleared.
                        if (this.IsAppWindowFocused || this.IsLyncWindowFocused)
                        {
                            this.IsAppWindowFocused = false;
                            this.IsLyncWindowFocused = false;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handle the event of the Lync/SfB/Skype window or this application window is hide
        /// </summary>
        /// <param name="hwnd">The window handle object</param>
        private void HandleWindowHideEvent(IntPtr hwnd)
        {
            try
            {
                if (IsLyncMainWindowHandle(hwnd))
                {
                    this.IsLyncWindowOnScreen = false;
                    this.IsLyncWindowFocused = false;
                    // A Lync hide raises LyncWindowHideEvent while the app is showing, or
                    // BothWindowHideEvent when the app is already hidden.
                    if (this.IsAppWindowOnScreen == true)
                    {
                        if (this.LyncWindowHideEvent != null)
                            this.LyncWindowHideEvent(this, new EventArgs());
                    }
                    else
                    {
                        if (this.BothWindowHideEvent != null)
                            this.BothWindowHideEvent(this, new EventArgs());
                    }
                }

                if (IsAppMainWindowHandle(hwnd))
                {
                    this.IsAppWindowOnScreen = false;
                    this.IsAppWindowFocused = false;
                    if (this.IsLyncWindowOnScreen)
                    {
                        if (this.AppWindowHideEvent != null)
                            this.AppWindowHideEvent(this, new EventArgs());
                    }
                    else
                    {
                        if (this.BothWindowHideEvent != null)
                            this.BothWindowHideEvent(this, new EventArgs());
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handle the event of the Lync/SfB/Skype window or this application window is shown
        /// </summary>
        /// <param name="hwnd">The window handle object</param>
        private void HandleWindowShowEvent(IntPtr hwnd)
        {
            try
            {
                if (IsLyncMainWindowHandle(hwnd))
                {
                    this.IsLyncWindowOnScreen = true;
                    // Showing Lync also marks it focused, since a restored window usually comes to
                    // the front.
                    this.IsLyncWindowFocused = true;
                    if (this.IsAppWindowOnScreen == false)
                    {
                        if (this.LyncWindowShowEvent != null)
                            this.LyncWindowShowEvent(this, new EventArgs());
                    }
                    else
                    {
                        if (this.BothWindowShowEvent != null)
                            this.BothWindowShowEvent(this, new EventArgs());
                    }
                }

                if (IsAppMainWindowHandle(hwnd))
                {
                    // The app window counts as shown only while Lync is on screen; otherwise
                    // neither flag nor event is changed.
                    if (this.IsLyncWindowOnScreen)
                    {
                        this.IsAppWindowOnScreen = true;
                        this.IsAppWindowFocused = true;
                        if (this.BothWindowShowEvent != null)
                            this.BothWindowShowEvent(this, new EventArgs());
                    }
                }

            }
            catch { }
        }
    }
}
