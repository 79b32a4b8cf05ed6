using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace weldaTix {
    public class BookmarkForm : DockContent {
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem openInNewTabToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        internal ListView lvFavs;
        internal DorraRel.Controls.ListViewPlus lvFavs2;
        private bool m_IsExiting = false;
        private IContainer components = null;

        public BookmarkForm() {
            InitializeComponent();

            lvFavs.UseCompatibleStateImageBehavior = false;
            lvFavs.Dock = DockStyle.Fill;
            lvFavs2.Dock = DockStyle.Fill;
            lvFavs.Visible = Config.Theme.Equals("None");
            lvFavs2.Visible = !lvFavs.Visible;

            foreach (string key in Settings.LoadKeys("Bookmarks")) {
                lvFavs.Items.Add(key).SubItems.Add(Settings.StringValue("Bookmarks", key, ""));
                lvFavs2.IListView.Items.Add(key).SubItems.Add(Settings.StringValue("Bookmarks", key, ""));
            }

            FormClosing += (s, e) => { m_IsExiting = true; };
            Resize += (a, b) => {
                if (!m_IsExiting) {
                    lvFavs2.Invalidate(true);
                    DynTimer.RunTimedDelegate(this, () => lvFavs2.Invalidate(true), 50);
                }
            };

            int half = Width / 2 - 5;
            lvFavs2.AddHeader("ColoumHeader0", "Title", half);
            lvFavs2.AddHeader("ColoumHeader1", "Target URL", half);
        }

        public void UpdateTheme() {
            lvFavs.Visible = Config.Theme.Equals("None");
            lvFavs2.Visible = !lvFavs.Visible;

            if (!Config.Theme.Equals("None")) {
                try {
                    lvFavs.Columns[0].Width = lvFavs2.IListView.Columns[0].Width;
                    lvFavs.Columns[1].Width = lvFavs2.IListView.Columns[1].Width;
                } catch {}
            } else {
                try {
                    lvFavs2.IListView.Columns[0].Width = lvFavs.Columns[0].Width;
                    lvFavs2.IListView.Columns[1].Width = lvFavs.Columns[1].Width;
                } catch {}
            }
        }

        public void Reload() {
            lvFavs.Items.Clear(); lvFavs2.IListView.Items.Clear();
            foreach (string key in Settings.LoadKeys("Bookmarks")) {
                lvFavs.Items.Add(key).SubItems.Add(Settings.StringValue("Bookmarks", key, ""));
                lvFavs2.IListView.Items.Add(key).SubItems.Add(Settings.StringValue("Bookmarks", key, ""));
            }
        }

        protected override void OnDockStateChanged(EventArgs e) {
            base.OnDockStateChanged(e);
            lvFavs.Invalidate(true);

            if (IsHidden) Config.Bookmarks = false;
            else if (VisibleState != DockState.Unknown && VisibleState != DockState.Hidden) Config.Bookmarks = true;

            if (!m_IsExiting) Config.BookmarkDockStyle = (int) DockState;
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e) {
            ListView lv;
            if (Config.Theme.Equals("None")) {
                if (lvFavs.SelectedItems == null || lvFavs.SelectedItems.Count == 0) return;
                lv = lvFavs;
            } else {
                if (lvFavs2.IListView.SelectedItems == null || lvFavs2.IListView.SelectedItems.Count == 0) return;
                lv = lvFavs2.IListView;
            }

            foreach (ListViewItem item in lv.SelectedItems) {
                try { lvFavs.FindItemWithText(item.Text, false, 0, false).Remove(); } catch { }
                try { lvFavs2.IListView.FindItemWithText(item.Text, false, 0, false).Remove(); } catch { }
            }

            Settings.WipeSection("Bookmarks");
            foreach (ListViewItem item in lv.Items) Settings.WriteValue("Bookmarks", item.SubItems[0].Text, item.SubItems[1].Text);
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e) {
            ListView.SelectedListViewItemCollection selectedItems;
            if (Config.Theme.Equals("None")) {
                if (lvFavs.SelectedItems == null || lvFavs.SelectedItems.Count == 0) return;
                selectedItems = lvFavs.SelectedItems;
            } else {
                if (lvFavs2.IListView.SelectedItems == null || lvFavs2.IListView.SelectedItems.Count == 0) return;
                selectedItems = lvFavs2.IListView.SelectedItems;
            }

            try {
                if (Program.MainForm.FrontDocument != null && Program.MainForm.FrontDocument.DockHandler.Form.GetType() == typeof(BrowserForm))
                    ((BrowserForm) Program.MainForm.FrontDocument.DockHandler.Form).webBrowser.LoadUrl(selectedItems[0].SubItems[1].Text);
                else Program.MainForm.OpenBrowserTab(selectedItems[0].SubItems[1].Text);
            } catch { Program.MainForm.OpenBrowserTab(selectedItems[0].SubItems[1].Text); }
        }

        private void openInNewTabToolStripMenuItem_Click(object sender, EventArgs e) {
            if (Config.Theme.Equals("None")) {
                if (lvFavs.SelectedItems == null || lvFavs.SelectedItems.Count == 0) return;
                foreach (ListViewItem item in lvFavs.SelectedItems) Program.MainForm.OpenBrowserTab(item.SubItems[1].Text);
            } else {
                if (lvFavs2.IListView.SelectedItems == null || lvFavs2.IListView.SelectedItems.Count == 0) return;
                foreach (ListViewItem item in lvFavs2.IListView.SelectedItems) Program.MainForm.OpenBrowserTab(item.SubItems[1].Text);
            }
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            bool b;
            if (Config.Theme.Equals("None")) b = lvFavs.SelectedItems != null && lvFavs.SelectedItems.Count > 0;
            else b = lvFavs2.IListView.SelectedItems != null && lvFavs2.IListView.SelectedItems.Count > 0;

            deleteToolStripMenuItem.Enabled = b;
            openToolStripMenuItem.Enabled = b;
            openInNewTabToolStripMenuItem.Enabled = b;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BookmarkForm));
            contextMenuStrip1 = new ContextMenuStrip(components);
            openToolStripMenuItem = new ToolStripMenuItem();
            openInNewTabToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            lvFavs = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            lvFavs2 = new DorraRel.Controls.ListViewPlus();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();

            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { openToolStripMenuItem, openInNewTabToolStripMenuItem, toolStripMenuItem1, deleteToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(162, 76);
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;

            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.Size = new Size(161, 22);
            openToolStripMenuItem.Text = "Open";
            openToolStripMenuItem.Click += openToolStripMenuItem_Click;

            openInNewTabToolStripMenuItem.Name = "openInNewTabToolStripMenuItem";
            openInNewTabToolStripMenuItem.Size = new Size(161, 22);
            openInNewTabToolStripMenuItem.Text = "Open in new tab";
            openInNewTabToolStripMenuItem.Click += openInNewTabToolStripMenuItem_Click;

            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size(158, 6);

            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(161, 22);
            deleteToolStripMenuItem.Text = "Delete";
            deleteToolStripMenuItem.Click += deleteToolStripMenuItem_Click;

            lvFavs.BorderStyle = BorderStyle.None;
            lvFavs.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            lvFavs.ContextMenuStrip = contextMenuStrip1;
            lvFavs.FullRowSelect = true;
            lvFavs.Location = new Point(0, 125);
            lvFavs.Name = "lvFavs";
            lvFavs.Size = new Size(422, 126);
            lvFavs.TabIndex = 0;
            lvFavs.UseCompatibleStateImageBehavior = false;
            lvFavs.View = View.Details;

            columnHeader1.Text = "Title";
            columnHeader1.Width = 160;
            columnHeader2.Text = "Target URL";
            columnHeader2.Width = 200;

            lvFavs2.BackColour = Color.Black;
            lvFavs2.ContextMenuStrip = contextMenuStrip1;
            lvFavs2.DownImage = Properties.Resources.down_arrow;
            lvFavs2.ForeColour = Color.White;
            lvFavs2.HeaderBackColour = Color.FromArgb(0, 45, 106);
            lvFavs2.HeaderBackColourHot = Color.FromArgb(1, 76, 177);
            lvFavs2.HeaderSplitterColour = Color.FromArgb(40, 119, 240);
            lvFavs2.HeaderTextColour = Color.White;
            lvFavs2.HeaderTextColourHot = Color.White;
            lvFavs2.Location = new Point(0, 1);
            lvFavs2.Name = "lvFavs2";
            lvFavs2.SelectedBackColour = Color.FromArgb(0, 45, 106);
            lvFavs2.SelectedBorderColour = Color.FromArgb(40, 119, 240);
            lvFavs2.SelectedTextColour = Color.White;
            lvFavs2.Size = new Size(422, 82);
            lvFavs2.TabIndex = 19;
            lvFavs2.UpImage = Properties.Resources.up_arrow;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(422, 251);
            Controls.Add(lvFavs2);
            Controls.Add(lvFavs);
            Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            HideOnClose = true;
            Icon = (Icon) resources.GetObject("$this.Icon");
            Name = "BookmarkForm";
            Text = "Bookmarks ";
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
