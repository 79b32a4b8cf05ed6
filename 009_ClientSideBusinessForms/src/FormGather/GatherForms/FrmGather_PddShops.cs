using Chromium;
using Chromium.Event;
using ClientSideBusiness.Common;
using ClientSideBusinessCommon;
using ClientSideBusinessModels;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using CCWin.SkinControl;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_PddShops : Form
    {
        /// <summary>
        /// TK
        /// </summary>
        Queue<string> tk = new Queue<string>();

        /// <summary>
        /// 买家中心 cookie(身份cookie)
        /// </summary>
        Queue<Buyer> buyers = new Queue<Buyer>();

        /// <summary>
        /// 代理ip队列
        /// </summary>
        Queue<string> proxyIp;

        /// <summary>
        /// 分页控件
        /// </summary>
        private PaginationControl paginationControl;
        /// <summary>
        /// 采集到的数据(最终数据)
        /// </summary>
        private List<GatherGoods> gatherGoodsList;

        /// <summary>
        /// 显式列表数据源
        /// </summary>
        private BindingList<GatherGoods> DgvDataSource;

        /// <summary>
        /// 非真实的数据
        /// </summary>
        private Queue<GatherGoods> unrealDataSource;

        /// <summary>
        /// 正常获取的线程
        /// </summary>
        private Task[] gatherTask;

        /// <summary>
        /// 导出的数据(最终数据)
        /// </summary>
        private List<string> gatherGoodsListExport;
        /// <summary>
        /// 通信身份管理
        /// </summary>
        private Dictionary<string, string> cookieAndVer;

        private int pddGatherTotal;
        private object pddGatherTotalLock;

        private string sortType;

        /// <summary>
        /// 该窗体负责采集哪个通道的数据
        /// </summary>
        private readonly string currentSource;

        //当热搜索关键词临时队列
        private Queue<string> tempKeywordQueue;

        //临时数据
        private Dictionary<string, int> tempThreadData;
        //指定店铺类型
        private string specifyShopType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel PanGather;
        private System.Windows.Forms.Panel PanGatherOperating;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox Txt_GatherLastPage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label LbRefVerification;
        private System.Windows.Forms.Label LbReliveTk;
        private System.Windows.Forms.Label LbValidBuyersRef;
        private System.Windows.Forms.CheckBox CbCrawlerByTK;
        private System.Windows.Forms.CheckBox CbCrawlerByLoginUser;
        private System.Windows.Forms.Label lblBuyersCount;
        private System.Windows.Forms.Label lblTkCount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cbPt;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cbZy;
        private System.Windows.Forms.CheckBox cbZm;
        private System.Windows.Forms.CheckBox cbQj;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopType;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopSalesVolume;
        private System.Windows.Forms.CheckBox CbCrawlerByProxyIp;
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.Button BtnInputTK;
        private System.Windows.Forms.Button BtnLoginPdd;
        private System.Windows.Forms.Button btnFilterKeyWordSetting;
        private System.Windows.Forms.Button btnKeyWordSetting;
    }
}
