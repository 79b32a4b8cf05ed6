/*
 * The WPF host (compiles here, does not run under Mono, which has no WPF). App creates the
 * MainViewModel and the main window; the window binds the view model's main properties (the
 * HTML view of the original, View/Main/dist, is not part of the repository), keeps a tray icon,
 * and carries out the view model's requests: close, open a page, show a local page, bring to
 * front, tray balloons, and WM_SHOWME from a second instance.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using Miner.Utils;
using Forms = System.Windows.Forms;

namespace Miner
{
    public class App : Application
    {
        public void InitializeComponent()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Startup += (s, e) =>
            {
                var window = new MainWindow(new MainViewModel());
                MainWindow = window;
            };
        }
    }

    public class MainWindow : Window
    {
        private readonly MainViewModel viewModel;
        private readonly Forms.NotifyIcon trayIcon;

        public MainWindow(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            Title = Forms.Application.ProductName;
            Width = 420;
            SizeToContent = SizeToContent.Height;

            var panel = new StackPanel { Margin = new Thickness(12) };
            foreach (var property in new[] { "Status", "StatusComment", "Balance", "Daily", "Monthly", "MinersDownloadStatus", "AuthException", "BenchmarkException" })
            {
                var text = new TextBlock { Margin = new Thickness(0, 2, 0, 2), TextWrapping = TextWrapping.Wrap };
                text.SetBinding(TextBlock.TextProperty, new Binding(property));
                panel.Children.Add(text);
            }
            Content = panel;

            trayIcon = new Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, Text = Title, Visible = true };
            trayIcon.ContextMenu = new Forms.ContextMenu(new[]
            {
                new Forms.MenuItem(Strings.Open, (s, e) => viewModel.Show()),
                new Forms.MenuItem(Strings.TurnOn, (s, e) => viewModel.Start()),
                new Forms.MenuItem(Strings.Pause1Hour, (s, e) => viewModel.Pause1Hour()),
                new Forms.MenuItem(Strings.PauseIndefinitely, (s, e) => viewModel.PauseIndefinitely()),
                new Forms.MenuItem(Strings.FAQ, (s, e) => viewModel.OpenFaqPage()),
                new Forms.MenuItem(Strings.Quit, (s, e) => viewModel.Quit()),
            });
            trayIcon.DoubleClick += (s, e) => viewModel.Show();

            viewModel.ClosingRequest += (s, e) => { trayIcon.Visible = false; Application.Current.Shutdown(); };
            viewModel.OpenPageRequest += (s, e) => BrowserUtil.OpenPage(e.Url);
            viewModel.OpenLocalPageRequest += (s, url) => new BrowserWindow(url).Show();
            viewModel.BringToFrontRequest += (s, e) => Activate();
            viewModel.WorkingInBackgroundBalloonRequest += (s, e) => trayIcon.ShowBalloonTip(5000, Strings.WorkingInBackground, Strings.WorkingInBackgroundMessage, Forms.ToolTipIcon.Info);
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            if (viewModel.Visible) Show();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainViewModel.Visible)) return;
            if (viewModel.Visible) Show(); else Hide();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing the window keeps mining in the background.
            e.Cancel = true;
            viewModel.Hide();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == ShowMeUtil.NativeMethods.WM_SHOWME)
                viewModel.Show();
            return IntPtr.Zero;
        }
    }

    /// <summary>Shows a local or web page in its own window.</summary>
    public class BrowserWindow : Window
    {
        public BrowserWindow(string url)
        {
            Width = 800;
            Height = 600;
            var browser = new WebBrowser();
            Content = browser;
            browser.Navigate(new Uri(url));
        }
    }
}
