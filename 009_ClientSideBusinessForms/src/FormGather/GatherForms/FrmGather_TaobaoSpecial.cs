using ClientSideBusiness.Common;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_TaobaoSpecial : Form
    {
        int gatherTotal;

        private object gatherTotalLock = new object();

        Queue<Buyer> buyers;

        PaginationControl paginationControl;

        BindingList<GatherGoods> dgvDataSource = new BindingList<GatherGoods>();

        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        string currentSource;

        IContainer components;
        Label label1;
        Panel PanGather;
        Panel PanGatherOperating;
        Button BtnStartGather;
        Button BtnStopGather;
        Button BtnExportGatherData;
        Panel PanGatherData;
        Panel PanelDataPagination;
        DataGridView DgvData;
        DataGridViewTextBoxColumn GoodsId;
        DataGridViewTextBoxColumn MappingKeyWord;
        DataGridViewTextBoxColumn GoodsName;
        DataGridViewTextBoxColumn GoodsPrice;
        DataGridViewTextBoxColumn GoodsSalesVolume;
        DataGridViewTextBoxColumn GoodsMallName;
        DataGridViewTextBoxColumn GoodsSource;
        DataGridViewTextBoxColumn GoodsUrl;
        Panel PanConditionSetting;
        GroupBox groupBox4;
        Panel panel1;
        Button BtnTbBuyerMgr;
        TextBox Txt_GatherStartPage;
        Label label2;
        DataGridView DGVUnreal;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
    }
}
