namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    partial class FrmGather_TbColleague
    {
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
            this.components = new System.ComponentModel.Container();
            this.DgvData = new System.Windows.Forms.DataGridView();
            this.rtxtAimsGatherList = new System.Windows.Forms.RichTextBox();
            this.txtMinSales = new CCWin.SkinControl.SkinTextBox();
            this.txtStartPage = new CCWin.SkinControl.SkinTextBox();
            this.txtEndPage = new CCWin.SkinControl.SkinTextBox();
            this.SuspendLayout();
            this.DgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvData.AllowUserToAddRows = false;
            this.Controls.Add(this.rtxtAimsGatherList);
            this.Controls.Add(this.txtMinSales);
            this.Controls.Add(this.txtStartPage);
            this.Controls.Add(this.txtEndPage);
            this.Controls.Add(this.DgvData);
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Name = "FrmGather_TbColleague";
            this.Text = "FrmGather_TbColleague";
            this.ResumeLayout(false);
        }
    }
}
