/*
 * Declares the private state of a Windows Forms screen built around GatherGoods rows. A
 * BindingList feeds the main grid, and first-in, first-out queues hold GatherGoods and Buyer
 * entries, alongside a list of imported strings. Range filters pair a lowest and a maximum TextBox
 * with a CheckBox for price, sales, comment count, positive-comment ratio and shop item count, and
 * a further box caps the page count. Paging uses first, previous, next and last links, plus a
 * page-number box with a jump link and a page-total label.
 */
using ClientSideBusinessCommon;
using ClientSideBusinessCore;
using ClientSideBusinessModels;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.GatherModels;
using FontAwesome.Sharp;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
	public class FrmGather_Tiktok_Guess_Like : Form
	{
		/// <summary>
		/// The body is empty, so if this handler is attached to a Paint event it draws nothing and
		/// the panel keeps its default look.
		/// </summary>
		private void PanelDataPagination_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// A field initializer sets this once per form instance from GlobalData.RandomInt(100,
		/// 401), before any constructor body runs. It is not readonly, so code in the class may
		/// replace it later.
		/// </summary>
		private int DisplayCount = GlobalData.RandomInt(100, 401);

		/// <summary>
		/// BindingList raises ListChanged on each add, remove or reset, so a grid bound to it
		/// refreshes without being rebound. It starts empty, so a bound grid shows no rows until
		/// items arrive.
		/// </summary>
		private BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

		/// <summary>
		/// Dequeue returns the oldest item first and throws InvalidOperationException on an empty
		/// queue, so Count must be checked before dequeuing.
		/// </summary>
		private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
		/// <summary>
		/// The same first-in, first-out rule and empty-queue exception apply to Buyer entries.
		/// </summary>
		private Queue<Buyer> buyers = new Queue<Buyer>();
		/// <summary>
		/// A List keeps insertion order and accepts duplicates and null, so a string added twice is
		/// held twice.
		/// </summary>
		private List<string> importGoods = new List<string>();

		/// <summary>
		/// Label text for this form; it matches none of the labels declared by the other gather
		/// forms.
		/// </summary>
		private string currentSource = "Tiktok 猜你喜欢";

		/// <summary>
		/// Because it is private and readonly, no outside code can lock on this object and the
		/// reference cannot change between entering and leaving a lock, so lock blocks on it
		/// exclude each other.
		/// </summary>
		private readonly object queueLock = new object();

		private IContainer components = null;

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

		private Label label4;

		/// <summary>
		/// Lower bound of the shop item count range, used with Txt_MaximumMallGoodsCount and
		/// cbMallGoodsCount. FrmGather_Tiktok_Mall_All has the same price, sales and comment
		/// filters but lacks this pair.
		/// </summary>
		private TextBox Txt_LowestMallGoodsCount;

		private Panel panel11;

		private TextBox Txt_MaximumMallGoodsCount;

		private Panel panel10;

		private CheckBox cbMallGoodsCount;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;

		private DataGridViewTextBoxColumn GoodsId;

		private DataGridViewTextBoxColumn ShopName;

		private DataGridViewTextBoxColumn GoodsName;

		private DataGridViewTextBoxColumn GoodsPrice;

		private DataGridViewTextBoxColumn GoodsSalesVolume;

		private DataGridViewTextBoxColumn ShopGoodsCount;

		private DataGridViewTextBoxColumn CommentNiceRatio;

		private DataGridViewTextBoxColumn GoodsCommentCount;

		private Label label9;

		/// <summary>
		/// The limit arrives as free text, so it must be parsed before use; an empty or non-numeric
		/// entry yields no number.
		/// </summary>
		private TextBox Txt_MaximumPage;

		private Panel panel16;

		private Label label5;
	}
}
