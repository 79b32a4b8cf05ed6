/*
 * The WPF host (compiles here, does not run under Mono, which has no WPF). App creates the
 * MainViewModel and the main window; the window binds the view model's main properties, sign-in
 * inputs, settings and notifications, with buttons for its sign-in, benchmark, download, update
 * and notification commands (the HTML view of the original, View/Main/dist, is not part of the
 * repository), keeps a tray icon, and carries out the view model's requests: close, open a page,
 * show a local page, bring to front, tray balloons, and WM_SHOWME from a second instance.
 */
using System;
using System.Collections.Specialized;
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
            Height = 600;

            var panel = new StackPanel { Margin = new Thickness(12) };
            foreach (var property in new[] { "Status", "StatusComment", "Balance", "Daily", "Monthly", "MinersDownloadStatus", "AuthException", "BenchmarkException" })
            {
                var text = new TextBlock { Margin = new Thickness(0, 2, 0, 2), TextWrapping = TextWrapping.Wrap };
                text.SetBinding(TextBlock.TextProperty, new Binding(property));
                panel.Children.Add(text);
            }

            var notifications = new StackPanel();
            panel.Children.Add(notifications);
            ShowNotifications(notifications);
            ((INotifyCollectionChanged)viewModel.Notifications).CollectionChanged += (s, e) => ShowNotifications(notifications);
            AddButton(panel, "Mark notifications read", () => viewModel.ReadNotificationsCommand.Execute());

            AddTextBox(panel, "E-mail", "EmailInput");
            panel.Children.Add(new TextBlock { Text = "Password" });
            var password = new PasswordBox { Margin = new Thickness(0, 2, 0, 2) };
            password.PasswordChanged += (s, e) => viewModel.PasswordInput = password.Password;
            panel.Children.Add(password);
            AddTextBox(panel, "Two-factor code", "SecretInput");
            AddButton(panel, "Sign in", () => viewModel.AuthorizeCommand.Execute());
            AddButton(panel, "Log out", () => viewModel.LogoutCommand.Execute());

            AddButton(panel, "Start benchmark", () => viewModel.StartBenchmarkingCommand.Execute());
            AddButton(panel, "Finish benchmark", () => viewModel.FinishBenchmarkCommand.Execute());
            AddButton(panel, "Benchmark again", () => viewModel.BenchmarkCommand.Execute());
            AddButton(panel, "Retry downloading miners", () => viewModel.RetryDownloadingMinersCommand.Execute());

            AddButton(panel, "Show update", () => viewModel.ShowUpdateCommand.Execute()).SetBinding(IsEnabledProperty, new Binding("NewVersionAvailable"));
            AddButton(panel, "Update", () => viewModel.UpdateCommand.Execute()).SetBinding(IsEnabledProperty, new Binding("NewVersionAvailable"));
            AddButton(panel, "Cancel update", () => viewModel.UpdateCancelCommand.Execute());
            AddButton(panel, "Retry update", () => viewModel.RetryUpdateCommand.Execute()).SetBinding(IsEnabledProperty, new Binding("NewVersionAvailable"));

            AddCheckBox(panel, "Use CPU", "UseCpu", "UseCpuCheckboxEnabled");
            foreach (var algo in new[] { "DaggerHashimoto", "CuckooCycle", "X16R", "CryptoNight", "Equihash" })
                AddCheckBox(panel, algo, algo + "Enabled", algo + "CheckboxEnabled");
            AddCheckBox(panel, "Start with Windows", "StartupEnabled");
            AddCheckBox(panel, "Don't show tray balloon", "DontShowTrayBalloon");
            AddCheckBox(panel, "Beta channel", "UseBetaChannel");
            foreach (var (label, name) in new[] { ("Lite mode", "LiteModeTimeout"), ("When the user is active", "WhenUserIsActiveMode"), ("Language", "ChosenLanguage"), ("Currency", "ChosenCurrency") })
            {
                panel.Children.Add(new TextBlock { Text = label });
                var combo = new ComboBox { DisplayMemberPath = "text", Margin = new Thickness(0, 2, 0, 2) };
                combo.SetBinding(ComboBox.ItemsSourceProperty, new Binding(name + "Options"));
                combo.SetBinding(ComboBox.SelectedIndexProperty, new Binding(name + "Selected"));
                panel.Children.Add(combo);
            }
            AddTextBox(panel, "Computer name", "ComputerName");
            Content = new ScrollViewer { Content = panel };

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
            viewModel.NotificationRequest += (s, n) => trayIcon.ShowBalloonTip(5000, n.Title, n.Body, Forms.ToolTipIcon.Info);
            viewModel.WorkingInBackgroundBalloonRequest += (s, e) => trayIcon.ShowBalloonTip(5000, Strings.WorkingInBackground, Strings.WorkingInBackgroundMessage, Forms.ToolTipIcon.Info);
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            if (viewModel.Visible) Show();
        }

        private void ShowNotifications(Panel notifications)
        {
            notifications.Children.Clear();
            foreach (var notification in viewModel.Notifications)
            {
                notifications.Children.Add(new TextBlock { Text = notification.Title + ": " + notification.Body, TextWrapping = TextWrapping.Wrap });
                foreach (var action in notification.Actions)
                    AddButton(notifications, action.Caption, () => viewModel.ActionNotificationCommand.Execute(action.Key));
                AddButton(notifications, "Close", () => viewModel.CloseNotificationCommand.Execute(notification.Key));
            }
        }

        private static Button AddButton(Panel panel, string text, Action click)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 2, 0, 2) };
            button.Click += (s, e) => click();
            panel.Children.Add(button);
            return button;
        }

        private static void AddTextBox(Panel panel, string label, string property)
        {
            panel.Children.Add(new TextBlock { Text = label });
            var box = new TextBox { Margin = new Thickness(0, 2, 0, 2) };
            box.SetBinding(TextBox.TextProperty, new Binding(property));
            panel.Children.Add(box);
        }

        private static void AddCheckBox(Panel panel, string text, string property, string enabledProperty = null)
        {
            var box = new CheckBox { Content = text, Margin = new Thickness(0, 2, 0, 2) };
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding(property));
            if (enabledProperty != null)
                box.SetBinding(IsEnabledProperty, new Binding(enabledProperty));
            panel.Children.Add(box);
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
