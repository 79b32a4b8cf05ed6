using ClientSideBusiness.Common;
using ClientSideBusinessModels.GatherModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ClientSideBusinessCommon.Utilitys;
using CCWin;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_ServerPddData : Form
    {
        PaginationControl paginationControl;

        BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        CtmList<GatherGoods> rangeData = new CtmList<GatherGoods>();

        readonly string currentSource;

        readonly object totalLock = new object();

        IContainer components;
        TextBox txtSpeciftLowComment;
        Label label5;
        Panel panel7;
        Panel panel4;
        TextBox txtHighPrice;
        Label label4;
        Label label1;
        Panel PanGather;
        Panel PanGatherData;
        Panel PanGatherOperating;
        Button BtnStartGather;
        Button BtnStopGather;
        Button BtnExportGatherData;
        Panel PanelDataPagination;
        DataGridView DgvData;
        DataGridViewTextBoxColumn GoodsId;
        DataGridViewTextBoxColumn MappingKeyWord;
        DataGridViewTextBoxColumn GoodsName;
        DataGridViewTextBoxColumn GoodsPrice;
        DataGridViewTextBoxColumn GoodsSalesVolume;
        DataGridViewTextBoxColumn GroupTotal;
        DataGridViewTextBoxColumn GoodsCommentCount;
        DataGridViewTextBoxColumn ShopId;
        DataGridViewTextBoxColumn ShopName;
        DataGridViewTextBoxColumn ShopGoodsCount;
        Panel PanConditionSetting;
        GroupBox groupBox4;
        CheckBox cbox_OnlyExportLink;
        CheckBox CbFilterable;
        Panel panel2;
        TextBox txtGatherLastPage;
        Label label3;
        Label label2;
        GroupBox groupBox2;
        Panel panel3;
        Label label8;
        TextBox txtLowPrice;
        TextBox txtSpeciftLowSales;
        Label label6;
        Panel panel6;
        DataGridView DGVUnreal;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
    }
}
