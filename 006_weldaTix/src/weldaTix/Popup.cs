using System;
using System.Drawing;
using System.Windows.Forms;

namespace weldaTix
{
    /// <summary>
    /// Download-complete notification shown by the system clock (bottom right of the working area)
    /// for a few seconds.
    /// </summary>
    public class Popup : Form
    {
        private Label lblTitle;
        private Label lblFile;
        private Label lblFolder;
        private Timer tmrClose;

        public Popup()
        {
            InitializeComponent();
        }

        /// <summary>True while the popup is showing.</summary>
        internal bool IsActive { get; private set; }

        protected override bool ShowWithoutActivation { get { return true; } }

        internal void Show(string fileName, string folder)
        {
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

        private void InitializeComponent()
        {
            lblTitle = new Label { Location = new Point(8, 6), Size = new Size(264, 16), Text = "Download Complete", Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold), Name = "lblTitle" };
            lblFile = new Label { Location = new Point(8, 26), Size = new Size(264, 16), AutoEllipsis = true, Name = "lblFile" };
            lblFolder = new Label { Location = new Point(8, 46), Size = new Size(264, 16), AutoEllipsis = true, Name = "lblFolder" };
            tmrClose = new Timer { Interval = 5000 };
            tmrClose.Tick += OnClose;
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
