// Stand-in for Hardcodet.Wpf.TaskbarNotification: a tray icon element over a WinForms NotifyIcon: icon, tooltip,
// balloon tips (TrayBalloonTipClosed when one goes away), the WPF ContextMenu on right click and DoubleClickCommand.
// Only the members LyncIntegrationApplication uses.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon { Info, Warning }

    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly RoutedEvent TrayBalloonTipClosedEvent = EventManager.RegisterRoutedEvent(
            "TrayBalloonTipClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(System.Drawing.Icon),
            typeof(TaskbarIcon), new PropertyMetadata(null, (o, e) => ((TaskbarIcon)o)._notifyIcon.Icon = (System.Drawing.Icon)e.NewValue));

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string),
            typeof(TaskbarIcon), new PropertyMetadata(null, (o, e) => ((TaskbarIcon)o)._notifyIcon.Text = (string)e.NewValue));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register("DoubleClickCommand",
            typeof(ICommand), typeof(TaskbarIcon));

        readonly System.Windows.Forms.NotifyIcon _notifyIcon = new System.Windows.Forms.NotifyIcon();

        public TaskbarIcon()
        {
            _notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            _notifyIcon.Visible = true;
            _notifyIcon.MouseUp += (o, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.DataContext = DataContext;
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
            _notifyIcon.MouseDoubleClick += (o, e) =>
            {
                ICommand command = DoubleClickCommand;
                if (command != null && command.CanExecute(null)) command.Execute(null);
            };
            _notifyIcon.BalloonTipClosed += (o, e) => RaiseEvent(new RoutedEventArgs(TrayBalloonTipClosedEvent, this));
            _notifyIcon.BalloonTipClicked += (o, e) => RaiseEvent(new RoutedEventArgs(TrayBalloonTipClosedEvent, this));
        }

        public System.Drawing.Icon Icon
        {
            get { return (System.Drawing.Icon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        public event RoutedEventHandler TrayBalloonTipClosed
        {
            add { AddHandler(TrayBalloonTipClosedEvent, value); }
            remove { RemoveHandler(TrayBalloonTipClosedEvent, value); }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            _notifyIcon.ShowBalloonTip(5000, title, message,
                symbol == BalloonIcon.Warning ? System.Windows.Forms.ToolTipIcon.Warning : System.Windows.Forms.ToolTipIcon.Info);
        }

        public void Dispose()
        {
            _notifyIcon.Dispose();
        }
    }
}
