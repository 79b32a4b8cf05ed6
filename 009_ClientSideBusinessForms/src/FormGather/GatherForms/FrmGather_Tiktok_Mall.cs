/*
 * Declares the private state of a Windows Forms screen whose grid rows describe shops. The columns
 * are shop id, matched keyword, name, positive-comment ratio, sales and item count, all held as
 * GatherGoods in a bound list. Filters cover goods sales count, goods count and experience score
 * as lowest and maximum text pairs with CheckBoxes, plus a page cap, a sort ComboBox and a
 * keyword-filter switch. The same queues, lock object and paging controls as the other gather
 * forms are declared here.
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
using System.Web;
using System.Windows.Forms;
using ClientSideBusinessModels.BuyerModels;
using System.Runtime.CompilerServices;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
	public class FrmGather_Tiktok_Mall : Form
	{
		/// <summary>
		/// The body is empty, so it adds nothing to the panel's drawing.
		/// </summary>
		private void PanelDataPagination_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Initialized per instance from GlobalData.RandomInt(100, 401) before any constructor body
		/// runs; the field stays writable.
		/// </summary>
		private int DisplayCount = GlobalData.RandomInt(100, 401);

		/// <summary>
		/// Shop rows reuse the GatherGoods type, so this list holds shops even though its element
		/// type names goods.
		/// </summary>
		private BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

		/// <summary>
		/// The queue hands out items oldest first, and Dequeue on an empty queue throws.
		/// </summary>
		private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
		private Queue<Buyer> buyers = new Queue<Buyer>();
		/// <summary>
		/// FrmGather_Tiktok_MallDetail declares identical label text.
		/// </summary>
		private string currentSource = "Tiktok 专区";

		/// <summary>
		/// Private and readonly, so only this class can lock on it and the target never changes.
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

		private Button btnFilterKeyWordSetting;

		private Button btnKeyWordSetting;

		private Button BtnTiktokBuyerMgr;

		private GroupBox groupBox2;

		/// <summary>
		/// SelectedIndex is -1 until an item is picked.
		/// </summary>
		private ComboBox cbSort;

		private Label label9;

		private Label label8;

		private Label label2;

		private Label label6;

		private TextBox Txt_MaximumPage;

		private Label label1;

		/// <summary>
		/// Lower bound of the goods sales count range, paired with Txt_MaximumGoodsSaleCount and
		/// CbGoodsSaleCount.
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

		/// <summary>
		/// Rows are keyed by shop id rather than goods id.
		/// </summary>
		private DataGridViewTextBoxColumn ShopId;

		private DataGridViewTextBoxColumn MappingKeyWord;

		private DataGridViewTextBoxColumn ShopName;

		private DataGridViewTextBoxColumn CommentNiceRatio;

		private DataGridViewTextBoxColumn ShopSalesVolume;

		private DataGridViewTextBoxColumn ShopGoodsCount;

		/// <summary>
		/// A bare on/off switch with no accompanying text box.
		/// </summary>
		private CheckBox cbFilterKeyword;
	}
}
