using System.Windows;

namespace TelraRio.LyncIntegration
{
	/// <summary>
	/// About box opened from the tray menu; shows AboutViewModel's product name and version.
	/// </summary>
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			InitializeComponent();
		}
	}
}
