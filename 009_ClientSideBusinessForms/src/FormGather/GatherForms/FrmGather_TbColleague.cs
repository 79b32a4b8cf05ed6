/*
 * Declares the fields and designer controls of a Taobao gathering window. It has a RichTextBox
 * target list, keyword and goods-link radio buttons, shop-mode and praise combo boxes, default,
 * sales and credit sort options, a minimum-sales box and a page range. The list field for grid
 * data starts null, unlike in the windows that create their own list, and paging is held by a
 * separate PaginationControl instance. The constructor builds the controls and then calls
 * EventRegister, so wiring happens only after every control exists. A Timer sits beside the
 * isHide, spe and y fields.
 */
using ClientSideBusinessCommon.Extensions;
using ClientSideBusinessCore.Services;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using RadioButton = System.Windows.Forms.RadioButton;
using static ClientSideBusinessCommon.Extensions.StringExtensions;


namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public partial class FrmGather_TbColleague : Form
    {
        #region ——变量
        GatherMode gatherMode;
        /// <summary>
        /// 排序参数
        /// </summary>
        private string sortType;
        private string tbShopRatesum;
        private string currentSource;
        private int tbGoodRate;

        /// <summary>
        /// The reference starts null, so it must be assigned before any paging call uses it, or
        /// member access throws NullReferenceException.
        /// </summary>
        private ClientSideBusiness.Common.PaginationControl paginationControl; //分页控件


        /// <summary>
        /// No initializer, unlike the two queues below, so this stays null until a list is created
        /// and assigned. Binding or adding to it before that throws.
        /// </summary>
        private BindingList<GatherGoods> dgvDataSource;
        private Queue<Buyer> buyers = new Queue<Buyer>();
        private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
        private bool isHide;
        /// <summary>
        /// Computed once when the instance is created, before the constructor body runs, by integer
        /// division of the primary screen height. A height of 1080 px gives 2, 768 px gives 1, and
        /// anything under 400 px gives 0. A later resolution change does not update it.
        /// </summary>
        private int spe = Screen.PrimaryScreen.Bounds.Height / 400;
        private int y = 1;

        #endregion

        #region 窗体

        public FrmGather_TbColleague()
        {
            // Builds the controls first, so EventRegister runs only when every designer control
            // already exists.
            InitializeComponent();
            this.EventRegister();
        }

        /// <summary>
        /// Lets only digits into the minimum-sales and page-range boxes, as the other gathering windows do.
        /// </summary>
        private void EventRegister()
        {
            foreach (TextBox box in new TextBox[] { txtMinSales, txtStartPage, txtEndPage })
            {
                box.KeyPress += delegate (object sender, KeyPressEventArgs e)
                {
                    if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                    {
                        e.Handled = true;
                    }
                };
            }
        }
        #endregion

        #region 控件
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.Panel PanGatherOperating;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Panel PanGather;
        private System.Windows.Forms.GroupBox grp_GatherConditions;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RichTextBox rtxtAimsGatherList;
        private CCWin.SkinControl.SkinRadioButton rbByGoodsLink;
        private CCWin.SkinControl.SkinRadioButton rbByKeyWord;
        private System.Windows.Forms.GroupBox grp_ShopSetting;
        private System.Windows.Forms.Label label4;
        private CCWin.SkinControl.SkinRadioButton rbCredit;
        private CCWin.SkinControl.SkinRadioButton rbSale;
        private CCWin.SkinControl.SkinRadioButton rbDefault;
        private CCWin.SkinControl.SkinComboBox cbPraise;
        private System.Windows.Forms.Label label3;
        private CCWin.SkinControl.SkinComboBox cbShopMode;
        private CCWin.SkinControl.SkinTextBox txtMinSales;
        private CCWin.SkinControl.SkinTextBox txtEndPage;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private CCWin.SkinControl.SkinTextBox txtStartPage;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Timer tHide;
        private System.Windows.Forms.Button btnTbAccountVerify;
        private System.Windows.Forms.Button BtnTbBuyerMgr;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DataGridViewTextBoxColumn MappingKeyWord;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        #endregion

    }
}
