/*
 * Declares the designer controls of a Taobao shop gathering window. These are a start-page box, a
 * buyer management button, start, stop and export buttons, and a goods grid with id, keyword,
 * name, price, sales, mall, source and link columns. The constructor does nothing beyond building
 * those controls, so no KeyPress filter is attached and Txt_GatherStartPage keeps the TextBox
 * default of accepting any typed character.
 */
using CCWin.SkinControl;
using ClientSideBusinessCore.Services;
using ClientSideBusinessCore.Services.AttributeServices;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using ClientSideBusinessCommon.Extensions;
using System.Net.NetworkInformation;
using static ClientSideBusinessCommon.Extensions.StringExtensions;
using System.Windows.Forms.VisualStyles;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public partial class FrmGather_TbShop : Form
    {
        public FrmGather_TbShop()
        {
            // Sole step of construction, so no handler is hooked before the designer layout
            // exists.
            InitializeComponent();
        }

        #region 控件
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button BtnTbBuyerMgr;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Nothing restricts typing in this box, so its text can be empty or non-numeric when read.
        /// </summary>
        private System.Windows.Forms.TextBox Txt_GatherStartPage;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsUrl;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsMallName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSalesVolume;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsId;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.DataGridViewTextBoxColumn MappingKeyWord;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Panel PanGatherOperating;
        private System.Windows.Forms.Panel PanGather;
        #endregion
    }
}
