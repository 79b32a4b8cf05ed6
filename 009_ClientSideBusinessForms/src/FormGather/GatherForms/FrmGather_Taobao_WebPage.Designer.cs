namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    partial class FrmGather_Taobao_WebPage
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
            this.PanConditionSetting = new System.Windows.Forms.Panel();
            this.Txt_LowestPrice = new System.Windows.Forms.TextBox();
            this.Txt_MaximumPrice = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.Txt_GatherStartPage = new System.Windows.Forms.TextBox();
            this.Txt_GatherLastPage = new System.Windows.Forms.TextBox();
            this.PanelDataPagination = new System.Windows.Forms.Panel();
            this.txtPageNum = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.DgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvData.AllowUserToAddRows = false;
            this.PanConditionSetting.Controls.Add(this.Txt_LowestPrice);
            this.PanConditionSetting.Controls.Add(this.Txt_MaximumPrice);
            this.PanConditionSetting.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanConditionSetting.Height = 32;
            this.flowLayoutPanel1.Controls.Add(this.Txt_GatherStartPage);
            this.flowLayoutPanel1.Controls.Add(this.Txt_GatherLastPage);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Height = 32;
            this.PanelDataPagination.Controls.Add(this.txtPageNum);
            this.PanelDataPagination.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelDataPagination.Height = 32;
            this.Controls.Add(this.DgvData);
            this.Controls.Add(this.PanConditionSetting);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.PanelDataPagination);
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Name = "FrmGather_Taobao_WebPage";
            this.Text = "淘宝采集-简易模式窗口";
            this.ResumeLayout(false);
        }
    }
}
