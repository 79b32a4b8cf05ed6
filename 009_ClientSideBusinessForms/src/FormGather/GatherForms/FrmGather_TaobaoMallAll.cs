using CCWin.SkinControl;
using ClientSideBusiness.Common;
using ClientSideBusiness.Forms.CommonForms;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_TaobaoMallAll : Form
    {
        Task[] gatherTask;

        List<string> gatherGoodsListExport = new List<string>();

        List<GatherGoods> gatherGoodsList = new List<GatherGoods>();

        BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        int DisplayCount;

        int total;

        private object lockTotal = new object();

        private object getBuyerLock = new object();

        Queue<Buyer> buyers;

        Queue<string> tbMallId;

        FormImg FormImg;

        string currentSource;

        IContainer components;
        Panel PanGather;
        Panel PanGatherOperating;
        Panel PanGatherData;
        DataGridView DgvData;
        FlowLayoutPanel flowLayoutPanel1;
        Button BtnStartGather;
        Button BtnStopGather;
        Button BtnExportGatherData;
        Label lblTip1;
        Panel PanelDataPagination;
        Label label14;
        Label lblPageSum;
        LinkLabel linkLbl_Jump;
        Panel panel8;
        Label label12;
        TextBox txtPageNum;
        Label label11;
        LinkLabel linkLbl_PreviousPage;
        LinkLabel linkLbl_LastPage;
        LinkLabel linkLbl_NextPage;
        LinkLabel linkLbl_StartPage;
        Label label15;
        PictureBox PicBoxLoading;
        Label lblTip2;
        Button button1;
        DataGridViewTextBoxColumn GoodsId;
        DataGridViewTextBoxColumn ShopId;
        DataGridViewTextBoxColumn ShopName;
        DataGridViewTextBoxColumn ShopGoodsCount;
        DataGridViewTextBoxColumn GoodsName;
        DataGridViewTextBoxColumn GoodsPrice;
        DataGridViewTextBoxColumn GoodsSalesVolume;
        DataGridViewTextBoxColumn MappingKeyWord;
        DataGridViewTextBoxColumn GoodsMallName;
        DataGridViewTextBoxColumn GoodsSource;
        DataGridViewTextBoxColumn GoodsUrl;
        Label label1;
        Button BtnTbBuyerMgr;
        Button BtnImportMallID;
        Label label9;
        Panel PanConditionSetting;
        Button btnTbAccountVerify;
        GroupBox groupBox2;
        GroupBox groupBox5;
        SkinTextBox txtMinSales;
        LinkLabel linkLabel2;
        Label label17;
        Label label21;
        Label label22;
        TextBox textBox1;
        Panel panel10;
        Panel panel11;
        TextBox textBox5;
        TextBox textBox6;
        Panel panel15;
        Label label13;
        SkinTextBox txtMaxPrice;
        Label label16;
        SkinTextBox txtMinPrice;
        CheckBox cbIsFilterGoodsTitle;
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
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
        Button btnFilterKeyWordSetting;
        Button btnKeyWordSetting;
        Button btnImportGoodsLink;
    }
}
