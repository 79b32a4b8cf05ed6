namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    partial class FrmGather_TbShop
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
            this.Txt_GatherStartPage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.DgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvData.AllowUserToAddRows = false;
            this.Controls.Add(this.Txt_GatherStartPage);
            this.Controls.Add(this.DgvData);
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Name = "FrmGather_TbShop";
            this.Text = "FrmGather_TbShop";
            this.ResumeLayout(false);
        }
    }
}
