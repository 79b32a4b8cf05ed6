using ClientSideBusiness.Common;
using ClientSideBusiness.Forms.CommonForms;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_SpelledGroup : Form
    {
        PaginationControl paginationControl;

        Task[] gatherTask;

        List<string> gatherGoodsListExport = new List<string>();

        List<GatherGoods> gatherGoodsList = new List<GatherGoods>();

        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

        Queue<string> tk;

        Queue<string> proxyIp;

        Queue<string> tempKeywordQueue;

        int tempPage;

        Dictionary<string, string> cookieAndVer;

        CtmList<GatherGoods> rangeData = new CtmList<GatherGoods>();

        object pddGatherTotalLock = new object();

        int pddGatherTotal;

        string sortType;

        string currentSource;

        IContainer components;
        RadioButton RadioBtn_CompositeSort;
        Label label5;
        TextBox txtHighPrice;
        GroupBox GroupBox_SortType;
        RadioButton RadioBtn_SalesVolumeSort;
        Label label1;
        Panel PanGather;
        Panel PanGatherOperating;
        Button BtnStartGather;
        Button BtnStopGather;
        Button BtnExportGatherData;
        Panel PanGatherData;
        Panel PanelDataPagination;
        DataGridView DgvData;
        Panel PanConditionSetting;
        GroupBox groupBox4;
        CheckBox CbFilterable;
        Panel panel2;
        TextBox Txt_GatherLastPage;
        Label label2;
        GroupBox groupBox2;
        Panel panel3;
        Label label8;
        TextBox txtLowPrice;
        TextBox txtSpeciftLowSales;
        Label label6;
        DataGridViewTextBoxColumn GoodsId;
        DataGridViewTextBoxColumn MappingKeyWord;
        DataGridViewTextBoxColumn GoodsName;
        DataGridViewTextBoxColumn GoodsPrice;
        DataGridViewTextBoxColumn GoodsSalesVolume;
        Label label4;
        GroupBox groupBox6;
        Label lblBuyersCount;
        Label lblTkCount;
        CheckBox CbCrawlerByTK;
        CheckBox CbCrawlerByLoginUser;
        LinkLabel linkLabel1;
        Panel panel4;
        Label label3;
        DataGridView DGVUnreal;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        Button BtnInputTK;
        Button BtnLoginPdd;
        Button btnFilterKeyWordSetting;
        Button btnKeyWordSetting;
    }
}
