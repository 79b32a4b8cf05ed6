namespace weldaTix
{
	partial class OptionsForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
			this.txtSavePath = new System.Windows.Forms.TextBox();
			this.pnlGeneral = new System.Windows.Forms.Panel();
			this.nudFont = new System.Windows.Forms.NumericUpDown();
			this.chkFont = new System.Windows.Forms.CheckBox();
			this.label22 = new System.Windows.Forms.Label();
			this.chkPopups = new System.Windows.Forms.CheckBox();
			this.chkSecLS = new System.Windows.Forms.CheckBox();
			this.chkSecDB = new System.Windows.Forms.CheckBox();
			this.chkSecCache = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.chkKeepCookies = new System.Windows.Forms.CheckBox();
			this.chkCacheOnClose = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.btnClearCache = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.nudCache = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.chkOpenTor = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.chkTabSwitch = new System.Windows.Forms.CheckBox();
			this.rbSaveAsk = new System.Windows.Forms.RadioButton();
			this.rbSaveTo = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.txtCacheSize = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.cbLocation = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.btnImgs = new System.Windows.Forms.ImageList(this.components);
			this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
			this.lvNav = new System.Windows.Forms.ListView();
			this.iList = new System.Windows.Forms.ImageList(this.components);
			this.pnlPrivacy = new System.Windows.Forms.Panel();
			this.chkSecJsWin = new System.Windows.Forms.CheckBox();
			this.chkSecWGL = new System.Windows.Forms.CheckBox();
			this.chkSecJs = new System.Windows.Forms.CheckBox();
			this.chkSecPlugins = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.chkPop = new System.Windows.Forms.CheckBox();
			this.label12 = new System.Windows.Forms.Label();
			this.nudNavCount = new System.Windows.Forms.NumericUpDown();
			this.chkNavHistory = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.pnlInfo = new System.Windows.Forms.Panel();
			this.pnlInfoSub = new System.Windows.Forms.Panel();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.label19 = new System.Windows.Forms.Label();
			this.txtNet = new System.Windows.Forms.Label();
			this.lPlugins = new System.Windows.Forms.ListBox();
			this.label18 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.txtCfx = new System.Windows.Forms.Label();
			this.txtCef = new System.Windows.Forms.Label();
			this.pnlAbout = new System.Windows.Forms.Panel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.txtVer = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.label16 = new System.Windows.Forms.Label();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.restoreThisTabToDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.restoreAllToDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.label24 = new System.Windows.Forms.Label();
			this.pnlGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudFont)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudCache)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
			this.pnlPrivacy.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNavCount)).BeginInit();
			this.pnlInfo.SuspendLayout();
			this.pnlInfoSub.SuspendLayout();
			this.pnlAbout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtSavePath
			// 
			this.txtSavePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSavePath.Location = new System.Drawing.Point(117, 33);
			this.txtSavePath.Name = "txtSavePath";
			this.txtSavePath.Size = new System.Drawing.Size(261, 20);
			this.txtSavePath.TabIndex = 2;
			// 
			// pnlGeneral
			// 
			this.pnlGeneral.Controls.Add(this.label24);
			this.pnlGeneral.Controls.Add(this.nudFont);
			this.pnlGeneral.Controls.Add(this.chkFont);
			this.pnlGeneral.Controls.Add(this.label22);
			this.pnlGeneral.Controls.Add(this.chkPopups);
			this.pnlGeneral.Controls.Add(this.chkSecLS);
			this.pnlGeneral.Controls.Add(this.chkSecDB);
			this.pnlGeneral.Controls.Add(this.chkSecCache);
			this.pnlGeneral.Controls.Add(this.label14);
			this.pnlGeneral.Controls.Add(this.chkKeepCookies);
			this.pnlGeneral.Controls.Add(this.chkCacheOnClose);
			this.pnlGeneral.Controls.Add(this.label6);
			this.pnlGeneral.Controls.Add(this.btnClearCache);
			this.pnlGeneral.Controls.Add(this.label4);
			this.pnlGeneral.Controls.Add(this.nudCache);
			this.pnlGeneral.Controls.Add(this.label3);
			this.pnlGeneral.Controls.Add(this.chkOpenTor);
			this.pnlGeneral.Controls.Add(this.label2);
			this.pnlGeneral.Controls.Add(this.btnBrowse);
			this.pnlGeneral.Controls.Add(this.label1);
			this.pnlGeneral.Controls.Add(this.chkTabSwitch);
			this.pnlGeneral.Controls.Add(this.rbSaveAsk);
			this.pnlGeneral.Controls.Add(this.txtSavePath);
			this.pnlGeneral.Controls.Add(this.rbSaveTo);
			this.pnlGeneral.Controls.Add(this.label5);
			this.pnlGeneral.Controls.Add(this.txtCacheSize);
			this.pnlGeneral.Controls.Add(this.label23);
			this.pnlGeneral.Location = new System.Drawing.Point(130, 0);
			this.pnlGeneral.Name = "pnlGeneral";
			this.pnlGeneral.Size = new System.Drawing.Size(450, 489);
			this.pnlGeneral.TabIndex = 5;
			// 
			// nudFont
			// 
			this.nudFont.Increment = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudFont.Location = new System.Drawing.Point(122, 428);
			this.nudFont.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
			this.nudFont.Name = "nudFont";
			this.nudFont.Size = new System.Drawing.Size(47, 20);
			this.nudFont.TabIndex = 42;
			this.nudFont.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.nudFont.Value = new decimal(new int[] { 11, 0, 0, 0 });
			this.nudFont.ValueChanged += new System.EventHandler(this.nudFont_ValueChanged);
			// 
			// chkFont
			// 
			this.chkFont.AutoSize = true;
			this.chkFont.Location = new System.Drawing.Point(33, 429);
			this.chkFont.Name = "chkFont";
			this.chkFont.Size = new System.Drawing.Size(90, 17);
			this.chkFont.TabIndex = 43;
			this.chkFont.Text = "Use font size:";
			this.chkFont.UseVisualStyleBackColor = true;
			this.chkFont.CheckedChanged += new System.EventHandler(this.chkFont_CheckedChanged);
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label22.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label22.Location = new System.Drawing.Point(15, 406);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(125, 15);
			this.label22.TabIndex = 41;
			this.label22.Text = "Font Size Override";
			// 
			// chkPopups
			// 
			this.chkPopups.AutoSize = true;
			this.chkPopups.Checked = true;
			this.chkPopups.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPopups.Location = new System.Drawing.Point(33, 115);
			this.chkPopups.Name = "chkPopups";
			this.chkPopups.Size = new System.Drawing.Size(219, 17);
			this.chkPopups.TabIndex = 20;
			this.chkPopups.Text = "Display popups for completed downloads";
			this.chkPopups.UseVisualStyleBackColor = true;
			// 
			// chkSecLS
			// 
			this.chkSecLS.AutoSize = true;
			this.chkSecLS.Location = new System.Drawing.Point(33, 274);
			this.chkSecLS.Name = "chkSecLS";
			this.chkSecLS.Size = new System.Drawing.Size(246, 17);
			this.chkSecLS.TabIndex = 38;
			this.chkSecLS.Text = "Enable Local Storage (requires browser restart)";
			this.chkSecLS.UseVisualStyleBackColor = true;
			this.chkSecLS.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// chkSecDB
			// 
			this.chkSecDB.AutoSize = true;
			this.chkSecDB.Location = new System.Drawing.Point(33, 251);
			this.chkSecDB.Name = "chkSecDB";
			this.chkSecDB.Size = new System.Drawing.Size(231, 17);
			this.chkSecDB.TabIndex = 39;
			this.chkSecDB.Text = "Enable Databases (requires browser restart)";
			this.chkSecDB.UseVisualStyleBackColor = true;
			this.chkSecDB.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// chkSecCache
			// 
			this.chkSecCache.AutoSize = true;
			this.chkSecCache.Location = new System.Drawing.Point(33, 228);
			this.chkSecCache.Name = "chkSecCache";
			this.chkSecCache.Size = new System.Drawing.Size(211, 17);
			this.chkSecCache.TabIndex = 40;
			this.chkSecCache.Text = "Enable Cache (requires browser restart)";
			this.chkSecCache.UseVisualStyleBackColor = true;
			this.chkSecCache.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(96, 325);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(137, 13);
			this.label14.TabIndex = 19;
			this.label14.Text = "Note:  1024MB equals 1GB";
			// 
			// chkKeepCookies
			// 
			this.chkKeepCookies.AutoSize = true;
			this.chkKeepCookies.Location = new System.Drawing.Point(46, 371);
			this.chkKeepCookies.Name = "chkKeepCookies";
			this.chkKeepCookies.Size = new System.Drawing.Size(92, 17);
			this.chkKeepCookies.TabIndex = 18;
			this.chkKeepCookies.Text = "Keep Cookies";
			this.chkKeepCookies.UseVisualStyleBackColor = true;
			this.chkKeepCookies.CheckedChanged += new System.EventHandler(this.OnKeepCookies);
			// 
			// chkCacheOnClose
			// 
			this.chkCacheOnClose.AutoSize = true;
			this.chkCacheOnClose.Location = new System.Drawing.Point(33, 346);
			this.chkCacheOnClose.Name = "chkCacheOnClose";
			this.chkCacheOnClose.Size = new System.Drawing.Size(196, 17);
			this.chkCacheOnClose.TabIndex = 6;
			this.chkCacheOnClose.Text = "Clear cache when browser is closed";
			this.chkCacheOnClose.UseVisualStyleBackColor = true;
			this.chkCacheOnClose.CheckedChanged += new System.EventHandler(this.OnClearCacheOnClose);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(186, 305);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(109, 13);
			this.label6.TabIndex = 16;
			this.label6.Text = "Current cache usage:";
			// 
			// btnClearCache
			// 
			this.btnClearCache.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClearCache.ForeColor = System.Drawing.Color.Black;
			this.btnClearCache.Location = new System.Drawing.Point(352, 302);
			this.btnClearCache.Name = "btnClearCache";
			this.btnClearCache.Size = new System.Drawing.Size(82, 22);
			this.btnClearCache.TabIndex = 15;
			this.btnClearCache.Text = "Clear Cache";
			this.btnClearCache.UseVisualStyleBackColor = false;
			this.btnClearCache.Click += new System.EventHandler(this.OnClearCache);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(30, 304);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(64, 13);
			this.label4.TabIndex = 13;
			this.label4.Text = "Cache Size:";
			// 
			// nudCache
			// 
			this.nudCache.Increment = new decimal(new int[] { 25, 0, 0, 0 });
			this.nudCache.Location = new System.Drawing.Point(99, 302);
			this.nudCache.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
			this.nudCache.Name = "nudCache";
			this.nudCache.Size = new System.Drawing.Size(57, 20);
			this.nudCache.TabIndex = 12;
			this.nudCache.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.nudCache.Value = new decimal(new int[] { 350, 0, 0, 0 });
			this.nudCache.ValueChanged += new System.EventHandler(this.OnChangeCacheeSize);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label3.Location = new System.Drawing.Point(15, 203);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(79, 15);
			this.label3.TabIndex = 11;
			this.label3.Text = "Web Cache";
			// 
			// chkOpenTor
			// 
			this.chkOpenTor.AutoSize = true;
			this.chkOpenTor.Checked = true;
			this.chkOpenTor.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkOpenTor.Location = new System.Drawing.Point(46, 88);
			this.chkOpenTor.Name = "chkOpenTor";
			this.chkOpenTor.Size = new System.Drawing.Size(164, 17);
			this.chkOpenTor.TabIndex = 10;
			this.chkOpenTor.Text = "Automaticly open .torrent files";
			this.chkOpenTor.UseVisualStyleBackColor = true;
			this.chkOpenTor.CheckedChanged += new System.EventHandler(this.OnOpenTorrents);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label2.Location = new System.Drawing.Point(15, 143);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 15);
			this.label2.TabIndex = 9;
			this.label2.Text = "Tabs";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowse.ForeColor = System.Drawing.Color.Black;
			this.btnBrowse.Location = new System.Drawing.Point(385, 32);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(53, 22);
			this.btnBrowse.TabIndex = 8;
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.UseVisualStyleBackColor = false;
			this.btnBrowse.Click += new System.EventHandler(this.OnSelectDownloadsPath);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label1.Location = new System.Drawing.Point(15, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(78, 15);
			this.label1.TabIndex = 7;
			this.label1.Text = "Downloads";
			// 
			// chkTabSwitch
			// 
			this.chkTabSwitch.AutoSize = true;
			this.chkTabSwitch.Location = new System.Drawing.Point(33, 170);
			this.chkTabSwitch.Name = "chkTabSwitch";
			this.chkTabSwitch.Size = new System.Drawing.Size(290, 17);
			this.chkTabSwitch.TabIndex = 6;
			this.chkTabSwitch.Text = "When I open a link in a new tab, switch to it immediately";
			this.chkTabSwitch.UseVisualStyleBackColor = true;
			this.chkTabSwitch.CheckedChanged += new System.EventHandler(this.OnTabSwitch);
			// 
			// rbSaveAsk
			// 
			this.rbSaveAsk.AutoSize = true;
			this.rbSaveAsk.Location = new System.Drawing.Point(33, 62);
			this.rbSaveAsk.Name = "rbSaveAsk";
			this.rbSaveAsk.Size = new System.Drawing.Size(186, 17);
			this.rbSaveAsk.TabIndex = 1;
			this.rbSaveAsk.Text = "Always ask me where to save files";
			this.rbSaveAsk.UseVisualStyleBackColor = true;
			this.rbSaveAsk.CheckedChanged += new System.EventHandler(this.OnSaveAsk);
			// 
			// rbSaveTo
			// 
			this.rbSaveTo.AutoSize = true;
			this.rbSaveTo.Checked = true;
			this.rbSaveTo.Location = new System.Drawing.Point(33, 34);
			this.rbSaveTo.Name = "rbSaveTo";
			this.rbSaveTo.Size = new System.Drawing.Size(83, 17);
			this.rbSaveTo.TabIndex = 0;
			this.rbSaveTo.TabStop = true;
			this.rbSaveTo.Text = "Save files to";
			this.rbSaveTo.UseVisualStyleBackColor = true;
			this.rbSaveTo.CheckedChanged += new System.EventHandler(this.OnSaveTo);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(156, 305);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(23, 13);
			this.label5.TabIndex = 14;
			this.label5.Text = "MB";
			// 
			// txtCacheSize
			// 
			this.txtCacheSize.AutoSize = true;
			this.txtCacheSize.Location = new System.Drawing.Point(294, 305);
			this.txtCacheSize.Name = "txtCacheSize";
			this.txtCacheSize.Size = new System.Drawing.Size(29, 13);
			this.txtCacheSize.TabIndex = 17;
			this.txtCacheSize.Text = "0MB";
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Location = new System.Drawing.Point(170, 431);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(122, 13);
			this.label23.TabIndex = 44;
			this.label23.Text = "(requires browser restart)";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(30, 40);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(97, 13);
			this.label8.TabIndex = 24;
			this.label8.Text = "Preferred Location:";
			// 
			// cbLocation
			// 
			this.cbLocation.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLocation.FormattingEnabled = true;
			this.cbLocation.Items.AddRange(new object[] {
				"Random",
				"Canada",
				"Germany",
				"Denmark",
				"France",
				"Netherlands",
				"Singapour",
				"Sweden",
				"United Kingdom",
				"United States",
				"Disable"});
			this.cbLocation.Location = new System.Drawing.Point(131, 37);
			this.cbLocation.Name = "cbLocation";
			this.cbLocation.Size = new System.Drawing.Size(140, 21);
			this.cbLocation.TabIndex = 23;
			this.cbLocation.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnLocationDrawItem);
			this.cbLocation.SelectedIndexChanged += new System.EventHandler(this.OnLocationSelectedIndexChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label7.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label7.Location = new System.Drawing.Point(15, 9);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(141, 15);
			this.label7.TabIndex = 22;
			this.label7.Text = "VPN (Mock Location)";
			// 
			// btnImgs
			// 
			this.btnImgs.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.btnImgs.ImageSize = new System.Drawing.Size(16, 16);
			this.btnImgs.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// fileSystemWatcher1
			// 
			this.fileSystemWatcher1.EnableRaisingEvents = true;
			this.fileSystemWatcher1.SynchronizingObject = this;
			this.fileSystemWatcher1.Changed += new System.IO.FileSystemEventHandler(this.OnWatcher);
			this.fileSystemWatcher1.Created += new System.IO.FileSystemEventHandler(this.OnWatcher);
			this.fileSystemWatcher1.Deleted += new System.IO.FileSystemEventHandler(this.OnWatcher);
			this.fileSystemWatcher1.Renamed += new System.IO.RenamedEventHandler(this.OnWatcher);
			// 
			// lvNav
			// 
			this.lvNav.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvNav.Dock = System.Windows.Forms.DockStyle.Left;
			this.lvNav.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lvNav.FullRowSelect = true;
			this.lvNav.Location = new System.Drawing.Point(0, 0);
			this.lvNav.Name = "lvNav";
			this.lvNav.OwnerDraw = true;
			this.lvNav.Scrollable = false;
			this.lvNav.Size = new System.Drawing.Size(130, 489);
			this.lvNav.TabIndex = 6;
			this.lvNav.UseCompatibleStateImageBehavior = false;
			this.lvNav.View = System.Windows.Forms.View.List;
			this.lvNav.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.OnNavDrawItem);
			this.lvNav.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.OnNavDrawSubItem);
			this.lvNav.SelectedIndexChanged += new System.EventHandler(this.OnNavSelectedIndexChanged);
			// 
			// iList
			// 
			this.iList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.iList.ImageSize = new System.Drawing.Size(16, 16);
			this.iList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlPrivacy
			// 
			this.pnlPrivacy.Controls.Add(this.chkSecJsWin);
			this.pnlPrivacy.Controls.Add(this.chkSecWGL);
			this.pnlPrivacy.Controls.Add(this.chkSecJs);
			this.pnlPrivacy.Controls.Add(this.chkSecPlugins);
			this.pnlPrivacy.Controls.Add(this.label9);
			this.pnlPrivacy.Controls.Add(this.chkPop);
			this.pnlPrivacy.Controls.Add(this.label12);
			this.pnlPrivacy.Controls.Add(this.nudNavCount);
			this.pnlPrivacy.Controls.Add(this.chkNavHistory);
			this.pnlPrivacy.Controls.Add(this.label10);
			this.pnlPrivacy.Controls.Add(this.cbLocation);
			this.pnlPrivacy.Controls.Add(this.label7);
			this.pnlPrivacy.Controls.Add(this.label8);
			this.pnlPrivacy.Controls.Add(this.label11);
			this.pnlPrivacy.Controls.Add(this.label13);
			this.pnlPrivacy.Location = new System.Drawing.Point(130, 99);
			this.pnlPrivacy.Name = "pnlPrivacy";
			this.pnlPrivacy.Size = new System.Drawing.Size(517, 133);
			this.pnlPrivacy.TabIndex = 7;
			// 
			// chkSecJsWin
			// 
			this.chkSecJsWin.AutoSize = true;
			this.chkSecJsWin.Location = new System.Drawing.Point(54, 308);
			this.chkSecJsWin.Name = "chkSecJsWin";
			this.chkSecJsWin.Size = new System.Drawing.Size(330, 17);
			this.chkSecJsWin.TabIndex = 41;
			this.chkSecJsWin.Text = "Enable Javascript Window Open/Close (requires browser restart)\r\n";
			this.chkSecJsWin.UseVisualStyleBackColor = true;
			this.chkSecJsWin.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// chkSecWGL
			// 
			this.chkSecWGL.AutoSize = true;
			this.chkSecWGL.Location = new System.Drawing.Point(33, 331);
			this.chkSecWGL.Name = "chkSecWGL";
			this.chkSecWGL.Size = new System.Drawing.Size(217, 17);
			this.chkSecWGL.TabIndex = 37;
			this.chkSecWGL.Text = "Enable WebGL (requires browser restart)";
			this.chkSecWGL.UseVisualStyleBackColor = true;
			this.chkSecWGL.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// chkSecJs
			// 
			this.chkSecJs.AutoSize = true;
			this.chkSecJs.Location = new System.Drawing.Point(33, 285);
			this.chkSecJs.Name = "chkSecJs";
			this.chkSecJs.Size = new System.Drawing.Size(228, 17);
			this.chkSecJs.TabIndex = 36;
			this.chkSecJs.Text = "Enable Javascript (requires browser restart)";
			this.chkSecJs.UseVisualStyleBackColor = true;
			this.chkSecJs.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// chkSecPlugins
			// 
			this.chkSecPlugins.AutoSize = true;
			this.chkSecPlugins.Location = new System.Drawing.Point(33, 262);
			this.chkSecPlugins.Name = "chkSecPlugins";
			this.chkSecPlugins.Size = new System.Drawing.Size(214, 17);
			this.chkSecPlugins.TabIndex = 35;
			this.chkSecPlugins.Text = "Enable Plugins (requires browser restart)";
			this.chkSecPlugins.UseVisualStyleBackColor = true;
			this.chkSecPlugins.CheckedChanged += new System.EventHandler(this.OnSecurityCheckedChanged);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label9.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label9.Location = new System.Drawing.Point(15, 211);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(58, 15);
			this.label9.TabIndex = 34;
			this.label9.Text = "Security";
			// 
			// chkPop
			// 
			this.chkPop.AutoSize = true;
			this.chkPop.Location = new System.Drawing.Point(33, 239);
			this.chkPop.Name = "chkPop";
			this.chkPop.Size = new System.Drawing.Size(130, 17);
			this.chkPop.TabIndex = 33;
			this.chkPop.Text = "Enable popup blocker";
			this.chkPop.UseVisualStyleBackColor = true;
			this.chkPop.CheckedChanged += new System.EventHandler(this.OnUsePopup);
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(30, 178);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(78, 13);
			this.label12.TabIndex = 31;
			this.label12.Text = "Display the last";
			// 
			// nudNavCount
			// 
			this.nudNavCount.Location = new System.Drawing.Point(110, 176);
			this.nudNavCount.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
			this.nudNavCount.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.nudNavCount.Name = "nudNavCount";
			this.nudNavCount.Size = new System.Drawing.Size(42, 20);
			this.nudNavCount.TabIndex = 30;
			this.nudNavCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.nudNavCount.Value = new decimal(new int[] { 10, 0, 0, 0 });
			this.nudNavCount.ValueChanged += new System.EventHandler(this.OnHistoryCountChange);
			// 
			// chkNavHistory
			// 
			this.chkNavHistory.AutoSize = true;
			this.chkNavHistory.Location = new System.Drawing.Point(33, 107);
			this.chkNavHistory.Name = "chkNavHistory";
			this.chkNavHistory.Size = new System.Drawing.Size(136, 17);
			this.chkNavHistory.TabIndex = 28;
			this.chkNavHistory.Text = "Keep navigation history";
			this.chkNavHistory.UseVisualStyleBackColor = true;
			this.chkNavHistory.CheckedChanged += new System.EventHandler(this.OnUseHistory);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label10.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.label10.Location = new System.Drawing.Point(15, 78);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(123, 15);
			this.label10.TabIndex = 27;
			this.label10.Text = "Navigation History";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(51, 126);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(291, 26);
			this.label11.TabIndex = 29;
			this.label11.Text = "Naviagtion history is any address typed into the address box.\r\nPages visted via clicked links are not kept.";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(155, 178);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(192, 13);
			this.label13.TabIndex = 32;
			this.label13.Text = "address from history in the address box.";
			// 
			// pnlInfo
			// 
			this.pnlInfo.Controls.Add(this.pnlInfoSub);
			this.pnlInfo.Controls.Add(this.label19);
			this.pnlInfo.Controls.Add(this.txtNet);
			this.pnlInfo.Controls.Add(this.lPlugins);
			this.pnlInfo.Controls.Add(this.label18);
			this.pnlInfo.Controls.Add(this.label17);
			this.pnlInfo.Controls.Add(this.label15);
			this.pnlInfo.Controls.Add(this.txtCfx);
			this.pnlInfo.Controls.Add(this.txtCef);
			this.pnlInfo.Controls.Add(this.pnlAbout);
			this.pnlInfo.Location = new System.Drawing.Point(667, 9);
			this.pnlInfo.Name = "pnlInfo";
			this.pnlInfo.Padding = new System.Windows.Forms.Padding(2);
			this.pnlInfo.Size = new System.Drawing.Size(517, 443);
			this.pnlInfo.TabIndex = 8;
			// 
			// pnlInfoSub
			// 
			this.pnlInfoSub.Controls.Add(this.label20);
			this.pnlInfoSub.Controls.Add(this.label21);
			this.pnlInfoSub.Controls.Add(this.linkLabel3);
			this.pnlInfoSub.Location = new System.Drawing.Point(18, 276);
			this.pnlInfoSub.Name = "pnlInfoSub";
			this.pnlInfoSub.Size = new System.Drawing.Size(480, 136);
			this.pnlInfoSub.TabIndex = 22;
			// 
			// label20
			// 
			this.label20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(-3, 4);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(70, 13);
			this.label20.TabIndex = 19;
			this.label20.Text = "Flash Player: ";
			// 
			// label21
			// 
			this.label21.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(20, 22);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(275, 26);
			this.label21.TabIndex = 21;
			this.label21.Text = "Select NPAPI for Firefox\r\nExample:  'Windows 10/8' and FP 23 For Firefox - NPAPI";
			// 
			// linkLabel3
			// 
			this.linkLabel3.ActiveLinkColor = System.Drawing.Color.White;
			this.linkLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
			this.linkLabel3.AutoSize = true;
			this.linkLabel3.LinkColor = System.Drawing.SystemColors.MenuHighlight;
			this.linkLabel3.Location = new System.Drawing.Point(68, 4);
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.Size = new System.Drawing.Size(237, 13);
			this.linkLabel3.TabIndex = 20;
			this.linkLabel3.TabStop = true;
			this.linkLabel3.Text = "http://get.adobe.com/flashplayer/otherversions/";
			this.linkLabel3.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
			this.linkLabel3.MouseEnter += new System.EventHandler(this.OnLinkEnter);
			this.linkLabel3.MouseLeave += new System.EventHandler(this.OnLinkLeave);
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Location = new System.Drawing.Point(15, 92);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(70, 13);
			this.label19.TabIndex = 18;
			this.label19.Text = "Microsoft.Net";
			// 
			// txtNet
			// 
			this.txtNet.AutoSize = true;
			this.txtNet.Location = new System.Drawing.Point(180, 92);
			this.txtNet.Name = "txtNet";
			this.txtNet.Size = new System.Drawing.Size(46, 13);
			this.txtNet.TabIndex = 17;
			this.txtNet.Text = "v0.0.0.0";
			// 
			// lPlugins
			// 
			this.lPlugins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lPlugins.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lPlugins.FormattingEnabled = true;
			this.lPlugins.Location = new System.Drawing.Point(18, 174);
			this.lPlugins.Name = "lPlugins";
			this.lPlugins.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.lPlugins.Size = new System.Drawing.Size(481, 93);
			this.lPlugins.TabIndex = 16;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(15, 158);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(83, 13);
			this.label18.TabIndex = 15;
			this.label18.Text = "Loaded Plugins:";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(15, 136);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(53, 13);
			this.label17.TabIndex = 14;
			this.label17.Text = "Chromium";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(15, 114);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(162, 13);
			this.label15.TabIndex = 13;
			this.label15.Text = "Chromium Embedded Framework";
			// 
			// txtCfx
			// 
			this.txtCfx.AutoSize = true;
			this.txtCfx.Location = new System.Drawing.Point(180, 138);
			this.txtCfx.Name = "txtCfx";
			this.txtCfx.Size = new System.Drawing.Size(46, 13);
			this.txtCfx.TabIndex = 12;
			this.txtCfx.Text = "v0.0.0.0";
			// 
			// txtCef
			// 
			this.txtCef.AutoSize = true;
			this.txtCef.Location = new System.Drawing.Point(180, 114);
			this.txtCef.Name = "txtCef";
			this.txtCef.Size = new System.Drawing.Size(46, 13);
			this.txtCef.TabIndex = 11;
			this.txtCef.Text = "v0.0.0.0";
			// 
			// pnlAbout
			// 
			this.pnlAbout.Controls.Add(this.linkLabel2);
			this.pnlAbout.Controls.Add(this.pictureBox1);
			this.pnlAbout.Controls.Add(this.txtVer);
			this.pnlAbout.Controls.Add(this.linkLabel1);
			this.pnlAbout.Controls.Add(this.label16);
			this.pnlAbout.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlAbout.Location = new System.Drawing.Point(2, 2);
			this.pnlAbout.Name = "pnlAbout";
			this.pnlAbout.Size = new System.Drawing.Size(513, 77);
			this.pnlAbout.TabIndex = 8;
			// 
			// linkLabel2
			// 
			this.linkLabel2.ActiveLinkColor = System.Drawing.Color.White;
			this.linkLabel2.AutoSize = true;
			this.linkLabel2.LinkColor = System.Drawing.SystemColors.MenuHighlight;
			this.linkLabel2.Location = new System.Drawing.Point(94, 61);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(109, 13);
			this.linkLabel2.TabIndex = 8;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "https://community.example";
			this.linkLabel2.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
			this.linkLabel2.MouseEnter += new System.EventHandler(this.OnLinkEnter);
			this.linkLabel2.MouseLeave += new System.EventHandler(this.OnLinkLeave);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = global::weldaTix.Properties.Resources.Image4;
			this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.pictureBox1.Location = new System.Drawing.Point(4, 4);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(83, 70);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// txtVer
			// 
			this.txtVer.AutoSize = true;
			this.txtVer.Location = new System.Drawing.Point(181, 27);
			this.txtVer.Name = "txtVer";
			this.txtVer.Size = new System.Drawing.Size(46, 13);
			this.txtVer.TabIndex = 6;
			this.txtVer.Text = "v0.0.0.0";
			// 
			// linkLabel1
			// 
			this.linkLabel1.ActiveLinkColor = System.Drawing.Color.White;
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.LinkColor = System.Drawing.SystemColors.MenuHighlight;
			this.linkLabel1.Location = new System.Drawing.Point(94, 44);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(117, 13);
			this.linkLabel1.TabIndex = 7;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "https://homepage.example";
			this.linkLabel1.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
			this.linkLabel1.MouseEnter += new System.EventHandler(this.OnLinkEnter);
			this.linkLabel1.MouseLeave += new System.EventHandler(this.OnLinkLeave);
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label16.Location = new System.Drawing.Point(93, 4);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(109, 23);
			this.label16.TabIndex = 5;
			this.label16.Text = "weldaTix";
			// 
			// menuStrip1
			// 
			this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.optionsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(85, 24);
			this.menuStrip1.TabIndex = 9;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.restoreThisTabToDefaultToolStripMenuItem,
				this.restoreAllToDefaultToolStripMenuItem});
			this.optionsToolStripMenuItem.Image = global::weldaTix.Properties.Resources.gtk_preferences;
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(77, 20);
			this.optionsToolStripMenuItem.Text = "Options";
			// 
			// restoreThisTabToDefaultToolStripMenuItem
			// 
			this.restoreThisTabToDefaultToolStripMenuItem.Name = "restoreThisTabToDefaultToolStripMenuItem";
			this.restoreThisTabToDefaultToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
			this.restoreThisTabToDefaultToolStripMenuItem.Text = "Restore This Tab to Default";
			this.restoreThisTabToDefaultToolStripMenuItem.Click += new System.EventHandler(this.restoreThisTabToDefaultToolStripMenuItem_Click);
			// 
			// restoreAllToDefaultToolStripMenuItem
			// 
			this.restoreAllToDefaultToolStripMenuItem.Name = "restoreAllToDefaultToolStripMenuItem";
			this.restoreAllToDefaultToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
			this.restoreAllToDefaultToolStripMenuItem.Text = "Restore All to Default";
			this.restoreAllToDefaultToolStripMenuItem.Click += new System.EventHandler(this.restoreAllToDefaultToolStripMenuItem_Click);
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.label24.Location = new System.Drawing.Point(30, 449);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(353, 13);
			this.label24.TabIndex = 45;
			this.label24.Text = "This will disable zoom functions, it can also lead to website scaling issues.";
			// 
			// OptionsForm
			// 
			this.AllowEndUserDocking = false;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1236, 489);
			this.Controls.Add(this.pnlInfo);
			this.Controls.Add(this.pnlPrivacy);
			this.Controls.Add(this.pnlGeneral);
			this.Controls.Add(this.lvNav);
			this.Controls.Add(this.menuStrip1);
			this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.pnlGeneral.ResumeLayout(false);
			this.pnlGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudFont)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudCache)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
			this.pnlPrivacy.ResumeLayout(false);
			this.pnlPrivacy.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNavCount)).EndInit();
			this.pnlInfo.ResumeLayout(false);
			this.pnlInfo.PerformLayout();
			this.pnlInfoSub.ResumeLayout(false);
			this.pnlInfoSub.PerformLayout();
			this.pnlAbout.ResumeLayout(false);
			this.pnlAbout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TextBox txtSavePath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkTabSwitch;
		private System.Windows.Forms.RadioButton rbSaveAsk;
		private System.Windows.Forms.RadioButton rbSaveTo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chkOpenTor;
		private System.Windows.Forms.ImageList btnImgs;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnClearCache;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown nudCache;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label txtCacheSize;
		private System.IO.FileSystemWatcher fileSystemWatcher1;
		private System.Windows.Forms.CheckBox chkCacheOnClose;
		private System.Windows.Forms.CheckBox chkKeepCookies;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox cbLocation;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ImageList iList;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.NumericUpDown nudNavCount;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Label txtVer;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel pnlAbout;
		internal System.Windows.Forms.ListView lvNav;
		internal System.Windows.Forms.Panel pnlGeneral;
		internal System.Windows.Forms.Panel pnlPrivacy;
		internal System.Windows.Forms.Panel pnlInfo;
		internal System.Windows.Forms.CheckBox chkNavHistory;
		private System.Windows.Forms.CheckBox chkPopups;
		private System.Windows.Forms.CheckBox chkPop;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox chkSecJs;
		private System.Windows.Forms.CheckBox chkSecPlugins;
		private System.Windows.Forms.CheckBox chkSecDB;
		private System.Windows.Forms.CheckBox chkSecLS;
		private System.Windows.Forms.CheckBox chkSecWGL;
		private System.Windows.Forms.CheckBox chkSecCache;
		private System.Windows.Forms.CheckBox chkSecJsWin;
		private System.Windows.Forms.Label txtCef;
		private System.Windows.Forms.Label txtCfx;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label txtNet;
		internal System.Windows.Forms.ListBox lPlugins;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.Panel pnlInfoSub;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem restoreThisTabToDefaultToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem restoreAllToDefaultToolStripMenuItem;
		private System.Windows.Forms.NumericUpDown nudFont;
		private System.Windows.Forms.CheckBox chkFont;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label24;
	}
}
