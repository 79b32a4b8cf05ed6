using Chromium;
using Chromium.Event;
using ClientSideBusiness.Common;
using ClientSideBusinessModels.GatherModels;
using CCWin.SkinControl;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Net.Http.Headers;
using ClientSideBusinessCommon;
using ClientSideBusinessModels.BuyerModels;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_PddShopDetail : Form
    {
        #region 全局变量
        private int pddGatherTotal;
        private object pddGatherTotalLock;
        private Queue<string> pddMallId;
        private Queue<GatherGoods> unrealDataSource;
        private PaginationControl paginationControl;
        private List<GatherGoods> gatherGoodsList;
        private BindingList<GatherGoods> DgvDataSource;
        private Task[] gatherTask;
        /// <summary>
        /// 该窗体负责采集哪个店铺详情通道的数据
        /// </summary>
        private string currentSource;
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button BtnImportMallID;
        private System.Windows.Forms.Label LbRefVerification;
        private System.Windows.Forms.Label LbValidBuyersRef;
        private System.Windows.Forms.CheckBox CbCrawlerByTK;
        private System.Windows.Forms.CheckBox CbCrawlerByLoginUser;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.Panel PanGather;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.Panel PanGatherOperating;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cbExportedDoNotDelData;
        private System.Windows.Forms.Label label6;
        private CCWin.SkinControl.SkinTextBox txtMaxSalesCount;
        private System.Windows.Forms.Label label7;
        private CCWin.SkinControl.SkinTextBox txtMinSalesCount;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;
        private CCWin.SkinControl.SkinTextBox txtMaxFansCount;
        private CCWin.SkinControl.SkinTextBox txtMaxCommentCount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private CCWin.SkinControl.SkinTextBox txtMinFansCount;
        private CCWin.SkinControl.SkinTextBox txtMinCommentCount;
        private System.Windows.Forms.Label label12;
        private CCWin.SkinControl.SkinTextBox txtMaxGoodsCount;
        private System.Windows.Forms.Label label11;
        private CCWin.SkinControl.SkinTextBox txtMinGoodsCount;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.Button BtnInputTK;
        private System.Windows.Forms.Button BtnLoginPdd;
        private System.Windows.Forms.Button btnFilterKeyWordSetting;
        private System.Windows.Forms.Button btnKeyWordSetting;
    }
}
