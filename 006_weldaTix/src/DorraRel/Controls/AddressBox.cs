using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Chromium.WebBrowser;
using weldaTix;

namespace DorraRel.Controls
{
    /// <summary>
    /// Drop-menu styled address bar: Enter navigates to the typed address; the drop button lists
    /// the addresses typed before (kept in the [History] section while Config.KeepNavHistory is on,
    /// the last Config.NavLimit shown).
    /// </summary>
    public class AddressBox : UserControl
    {
        private const string HistorySection = "History";
        private const int HistoryMax = 40;
        private TextBox txtUrl;
        private Button btnDrop;
        private ContextMenuStrip mnuHistory;

        public class NaviageEventArgs : EventArgs
        {
            public string Url { get; private set; }
            public NaviageEventArgs(string url) { Url = url; }
        }

        public event EventHandler<NaviageEventArgs> Navigate;

        public AddressBox()
        {
            txtUrl = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle, Name = "txtUrl" };
            btnDrop = new Button { Dock = DockStyle.Right, Width = 20, FlatStyle = FlatStyle.Flat, Text = "\u25BE", Name = "btnDrop", TabStop = false };
            btnDrop.FlatAppearance.BorderSize = 0;
            mnuHistory = new ContextMenuStrip();
            txtUrl.KeyDown += OnKeyDown;
            btnDrop.Click += (s, e) => { LoadHistory(); if (mnuHistory.Items.Count > 0) mnuHistory.Show(this, new Point(MenuLocation.X, Height + MenuLocation.Y)); };
            Controls.Add(txtUrl);
            Controls.Add(btnDrop);
            LoadHistory();
        }

        /// <summary>Offset of the history menu from the bottom left of the box.</summary>
        public Point MenuLocation { get; set; }

        public string Url { get { return txtUrl.Text; } set { txtUrl.Text = value; } }

        public ChromiumWebBrowser ParentView { get; set; }

        public override Font Font { get { return base.Font; } set { base.Font = value; if (txtUrl != null) txtUrl.Font = value; } }

        public void LoadHistory()
        {
            mnuHistory.Items.Clear();
            if (!Config.KeepNavHistory) return;
            List<string> history = History();
            for (int i = history.Count - 1; i >= 0 && i >= history.Count - Config.NavLimit; i--)
            {
                string url = history[i];
                mnuHistory.Items.Add(url, null, (s, e) => OnNavigate(url));
            }
        }

        private static List<string> History()
        {
            List<string> history = new List<string>();
            foreach (string key in weldaTix.Settings.LoadKeys(HistorySection))
                history.Add(weldaTix.Settings.StringValue(HistorySection, key, ""));
            return history;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter || string.IsNullOrWhiteSpace(txtUrl.Text)) return;
            e.SuppressKeyPress = true;
            string url = txtUrl.Text.Trim();
            if (!url.Contains("://") && !url.StartsWith("about:")) url = "http://" + url;
            if (Config.KeepNavHistory)
            {
                List<string> history = History();
                history.Remove(url);
                history.Add(url);
                if (history.Count > HistoryMax) history.RemoveAt(0);
                weldaTix.Settings.WipeSection(HistorySection);
                for (int i = 0; i < history.Count; i++) weldaTix.Settings.WriteValue(HistorySection, "Url" + i, history[i]);
            }
            OnNavigate(url);
        }

        private void OnNavigate(string url)
        {
            Url = url;
            if (Navigate != null) Navigate(this, new NaviageEventArgs(url));
            if (ParentView != null) ParentView.Focus();
        }
    }
}
