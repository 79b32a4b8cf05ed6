namespace MiraTec.StandaloneBuilder
{
	partial class StandaloneBuilder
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
			this.BuildBtn = new System.Windows.Forms.Button();
			this.radioDVD = new System.Windows.Forms.RadioButton();
			this.radioUSB = new System.Windows.Forms.RadioButton();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.WritablePartitionName = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.BooksList = new System.Windows.Forms.ListView();
			this.progress = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// BuildBtn
			// 
			this.BuildBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BuildBtn.Enabled = false;
			this.BuildBtn.Location = new System.Drawing.Point(427, 284);
			this.BuildBtn.Name = "BuildBtn";
			this.BuildBtn.Size = new System.Drawing.Size(75, 23);
			this.BuildBtn.TabIndex = 0;
			this.BuildBtn.Text = "Build !";
			this.BuildBtn.UseVisualStyleBackColor = true;
			this.BuildBtn.Click += new System.EventHandler(this.BuildBtn_Click);
			// 
			// radioDVD
			// 
			this.radioDVD.AutoSize = true;
			this.radioDVD.Location = new System.Drawing.Point(7, 11);
			this.radioDVD.Name = "radioDVD";
			this.radioDVD.Size = new System.Drawing.Size(301, 17);
			this.radioDVD.TabIndex = 1;
			this.radioDVD.Text = "Create a standalone application distribued on CD / DVD ...";
			this.radioDVD.UseVisualStyleBackColor = true;
			this.radioDVD.CheckedChanged += new System.EventHandler(this.radioDVD_CheckedChanged);
			// 
			// radioUSB
			// 
			this.radioUSB.AutoSize = true;
			this.radioUSB.Checked = true;
			this.radioUSB.Location = new System.Drawing.Point(7, 31);
			this.radioUSB.Name = "radioUSB";
			this.radioUSB.Size = new System.Drawing.Size(287, 17);
			this.radioUSB.TabIndex = 2;
			this.radioUSB.TabStop = true;
			this.radioUSB.Text = "Create a standalone application distribued on USB stick";
			this.radioUSB.UseVisualStyleBackColor = true;
			this.radioUSB.CheckedChanged += new System.EventHandler(this.radioUSB_CheckedChanged);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CancelBtn.Location = new System.Drawing.Point(12, 284);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(75, 23);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(32, 55);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(150, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Name of the writable partition :";
			// 
			// WritablePartitionName
			// 
			this.WritablePartitionName.Location = new System.Drawing.Point(193, 52);
			this.WritablePartitionName.Name = "WritablePartitionName";
			this.WritablePartitionName.Size = new System.Drawing.Size(287, 20);
			this.WritablePartitionName.TabIndex = 5;
			this.WritablePartitionName.Text = "ZONE_PERSO";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.radioUSB);
			this.groupBox1.Controls.Add(this.WritablePartitionName);
			this.groupBox1.Controls.Add(this.radioDVD);
			this.groupBox1.Location = new System.Drawing.Point(12, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(489, 78);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			// 
			// BooksList
			// 
			this.BooksList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BooksList.FullRowSelect = true;
			this.BooksList.Location = new System.Drawing.Point(12, 87);
			this.BooksList.MultiSelect = false;
			this.BooksList.Name = "BooksList";
			this.BooksList.Size = new System.Drawing.Size(489, 191);
			this.BooksList.TabIndex = 9;
			this.BooksList.UseCompatibleStateImageBehavior = false;
			this.BooksList.View = System.Windows.Forms.View.Details;
			// 
			// progress
			// 
			this.progress.AutoSize = true;
			this.progress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
			this.progress.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.progress.Location = new System.Drawing.Point(196, 287);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(123, 18);
			this.progress.TabIndex = 10;
			this.progress.Text = " In progress ... ";
			this.progress.Visible = false;
			// 
			// StandaloneBuilder
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(514, 319);
			this.ControlBox = false;
			this.Controls.Add(this.progress);
			this.Controls.Add(this.BooksList);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.BuildBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "StandaloneBuilder";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Standalone Builder";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button BuildBtn;
		private System.Windows.Forms.RadioButton radioDVD;
		private System.Windows.Forms.RadioButton radioUSB;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox WritablePartitionName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListView BooksList;
		private System.Windows.Forms.Label progress;
	}
}
