using System.Windows.Forms;

namespace EvdeVan
{
    partial class FormMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.CbOpen = new CheckBox();
            this.LblMonitorTime = new Label();
            this.BtnRestart = new Base.Controls.XButton();
            this.BtnKill = new Base.Controls.XButton();
            this.LblStatus = new Label();
            this.NiMain = new NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // CbOpen
            // 
            this.CbOpen.AutoSize = true;
            this.CbOpen.Location = new System.Drawing.Point(40, 59);
            this.CbOpen.Name = "CbOpen";
            this.CbOpen.Size = new System.Drawing.Size(75, 21);
            this.CbOpen.TabIndex = 2;
            this.CbOpen.Text = "开启监控";
            this.CbOpen.UseVisualStyleBackColor = true;
            this.CbOpen.CheckedChanged += new System.EventHandler(this.CbOpen_CheckedChanged);
            // 
            // LblMonitorTime
            // 
            this.LblMonitorTime.ForeColor = System.Drawing.Color.DimGray;
            this.LblMonitorTime.Location = new System.Drawing.Point(121, 60);
            this.LblMonitorTime.Name = "LblMonitorTime";
            this.LblMonitorTime.Size = new System.Drawing.Size(200, 17);
            this.LblMonitorTime.TabIndex = 3;
            this.LblMonitorTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // BtnRestart
            // 
            this.BtnRestart.BackColor = System.Drawing.Color.FromArgb(60, 180, 120);
            this.BtnRestart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.BtnRestart.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(60, 180, 120);
            this.BtnRestart.FlatAppearance.BorderSize = 0;
            this.BtnRestart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnRestart.ForeColor = System.Drawing.Color.White;
            this.BtnRestart.HoverColor = System.Drawing.Color.FromArgb(60, 160, 120);
            this.BtnRestart.Location = new System.Drawing.Point(87, 139);
            this.BtnRestart.Name = "BtnRestart";
            this.BtnRestart.NormalColor = System.Drawing.Color.FromArgb(60, 180, 120);
            this.BtnRestart.PressColor = System.Drawing.Color.FromArgb(60, 140, 120);
            this.BtnRestart.Selected = false;
            this.BtnRestart.Size = new System.Drawing.Size(78, 27);
            this.BtnRestart.TabIndex = 4;
            this.BtnRestart.Text = "重启软件";
            this.BtnRestart.UseVisualStyleBackColor = false;
            this.BtnRestart.Click += new System.EventHandler(this.BtnRestart_Click);
            // 
            // BtnKill
            // 
            this.BtnKill.BackColor = System.Drawing.Color.FromArgb(60, 180, 120);
            this.BtnKill.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.BtnKill.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(60, 180, 120);
            this.BtnKill.FlatAppearance.BorderSize = 0;
            this.BtnKill.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnKill.ForeColor = System.Drawing.Color.White;
            this.BtnKill.HoverColor = System.Drawing.Color.FromArgb(60, 160, 120);
            this.BtnKill.Location = new System.Drawing.Point(194, 139);
            this.BtnKill.Name = "BtnKill";
            this.BtnKill.NormalColor = System.Drawing.Color.FromArgb(60, 180, 120);
            this.BtnKill.PressColor = System.Drawing.Color.FromArgb(60, 140, 120);
            this.BtnKill.Selected = false;
            this.BtnKill.Size = new System.Drawing.Size(78, 27);
            this.BtnKill.TabIndex = 5;
            this.BtnKill.Text = "关闭软件";
            this.BtnKill.UseVisualStyleBackColor = false;
            this.BtnKill.Click += new System.EventHandler(this.BtnKill_Click);
            // 
            // LblStatus
            // 
            this.LblStatus.ForeColor = System.Drawing.Color.Green;
            this.LblStatus.Location = new System.Drawing.Point(34, 96);
            this.LblStatus.Name = "LblStatus";
            this.LblStatus.Size = new System.Drawing.Size(287, 17);
            this.LblStatus.TabIndex = 6;
            this.LblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // NiMain
            // 
            this.NiMain.Icon = ((System.Drawing.Icon)(resources.GetObject("NiMain.Icon")));
            this.NiMain.Text = "守护器";
            this.NiMain.Visible = true;
            this.NiMain.MouseClick += new System.Windows.Forms.MouseEventHandler(this.NiMain_MouseClick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 192);
            this.Controls.Add(this.LblStatus);
            this.Controls.Add(this.BtnKill);
            this.Controls.Add(this.BtnRestart);
            this.Controls.Add(this.LblMonitorTime);
            this.Controls.Add(this.CbOpen);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";
            this.ShowInTaskbar = true;
            this.Text = "守护器";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.Controls.SetChildIndex(this.CbOpen, 0);
            this.Controls.SetChildIndex(this.LblMonitorTime, 0);
            this.Controls.SetChildIndex(this.BtnRestart, 0);
            this.Controls.SetChildIndex(this.BtnKill, 0);
            this.Controls.SetChildIndex(this.LblStatus, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private CheckBox CbOpen;
        private Label LblMonitorTime;
        private Base.Controls.XButton BtnRestart;
        private Base.Controls.XButton BtnKill;
        private Label LblStatus;
        private NotifyIcon NiMain;
    }
}
