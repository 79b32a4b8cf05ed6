using MiraTec.Download;
using MiraTec.Locale;
using MiraTec.Pairing;
using MiraTec.PubDistrib.QRT;
using MiraTec.ResourceHandler;
using MiraTec.ResourceHandler.Epub;
using MiraTec.ResourceHandler.PubDistrib;
using MiraTec.ResourceHandler.Usersdata;
using MiraTec.StandaloneBuilder;
using MiraTec.Synchro;
using MiraTec.Update;
using MiraTec.USB;
using MiraTec.Utilities;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using MiraTec.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Mime;
using System.Threading;
using System.Windows.Forms;

namespace MiraTec
{
	public class GARDEVEL : Form
	{
		private DatabaseHelper db;

		private XitiStatsManager xitiStatsManager;

		private Dictionary<ulong, GARDEVELResourceHandler> resourceHandlers = new Dictionary<ulong, GARDEVELResourceHandler>();

		private IContainer components;

		private ChromiumWebBrowser WebBrowser;

		private Button DevToolsButton;

		private Button DemoImportButton;

		private MenuStrip menuStrip1;

		private ToolStripMenuItem versionToolStripMenuItem;

		public GARDEVEL(DatabaseHelper databaseHelper)
		{
			// The culture must be set before any Resource string is read below. An empty Language
			// keeps the system culture.
			if (Config.Language != "")
			{
				Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Config.Language);
			}
			this.InitializeComponent();
			this.DevToolsButton.Visible = (Settings.Default.Debug || Config.Debug);
			this.DemoImportButton.Visible = Settings.Default.ModeDemo;
			WSDemo.copyDemoCover();
			if (Settings.Default.ModeUSB)
			{
				base.Text = Resource.usb_title + Config.Title;
			}
			else
			{
				base.Text = Config.Title;
			}

			base.Icon = Resources.icon;
			base.WindowState = Config.AppWindowsState;
			this.versionToolStripMenuItem.Click += this.MenuItemClick;
			// The database and browser are wired into the shared managers before the app URL
			// loads, because the handlers and JS calls rely on them.
			this.db = databaseHelper;
			DownloadManager.Instance.databaseHelper = this.db;
			SynchroManager.Instance.databaseHelper = this.db;
			JSHelper.webBrowser = this.WebBrowser;
			USBManager.parentForm = this;
			this.xitiStatsManager = new XitiStatsManager(this.db);
			this.WebBrowser.ContextMenuHandler.OnBeforeContextMenu += new CfxOnBeforeContextMenuEventHandler(this.BeforeContextMenu);

			this.WebBrowser.LifeSpanHandler.OnBeforePopup += new CfxOnBeforePopupEventHandler(this.BeforePopup);
			this.WebBrowser.RequestHandler.GetResourceHandler += new CfxGetResourceHandlerEventHandler(this.GetResourceHandler);
			this.WebBrowser.RequestHandler.OnResourceLoadComplete += new CfxOnResourceLoadCompleteEventHandler(this.OnResourceLoadComplete);
			string appQuery = "";
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			if (commandLineArgs.Length == 2)
			{
				string argument = commandLineArgs[1];
				int hostStart = 3 + argument.IndexOf("://");
				if (hostStart > 2 && argument.IndexOf("/", hostStart) >= 0)
				{
					argument = argument.Substring(hostStart, argument.Length - hostStart);
					string name = argument.Substring(0, argument.IndexOf("/"));
					string escapedValue = Uri.EscapeDataString(argument.Substring(1 + name.Length));
					appQuery = "?" + name + "=" + escapedValue;
				}
			}
			// Any argument-derived query string is passed to the reading app on its first load.
			this.WebBrowser.LoadUrl("http://localhost/app/index.html" + appQuery);
			UpdateManager updateManager = new UpdateManager(this);
			updateManager.CheckUpdate();
			NetworkMonitor.StartMonitor();
		}



		public void ReloadApp()
		{
			this.WebBrowser.LoadUrl("http://localhost/app/index.html");
		}

		private void MenuItemClick(object sender, EventArgs e)
		{
			MessageBox.Show("Version : " + Application.ProductVersion);
		}



		private void BeforeContextMenu(object sender, CfxOnBeforeContextMenuEventArgs e)
		{
			// Clearing the model suppresses the browser's context menu entirely.
			e.Model.Clear();
		}

		private void BeforePopup(object sender, CfxOnBeforePopupEventArgs e)
		{
			// Returning true cancels every popup. Only absolute http/https targets are handed to
			// the default browser, and any other scheme is dropped.
			e.SetReturnValue(true);

			Uri targetUri;
			if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out targetUri) && (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(new ProcessStartInfo(targetUri.AbsoluteUri));
			}
		}
		private void GetResourceHandler(object sender, CfxGetResourceHandlerEventArgs e)
		{
			Trace.WriteLine("ResourceHandler - url : " + e.Request.Url);
			GARDEVELResourceHandler gardeVelResourceHandler = null;
			if (e.Request.Url.Contains("http://localhost"))
			{
				string[][] headerMap = e.Request.GetHeaderMap();
				for (int i = 0; i < headerMap.Length; i++)
				{
					string[] array = headerMap[i];
					// A Range header takes priority, but only epubs and usersdata have range
					// handlers. Other localhost paths fall through to the plain handlers below.
					// Only the first Range header is considered.
					if (array[0] == "Range")
					{
						Trace.WriteLine("=> read by range : " + array[1]);
						if (e.Request.Url.Contains("http://localhost/epubs"))
						{
							Trace.WriteLine("=> EpubRangeResourceHandler");
							gardeVelResourceHandler = new EpubRangeResourceHandler();
						}
						else if (e.Request.Url.Contains("http://localhost/usersdata"))
						{
							Trace.WriteLine("=> UsersdataRangeResourceHandler");
							gardeVelResourceHandler = new UsersdataRangeResourceHandler();
						}
						break;
					}
				}
				if (gardeVelResourceHandler == null)
				{
					if (e.Request.Url.Contains("http://localhost/app"))
					{
						Trace.WriteLine("=> read local (application)");
						gardeVelResourceHandler = new AppResourceHandler();
					}
					else if (e.Request.Url.Contains("http://localhost/epubs"))
					{
						Trace.WriteLine("=> read epub");
						gardeVelResourceHandler = new EpubResourceHandler();
					}
					else if (e.Request.Url.Contains("http://localhost/usersdata"))
					{
						Trace.WriteLine("=> read usersdata");
						gardeVelResourceHandler = new UsersdataResourceHandler();
					}
					else if (e.Request.Url.Contains("http://localhost/pubdistrib"))
					{
						Trace.WriteLine("=> read http");
						gardeVelResourceHandler = PubDistribResourceHandlerFactory.Instance.getHandlerFromRequest(e.Request, this.db, this);
					}
				}
			}
			else if (e.Request.Url.Contains("/logs1412.xiti.com"))
			{
				this.xitiStatsManager.AddStat(e.Request.Url);
				gardeVelResourceHandler = new WSNone();
			}
			if (gardeVelResourceHandler != null)
			{
				// The handler is kept by request identifier so that OnResourceLoadComplete can
				// notify it and then drop it.
				this.resourceHandlers[e.Request.Identifier] = gardeVelResourceHandler;
			}
			// A null handler leaves the request to the browser's default loading.
			e.SetReturnValue(gardeVelResourceHandler);
		}
		private void OnResourceLoadComplete(object sender, CfxOnResourceLoadCompleteEventArgs e)
		{
			// Only localhost and statistics requests are looked up here.
			if (e.Request.Url.Contains("http://localhost") || e.Request.Url.Contains("/logs1412.xiti.com"))
			{
				if (this.resourceHandlers.ContainsKey(e.Request.Identifier))
				{
					this.resourceHandlers[e.Request.Identifier].ResourceLoadComplete();
					this.resourceHandlers.Remove(e.Request.Identifier);
				}
			}
		}

		private void GARDEVEL_Load(object sender, EventArgs e)
		{
		}

		private void DevToolsButton_Click(object sender, EventArgs e)
		{
			// Clicking with Ctrl+Alt+Shift held opens the standalone builder instead of the dev
			// tools.
			if (Control.ModifierKeys == (Keys.Alt | Keys.Control | Keys.Shift))
			{
				StandaloneBuilderManager.parentForm = this;
				StandaloneBuilderManager standaloneBuilderManager = new StandaloneBuilderManager(this.db);
				standaloneBuilderManager.Show();
				return;
			}
			CfxWindowInfo cfxWindowInfo = new CfxWindowInfo();
			cfxWindowInfo.Style = WindowStyle.WS_VISIBLE | WindowStyle.WS_CLIPSIBLINGS | WindowStyle.WS_CLIPCHILDREN | WindowStyle.WS_CAPTION | WindowStyle.WS_SYSMENU | WindowStyle.WS_THICKFRAME | WindowStyle.WS_MINIMIZEBOX | WindowStyle.WS_MAXIMIZEBOX;
			// With no parent window, the dev tools open as a separate top-level window.
			cfxWindowInfo.ParentWindow = IntPtr.Zero;
			cfxWindowInfo.WindowName = "Dev Tools";
			cfxWindowInfo.X = 100;
			cfxWindowInfo.Y = 100;
			cfxWindowInfo.Width = 1024;
			cfxWindowInfo.Height = 800;
			this.WebBrowser.BrowserHost.ShowDevTools(cfxWindowInfo, new CfxClient(), new CfxBrowserSettings(), null);
		}
		private void DemoImportButton_Click(object sender, EventArgs e)
		{
			JSData data = new JSData
			{
				type = "CLOSE_EPUB"
			};
			JSHelper.executeJS(data);
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Epub Files|*.epub";
			openFileDialog.Title = "Select an Epub File";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				WSDemo.importEpub(openFileDialog.FileName);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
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
			base.SuspendLayout();
			this.WebBrowser.BackColor = Color.White;
			this.WebBrowser.Dock = DockStyle.Fill;
			this.WebBrowser.Location = new Point(0, 0);
			this.WebBrowser.Name = "WebBrowser";
			this.WebBrowser.RemoteCallbackInvokeMode = JSInvokeMode.Inherit;
			this.WebBrowser.Size = new Size(1008, 761);
			this.WebBrowser.TabIndex = 0;
			this.WebBrowser.Text = "WebBrowser";
			this.DevToolsButton.Anchor = AnchorStyles.Top;
			this.DevToolsButton.BackColor = SystemColors.MenuHighlight;
			this.DevToolsButton.Location = new Point(502, 0);
			this.DevToolsButton.Margin = new Padding(0);
			this.DevToolsButton.Name = "DevToolsButton";
			this.DevToolsButton.Padding = new Padding(0, 1, 0, 0);
			this.DevToolsButton.Size = new Size(18, 22);
			this.DevToolsButton.TabIndex = 1;
			this.DevToolsButton.Text = "D";
			this.DevToolsButton.UseVisualStyleBackColor = false;
			this.DevToolsButton.Visible = false;
			this.DevToolsButton.Click += new EventHandler(this.DevToolsButton_Click);
			this.DemoImportButton.Anchor = AnchorStyles.Top;
			this.DemoImportButton.BackColor = SystemColors.Info;
			this.DemoImportButton.Location = new Point(524, 0);
			this.DemoImportButton.Name = "DemoImportButton";
			this.DemoImportButton.Size = new Size(75, 23);
			this.DemoImportButton.TabIndex = 2;
			this.DemoImportButton.Text = "Import Epub";
			this.DemoImportButton.UseVisualStyleBackColor = false;
			this.DemoImportButton.Visible = false;
			this.DemoImportButton.Click += new EventHandler(this.DemoImportButton_Click);
			this.menuStrip1.Items.AddRange(new ToolStripItem[]
			{
				this.versionToolStripMenuItem
			});
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(1008, 24);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			this.menuStrip1.Visible = false;
			this.versionToolStripMenuItem.Name = "versionToolStripMenuItem";
			this.versionToolStripMenuItem.Size = new Size(58, 20);
			this.versionToolStripMenuItem.Text = "Version";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(1008, 761);
			base.Controls.Add(this.DemoImportButton);
			base.Controls.Add(this.DevToolsButton);
			base.Controls.Add(this.WebBrowser);
			base.Controls.Add(this.menuStrip1);
			base.Location = new Point(50, 50);
			base.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new Size(800, 600);
			base.Name = "GARDEVEL";
			base.StartPosition = FormStartPosition.Manual;
			base.Load += new EventHandler(this.GARDEVEL_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
