using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using MiraTec.Download;
using MiraTec.Locale;
using MiraTec.ResourceHandler;
using MiraTec.ResourceHandler.Epub;
using MiraTec.ResourceHandler.PubDistrib;
using MiraTec.ResourceHandler.Usersdata;
using MiraTec.Synchro;
using MiraTec.Update;
using MiraTec.USB;
using Newtonsoft.Json;
using SearchWrapper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace MiraTec
{
	/// <summary>
	/// Main window hosting the browser. Requests to localhost are answered by local resource
	/// handlers.
	/// </summary>
	public class JDP : Form
	{
		private DatabaseHelper db;

		private System.ComponentModel.IContainer components;
		private ChromiumWebBrowser WebBrowser;
		private Button DevToolsButton;
		private Button DemoImportButton;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem versionToolStripMenuItem;

		private Dictionary<string, JDPResourceHandler> resourceHandlers = new Dictionary<string, JDPResourceHandler>();

		public JDP(DatabaseHelper databaseHelper)
		{
			// set Language
			if (Config.Language != "")
			{
				// Set before InitializeComponent and the Resource lookups so they use this
				// culture.
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Config.Language);
			}


			InitializeComponent();

			// Visible when either debug flag is on.
			DevToolsButton.Visible = Properties.Settings.Default.Debug || Config.Debug;
			DemoImportButton.Visible = Properties.Settings.Default.ModeDemo;

			// copie l'image de couv de demo si besoin
			WSDemo.copyDemoCover();

			// Titre de la fenetre
			if (Properties.Settings.Default.ModeUSB) {
				this.Text = Resource.usb_title + Config.Title;
			} else {
				this.Text = Config.Title;
			}


			// icon
			this.Icon = Properties.Resources.icon;

			// affiche la fenetre
			this.WindowState = Config.AppWindowsState;

			// menu -> click
			this.versionToolStripMenuItem.Click += MenuItemClick;

			// reference database
			this.db = databaseHelper;
			// Must be set before any download or synchro callback reaches the database.
			DownloadManager.Instance.databaseHelper = this.db;
			SynchroManager.Instance.databaseHelper = this.db;

			// Js Helper
			JSHelper.webBrowser = WebBrowser;
			// JSHelper needs the browser before anything calls executeJS.
			USBManager.parentForm = this;

			// call backs
			WebBrowser.ContextMenuHandler.OnBeforeContextMenu += BeforeContextMenu;
			WebBrowser.LifeSpanHandler.OnBeforePopup += BeforePopup;
			WebBrowser.RequestHandler.GetResourceHandler += GetResourceHandler;
			WebBrowser.RequestHandler.OnResourceLoadComplete += OnResourceLoadComplete;

			var url = "";

			var args = Environment.GetCommandLineArgs();

			if (args.Length == 2)
			{
				var fullUrl = args[1]; // first argument : the command line
				var startPosition = 3 + fullUrl.IndexOf("://");
				
				// IndexOf returns -1 when "://" is missing, giving 2, so this test rejects it.
				if (startPosition > 2)
				{
					fullUrl = fullUrl.Substring(startPosition, fullUrl.Length - startPosition);
					
					// A link with no "/" after the host is read as the host with an empty path.
					if (fullUrl.IndexOf("/") < 0) fullUrl += "/";
					var host = fullUrl.Substring(0, fullUrl.IndexOf("/"));
					var path = Uri.EscapeDataString(fullUrl.Substring(1 + host.Length));

					url = "?" + host + "=" +  path;
				}
			}

			// load index.html

			WebBrowser.LoadUrl("http://localhost/app/index.html" + url);

			// check update for application
			UpdateManager am = new UpdateManager(this);
			am.CheckUpdate ();

			NetworkMonitor.StartMonitor ();
		}

		public void ReloadApp()
		{
			WebBrowser.LoadUrl("http://localhost/app/index.html");
		}
		
		// callback : menu version
		private void MenuItemClick(object sender, EventArgs e)
		{
			MessageBox.Show("Version : " + Application.ProductVersion);
		}
		
		// callback : before popup -> ouvre dans un navigateur
		private void BeforePopup(object sender, CfxOnBeforePopupEventArgs e)
		{
			// True cancels the popup inside the embedded browser. http and https targets open in
			// the system's default browser; other schemes are dropped.
			e.SetReturnValue(true);

			Uri targetUri;
			if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out targetUri)
				&& (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps))
			{
				ProcessStartInfo processStartInfo = new ProcessStartInfo(targetUri.AbsoluteUri);
				Process.Start(processStartInfo);
			}
			else
			{
				Trace.WriteLine("BeforePopup - ignored url : " + e.TargetUrl);
			}
		}

		// callback : before contextmenu -> supprime le menu contextuel par defaut
		private void BeforeContextMenu(object send /*browser*/, CfxOnBeforeContextMenuEventArgs e)
		{
			// An empty model shows no context menu.
			e.Model.Clear();
		}


		
		//*********************
		// Local Resource Handler
		//	
		private void GetResourceHandler(object sender, CfxGetResourceHandlerEventArgs e)
		{
			Trace.WriteLine("ResourceHandler - url : " + e.Request.Url);

			JDPResourceHandler resourceHandler = null;

			// Only localhost URLs get a local handler; a null return lets the browser load others
			// itself.
			if (e.Request.Url.Contains("http://localhost"))
			{
				// A Range header picks the range handler for epubs and usersdata; other localhost
				// paths fall through to the whole-file handlers.
				foreach (string[] headerMap in e.Request.GetHeaderMap())
				{
					if (headerMap [0] == "Range") {
						Trace.WriteLine ("=> read by range : " + headerMap[1]);

						if (e.Request.Url.Contains ("http://localhost/epubs")) {
							Trace.WriteLine ("=> EpubRangeResourceHandler");
							resourceHandler = new EpubRangeResourceHandler ();
						} else if (e.Request.Url.Contains ("http://localhost/usersdata")) {
							Trace.WriteLine ("=> UsersdataRangeResourceHandler");
							resourceHandler = new UsersdataRangeResourceHandler ();
						}

						break;
					}
				}

				if (resourceHandler == null) {
					if (e.Request.Url.Contains ("http://localhost/app")) {
						Trace.WriteLine ("=> read local (application)");
						resourceHandler = new AppResourceHandler ();
					} else if (e.Request.Url.Contains ("http://localhost/epubs")) {			
						Trace.WriteLine ("=> read epub");
						resourceHandler = new EpubResourceHandler ();
					} else if (e.Request.Url.Contains ("http://localhost/usersdata")) {			
						Trace.WriteLine ("=> read usersdata");
						resourceHandler = new UsersdataResourceHandler();
					} else if (e.Request.Url.Contains ("http://localhost/pubdistrib")) {
						Trace.WriteLine("=> read http");
						resourceHandler = PubDistribResourceHandlerFactory.Instance.getHandlerFromRequest (e.Request, this.db, this);
					}
				}

				if (resourceHandler != null)
				{
					// Kept by URL until load completes; a second request for the same URL replaces
					// the entry.
					this.resourceHandlers[e.Request.Url] = resourceHandler;
				}
			}

			e.SetReturnValue(resourceHandler);
		}

		private void OnResourceLoadComplete(object sender, CfxOnResourceLoadCompleteEventArgs e)
		{
			if(e.Request.Url.Contains("http://localhost") && this.resourceHandlers.ContainsKey(e.Request.Url))
			{
				// Notified once, then dropped so the map does not grow.
				this.resourceHandlers[e.Request.Url].ResourceLoadComplete();
				
				this.resourceHandlers.Remove(e.Request.Url);
			}
		}

		private void JDP_Load(object sender, EventArgs e)
		{

		}

		//*** dev
		private void DevToolsButton_Click(object sender, EventArgs e)
		{
			// Ctrl+Alt+Shift click opens the standalone builder instead of the dev tools.
			if (ModifierKeys == (Keys.Alt | Keys.Control | Keys.Shift))
			{
				StandaloneBuilder.StandaloneBuilderManager.parentForm = this;

				var sbm = new StandaloneBuilder.StandaloneBuilderManager(db);
				sbm.Show();

				return;
			}

			var cfxWindowInfo = new CfxWindowInfo();
			cfxWindowInfo.Style = WindowStyle.WS_OVERLAPPEDWINDOW | WindowStyle.WS_CLIPCHILDREN | WindowStyle.WS_CLIPSIBLINGS | WindowStyle.WS_VISIBLE;
			// A zero parent makes the dev tools a separate top-level window.
			cfxWindowInfo.ParentWindow = IntPtr.Zero;
			cfxWindowInfo.WindowName = "Dev Tools";
			cfxWindowInfo.X = 100;
			cfxWindowInfo.Y = 100;
			cfxWindowInfo.Width = 1024;
			cfxWindowInfo.Height = 800;
			WebBrowser.BrowserHost.ShowDevTools(cfxWindowInfo, new CfxClient(), new CfxBrowserSettings(), null);
		}

		private void DemoImportButton_Click(object sender, EventArgs e)
		{
			JSHelper.executeJS(new JSData { type = "CLOSE_EPUB"});
			
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.Filter = "Epub Files|*.epub";
			openFileDialog.Title = "Select an Epub File";

			if (openFileDialog.ShowDialog() == DialogResult.OK){
				// j'importe l'epub dans pubdistrib
				WSDemo.importEpub(openFileDialog.FileName);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.WebBrowser = new ChromiumWebBrowser();
			this.DevToolsButton = new Button();
			this.DemoImportButton = new Button();
			this.menuStrip1 = new MenuStrip();
			this.versionToolStripMenuItem = new ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// WebBrowser
			// 
			this.WebBrowser.BackColor = System.Drawing.Color.White;
			this.WebBrowser.Dock = DockStyle.Fill;
			this.WebBrowser.Location = new System.Drawing.Point(0, 0);
			this.WebBrowser.Name = "WebBrowser";
			this.WebBrowser.RemoteCallbackInvokeMode = JSInvokeMode.Inherit;
			this.WebBrowser.Size = new System.Drawing.Size(1008, 761);
			this.WebBrowser.TabIndex = 0;
			this.WebBrowser.Text = "WebBrowser";
			// 
			// DevToolsButton
			// 
			this.DevToolsButton.Anchor = AnchorStyles.Top;
			this.DevToolsButton.BackColor = System.Drawing.SystemColors.MenuHighlight;
			this.DevToolsButton.Location = new System.Drawing.Point(502, 0);
			this.DevToolsButton.Margin = new Padding(0);
			this.DevToolsButton.Name = "DevToolsButton";
			this.DevToolsButton.Padding = new Padding(0, 1, 0, 0);
			this.DevToolsButton.Size = new System.Drawing.Size(18, 22);
			this.DevToolsButton.TabIndex = 1;
			this.DevToolsButton.Text = "D";
			this.DevToolsButton.UseVisualStyleBackColor = false;
			this.DevToolsButton.Visible = false;
			this.DevToolsButton.Click += new EventHandler(this.DevToolsButton_Click);
			// 
			// DemoImportButton
			// 
			this.DemoImportButton.Anchor = AnchorStyles.Top;
			this.DemoImportButton.BackColor = System.Drawing.SystemColors.Info;
			this.DemoImportButton.Location = new System.Drawing.Point(524, 0);
			this.DemoImportButton.Name = "DemoImportButton";
			this.DemoImportButton.Size = new System.Drawing.Size(75, 23);
			this.DemoImportButton.TabIndex = 2;
			this.DemoImportButton.Text = "Import Epub";
			this.DemoImportButton.UseVisualStyleBackColor = false;
			this.DemoImportButton.Visible = false;
			this.DemoImportButton.Click += new EventHandler(this.DemoImportButton_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new ToolStripItem[] {
				this.versionToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(1008, 24);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			this.menuStrip1.Visible = false;
			// 
			// versionToolStripMenuItem
			// 
			this.versionToolStripMenuItem.Name = "versionToolStripMenuItem";
			this.versionToolStripMenuItem.Size = new System.Drawing.Size(58, 20);
			this.versionToolStripMenuItem.Text = "Version";
			// 
			// JDP
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1008, 761);
			this.Controls.Add(this.DemoImportButton);
			this.Controls.Add(this.DevToolsButton);
			this.Controls.Add(this.WebBrowser);
			this.Controls.Add(this.menuStrip1);
			this.Location = new System.Drawing.Point(50, 50);
			this.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "JDP";
			this.StartPosition = FormStartPosition.Manual;
			this.Load += new EventHandler(this.JDP_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

}
