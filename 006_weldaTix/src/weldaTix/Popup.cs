using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace weldaTix
{
    /// <summary>
    /// Download-complete notification shown by the system clock (bottom right of the working area)
    /// for a few seconds. Clicking it opens the folder.
    /// </summary>
    public class Popup : Form
    {
        private Label lblTitle;
        private Label lblFile;
        private Label lblFolder;
        private Timer tmrClose;
        private string m_Folder;

        public Popup()
        {
            InitializeComponent();
        }

        /// <summary>True while the popup is showing.</summary>
        internal bool IsActive { get; private set; }

        protected override bool ShowWithoutActivation { get { return true; } }

        internal void Show(string fileName, string folder)
        {
            m_Folder = folder;
            lblFile.Text = fileName;
            lblFolder.Text = folder;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width - 8, area.Bottom - Height - 8);
            UpdateTheme();
            IsActive = true;
            Show();
            tmrClose.Start();
        }

        internal void UpdateTheme()
        {
            UICustomColours bag = Program.MainForm != null && Program.MainForm.Theme != null ? Program.MainForm.Theme.ColorBag : null;
            BackColor = bag != null ? bag.MenuBackgroundColor : SystemColors.Info;
            ForeColor = bag != null ? bag.MenuTextEnabledColor : SystemColors.InfoText;
        }

        private void OnClose(object sender, EventArgs e)
        {
            tmrClose.Stop();
            IsActive = false;
            Hide();
        }

        private void OnOpenFolder(object sender, EventArgs e)
        {
            try { Process.Start(m_Folder); }
            catch { }
            OnClose(sender, e);
        }

        private void InitializeComponent()
        {
            lblTitle = new Label { Location = new Point(8, 6), Size = new Size(264, 16), Text = "Download Complete", Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold), Name = "lblTitle" };
            lblFile = new Label { Location = new Point(8, 26), Size = new Size(264, 16), AutoEllipsis = true, Name = "lblFile" };
            lblFolder = new Label { Location = new Point(8, 46), Size = new Size(264, 16), AutoEllipsis = true, Name = "lblFolder" };
            tmrClose = new Timer { Interval = 5000 };
            tmrClose.Tick += OnClose;
            foreach (Label l in new[] { lblTitle, lblFile, lblFolder }) l.Click += OnOpenFolder;
            Click += OnOpenFolder;
            ClientSize = new Size(280, 70);
            Controls.AddRange(new Control[] { lblTitle, lblFile, lblFolder });
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            Name = "Popup";
            Text = "weldaTix";
        }
    }
}
