using Chromium;
using Chromium.Event;
using ClientSideBusiness.Common;
using ClientSideBusinessModels;
using ClientSideBusinessModels.GatherModels;
using CCWin.SkinControl;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Chromium.WebBrowser;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_PddRank : Form
    {
        private PaginationControl _paginationControl;
        private BindingList<GatherGoods> _dgvDataSource;
        private Queue<GatherGoods> unrealDataSource;
        private List<string> _specifyCategoryList;
        private string currentSource;
        private int _gatherTotalCount;
        private object lockTotal;
        private int tempIntiPage;
        private string tempParentTabIds;
        private Queue<string> tempTabIds;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Panel PanGather;
        private System.Windows.Forms.Panel PanGatherOperating;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TreeView Tv_PddHotListCategoryData;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox CbCrawlerByTK;
        private System.Windows.Forms.CheckBox CbCrawlerByLoginUser;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panAntiStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label lblAntiStatus;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.CheckBox cbIsFilterGoodsByKeyWord;
        private System.Windows.Forms.CheckBox cbIsOnlySpell;
        private System.Windows.Forms.Label label13;
        private CCWin.SkinControl.SkinTextBox txtMinSales;
        private System.Windows.Forms.Label label12;
        private CCWin.SkinControl.SkinTextBox txtMaxPrice;
        private System.Windows.Forms.Label label11;
        private CCWin.SkinControl.SkinTextBox txtMinPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn MappingKeyWord;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSalesVolume;
        private System.Windows.Forms.DataGridViewTextBoxColumn IsSpell;
        private System.Windows.Forms.Button btnClearData;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.Button BtnInputTK;
        private System.Windows.Forms.Button BtnLoginPdd;
    }
}
