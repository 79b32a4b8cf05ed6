namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    partial class FrmGather_Tiktok_Goods_Detail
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
            this.PanelDataPagination = new System.Windows.Forms.Panel();
            this.txtPageNum = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.DgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvData.AllowUserToAddRows = false;
            this.PanelDataPagination.Controls.Add(this.txtPageNum);
            this.PanelDataPagination.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelDataPagination.Height = 32;
            this.Controls.Add(this.DgvData);
            this.Controls.Add(this.PanelDataPagination);
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Name = "FrmGather_Tiktok_Goods_Detail";
            this.Text = "FrmGather_Tiktok_Goods_Detail";
            this.ResumeLayout(false);
        }
    }
}
