/*
 * Code-behind for the floating panel, applying MainWindowViewModel's position, height and
 * visibility to the real WPF window. When the data context is set, it copies the current values
 * once, then subscribes to PropertyChanged and queues each change onto the dispatcher, so changes
 * raised on other threads are applied on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TelraRio.LyncIntegration.Model;
using System.Windows.Interop;

namespace TelraRio.LyncIntegration
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();

			this.DataContextChanged += (o, e) =>
			{
				MainWindowViewModel vm = this.DataContext as MainWindowViewModel;

				// Position is copied only if the panel is already visible; otherwise later
				// LocationX/LocationY notifications set it.
				if (vm.IsVisible)
				{
					this.Left = vm.LocationX;
					this.Top = vm.LocationY;
				}
				this.Height = vm.Height;

				vm.PropertyChanged += (obj, eve) =>
					{
						// BeginInvoke queues the update without blocking whoever raised the event.
						this.Dispatcher.BeginInvoke(new Action(() => PropertyChangedHandler(vm, eve)));
					};
				// The panel width decides which side of the chat window it docks to.
				vm.Width = this.Width;
			};
		}

		private void PropertyChangedHandler(MainWindowViewModel vm, PropertyChangedEventArgs eve)
		{
			if (eve.PropertyName == "LocationX")
			{
				Left = vm.LocationX;
			}
			else if (eve.PropertyName == "LocationY")
			{
				Top = vm.LocationY;
			}
			else if (eve.PropertyName == "Height")
			{
				this.Height = vm.Height;
			}
			else if (eve.PropertyName == "IsVisible")
			{
				if (vm.IsVisible)
				{
					Show();
					// Show alone may leave the panel behind other windows, so it is also brought
					// forward through its native handle.
					Win32.BringWindowToFront(new WindowInteropHelper(this).Handle);
				}
				else
				{
					Hide();
				}
			}
			else if (eve.PropertyName == "ToTop")
			{
				if (vm.ToTop)
				{
					// The panel is raised first and Lync's window second, so Lync ends up
					// frontmost with the panel just behind it.
					Win32.BringWindowToFront(new WindowInteropHelper(this).Handle);
					Win32.BringWindowToFront(vm.WindowMonitor.LyncMainWindowHandle);
				}
			}
		}

		/// <summary>
		/// Collapsing hides the window without closing it; WindowController.ShowMainWindow sets it
		/// back to Visible.
		/// </summary>
		private void CloseHandler(object sender, RoutedEventArgs e)
		{
			this.Visibility = Visibility.Collapsed;
		}
	}
}
