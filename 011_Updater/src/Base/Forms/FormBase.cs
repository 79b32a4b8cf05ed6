/*
 * Turns a borderless window into a framed one with its own green title bar,
 * minimize/maximize/close buttons, drag-to-move, a painted border and edge resizing.
 * InitializeComponent wires the title label's mouse events to the move handlers and the buttons to
 * their click handlers. Derived forms then show buttons and set flags such as CanChangeWindowSize
 * and CanDoubleClickMax. The maximize toggle shares IsMax, LastWidth and LastHeight. WndProc
 * answers the hit-test message so the borderless window can still be resized from a 5-pixel
 * margin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Updater.Properties;

namespace Base.Forms
{
    public class FormBase : Form
    {
        /// <summary>
        /// Reads and writes the title label; Load copies the form's Text into it, so a Text set in
        /// a derived constructor appears in the bar.
        /// </summary>
        protected string Title
        {
            get
            {
                return lblTitle.Text;
            }
            set
            {
                lblTitle.Text = value;
            }
        }

        protected Controls.XButton BtnMin
        {
            get
            {
                return btnMin;
            }
        }

        /// <summary>
        /// When false, WndProc keeps the default hit-test result, so the edges never offer
        /// resizing.
        /// </summary>
        protected bool CanChangeWindowSize = true;

        /// <summary>
        /// Drag state: set on mouse-down over the title label, cleared on mouse-up, read on
        /// mouse-move.
        /// </summary>
        bool Moving = false;
        Point OldMousePosition = new Point();

        /// <summary>
        /// 窗口是否最大化
        /// </summary>
        protected bool IsMax = false;

        /// <summary>
        /// 窗口原始宽度
        /// </summary>
        int LastWidth = 0;
        /// <summary>
        /// 窗口原始高度
        /// </summary>
        int LastHeight = 0;

        /// <summary>
        /// 窗口是否可以双击最大化
        /// </summary>
        protected bool CanDoubleClickMax = false;

        /// <summary>
        /// 窗口是否关闭
        /// </summary>
        protected bool IsClosed = false;

        private IContainer components = null;
        private Panel pnlTitle;
        private Label lblTitle;
        private Controls.XButton BtnClose;
        private Controls.XButton BtnMax;
        private Controls.XButton btnMin;
  
        public FormBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Records the starting size as the restore size in case IsMax is already true before the
        /// first toggle.
        /// </summary>
        private void FormBase_Load(object sender, EventArgs e)
        {
            Title = this.Text;
            this.DoubleBuffered = true; // 启用双缓冲

            // 初始化窗口原始大小
            LastWidth = this.Width;
            LastHeight = this.Height;
        }

        /// <summary>
        /// Minimize and maximize start hidden (Visible = false in InitializeComponent); derived
        /// forms opt in with these helpers.
        /// </summary>
        protected void ShowMinAndMax()
        {
            btnMin.Visible = true;
            BtnMax.Visible = true;
        }

        protected void ShowMax()
        {
            BtnMax.Visible = true;
        }

        protected void HideClose()
        {
            BtnClose.Visible = false;
        }

        private void FormMain_Paint(object sender, PaintEventArgs e)
        {
            // Border widths 2,2,2,3 match the form's Padding, so the top-docked title panel sits
            // inside the painted border.
            Updater.Utility.PaintBorder(sender as Control, Color.FromArgb(60, 159, 103), e, 2, 2, 2, 3);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnMin_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void PnlTitle_MouseUp(object sender, MouseEventArgs e)
        {
            Moving = false;
        }

        private void PnlTitle_MouseDown(object sender, MouseEventArgs e)
        {
            //最大状态禁止移动窗体
            if (WindowState == FormWindowState.Maximized)
            {
                return;
            }

            // The grab point is kept in label coordinates; because the label moves with the form,
            // each move shifts the form by the cursor's offset from that point, e.g. grabbed at
            // (100,10), moved to (105,12), the form shifts by (5,2).
            OldMousePosition = e.Location;
            Moving = true;
        }

        private void PnlTitle_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a drag with the left button held moves the window.
            if (e.Button == MouseButtons.Left)
            {
                if (Moving)
                {
                    Point p = new Point(e.Location.X - OldMousePosition.X, e.Location.Y - OldMousePosition.Y);
                    this.Location += new Size(p);
                }
            }
        }

        /// <summary>
        /// Toggles maximize; restoring returns to the size saved at maximize time and centres it on
        /// the primary working area, e.g. 1920x1040 with 900x600 gives (510,220).
        /// </summary>
        private void PtnMax_XClick(object sender, EventArgs e)
        {
            if (IsMax)
            {
                WindowState = FormWindowState.Normal;
                this.Width = LastWidth;
                this.Height = LastHeight;// 恢复原来的高度
                // 在非全屏状态下，窗口大小保持不变，但屏幕居中
                // 考虑到窗口可能有边距，我们可以直接使用原始大小计算中心位置
                this.Location = new Point(
                    (Screen.PrimaryScreen.WorkingArea.Width - LastWidth) / 2,
                    (Screen.PrimaryScreen.WorkingArea.Height - LastHeight) / 2
                );

                IsMax = false;
                return;
            }

            // Size must be saved before maximizing, or restore would have nothing to return to.
            LastWidth = this.Width;
            LastHeight = this.Height;

            this.Location = new Point(0, 0);
            // Caps the maximized size at the working area, which excludes the taskbar, so the
            // borderless window does not cover it.
            this.MaximumSize = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
            WindowState = FormWindowState.Maximized;
            IsMax = true;
        }

        /// <summary>
        /// Double-clicking the title toggles maximize only when CanDoubleClickMax is set; it
        /// defaults to false.
        /// </summary>
        private void LblTitle_DoubleClick(object sender, EventArgs e)
        {
            if (CanDoubleClickMax)
            {
                PtnMax_XClick(BtnMax, null);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                //WS_MINIMIZEBOX
                cp.Style |= 131072;
                return cp;
            }

        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_NCHITTEST: the base result is computed first and is only replaced near the
                // edges.
                case 0x0084:
                    //工具栏模式将禁用动态改变窗体大小
                    if (CanChangeWindowSize == false)
                    {
                        base.WndProc(ref m);
                        break;
                    }
                    base.WndProc(ref m);

                    //分辨客户端坐标值（解决了none模式下，窗体大小不能改变的问题）
                    Point vPoint = new Point((short)(m.LParam.ToInt64() & 0xFFFF),
                        (short)(m.LParam.ToInt64() >> 16 & 0xFFFF));
                    vPoint = base.PointToClient(vPoint);

                    // Within 5 pixels of an edge the standard hit-test codes are returned: corners
                    // 13, 14, 16, 17, sides 10, 11, 12, 15. For example, in a 415x286 client area,
                    // point (412,100) returns 11, the right edge.
                    if (vPoint.X <= 5)
                    {
                        if (vPoint.Y <= 5)
                        {
                            m.Result = (IntPtr)13;
                        }
                        else if (vPoint.Y >= this.ClientSize.Height - 5)
                        {
                            m.Result = (IntPtr)16;
                        }
                        else
                            m.Result = (IntPtr)10;
                    }
                    else if (vPoint.X >= this.ClientSize.Width - 5)
                    {
                        if (vPoint.Y <= 5)
                        {
                            m.Result = (IntPtr)14;
                        }
                        else if (vPoint.Y >= this.ClientSize.Height - 5)
                        {
                            m.Result = (IntPtr)17;
                        }
                        else
                            m.Result = (IntPtr)11;
                    }
                    else if (vPoint.Y <= 5)
                    {
                        m.Result = (IntPtr)12;
                    }
                    else if (vPoint.Y >= this.ClientSize.Height - 5)
                    {
                        m.Result = (IntPtr)15;
                    }
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// P/Invoke declarations for reading and writing window attributes by index.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        public static extern int GetWindowLong(HandleRef hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Lets derived forms tell that closing has begun.
        /// </summary>
        private void FormBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            IsClosed = true;
        }

        private void FormBase_SizeChanged(object sender, EventArgs e)
        {
            // Forces a full repaint so the border is drawn at the new edges.
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The title label docks to the top inside the panel, and the right-anchored buttons sit on
        /// top of it at x 793, 829 and 864.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTitle = new Panel();
            this.BtnMax = new Controls.XButton();
            this.btnMin = new Controls.XButton();
            this.BtnClose = new Controls.XButton();
            this.lblTitle = new Label();
            this.pnlTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = Color.MediumSeaGreen;
            this.pnlTitle.Controls.Add(this.BtnMax);
            this.pnlTitle.Controls.Add(this.btnMin);
            this.pnlTitle.Controls.Add(this.BtnClose);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Dock = DockStyle.Top;
            this.pnlTitle.Location = new Point(2, 2);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new Size(896, 32);
            this.pnlTitle.TabIndex = 1;
            // 
            // BtnMax
            // 
            this.BtnMax.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnMax.BackColor = Color.FromArgb(60, 180, 120);
            this.BtnMax.BackgroundImage = Resources.normal_max;
            this.BtnMax.BackgroundImageLayout = ImageLayout.None;
            this.BtnMax.FlatAppearance.BorderSize = 0;
            this.BtnMax.FlatStyle = FlatStyle.Flat;
            this.BtnMax.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.BtnMax.ForeColor = Color.White;
            this.BtnMax.HoverColor = Color.FromArgb(60, 160, 120);
            this.BtnMax.Location = new Point(829, 0);
            this.BtnMax.Name = "BtnMax";
            this.BtnMax.NormalColor = Color.FromArgb(60, 180, 120);
            this.BtnMax.PressColor = Color.FromArgb(60, 140, 120);
            this.BtnMax.Selected = false;
            this.BtnMax.Size = new Size(32, 32);
            this.BtnMax.TabIndex = 3;
            this.BtnMax.UseVisualStyleBackColor = false;
            this.BtnMax.Visible = false;
            this.BtnMax.Click += new EventHandler(this.PtnMax_XClick);
            // 
            // btnMin
            // 
            this.btnMin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnMin.BackColor = Color.FromArgb(60, 180, 120);
            this.btnMin.BackgroundImage = Resources.normal_min;
            this.btnMin.BackgroundImageLayout = ImageLayout.None;
            this.btnMin.FlatAppearance.BorderColor = Color.FromArgb(60, 180, 120);
            this.btnMin.FlatAppearance.BorderSize = 0;
            this.btnMin.FlatStyle = FlatStyle.Flat;
            this.btnMin.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnMin.ForeColor = Color.White;
            this.btnMin.HoverColor = Color.FromArgb(60, 160, 120);
            this.btnMin.Location = new Point(793, 0);
            this.btnMin.Name = "btnMin";
            this.btnMin.NormalColor = Color.FromArgb(60, 180, 120);
            this.btnMin.PressColor = Color.FromArgb(60, 140, 120);
            this.btnMin.Selected = false;
            this.btnMin.Size = new Size(32, 32);
            this.btnMin.TabIndex = 2;
            this.btnMin.UseVisualStyleBackColor = false;
            this.btnMin.Visible = false;
            this.btnMin.Click += new EventHandler(this.BtnMin_Click);
            // 
            // BtnClose
            // 
            this.BtnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnClose.BackColor = Color.FromArgb(60, 180, 120);
            this.BtnClose.BackgroundImage = Resources.normal_close;
            this.BtnClose.BackgroundImageLayout = ImageLayout.None;
            this.BtnClose.FlatAppearance.BorderSize = 0;
            this.BtnClose.FlatStyle = FlatStyle.Flat;
            this.BtnClose.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.BtnClose.ForeColor = Color.White;
            this.BtnClose.HoverColor = Color.FromArgb(60, 160, 120);
            this.BtnClose.Location = new Point(864, 0);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.NormalColor = Color.FromArgb(60, 180, 120);
            this.BtnClose.PressColor = Color.FromArgb(60, 140, 120);
            this.BtnClose.Selected = false;
            this.BtnClose.Size = new Size(32, 32);
            this.BtnClose.TabIndex = 1;
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new EventHandler(this.BtnClose_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = Color.MediumSeaGreen;
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Font = new Font("微软雅黑", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.lblTitle.ForeColor = Color.White;
            this.lblTitle.Location = new Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new Padding(6, 0, 0, 3);
            this.lblTitle.Size = new Size(896, 32);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Demo";
            this.lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.lblTitle.DoubleClick += new EventHandler(this.LblTitle_DoubleClick);
            this.lblTitle.MouseDown += new MouseEventHandler(this.PnlTitle_MouseDown);
            this.lblTitle.MouseMove += new MouseEventHandler(this.PnlTitle_MouseMove);
            this.lblTitle.MouseUp += new MouseEventHandler(this.PnlTitle_MouseUp);
            // 
            // FormBase
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new Size(900, 600);
            this.Controls.Add(this.pnlTitle);
            this.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.ForeColor = Color.FromArgb(10, 10, 10);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "FormBase";
            this.Padding = new Padding(2, 2, 2, 3);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FormMain";
            this.FormClosing += new FormClosingEventHandler(this.FormBase_FormClosing);
            this.Load += new EventHandler(this.FormBase_Load);
            this.SizeChanged += new EventHandler(this.FormBase_SizeChanged);
            this.Paint += new PaintEventHandler(this.FormMain_Paint);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
