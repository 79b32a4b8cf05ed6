/*
 * Declares the private state of a Windows Forms screen listing goods rows with columns for id,
 * shop name, goods name, price, sales, positive-comment ratio and comment count. Range filters
 * pair lowest and maximum TextBoxes with CheckBoxes for sales, comment count, price and
 * positive-comment ratio, with a separate page-cap box. Goods links can be imported into a string
 * list. It shares the bound grid list, the GatherGoods and Buyer queues, the lock object and the
 * paging links with the other gather forms, but it has no shop item count filter or column.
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
	public class FrmGather_Tiktok_Mall_All : Form
	{
		/// <summary>
		/// The body is empty, so the panel keeps its default painting.
		/// </summary>
		private void PanelDataPagination_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Assigned by a field initializer from GlobalData.RandomInt(100, 401), once per instance;
		/// it remains writable afterwards.
		/// </summary>
		private int DisplayCount = GlobalData.RandomInt(100, 401);

		/// <summary>
		/// A BindingList signals every change through ListChanged, so a grid bound to it needs no
		/// rebinding.
		/// </summary>
		private BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

		/// <summary>
		/// Dequeue gives back the earliest GatherGoods added and throws if the queue is empty.
		/// </summary>
		private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
		/// <summary>
		/// Buyer entries come out in insertion order.
		/// </summary>
		private Queue<Buyer> buyers = new Queue<Buyer>();
		/// <summary>
		/// Duplicates and null are kept and order is preserved, so a link imported twice appears
		/// twice.
		/// </summary>
		private List<string> importGoods = new List<string>();

		/// <summary>
		/// Label text unique to this form among the gather forms.
		/// </summary>
		private string currentSource = "Tiktok 全站";

		/// <summary>
		/// Private and readonly, so only this class can lock on it and the object is never
		/// replaced.
		/// </summary>
		private readonly object queueLock = new object();

		/// <summary>
		/// Left without an initializer, so it is null until assigned.
		/// </summary>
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

		/// <summary>
		/// Lower bound of the sales range, read as text, with Txt_MaximumSale as the upper bound
		/// and cbGoodsSale as its switch.
		/// </summary>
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

		/// <summary>
		/// Goes with the importGoods list, which keeps every imported entry in order, repeats
		/// included.
		/// </summary>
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

		/// <summary>
		/// The value arrives as a string, so it must be parsed before it can limit paging; empty or
		/// non-numeric text gives no number.
		/// </summary>
		private TextBox Txt_MaximumPage;

		private Panel panel16;

		private Label label4;
	}
}
