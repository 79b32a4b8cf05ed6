/*
 * Holds the state and controls of a short-video marketplace goods-detail gathering window. It has
 * a goods-link import button and a grid with id, shop, name, price, sales, good-comment ratio and
 * comment count columns. Filters come as Lowest/Maximum TextBox pairs, each declared with a
 * CheckBox, for sales, comment count, price and good-comment ratio. State is a bound GatherGoods
 * list, goods and buyer queues, a display counter, a source string, a lock object and a list of
 * imported goods strings. The constructor builds the controls and limits typed input to digits
 * only in the pagination panel.
 */
using ClientSideBusinessCommon.Extensions;
using ClientSideBusinessCore.Services;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using ClientSideBusinessModels.RequestModels;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Web;
using System.Windows.Forms;
using Cookie = System.Net.Cookie;
using CCWin.SkinControl;
using ClientSideBusinessCore.Services.AttributeServices;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    [Pages("Forms.FormGather.GatherForms.FrmGather_Tiktok_Goods_Detail")]
    public partial class FrmGather_Tiktok_Goods_Detail : Form
    {
        #region ——Grid控件/数据源

        /// <summary>
        /// Zero for each new window.
        /// </summary>
        private int DisplayCount = 0;
        /// <summary>
        /// BindingList notifies bound grids of each change, and readonly keeps the instance a
        /// binding holds.
        /// </summary>
        private readonly BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();
        /// <summary>
        /// First-in first-out buffer of GatherGoods; Queue&lt;T&gt; has no internal locking.
        /// </summary>
        private readonly Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
        /// <summary>
        /// Buyer entries are taken in insertion order, and Dequeue on an empty queue throws
        /// InvalidOperationException.
        /// </summary>
        private readonly Queue<Buyer> buyers = new Queue<Buyer>();
        /// <summary>
        /// Created empty rather than left null, so Count reads 0 and foreach runs zero times before
        /// anything is imported. It is not readonly, so the whole list can be replaced.
        /// </summary>
        private List<string> importGoods = new List<string>();

        private string currentSource;
        /// <summary>
        /// Private readonly lock target. Its reference never changes, so all lock statements on it
        /// share one monitor.
        /// </summary>
        private readonly object queueLock = new object();
        #endregion

        public FrmGather_Tiktok_Goods_Detail()
        {
            // Runs before the loop because PanelDataPagination is null until the designer code
            // assigns it.
            InitializeComponent();
            #region ——当采集参数控件为TextBox时，处理KeyPress事件，只允许数字
            // Only the direct TextBox children of PanelDataPagination get the filter, and the
            // constructor hooks no other container in this window.
            foreach (Control control in PanelDataPagination.Controls)
            {
                if (control is TextBox)
                {
                    control.KeyPress += (sender, e) =>
                    {
                        // Control characters pass so Backspace still works, and digits pass.
                        // Anything else is dropped, so typing 2, x, 0 leaves 20.
                        if (!char.IsControl(e.KeyChar)
                            && !char.IsDigit(e.KeyChar))
                        {
                            // Handled = true discards the key before it reaches the text.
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
        private System.Windows.Forms.Panel PanConditionSetting;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.DataGridView DGVUnreal;
        private System.Windows.Forms.Button BtnTiktokBuyerMgr;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox Txt_LowestSale;
        private System.Windows.Forms.TextBox Txt_LowestCommentCount;
        private System.Windows.Forms.TextBox Txt_LowestPrice;
        private System.Windows.Forms.TextBox Txt_LowestCommentNiceRatio;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox Txt_MaximumSale;
        private System.Windows.Forms.TextBox Txt_MaximumCommentCount;
        private System.Windows.Forms.TextBox Txt_MaximumPrice;
        private System.Windows.Forms.TextBox Txt_MaximumCommentNiceRatio;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox cbGoodsSale;
        private System.Windows.Forms.CheckBox CbCommentCount;
        private System.Windows.Forms.CheckBox cbGoodsPrice;
        private System.Windows.Forms.CheckBox cbCommentNiceRatio;
        private System.Windows.Forms.Button btnImportGoodsLink;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsSalesVolume;
        /// <summary>
        /// Grid columns declared for good-comment ratio and comment count, matching the two
        /// comment-based range filters above.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn CommentNiceRatio;
        private System.Windows.Forms.DataGridViewTextBoxColumn GoodsCommentCount;
        #endregion
    }
}
