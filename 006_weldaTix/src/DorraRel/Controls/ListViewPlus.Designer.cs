namespace DorraRel.Controls
{
    partial class ListViewPlus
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.HeaderContainer = new System.Windows.Forms.Panel();
            this.HeaderScrollPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.IListView = new DorraRel.Controls.ExtListView();
            this.HeaderScrollPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // HeaderContainer
            // 
            this.HeaderContainer.Location = new System.Drawing.Point(0, 0);
            this.HeaderContainer.Name = "HeaderContainer";
            this.HeaderContainer.Size = new System.Drawing.Size(355, 25);
            this.HeaderContainer.TabIndex = 4;
            // 
            // HeaderScrollPanel
            // 
            this.HeaderScrollPanel.Controls.Add(this.HeaderContainer);
            this.HeaderScrollPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeaderScrollPanel.Location = new System.Drawing.Point(1, 1);
            this.HeaderScrollPanel.Name = "HeaderScrollPanel";
            this.HeaderScrollPanel.Size = new System.Drawing.Size(608, 25);
            this.HeaderScrollPanel.TabIndex = 18;
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1, 346);
            this.panel1.TabIndex = 19;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(1, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(609, 1);
            this.panel2.TabIndex = 20;
            // 
            // panel3
            // 
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(1, 345);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(609, 1);
            this.panel3.TabIndex = 21;
            // 
            // panel4
            // 
            this.panel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel4.Location = new System.Drawing.Point(609, 1);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1, 344);
            this.panel4.TabIndex = 22;
            // 
            // IListView
            // 
            this.IListView.BackColor = System.Drawing.Color.FromArgb(43, 43, 43);
            this.IListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IListView.ForeColor = System.Drawing.Color.White;
            this.IListView.FullRowSelect = true;
            this.IListView.HeaderAndListSeperatorColour = System.Drawing.Color.FromArgb(40, 119, 240);
            this.IListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.IListView.Location = new System.Drawing.Point(1, 26);
            this.IListView.Margin = new System.Windows.Forms.Padding(0);
            this.IListView.Name = "IListView";
            this.IListView.OwnerDraw = true;
            this.IListView.SelectedBackColour = System.Drawing.Color.FromArgb(152, 16, 16);
            this.IListView.SelectedBorderColour = System.Drawing.Color.FromArgb(255, 0, 0);
            this.IListView.SelectedTextColour = System.Drawing.Color.FromArgb(255, 255, 255);
            this.IListView.Size = new System.Drawing.Size(608, 319);
            this.IListView.TabIndex = 17;
            this.IListView.UseCompatibleStateImageBehavior = false;
            this.IListView.View = System.Windows.Forms.View.Details;
            // 
            // ListViewPlus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.IListView);
            this.Controls.Add(this.HeaderScrollPanel);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "ListViewPlus";
            this.Size = new System.Drawing.Size(610, 346);
            this.HeaderScrollPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel HeaderContainer;
        internal ExtListView IListView;
        private System.Windows.Forms.Panel HeaderScrollPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
    }
}
