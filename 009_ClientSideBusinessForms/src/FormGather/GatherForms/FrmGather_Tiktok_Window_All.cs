/*
 * Declares the state and controls of a goods-gathering window. Gathered GatherGoods are held in a
 * bindable list shown in DgvData. Alongside it sit a second GatherGoods queue, a queue of Buyer
 * records and a list of imported link strings. Lower and upper text boxes for sale count, comment
 * count, price and comment nice ratio each sit next to a check box, together with a maximum page
 * box, page links and start, stop, export and import buttons. GatherMode names the two input
 * kinds, keyword or goods link.
 */
using Chromium;
using Chromium.WebBrowser;
using ClientSideBusiness.Common;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using FontAwesome.Sharp;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_Tiktok_Window_All : Form
    {
        private int DisplayCount = 0;
        /// <summary>
        /// Adding or removing items raises ListChanged, so a grid bound to this list redraws
        /// itself; changes made on a worker thread must be marshalled to the UI thread first.
        /// </summary>
        BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

        /// <summary>
        /// Queue gives first-in, first-out order and raises no change events. Dequeue on an empty
        /// queue throws, and Queue&lt;T&gt; is not thread-safe, so shared use needs one common
        /// lock.
        /// </summary>
        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        Queue<Buyer> buyers = new Queue<Buyer>();
        /// <summary>
        /// List keeps duplicates, so a link added twice appears twice unless it is checked before
        /// adding.
        /// </summary>
        List<string> importGoods = new List<string>();

        /// <summary>
        /// Starts as "tb"; it is not readonly, so it can be reassigned while the form is open.
        /// </summary>
        string currentSource = "tb";
        /// <summary>
        /// Private and readonly, so outside code cannot lock on it and the reference cannot change
        /// between entering and leaving a lock block.
        /// </summary>
        private readonly object queueLock = new object();

        private IContainer components;
        private Panel PanGatherData;
        private Panel PanelDataPagination;
        private Label lblTip2;
        private Label lblTip1;
        private PictureBox PicBoxLoading;
        private Label label15;
        private Label label14;
        private Label lblPageSum;
        private LinkLabel linkLbl_Jump;
        private Panel panel8;
        private Label label12;
        private TextBox txtPageNum;
        private Label label11;
        private LinkLabel linkLbl_PreviousPage;
        private LinkLabel linkLbl_LastPage;
        private LinkLabel linkLbl_NextPage;
        private LinkLabel linkLbl_StartPage;
        private DataGridView DgvData;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button BtnStartGather;
        private Button BtnStopGather;
        private Button BtnExportGatherData;
        private Panel PanConditionSetting;
        private Label label22;
        private DataGridView DGVUnreal;
        private Button BtnTiktokBuyerMgr;
        private GroupBox groupBox2;
        private Label label3;
        private Label label2;
        private Label label6;
        private Label label1;
        private TextBox Txt_LowestSale;
        private TextBox Txt_LowestCommentCount;
        private TextBox Txt_LowestPrice;
        private TextBox Txt_LowestCommentNiceRatio;
        private Panel panel9;
        private Panel panel6;
        private Panel panel4;
        private Panel panel2;
        private TextBox Txt_MaximumSale;
        private TextBox Txt_MaximumCommentCount;
        private TextBox Txt_MaximumPrice;
        private TextBox Txt_MaximumCommentNiceRatio;
        private Panel panel7;
        private Panel panel5;
        private Panel panel3;
        private Panel panel1;
        private CheckBox cbGoodsSale;
        private CheckBox CbCommentCount;
        private CheckBox cbGoodsPrice;
        private CheckBox cbCommentNiceRatio;
        private Button btnImportGoodsLink;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private DataGridViewTextBoxColumn GoodsId;
        private DataGridViewTextBoxColumn ShopName;
        private DataGridViewTextBoxColumn GoodsName;
        private DataGridViewTextBoxColumn GoodsPrice;
        private DataGridViewTextBoxColumn GoodsSalesVolume;
        private DataGridViewTextBoxColumn CommentNiceRatio;
        private DataGridViewTextBoxColumn GoodsCommentCount;
        private Label label9;
        private TextBox Txt_MaximumPage;
        private Panel panel16;
        private Label label4;
    }

    /// <summary>
    /// Internal, so usable only inside this assembly; KeyWord is 0 and GoodsLink is 1, so a
    /// GatherMode field left unset reads as KeyWord.
    /// </summary>
    internal enum GatherMode
    {
        KeyWord,
        GoodsLink,
    }
}
