using Chromium;
using Chromium.Event;
using ClientSideBusiness.Common;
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
using ClientSideBusinessModels;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessCommon;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_PddNew : Form
    {
        #region 全局变量

        /// <summary>
        /// 正常获取的线程
        /// </summary>
        private System.Threading.Tasks.Task[] gatherTask;

        /// <summary>
        /// 导出的数据(最终数据)
        /// </summary>
        private List<string> gatherGoodsListExport;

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
        /// 每页显示个数 
        /// </summary>
        private int DisplayCount = 1000;

        /// <summary>
        /// Anti-Content
        /// </summary>
        private string anti;

        /// <summary>
        /// CEF浏览器对象
        /// </summary>
        private Chromium.WebBrowser.ChromiumWebBrowser ChromeBrowser;

        /// <summary>
        /// 可以通过自定义请求上下文对象来配置代理（for cef）
        /// </summary>
        private Chromium.CfxRequestContext mCfxRequestContext;

        /// <summary>
        /// TK队列
        /// </summary>
        private Queue<string> tk;

        /// <summary>
        /// 代理ip队列
        /// </summary>
        private Queue<string> proxyIp;

        /// <summary>
        /// 添加通信身份请求头需要用到的数据
        /// </summary>
        private Dictionary<string, string> cookieAndVer;

        /// <summary>
        /// 显式列表数据源 - 该字段只是用来接收 DgvDataSource
        /// </summary>
        private BindingList<GatherGoods> _dgvDataSource;

        /// <summary>
        /// 分页控件
        /// </summary>
        private PaginationControl _paginationControl;

        /// <summary>
        /// 当前数据源商城来源
        /// </summary>
        private string currentSource;

        private int pddGatherTotal;
        private object pddGatherTotalLock;
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox Txt_GatherLastPage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox GroupBox_SortType;
        private System.Windows.Forms.RadioButton RadioBtn_SalesVolumeSort;
        private System.Windows.Forms.RadioButton RadioBtn_CompositeSort;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox CbCrawlerByTK;
        private System.Windows.Forms.CheckBox CbCrawlerByLoginUser;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox CbFilterable;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox Txt_LowestSold;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.TextBox Txt_MaximumSold;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox Txt_LowestPrice;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox Txt_MaximumPrice;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsId;
        private System.Windows.Forms.DataGridViewTextBoxColumn MappingKeyWord;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSalesVolume;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsMallName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsUrl;
        private System.Windows.Forms.Panel PanGather;
        private System.Windows.Forms.Panel PanGatherOperating;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.CheckBox CbCrawlerByProxyIp;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.Button btnFilterKeyWordSetting;
        private System.Windows.Forms.Button btnKeyWordSetting;
    }
}
