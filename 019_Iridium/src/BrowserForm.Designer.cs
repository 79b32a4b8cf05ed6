namespace Iridium
{
    partial class BrowserForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserForm));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.materialTabSelector1 = new MaterialSkin.Controls.MaterialTabSelector();
            this.tabs = new MaterialSkin.Controls.MaterialTabControl();
            this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
            this.menuTabs = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.LogTextBox = new System.Windows.Forms.TextBox();
            this.txtEdit = new System.Windows.Forms.TextBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.Media = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.Status = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.URL = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.btnDownloadAudio = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCancelDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.copyURLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditUrlMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripClear = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.topBar = new System.Windows.Forms.ToolStrip();
            this.BackButton = new System.Windows.Forms.ToolStripButton();
            this.FwdButton = new System.Windows.Forms.ToolStripButton();
            this.UrlTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.stopbtn = new System.Windows.Forms.ToolStripButton();
            this.LoadUrlButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddToFavs = new System.Windows.Forms.ToolStripButton();
            this.btnFavs = new System.Windows.Forms.ToolStripButton();
            this.LoadGoogleButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.imageListDownloadItems = new System.Windows.Forms.ImageList(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnAddTab = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this.btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.btnFindInPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDownloads = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.ShowDevToolsButton = new System.Windows.Forms.ToolStripButton();
            this.printButton = new System.Windows.Forms.ToolStripButton();
            this.btnAbout = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.menuTabs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.topBar.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.materialTabSelector1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(1084, 556);
            this.toolStripContainer1.Location = new System.Drawing.Point(4, 23);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(1084, 587);
            this.toolStripContainer1.TabIndex = 5;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.topBar);
            // 
            // materialTabSelector1
            // 
            this.materialTabSelector1.BaseTabControl = this.tabs;
            this.materialTabSelector1.ContextMenuStrip = this.menuTabs;
            this.materialTabSelector1.Depth = 0;
            this.materialTabSelector1.Dock = System.Windows.Forms.DockStyle.Top;
            this.materialTabSelector1.Location = new System.Drawing.Point(0, 0);
            this.materialTabSelector1.MouseState = MaterialSkin.MouseState.HOVER;
            this.materialTabSelector1.Name = "materialTabSelector1";
            this.materialTabSelector1.Size = new System.Drawing.Size(1084, 24);
            this.materialTabSelector1.TabIndex = 8;
            this.materialTabSelector1.Text = "materialTabSelector1";
            this.materialTabSelector1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.materialTabSelector1_MouseUp);
            // 
            // tabs
            // 
            this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabs.Depth = 0;
            this.tabs.ImageList = this.imageListTabs;
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.MouseState = MaterialSkin.MouseState.HOVER;
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(837, 532);
            this.tabs.TabIndex = 4;
            this.tabs.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabs_DrawItem);
            this.tabs.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabs_Selected);
            this.tabs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabs_MouseDown);
            // 
            // imageListTabs
            // 
            this.imageListTabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTabs.ImageStream")));
            this.imageListTabs.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTabs.Images.SetKeyName(0, "loading.png");
            // 
            // menuTabs
            // 
            this.menuTabs.BackgroundImage = global::Iridium.Properties.Resources.white;
            this.menuTabs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem});
            this.menuTabs.Name = "menuTabs";
            this.menuTabs.Size = new System.Drawing.Size(150, 26);
            this.menuTabs.Opening += new System.ComponentModel.CancelEventHandler(this.menuTabs_Opening);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F4)));
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.txtEdit);
            this.splitContainer1.Panel2.Controls.Add(this.listView1);
            this.splitContainer1.Size = new System.Drawing.Size(1084, 532);
            this.splitContainer1.SplitterDistance = 837;
            this.splitContainer1.TabIndex = 2;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.tabs);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.LogTextBox);
            this.splitContainer2.Panel2Collapsed = true;
            this.splitContainer2.Panel2MinSize = 0;
            this.splitContainer2.Size = new System.Drawing.Size(837, 532);
            this.splitContainer2.SplitterDistance = 407;
            this.splitContainer2.SplitterWidth = 1;
            this.splitContainer2.TabIndex = 5;
            // 
            // LogTextBox
            // 
            this.LogTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LogTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LogTextBox.Location = new System.Drawing.Point(0, 0);
            this.LogTextBox.Multiline = true;
            this.LogTextBox.Name = "LogTextBox";
            this.LogTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LogTextBox.Size = new System.Drawing.Size(150, 46);
            this.LogTextBox.TabIndex = 0;
            this.LogTextBox.Visible = false;
            // 
            // txtEdit
            // 
            this.txtEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEdit.Location = new System.Drawing.Point(126, 321);
            this.txtEdit.Name = "txtEdit";
            this.txtEdit.Size = new System.Drawing.Size(100, 20);
            this.txtEdit.TabIndex = 1;
            this.txtEdit.Visible = false;
            this.txtEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtEdit_KeyDown);
            this.txtEdit.Leave += new System.EventHandler(this.txtEdit_Leave);
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Media,
            this.Status,
            this.URL});
            this.listView1.ContextMenuStrip = this.contextMenuStrip1;
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.HideSelection = false;
            this.listView1.LargeImageList = this.imageList1;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new System.Drawing.Size(243, 532);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listView1_DrawItem);
            this.listView1.Click += new System.EventHandler(this.listView1_Click);
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            // 
            // Media
            // 
            this.Media.Text = "Media";
            this.Media.Width = 200;
            // 
            // Status
            // 
            this.Status.Text = "Status";
            // 
            // URL
            // 
            this.URL.Text = "Url";
            this.URL.Width = 733;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.contextMenuStrip1.BackgroundImage = global::Iridium.Properties.Resources.white;
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPreview,
            this.toolStripDownload,
            this.btnDownloadAudio,
            this.toolStripSeparator3,
            this.btnCancelDownload,
            this.toolStripSeparator9,
            this.copyURLToolStripMenuItem,
            this.EditUrlMenuItem,
            this.toolStripSeparator2,
            this.deleteSelectedToolStripMenuItem,
            this.clearToolStripClear});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStrip1.Size = new System.Drawing.Size(164, 198);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // toolStripPreview
            // 
            this.toolStripPreview.Image = global::Iridium.Properties.Resources.eye_icon_16;
            this.toolStripPreview.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripPreview.Name = "toolStripPreview";
            this.toolStripPreview.Size = new System.Drawing.Size(163, 22);
            this.toolStripPreview.Text = "Preview";
            this.toolStripPreview.Click += new System.EventHandler(this.toolStripPreview_Click);
            // 
            // toolStripDownload
            // 
            this.toolStripDownload.Image = global::Iridium.Properties.Resources.download_icon_16;
            this.toolStripDownload.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDownload.Name = "toolStripDownload";
            this.toolStripDownload.Size = new System.Drawing.Size(163, 22);
            this.toolStripDownload.Text = "Download";
            this.toolStripDownload.Click += new System.EventHandler(this.toolStripDownload_Click);
            // 
            // btnDownloadAudio
            // 
            this.btnDownloadAudio.Image = global::Iridium.Properties.Resources.download_icon_16;
            this.btnDownloadAudio.Name = "btnDownloadAudio";
            this.btnDownloadAudio.Size = new System.Drawing.Size(163, 22);
            this.btnDownloadAudio.Text = "Download Audio";
            this.btnDownloadAudio.Click += new System.EventHandler(this.btnDownloadAudio_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(160, 6);
            // 
            // btnCancelDownload
            // 
            this.btnCancelDownload.Image = global::Iridium.Properties.Resources.doc_delete_icon_16;
            this.btnCancelDownload.Name = "btnCancelDownload";
            this.btnCancelDownload.Size = new System.Drawing.Size(163, 22);
            this.btnCancelDownload.Text = "Abort Download";
            this.btnCancelDownload.Click += new System.EventHandler(this.btnCancelDownload_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(160, 6);
            // 
            // copyURLToolStripMenuItem
            // 
            this.copyURLToolStripMenuItem.Image = global::Iridium.Properties.Resources.clipboard_copy_icon_16;
            this.copyURLToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.copyURLToolStripMenuItem.Name = "copyURLToolStripMenuItem";
            this.copyURLToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.copyURLToolStripMenuItem.Text = "Copy URL";
            this.copyURLToolStripMenuItem.Click += new System.EventHandler(this.copyURLToolStripMenuItem_Click);
            // 
            // EditUrlMenuItem
            // 
            this.EditUrlMenuItem.Image = global::Iridium.Properties.Resources.doc_edit_icon_16;
            this.EditUrlMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EditUrlMenuItem.Name = "EditUrlMenuItem";
            this.EditUrlMenuItem.Size = new System.Drawing.Size(163, 22);
            this.EditUrlMenuItem.Text = "Edit URL";
            this.EditUrlMenuItem.Click += new System.EventHandler(this.EditUrlMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(160, 6);
            // 
            // deleteSelectedToolStripMenuItem
            // 
            this.deleteSelectedToolStripMenuItem.Image = global::Iridium.Properties.Resources.round_delete_icon_16;
            this.deleteSelectedToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.deleteSelectedToolStripMenuItem.Name = "deleteSelectedToolStripMenuItem";
            this.deleteSelectedToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.deleteSelectedToolStripMenuItem.Text = "Delete Selected";
            this.deleteSelectedToolStripMenuItem.Click += new System.EventHandler(this.deleteSelectedToolStripMenuItem_Click);
            // 
            // clearToolStripClear
            // 
            this.clearToolStripClear.Image = global::Iridium.Properties.Resources.round_delete_icon_16;
            this.clearToolStripClear.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.clearToolStripClear.Name = "clearToolStripClear";
            this.clearToolStripClear.Size = new System.Drawing.Size(163, 22);
            this.clearToolStripClear.Text = "Delete All";
            this.clearToolStripClear.Click += new System.EventHandler(this.clearToolStripClear_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "audio");
            this.imageList1.Images.SetKeyName(1, "mp4");
            this.imageList1.Images.SetKeyName(2, "youtube");
            // 
            // topBar
            // 
            this.topBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.topBar.Dock = System.Windows.Forms.DockStyle.None;
            this.topBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.topBar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.topBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BackButton,
            this.FwdButton,
            this.UrlTextBox,
            this.stopbtn,
            this.LoadUrlButton,
            this.toolStripSeparator1,
            this.btnAddToFavs,
            this.btnFavs,
            this.LoadGoogleButton,
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator10});
            this.topBar.Location = new System.Drawing.Point(3, 0);
            this.topBar.Name = "topBar";
            this.topBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.topBar.Size = new System.Drawing.Size(768, 31);
            this.topBar.TabIndex = 1;
            this.topBar.Text = "toolStrip1";
            // 
            // BackButton
            // 
            this.BackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BackButton.Image = global::Iridium.Properties.Resources.br_prev_icon_16;
            this.BackButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BackButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BackButton.Name = "BackButton";
            this.BackButton.Size = new System.Drawing.Size(23, 28);
            this.BackButton.Text = "Back";
            this.BackButton.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
            // 
            // FwdButton
            // 
            this.FwdButton.AutoSize = false;
            this.FwdButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.FwdButton.Image = global::Iridium.Properties.Resources.br_next_icon_16;
            this.FwdButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.FwdButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.FwdButton.Name = "FwdButton";
            this.FwdButton.Size = new System.Drawing.Size(28, 28);
            this.FwdButton.Text = "Forward";
            this.FwdButton.Click += new System.EventHandler(this.FwdButton_Click);
            // 
            // UrlTextBox
            // 
            this.UrlTextBox.Name = "UrlTextBox";
            this.UrlTextBox.Size = new System.Drawing.Size(400, 31);
            this.UrlTextBox.TextBox.MinimumSize = new System.Drawing.Size(400, 0); // Mono sizes a ToolStripTextBox by its TextBox
            this.UrlTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UrlTextBox_KeyDown_1);
            // 
            // stopbtn
            // 
            this.stopbtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.stopbtn.Image = global::Iridium.Properties.Resources.delete_icon_16;
            this.stopbtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.stopbtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.stopbtn.Name = "stopbtn";
            this.stopbtn.Size = new System.Drawing.Size(23, 28);
            this.stopbtn.Text = "Stop";
            this.stopbtn.Click += new System.EventHandler(this.stopbtn_Click);
            // 
            // LoadUrlButton
            // 
            this.LoadUrlButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LoadUrlButton.Image = global::Iridium.Properties.Resources.refresh_icon_16;
            this.LoadUrlButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.LoadUrlButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LoadUrlButton.Name = "LoadUrlButton";
            this.LoadUrlButton.Size = new System.Drawing.Size(23, 28);
            this.LoadUrlButton.Text = "Refresh";
            this.LoadUrlButton.Click += new System.EventHandler(this.LoadUrlButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // btnAddToFavs
            // 
            this.btnAddToFavs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddToFavs.Image = global::Iridium.Properties.Resources.star_fav_empty_icon_16;
            this.btnAddToFavs.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnAddToFavs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddToFavs.Name = "btnAddToFavs";
            this.btnAddToFavs.Size = new System.Drawing.Size(23, 28);
            this.btnAddToFavs.Text = "Add to Favs";
            this.btnAddToFavs.Click += new System.EventHandler(this.btnAddToFavs_Click);
            // 
            // btnFavs
            // 
            this.btnFavs.Image = global::Iridium.Properties.Resources.globe_2_icon_16;
            this.btnFavs.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnFavs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFavs.Name = "btnFavs";
            this.btnFavs.Size = new System.Drawing.Size(50, 28);
            this.btnFavs.Text = "Favs";
            this.btnFavs.Click += new System.EventHandler(this.btnFavs_Click);
            // 
            // LoadGoogleButton
            // 
            this.LoadGoogleButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.LoadGoogleButton.Image = ((System.Drawing.Image)(resources.GetObject("LoadGoogleButton.Image")));
            this.LoadGoogleButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LoadGoogleButton.Name = "LoadGoogleButton";
            this.LoadGoogleButton.Size = new System.Drawing.Size(49, 28);
            this.LoadGoogleButton.Text = "Google";
            this.LoadGoogleButton.Visible = false;
            this.LoadGoogleButton.Click += new System.EventHandler(this.LoadGoogleButton_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(55, 28);
            this.toolStripButton1.Text = "Youtube";
            this.toolStripButton1.Visible = false;
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(46, 28);
            this.toolStripButton2.Text = "Raptor";
            this.toolStripButton2.Visible = false;
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 31);
            // 
            // imageListDownloadItems
            // 
            this.imageListDownloadItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDownloadItems.ImageStream")));
            this.imageListDownloadItems.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListDownloadItems.Images.SetKeyName(0, "break.gif");
            this.imageListDownloadItems.Images.SetKeyName(1, "dailymotion.gif");
            this.imageListDownloadItems.Images.SetKeyName(2, "hulu.gif");
            this.imageListDownloadItems.Images.SetKeyName(3, "liveleak.gif");
            this.imageListDownloadItems.Images.SetKeyName(4, "metacafe.gif");
            this.imageListDownloadItems.Images.SetKeyName(5, "MSN_Blue_RGB1.gif");
            this.imageListDownloadItems.Images.SetKeyName(6, "netflix.gif");
            this.imageListDownloadItems.Images.SetKeyName(7, "tv.gif");
            this.imageListDownloadItems.Images.SetKeyName(8, "twitch.gif");
            this.imageListDownloadItems.Images.SetKeyName(9, "ustream.gif");
            this.imageListDownloadItems.Images.SetKeyName(10, "viewster.gif");
            this.imageListDownloadItems.Images.SetKeyName(11, "Vimeo");
            this.imageListDownloadItems.Images.SetKeyName(12, "vine.gif");
            this.imageListDownloadItems.Images.SetKeyName(13, "vube.gif");
            this.imageListDownloadItems.Images.SetKeyName(14, "yahooscreen.gif");
            this.imageListDownloadItems.Images.SetKeyName(15, "Youtube");
            this.imageListDownloadItems.Images.SetKeyName(16, "ted_logo.gif");
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 20;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddTab,
            this.toolStripSeparator6,
            this.btnZoomIn,
            this.btnZoomOut,
            this.toolStripSeparator5,
            this.btnFindInPage,
            this.toolStripSeparator7,
            this.btnDownloads,
            this.toolStripSeparator8,
            this.btnSettings,
            this.toolStripSeparator4,
            this.ShowDevToolsButton,
            this.printButton,
            this.btnAbout});
            this.toolStrip2.Location = new System.Drawing.Point(126, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(240, 25);
            this.toolStrip2.TabIndex = 6;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // btnAddTab
            // 
            this.btnAddTab.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddTab.Image = global::Iridium.Properties.Resources.doc_empty_icon_16;
            this.btnAddTab.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnAddTab.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddTab.Name = "btnAddTab";
            this.btnAddTab.Size = new System.Drawing.Size(23, 22);
            this.btnAddTab.Text = "New browser tab";
            this.btnAddTab.Click += new System.EventHandler(this.btnAddTab_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomIn.Image = global::Iridium.Properties.Resources.round_plus_icon_16;
            this.btnZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Size = new System.Drawing.Size(23, 22);
            this.btnZoomIn.Text = "Zoom in";
            this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomOut.Image = global::Iridium.Properties.Resources.round_minus_icon_16;
            this.btnZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(23, 22);
            this.btnZoomOut.Text = "Zoom out";
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // btnFindInPage
            // 
            this.btnFindInPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFindInPage.Image = global::Iridium.Properties.Resources.zoom_icon_16;
            this.btnFindInPage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnFindInPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFindInPage.Name = "btnFindInPage";
            this.btnFindInPage.Size = new System.Drawing.Size(23, 22);
            this.btnFindInPage.Text = "Find in page";
            this.btnFindInPage.Click += new System.EventHandler(this.btnFindInPage_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // btnDownloads
            // 
            this.btnDownloads.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDownloads.Image = global::Iridium.Properties.Resources.download_icon_16;
            this.btnDownloads.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnDownloads.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDownloads.Name = "btnDownloads";
            this.btnDownloads.Size = new System.Drawing.Size(23, 22);
            this.btnDownloads.Text = "Open Downloads folder";
            this.btnDownloads.Click += new System.EventHandler(this.btnDownloads_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // btnSettings
            // 
            this.btnSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSettings.Image = global::Iridium.Properties.Resources.cogs_icon_16;
            this.btnSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(23, 22);
            this.btnSettings.Text = "Settings";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // ShowDevToolsButton
            // 
            this.ShowDevToolsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ShowDevToolsButton.Image = global::Iridium.Properties.Resources.page_layout_icon_16;
            this.ShowDevToolsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ShowDevToolsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ShowDevToolsButton.Name = "ShowDevToolsButton";
            this.ShowDevToolsButton.Size = new System.Drawing.Size(23, 22);
            this.ShowDevToolsButton.Text = "Dev Tools";
            this.ShowDevToolsButton.Click += new System.EventHandler(this.ShowDevToolsButton_Click);
            // 
            // printButton
            // 
            this.printButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.printButton.Image = global::Iridium.Properties.Resources.print_icon_16;
            this.printButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.printButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printButton.Name = "printButton";
            this.printButton.Size = new System.Drawing.Size(23, 22);
            this.printButton.Text = "Print page";
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            // 
            // btnAbout
            // 
            this.btnAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAbout.Image = global::Iridium.Properties.Resources.info_icon_16;
            this.btnAbout.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(23, 22);
            this.btnAbout.Text = "About";
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // BrowserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1092, 617);
            this.Controls.Add(this.toolStripContainer1);
            this.Controls.Add(this.toolStrip2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "BrowserForm";
            this.Text = "WebRaptor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrowserForm_FormClosing);
            this.Load += new System.EventHandler(this.BrowserForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BrowserForm_KeyDown);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.menuTabs.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.topBar.ResumeLayout(false);
            this.topBar.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        static Chromium.WebBrowser.WebResource RaptorLogo = new Chromium.WebBrowser.WebResource(Properties.Resources.Raptor);

        static Chromium.WebBrowser.WebResource RaptorPolicy = new Chromium.WebBrowser.WebResource(Properties.Resources.privacypolicy);

        static Chromium.WebBrowser.WebResource ChromiumFXLicense = new Chromium.WebBrowser.WebResource(Properties.Resources.chromiumfx);

        static Chromium.WebBrowser.WebResource MaterialSkinLicense = new Chromium.WebBrowser.WebResource(Properties.Resources.materialskin);

        static Chromium.WebBrowser.WebResource RaptorHome = new Chromium.WebBrowser.WebResource(
                        "<h4 style='font-family: arial, verdana, sans-serif;'>WebRaptor ready.</h4>" +
                        "<img src='http://webraptor/raptor'>" +
                        "<h5 style='font-family: arial, verdana, sans-serif;'>" +
                        "&raquo; <a href='chrome://version/' target='_blank'>chrome://version</a> <br/>" +
                        "&raquo; Problems viewing Videos? Get <a href='https://www.codecguide.com/download_k-lite_codec_pack_basic.htm' target='_blank'>k-lite codec pack</a> (it's free)<br/>" +
                        "</h4>"
                        );

        static Chromium.WebBrowser.WebResource RaptorAbout = new Chromium.WebBrowser.WebResource(
                        "<h4 style='font-family: arial, verdana, sans-serif;'>About WebRaptor...</h4>" +
                        "<img src='http://webraptor/raptor' width='64'>" +
                        "<h5 style='font-family: arial, verdana, sans-serif;'>" +

                        "&raquo; WebRaptor Copyright (c) The WebRaptor Team<br/>" +
                        "&raquo; ChromiumFX Copyright (c) 2014-2017 Alex Sample : <a href='http://webraptor/chromiumfx' target='_blank'>LICENSE</a> <br/>" +
                        "&raquo; MaterialSkin component is licensed under the <a href='http://webraptor/materialskin' target='_blank'>MIT LICENSE</a> <br/>" +
                        "&raquo; <a href='chrome://version/' target='_blank'>chrome://version</a> <br/>" +
                        "&raquo; Problems viewing Videos? Get <a href='https://www.codecguide.com/download_k-lite_codec_pack_basic.htm' target='_blank'>k-lite codec pack</a> (it's free)<br/>" +
                        "&raquo; FFmpeg win64 static build by Kim Example. <br/>" +
                        "&raquo; Kim Example's FFmpeg Builds Home Page: <a href='http://ffmpeg.builds.example/builds/' target='_blank'>http://ffmpeg.builds.example/builds/</a> <br/>" +
                        "&raquo; The source code for this FFmpeg build can be found at: <a href='http://ffmpeg.builds.example/builds/source/'"+
                        "target='_blank'>http://ffmpeg.builds.example/builds/source/</a> <br/>" +
                        "&raquo; <a href='http://webraptor/privacy' target='_blank'>WebRaptor Privacy policy</a> <br/>" +
                        "</h4>" 

                        );

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TextBox LogTextBox;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ToolStrip topBar;
        private System.Windows.Forms.ToolStripButton BackButton;
        private System.Windows.Forms.ToolStripButton FwdButton;
        private System.Windows.Forms.ToolStripTextBox UrlTextBox;
        private System.Windows.Forms.ToolStripButton stopbtn;
        private System.Windows.Forms.ToolStripButton LoadUrlButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton LoadGoogleButton;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripPreview;
        private System.Windows.Forms.ToolStripMenuItem toolStripDownload;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripClear;
        private System.Windows.Forms.ToolStripMenuItem copyURLToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ColumnHeader Media;
        private System.Windows.Forms.ColumnHeader URL;
        private System.Windows.Forms.ColumnHeader Status;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private MaterialSkin.Controls.MaterialTabControl tabs;
        private System.Windows.Forms.ToolStripMenuItem EditUrlMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TextBox txtEdit;
        private System.Windows.Forms.ToolStripMenuItem deleteSelectedToolStripMenuItem;

        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ImageList imageListDownloadItems;
        private System.Windows.Forms.ImageList imageListTabs;
        private MaterialSkin.Controls.MaterialTabSelector materialTabSelector1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton btnZoomIn;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton btnFindInPage;
        private System.Windows.Forms.ToolStripButton btnAddTab;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton btnDownloads;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton btnSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton btnAbout;
        private System.Windows.Forms.ToolStripButton ShowDevToolsButton;
        private System.Windows.Forms.ToolStripButton printButton;
        private System.Windows.Forms.ToolStripMenuItem btnDownloadAudio;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton btnFavs;
        private System.Windows.Forms.ToolStripMenuItem btnCancelDownload;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripButton btnAddToFavs;

        private System.Windows.Forms.ContextMenuStrip menuTabs;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
    }
}
