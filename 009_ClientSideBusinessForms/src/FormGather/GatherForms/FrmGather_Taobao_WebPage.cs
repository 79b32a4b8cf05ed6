/*
 * Holds the state and designer controls of a Taobao gathering window in simple mode. The state is
 * a list of GatherGoods for grid binding, two first-in first-out queues, a sort string, a source
 * string and a lock object. The controls cover price, sort, goods-kind, page-range and pagination
 * settings. The constructor first builds the controls, then walks three containers and hooks a
 * KeyPress filter onto each TextBox among their direct children, so typed input stays numeric
 * before any gathering starts. The Pages attribute on the class carries its namespace path after
 * the root name.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using Chromium;
using CCWin.SkinControl;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using FontAwesome.Sharp;
using Newtonsoft.Json;
using ClientSideBusinessCore.Services;
using ClientSideBusinessCore.Services.AttributeServices;
using ClientSideBusinessModels.RequestModels;
using RadioButton = System.Windows.Forms.RadioButton;
using Label = System.Windows.Forms.Label;
using Chromium.Event;
using System.Text;
using static ClientSideBusinessCommon.Extensions.StringExtensions;
using Chromium.Remote;
using DrawingRectangle = System.Drawing.Rectangle;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    /// <summary>
    /// 淘宝采集-简易模式窗口
    /// </summary>
    [Pages("Forms.FormGather.GatherForms.FrmGather_Taobao_WebPage")]
    public partial class FrmGather_Taobao_WebPage : Form
    {
        #region 私有变量
        /// <summary>
        ///     封装请求参数的实体类
        /// </summary>
        private StringBuilder _requestSearchParame = new StringBuilder();

        /// <summary>
        /// Readonly, so the value 44 is fixed for the life of the window and no later code can
        /// reassign it.
        /// </summary>
        private readonly int _searchPageBase = 44;
        /// <summary>
        /// Counter that starts at zero for every new window instance; the constructor does not
        /// change it.
        /// </summary>
        private int DisplayCount = 0;
        /// <summary>
        /// Starts as string.Empty instead of null, so calling string members on it cannot throw
        /// before a sort option is chosen.
        /// </summary>
        private string _sort = string.Empty;
        /// <summary>
        /// BindingList raises ListChanged on every add, remove or reset, so a grid bound to it
        /// redraws without a manual refresh. Readonly keeps the one instance that a binding holds
        /// for the window's lifetime.
        /// </summary>
        private readonly BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();
        /// <summary>
        /// First-in first-out buffer of GatherGoods. Queue&lt;T&gt; has no internal
        /// synchronization, so any use from more than one thread needs a lock taken around it.
        /// </summary>
        private readonly Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
        /// <summary>
        /// Buyer entries come out in the order they were added. Readonly means the queue can be
        /// emptied or refilled but the instance is never replaced.
        /// </summary>
        private readonly Queue<Buyer> buyers = new Queue<Buyer>();
        private bool isOnlyTbGoods = false;
        private string currentSource;
        /// <summary>
        /// Dedicated monitor object. Because it is private, no outside code can lock on it, and
        /// because it is readonly, every lock statement sees the same instance, so two threads
        /// cannot end up locking different objects.
        /// </summary>
        private readonly object queueLock = new object();
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmGather_Taobao_WebPage()
        {
            // Must run before the loops below. The panel fields have no initializer and are null
            // until the designer code assigns them, so reading their Controls first would throw
            // NullReferenceException.
            InitializeComponent();
            // Controls enumerates only direct children, so a TextBox nested inside an inner Panel
            // or GroupBox of PanConditionSetting is not visited and gets no filter.
            foreach (Control conditionSetTextTag in PanConditionSetting.Controls)
            {
                if (conditionSetTextTag is TextBox)
                {
                    // One anonymous handler is attached per box, once, and it lives as long as the
                    // box does.
                    conditionSetTextTag.KeyPress += delegate (object sender, KeyPressEventArgs e)
                    {
                        // Condition values may be decimal, so digits and '.' pass, as do control
                        // characters such as Backspace. For example, typing 1, 2, '.', 5 gives
                        // 12.5, while a letter or '-' is dropped. The check looks at one key at a
                        // time, so it does not limit how many dots are entered.
                        if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && !(e.KeyChar == '.'))
                        {
                            // Handled = true tells the TextBox to discard the character, so it
                            // never reaches the text.
                            e.Handled = true;
                        }
                    };
                }
            }
            // Pagination boxes accept whole numbers only. Unlike the condition filter, '.' is
            // rejected here, so a page such as 3 can be typed but 3.5 cannot.
            foreach (Control control in PanelDataPagination.Controls)
            {
                if (control is TextBox)
                {
                    control.KeyPress += delegate (object sender, KeyPressEventArgs e)
                    {
                        if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                        {
                            e.Handled = true;
                        }
                    };
                }
            }
            // Same digits-only filter for the TextBoxes directly inside flowLayoutPanel1. '.' and
            // '-' are rejected, so only non-negative whole numbers can be typed, though a box can
            // still be left empty.
            foreach (Control control in flowLayoutPanel1.Controls)
            {
                if (control is TextBox)
                {
                    control.KeyPress += delegate (object sender, KeyPressEventArgs e)
                    {
                        if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                        {
                            e.Handled = true;
                        }
                    };
                }
            }
        }



        #endregion

        #region 控件
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox Txt_LowestPrice;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox Txt_MaximumPrice;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.GroupBox GroupBox_SortType;
        private System.Windows.Forms.RadioButton RadioBtn_SalesVolumeSort;
        private System.Windows.Forms.RadioButton RadioBtn_CompositeSort;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox CheckBox_TmallGoods;
        private System.Windows.Forms.CheckBox CheckBox_FreeShipping;
        private System.Windows.Forms.CheckBox IsFreightInsurance;
        private System.Windows.Forms.CheckBox IsSecondHand;
        private System.Windows.Forms.CheckBox IsQualityProduct;
        private System.Windows.Forms.CheckBox IsNewGoods;
        private System.Windows.Forms.CheckBox IsSevenDaysReturnOfGoods;
        private System.Windows.Forms.RadioButton Rb_UserLikePrice;
        private System.Windows.Forms.RadioButton Rb_UserCustomPrice;
        private System.Windows.Forms.RadioButton RadioBtn_TotalPrice_Desc;
        private System.Windows.Forms.RadioButton RadioBtn_TotalPrice_Asc;
        private System.Windows.Forms.RadioButton RadioBtn_Price_Asc;
        private System.Windows.Forms.RadioButton RadioBtn_Price_Desc;
        private System.Windows.Forms.RadioButton RadioBtn_CreditSort;
        private System.Windows.Forms.CheckBox IsPublicWelfare;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox Txt_GatherLastPage;
        private System.Windows.Forms.TextBox Txt_GatherStartPage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel PanGatherData;
        private System.Windows.Forms.Panel PanelDataPagination;
        private System.Windows.Forms.Label lblTip2;
        private System.Windows.Forms.Label lblTip1;
        private System.Windows.Forms.PictureBox PicBoxLoading;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label lblPageSum;
        private System.Windows.Forms.LinkLabel linkLbl_Jump;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtPageNum;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.LinkLabel linkLbl_PreviousPage;
        private System.Windows.Forms.LinkLabel linkLbl_LastPage;
        private System.Windows.Forms.LinkLabel linkLbl_NextPage;
        private System.Windows.Forms.LinkLabel linkLbl_StartPage;
        private System.Windows.Forms.DataGridView DgvData;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button BtnStartGather;
        private System.Windows.Forms.Button BtnStopGather;
        private System.Windows.Forms.Button BtnExportGatherData;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsId;
        private System.Windows.Forms.DataGridViewTextBoxColumn MappingKeyWord;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSalesVolume;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsMallName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsUrl;
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.CheckBox CheckBox_TbGoods;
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
        #endregion
    }
}
