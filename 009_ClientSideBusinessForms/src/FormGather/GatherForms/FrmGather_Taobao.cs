using CCWin.SkinControl;
using ClientSideBusiness.Forms.CommonForms;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.GatherModels;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_Taobao : Form
    {
        Task[] gatherTask;

        List<string> gatherGoodsListExport = new List<string>();

        List<GatherGoods> gatherGoodsList = new List<GatherGoods>();

        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

        List<object> uploadGoodsList = new List<object>();

        int DisplayCount;

        int total;

        int initUploadCount;

        string currentSource;

        static readonly object lockTotal = new object();

        static readonly object lockUpload = new object();

        IContainer components;
        Panel PanConditionSetting;
        Label label1;
        GroupBox groupBox4;
        Label label3;
        Panel panel2;
        Panel panel1;
        TextBox Txt_GatherLastPage;
        TextBox Txt_GatherStartPage;
        Label label2;
        GroupBox groupBox3;
        CheckBox CheckBox_TmallGoods;
        CheckBox CheckBox_FreeShipping;
        GroupBox groupBox2;
        Label label6;
        Label label5;
        TextBox Txt_LowestPrice;
        Label label4;
        Panel panel3;
        TextBox Txt_MaximumPrice;
        Panel panel4;
        GroupBox GroupBox_SortType;
        RadioButton RadioBtn_SalesVolumeSort;
        RadioButton RadioBtn_CompositeSort;
        DataGridView DgvData;
        FlowLayoutPanel flowLayoutPanel1;
        Button BtnStartGather;
        Button BtnStopGather;
        Button BtnExportGatherData;
        GroupBox groupBox1;
        Label label7;
        TextBox Txt_LowestSold;
        Panel panel5;
        TextBox Txt_MaximumSold;
        Panel panel6;
        CheckBox CheckBox_TaobaoGoods;
        Label label9;
        Label label10;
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
        Label label13;
        Label label8;
        DataGridViewTextBoxColumn GoodsId;
        DataGridViewTextBoxColumn MappingKeyWord;
        DataGridViewTextBoxColumn GoodsName;
        DataGridViewTextBoxColumn GoodsPrice;
        DataGridViewTextBoxColumn GoodsSalesVolume;
        DataGridViewTextBoxColumn GoodsMallName;
        DataGridViewTextBoxColumn GoodsSource;
        DataGridViewTextBoxColumn GoodsUrl;
        Label label16;
        DataGridView DGVUnreal;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        Button btnFilterKeyWordSetting;
        Button btnKeyWordSetting;
    }
}
