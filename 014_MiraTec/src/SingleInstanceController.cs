using System;
using System.Linq;
using Microsoft.VisualBasic.ApplicationServices;
using System.IO;
using System.Windows.Forms;

using MiraTec.Locale;
using System.Diagnostics;

namespace MiraTec {
	public class SingleInstanceController : WindowsFormsApplicationBase {

		DatabaseHelper	databaseHelper;
		string			initialLauncher;

		public SingleInstanceController (DatabaseHelper db, string launcher)
		{
			databaseHelper = db;

			if(Properties.Settings.Default.ModeStandalone) {
				// no way to check for double launches in standalone mode. path can be in unreadable state (HUB repair)
				this.IsSingleInstance = false;
			} else {
				this.IsSingleInstance = true;
			}

			initialLauncher = launcher;

			this.StartupNextInstance += this_StartupNextInstance;
		}

		void this_StartupNextInstance(object sender, StartupNextInstanceEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine("Another application launch detected !");

			//Do nothing if multiple instance allowed (standalone mode)
			if(Properties.Settings.Default.ModeStandalone) {
				return;
			}

			var arg = e.CommandLine[0];

			// An error occured while launching
			if(initialLauncher != arg) {
				var pathToJdpExe = Path.Combine(Directory.GetParent(Directory.GetParent (arg).ToString()).ToString(), Path.GetFileName(arg));

				DialogResult res = MessageBox.Show(string.Format (Resource.app_launch_error, new string[]{ Config.Title, pathToJdpExe}), Resource.warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if(res == DialogResult.Yes) {
					Process p = new Process ();
					p.StartInfo = new System.Diagnostics.ProcessStartInfo (arg);
					p.Start ();
					Application.Exit ();
				}
				return;
			}

			// Single instance can receives protocoling parameters from another's instance call
			if(e.CommandLine.Count == 2 // first element is jdp exe
				&& !Properties.Settings.Default.ModeUSB 
				&& !Properties.Settings.Default.ModeStandalone
				&& !Properties.Settings.Default.ModeDemo)
			{
				string urlWithParameters = e.CommandLine[1];

				int pos = 3 + urlWithParameters.IndexOf("://");
				string jsonParameters = urlWithParameters.Substring(pos, urlWithParameters.Length - pos);

				System.Diagnostics.Trace.WriteLine("Protocol parameters :" + jsonParameters);

				// bookshelf procedure
				var protocolingParameters = new JSData()
				{
					type = "PROTOCOL",
					detail = { parameters = jsonParameters }
				};
				JSHelper.executeJS(protocolingParameters);
			}

		}

		protected override void OnCreateMainForm()
		{
			this.MainForm = new JDP(databaseHelper);
			this.MainForm.Show();
		}
	}
}
