using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace weldaTix
{
    /// <summary>
    /// Downloads panel: file, size and percent of each download. Like BookmarkForm it holds a plain
    /// ListView for theme "None" and a ListViewPlus for the coloured themes. The download id sits in
    /// the Tag of columns 1 and 2; the row's Cancel menu item cancels that download.
    /// </summary>
    public class DownloadForm : DockContent
    {
        internal ListView lvDls;
        internal DorraRel.Controls.ListViewPlus lvDLs2;
        private ContextMenuStrip mnuDownloads;
        private IContainer components = null;

        public DownloadForm()
        {
            InitializeComponent();
            lvDls.Dock = DockStyle.Fill;
            lvDLs2.Dock = DockStyle.Fill;
            lvDLs2.AddHeader("ColoumHeader0", "File", 200);
            lvDLs2.AddHeader("ColoumHeader1", "Size", 80);
            lvDLs2.AddHeader("ColoumHeader2", "Progress", 80);
            UpdateTheme();
        }

        public void UpdateTheme()
        {
            lvDls.Visible = Config.Theme.Equals("None");
            lvDLs2.Visible = !lvDls.Visible;
            ListView from = lvDls.Visible ? lvDLs2.IListView : lvDls;
            ListView to = lvDls.Visible ? lvDls : lvDLs2.IListView;
            for (int i = 0; i < from.Columns.Count && i < to.Columns.Count; i++) to.Columns[i].Width = from.Columns[i].Width;
        }

        protected override void OnDockStateChanged(EventArgs e)
        {
            base.OnDockStateChanged(e);
            Config.DownloadDockStyle = (int)DockState;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closed by the user (not by the main window going away): don't reopen at start.
            if (e.CloseReason == CloseReason.UserClosing && Program.MainForm != null && Program.MainForm.Visible) Config.Downloads = false;
            base.OnFormClosing(e);
        }

        private ListViewItem Selected()
        {
            ListView lv = lvDls.Visible ? lvDls : lvDLs2.IListView;
            return lv.SelectedItems.Count > 0 ? lv.SelectedItems[0] : null;
        }

        private void OnCancel(object sender, EventArgs e)
        {
            ListViewItem item = Selected();
            if (item == null || item.SubItems[1].Tag == null) return;
            foreach (BrowserForm browser in DockPanel.Contents.OfType<BrowserForm>()) browser.CancelDownload(item.SubItems[1].Tag.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            mnuDownloads = new ContextMenuStrip(components);
            mnuDownloads.Items.Add("Cancel", null, OnCancel);

            lvDls = new ListView { BorderStyle = BorderStyle.None, FullRowSelect = true, View = View.Details, Name = "lvDls", ContextMenuStrip = mnuDownloads, UseCompatibleStateImageBehavior = false };
            lvDls.Columns.Add("File", 200);
            lvDls.Columns.Add("Size", 80);
            lvDls.Columns.Add("Progress", 80);

            lvDLs2 = new DorraRel.Controls.ListViewPlus
            {
                Name = "lvDLs2",
                ContextMenuStrip = mnuDownloads,
                BackColour = Color.Black,
                ForeColour = Color.White,
                DownImage = Properties.Resources.down_arrow,
                UpImage = Properties.Resources.up_arrow,
                HeaderBackColour = Color.FromArgb(0, 45, 106),
                HeaderBackColourHot = Color.FromArgb(1, 76, 177),
                HeaderSplitterColour = Color.FromArgb(40, 119, 240),
                HeaderTextColour = Color.White,
                HeaderTextColourHot = Color.White,
                SelectedBackColour = Color.FromArgb(0, 45, 106),
                SelectedBorderColour = Color.FromArgb(40, 119, 240),
                SelectedTextColour = Color.White
            };

            ClientSize = new Size(422, 200);
            Controls.Add(lvDLs2);
            Controls.Add(lvDls);
            Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = Properties.Resources.zalvolor;
            Name = "DownloadForm";
            Text = "Downloads";
        }
    }
}
