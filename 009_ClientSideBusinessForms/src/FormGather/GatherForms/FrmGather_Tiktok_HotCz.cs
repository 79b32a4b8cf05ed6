/*
 * Declares the private state of a Windows Forms screen that lists GatherGoods with a keyword
 * column. It adds a StringBuilder for assembling request parameters, a sort ComboBox and buttons
 * for keyword and filter-keyword settings. Range filters pair lowest and maximum TextBoxes with
 * CheckBoxes for price, sales, cos ratio, cos fee and experience score, and cbFilterKeyword
 * switches keyword filtering. The grid, the queues, the lock object and the paging links follow
 * the same layout as the other gather forms.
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
	public class FrmGather_Tiktok_HotCz : Form
	{
		/// <summary>
		/// The body is empty, so if this handler is attached to a Paint event it contributes no
		/// drawing.
		/// </summary>
		private void PanelDataPagination_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Appends accumulate until Clear() or Length = 0 resets the builder. Building a fresh
		/// parameter string therefore needs a reset first, or the new text lands after the previous
		/// one.
		/// </summary>
		private StringBuilder _requestSearchParame = new StringBuilder();

		/// <summary>
		/// Set once per instance by the initializer from GlobalData.RandomInt(100, 401); it is not
		/// readonly, so code in the class can overwrite it.
		/// </summary>
		private int DisplayCount = GlobalData.RandomInt(100, 401);

		private BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

		/// <summary>
		/// Dequeue yields the earliest GatherGoods added and throws on an empty queue, so check
		/// Count first.
		/// </summary>
		private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
		/// <summary>
		/// Buyer entries leave in the order they were enqueued.
		/// </summary>
		private Queue<Buyer> buyers = new Queue<Buyer>();

		/// <summary>
		/// FrmGather_Tiktok_SameMall declares identical text here, so this label alone cannot tell
		/// those two forms' data apart.
		/// </summary>
		private string currentSource = "Tiktok 爆词";

		/// <summary>
		/// It is private and readonly, so no outside code can take this lock and the reference
		/// cannot change between acquiring and releasing it.
		/// </summary>
		private readonly object queueLock = new object();

		/// <summary>
		/// There is no initializer, so the runtime default for a reference field, null, holds until
		/// code assigns a container.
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

		private DataGridViewTextBoxColumn GoodsId;

		/// <summary>
		/// Grid column for the keyword matched to each row. The other grid columns are id, name,
		/// price, sales, shop name, source and link.
		/// </summary>
		private DataGridViewTextBoxColumn MappingKeyWord;

		private DataGridViewTextBoxColumn GoodsName;

		private DataGridViewTextBoxColumn GoodsPrice;

		private DataGridViewTextBoxColumn GoodsSalesVolume;

		private DataGridViewTextBoxColumn GoodsMallName;

		private DataGridViewTextBoxColumn GoodsSource;

		private DataGridViewTextBoxColumn GoodsUrl;

		private Panel PanConditionSetting;

		private Label label22;

		private DataGridView DGVUnreal;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;

		private Button btnFilterKeyWordSetting;

		private Button btnKeyWordSetting;

		private Button BtnTiktokBuyerMgr;

		private GroupBox groupBox2;

		/// <summary>
		/// A ComboBox returns SelectedIndex -1 when nothing is chosen, so reading a sort choice has
		/// to allow for that case.
		/// </summary>
		private ComboBox cbSort;

		private Label label9;

		private Label label8;

		private Label label7;

		private Label label3;

		private Label label2;

		private Label label6;

		private TextBox Txt_MaximumPage;

		private Label label1;

		/// <summary>
		/// Lower bound of the cos ratio range, entered as text and paired with Txt_MaximumCosRatio
		/// and cbCosRatio.
		/// </summary>
		private TextBox Txt_LowestCosRatio;

		private TextBox Txt_LowestSale;

		private TextBox Txt_LowestCosFree;

		private TextBox Txt_LowestPrice;

		private TextBox Txt_LowestExpScore;

		private Panel panel15;

		private Panel panel9;

		private Panel panel6;

		private Panel panel4;

		private Panel panel2;

		private TextBox Txt_MaximumCosRatio;

		private TextBox Txt_MaximumSale;

		private TextBox Txt_MaximumCosFree;

		private TextBox Txt_MaximumPrice;

		private Panel panel16;

		private TextBox Txt_MaximumExpScore;

		private Panel panel14;

		private Panel panel7;

		private Panel panel5;

		private Panel panel3;

		private Panel panel1;

		private CheckBox cbCosRatio;

		private CheckBox cbGoodsSale;

		private CheckBox CbCosFree;

		private CheckBox cbGoodsPrice;

		private CheckBox cbExpScore;

		/// <summary>
		/// Unlike the range filters, this has no text pair; it is a single on/off switch.
		/// </summary>
		private CheckBox cbFilterKeyword;
	}
}
