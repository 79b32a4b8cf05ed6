/*
 * Hidden host window for the tray icon. Once loaded, it listens to the icon's
 * SystemTrayIconViewModel and shows a balloon tip when one of the login, logout or not-running
 * flags changes to true, or when the new-message count becomes positive. When any balloon closes,
 * it clears the first flag that is still set among login, logout and the not-running warning,
 * checked in that order.
 */
using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using TelraRio.LyncIntegration.Properties;

namespace TelraRio.LyncIntegration
{
	public partial class SystemTrayMockWindow : Window
	{
		public SystemTrayMockWindow()
		{
			InitializeComponent();
			// Handlers are attached only once the window has loaded; WindowController assigns
			// DataContext before it calls Show.
			this.Loaded += (o, e) =>
			{
				SystemTrayIconViewModel vm = SysTrayIcon.DataContext as SystemTrayIconViewModel;
				vm.PropertyChanged += (obj, eve) =>
				{
					if (eve.PropertyName == "ShowLoginBalloon")
					{
						if (vm.ShowLoginBalloon)
						{
							// Each balloon is shown with an empty title; the text comes from the
							// resource strings.
							SysTrayIcon.ShowBalloonTip(string.Empty, Properties.Resources.SysTray_Balloon_Caption_Login, BalloonIcon.Info);
						}
					}
					else if (eve.PropertyName == "ShowLogoutBalloon")
					{
						if (vm.ShowLogoutBalloon)
						{
							SysTrayIcon.ShowBalloonTip(string.Empty, Properties.Resources.SysTray_Balloon_Caption_Logout, BalloonIcon.Info);
						}
					}
					else if (eve.PropertyName == "ShowSfBNotRunningWarning")
					{
						if (vm.ShowSfBNotRunningWarning)
						{
							SysTrayIcon.ShowBalloonTip(string.Empty, Properties.Resources.SysTray_Balloon_Caption_SfBNotRunningWarning, BalloonIcon.Warning);
						}
					}
					else if (eve.PropertyName == "NewTextMessageCount")
					{
						// A count of zero or less shows nothing. Exactly 1 uses the singular
						// message resource and any higher count uses the plural one, with the
						// count formatted into it.
						if (vm.NewTextMessageCount > 0)
						{
							string content = string.Empty;
							if (vm.NewTextMessageCount == 1)
							{
								content = string.Format(Properties.Resources.SysTray_Balloon_Caption_NewMessage, vm.NewTextMessageCount.ToString());
							}
							else
							{
								content = string.Format(Properties.Resources.SysTray_Balloon_Caption_NewMessages, vm.NewTextMessageCount.ToString());
							}
							SysTrayIcon.ShowBalloonTip(string.Empty, content, BalloonIcon.Info);
						}
					}
				};
				SysTrayIcon.TrayBalloonTipClosed += (obj, eve) =>
				{
					// Only one flag is cleared per close, in this order; the message-count balloon
					// has no flag and clears nothing.
					if (vm.ShowLoginBalloon)
					{
						vm.ShowLoginBalloon = false;
					}
					else if (vm.ShowLogoutBalloon)
					{
						vm.ShowLogoutBalloon = false;
					}
					else if (vm.ShowSfBNotRunningWarning)
					{
						vm.ShowSfBNotRunningWarning = false;
					}
				};
			};
		}
	}
}
