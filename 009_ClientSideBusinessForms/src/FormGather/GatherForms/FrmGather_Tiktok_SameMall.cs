/*
 * Declares the private state of a Windows Forms screen whose grid lists shops by id, keyword,
 * name, positive-comment ratio, sales and item count. A StringBuilder assembles request
 * parameters. Filters are lowest and maximum text pairs with CheckBoxes for goods sales count,
 * goods count and experience score, plus a page cap, a sort ComboBox and a keyword-filter switch.
 * The bound list, queues, lock object and paging controls follow the shared gather-form layout.
 */
using ClientSideBusinessCore;
using ClientSideBusinessCommon;
using ClientSideBusinessModels;
using ClientSideBusinessModels.GatherModels;
using FontAwesome.Sharp;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Windows.Forms;
using ClientSideBusinessModels.BuyerModels;
using System.Runtime.CompilerServices;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
	public class FrmGather_Tiktok_SameMall : Form
	{
		/// <summary>
		/// The body is empty, so it adds no drawing.
		/// </summary>
		private void PanelDataPagination_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Text keeps accumulating across appends until Clear() or Length = 0, so each new
		/// parameter string needs a reset first or it will trail the old one.
		/// </summary>
		private StringBuilder _requestSearchParame = new StringBuilder();

		/// <summary>
		/// Chosen per instance by GlobalData.RandomInt(100, 401) in a field initializer; the field
		/// can be reassigned.
		/// </summary>
		private int DisplayCount = GlobalData.RandomInt(100, 401);

		/// <summary>
		/// Holds shop rows as GatherGoods; a grid bound to it updates as items are added or
		/// removed.
		/// </summary>
		private BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

		/// <summary>
		/// Oldest-first retrieval; calling Dequeue on an empty queue throws
		/// InvalidOperationException.
		/// </summary>
		private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
		private Queue<Buyer> buyers = new Queue<Buyer>();

		/// <summary>
		/// FrmGather_Tiktok_HotCz declares the same text, so records labelled with it cannot be
		/// traced to one form by this value alone.
		/// </summary>
		private string currentSource = "Tiktok 爆词";

		/// <summary>
		/// Because it is private and readonly, the lock target cannot be taken from outside or
		/// swapped mid-lock.
		/// </summary>
		private readonly object queueLock = new object();

		/// <summary>
		/// With no initializer it defaults to null.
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

		private Button btnFilterKeyWordSetting;

		private Button btnKeyWordSetting;

		private Button BtnTiktokBuyerMgr;

		private GroupBox groupBox2;

		/// <summary>
		/// Reports SelectedIndex -1 when no choice has been made.
		/// </summary>
		private ComboBox cbSort;

		private Label label9;

		private Label label8;

		private Label label2;

		private Label label6;

		private TextBox Txt_MaximumPage;

		private Label label1;

		/// <summary>
		/// Lower bound of the goods sales count range; its upper bound is Txt_MaximumGoodsSaleCount
		/// and its switch is CbGoodsSaleCount.
		/// </summary>
		private TextBox Txt_LowestGoodsSaleCount;

		private TextBox Txt_LowestGoodsCount;

		private TextBox Txt_LowestExpScore;

		private Panel panel6;

		private Panel panel4;

		private Panel panel2;

		private TextBox Txt_MaximumGoodsSaleCount;

		private TextBox Txt_MaximumGoodsCount;

		private Panel panel16;

		private TextBox Txt_MaximumExpScore;

		private Panel panel5;

		private Panel panel3;

		private Panel panel1;

		private CheckBox CbGoodsSaleCount;

		private CheckBox cbGoodsCount;

		private CheckBox cbExpScore;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;

		private DataGridViewTextBoxColumn ShopId;

		private DataGridViewTextBoxColumn MappingKeyWord;

		private DataGridViewTextBoxColumn ShopName;

		private DataGridViewTextBoxColumn CommentNiceRatio;

		private DataGridViewTextBoxColumn ShopSalesVolume;

		private DataGridViewTextBoxColumn ShopGoodsCount;

		private Label label3;

		/// <summary>
		/// A single on/off switch with no paired text box.
		/// </summary>
		private CheckBox cbFilterKeyword;
	}
}
