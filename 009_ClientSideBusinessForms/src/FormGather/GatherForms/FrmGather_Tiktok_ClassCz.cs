/*
 * Holds the state and controls of a short-video marketplace gathering window that works by
 * category. It has a sort ComboBox and five range filters, each a Lowest/Maximum TextBox pair
 * declared beside a CheckBox: price, sales, CosRatio, CosFree and ExpScore. Its state matches the
 * plain category window: a bound GatherGoods list, goods and buyer queues, a display counter, a
 * source string and a lock object, plus a StringBuilder for request parameters. The constructor
 * builds the controls, then limits typed input in the pagination panel and flowLayoutPanel1 to
 * digits, so those boxes also reject decimal points.
 */
using ClientSideBusinessCore.Services;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using ClientSideBusinessModels.RequestModels;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using CCWin.SkinControl;
using System.Text;
using System.Windows.Forms;
using ClientSideBusinessCore.Services.AttributeServices;
using Cookie = System.Net.Cookie;
using HttpItem = ClientSideBusinessModels.RequestModels.HttpItem;
using ClientSideBusinessCommon.Extensions;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    [Pages("Forms.FormGather.GatherForms.FrmGather_Tiktok_ClassCz")]
    public partial class FrmGather_Tiktok_ClassCz : Form
    {
        #region ——变量

        /// <summary>
        ///     封装请求参数的实体类
        /// </summary>
        private StringBuilder _requestSearchParame = new StringBuilder();


        #endregion

        #region ——Grid控件/数据源


        /// <summary>
        /// Zero at construction; the constructor does not touch it.
        /// </summary>
        private int DisplayCount = 0;
        /// <summary>
        /// BindingList raises ListChanged on each add or remove, so bound grids refresh. Readonly
        /// fixes the instance a binding holds.
        /// </summary>
        private readonly BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();
        /// <summary>
        /// First-in first-out buffer of GatherGoods with no built-in locking. Readonly, so it is
        /// never replaced.
        /// </summary>
        private readonly Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
        /// <summary>
        /// Buyers come out in the order they were queued. Queue&lt;T&gt;.Dequeue throws
        /// InvalidOperationException when the queue is empty, so Count has to be checked first.
        /// </summary>
        private readonly Queue<Buyer> buyers = new Queue<Buyer>();

        /// <summary>
        /// Null until assigned, so its members cannot be used before a value is set.
        /// </summary>
        private string currentSource;
        /// <summary>
        /// Private readonly lock target. No outside code can lock on it and the reference cannot be
        /// swapped.
        /// </summary>
        private readonly object queueLock = new object();
        #endregion

        public FrmGather_Tiktok_ClassCz()
        {
            // Must run before the loops, since PanelDataPagination and flowLayoutPanel1 are read
            // right after and are null until the designer code assigns them.
            InitializeComponent();
            #region ——当采集参数控件为TextBox时，处理KeyPress事件，只允许数字
            // Controls yields only direct children, so TextBoxes nested deeper in this panel are
            // not filtered.
            foreach (Control control in PanelDataPagination.Controls)
            {
                if (control is TextBox)
                {
                    control.KeyPress += (sender, e) =>
                    {
                        // Control characters such as Backspace and the digits 0-9 are allowed, and
                        // everything else is rejected, including '.'. So typing 12.5 into a
                        // filtered box ends up as 125.
                        if (!char.IsControl(e.KeyChar)
                            && !char.IsDigit(e.KeyChar))
                        {
                            // Handled = true stops the TextBox from inserting the character.
                            e.Handled = true;
                        }
                    };
                }
            }
            // Same rule for the direct TextBox children of flowLayoutPanel1. Pasted text is
            // inserted as a whole rather than key by key, so it is not checked character by
            // character here.
            foreach (Control control in flowLayoutPanel1.Controls)
            {
                if (control is TextBox)
                {
                    control.KeyPress += (sender, e) =>
                    {
                        if (!char.IsControl(e.KeyChar)
                            && !char.IsDigit(e.KeyChar))
                        {
                            e.Handled = true;
                        }
                    };
                }
            }

            #endregion
        }

        #region 控件
        private System.ComponentModel.IContainer components = null;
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
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.Button BtnTiktokBuyerMgr;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cbSort;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox Txt_MaximumPage;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Range boxes come in Lowest/Maximum pairs with one CheckBox each. A pair gets the digit
        /// rule only if its boxes sit directly in one of the two containers looped over in the
        /// constructor.
        /// </summary>
        private System.Windows.Forms.TextBox Txt_LowestCosRatio;
        private System.Windows.Forms.TextBox Txt_LowestSale;
        private System.Windows.Forms.TextBox Txt_LowestCosFree;
        private System.Windows.Forms.TextBox Txt_LowestPrice;
        private System.Windows.Forms.TextBox Txt_LowestExpScore;
        private System.Windows.Forms.Panel panel15;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox Txt_MaximumCosRatio;
        private System.Windows.Forms.TextBox Txt_MaximumSale;
        private System.Windows.Forms.TextBox Txt_MaximumCosFree;
        private System.Windows.Forms.TextBox Txt_MaximumPrice;
        private System.Windows.Forms.Panel panel16;
        private System.Windows.Forms.TextBox Txt_MaximumExpScore;
        private System.Windows.Forms.Panel panel14;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox cbCosRatio;
        private System.Windows.Forms.CheckBox cbGoodsSale;
        private System.Windows.Forms.CheckBox CbCosFree;
        private System.Windows.Forms.CheckBox cbGoodsPrice;
        private System.Windows.Forms.CheckBox cbExpScore;
        private System.Windows.Forms.ComboBox cbGoodsClass;
        private System.Windows.Forms.Label label4;
        #endregion
    }
}
