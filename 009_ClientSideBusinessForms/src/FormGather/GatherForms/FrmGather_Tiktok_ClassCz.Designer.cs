namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    partial class FrmGather_Tiktok_ClassCz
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
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.Txt_LowestPrice = new System.Windows.Forms.TextBox();
            this.Txt_MaximumPrice = new System.Windows.Forms.TextBox();
            this.Txt_LowestSale = new System.Windows.Forms.TextBox();
            this.Txt_MaximumSale = new System.Windows.Forms.TextBox();
            this.Txt_LowestCosRatio = new System.Windows.Forms.TextBox();
            this.Txt_MaximumCosRatio = new System.Windows.Forms.TextBox();
            this.Txt_LowestCosFree = new System.Windows.Forms.TextBox();
            this.Txt_MaximumCosFree = new System.Windows.Forms.TextBox();
            this.Txt_LowestExpScore = new System.Windows.Forms.TextBox();
            this.Txt_MaximumExpScore = new System.Windows.Forms.TextBox();
            this.Txt_MaximumPage = new System.Windows.Forms.TextBox();
            this.PanelDataPagination = new System.Windows.Forms.Panel();
            this.txtPageNum = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.DgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvData.AllowUserToAddRows = false;
            this.flowLayoutPanel1.Controls.Add(this.Txt_LowestPrice);
            this.flowLayoutPanel1.Controls.Add(this.Txt_MaximumPrice);
            this.flowLayoutPanel1.Controls.Add(this.Txt_LowestSale);
            this.flowLayoutPanel1.Controls.Add(this.Txt_MaximumSale);
            this.flowLayoutPanel1.Controls.Add(this.Txt_LowestCosRatio);
            this.flowLayoutPanel1.Controls.Add(this.Txt_MaximumCosRatio);
            this.flowLayoutPanel1.Controls.Add(this.Txt_LowestCosFree);
            this.flowLayoutPanel1.Controls.Add(this.Txt_MaximumCosFree);
            this.flowLayoutPanel1.Controls.Add(this.Txt_LowestExpScore);
            this.flowLayoutPanel1.Controls.Add(this.Txt_MaximumExpScore);
            this.flowLayoutPanel1.Controls.Add(this.Txt_MaximumPage);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Height = 32;
            this.PanelDataPagination.Controls.Add(this.txtPageNum);
            this.PanelDataPagination.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelDataPagination.Height = 32;
            this.Controls.Add(this.DgvData);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.PanelDataPagination);
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Name = "FrmGather_Tiktok_ClassCz";
            this.Text = "FrmGather_Tiktok_ClassCz";
            this.ResumeLayout(false);
        }
    }
}
