/*
 * Declares the private state of a Windows Forms screen that shows per-shop detail rows. The
 * columns are shop id, keyword, name, product, logistics and shop scores, sales and item count. A
 * list of imported strings pairs with an import-shop-links button, and only two range filters
 * exist, goods sales count and goods count, each a lowest and maximum TextBox with a CheckBox.
 * There is no page cap, sort box or keyword switch, while the grid list, queues, lock object and
 * paging links match the other gather forms.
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
	public class FrmGather_Tiktok_MallDetail : Form
	{
		/// <summary>
		/// The body is empty, so it contributes no drawing to the panel.
		/// </summary>
		private void PanelDataPagination_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Keeps insertion order and allows duplicates, so importing the same line twice stores it
		/// twice.
		/// </summary>
		private List<string> importGoods = new List<string>();

		/// <summary>
		/// Set from GlobalData.RandomInt(100, 401) when the instance is created; it is not
		/// readonly.
		/// </summary>
		private int DisplayCount = GlobalData.RandomInt(100, 401);

		/// <summary>
		/// Bound-grid source; each add or remove raises ListChanged, which refreshes a bound grid
		/// without rebinding.
		/// </summary>
		private BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();

		/// <summary>
		/// First in, first out; Dequeue throws when the queue is empty.
		/// </summary>
		private Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
		private Queue<Buyer> buyers = new Queue<Buyer>();

		/// <summary>
		/// Shares its text with FrmGather_Tiktok_Mall, so the label alone does not separate the two
		/// forms' data.
		/// </summary>
		private string currentSource = "Tiktok 专区";

		/// <summary>
		/// It is private and readonly, so outside code cannot contend for this lock and the target
		/// stays fixed.
		/// </summary>
		private readonly object queueLock = new object();

		/// <summary>
		/// No initializer, so it holds null until assigned.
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

		private Label label2;

		private Label label6;

		/// <summary>
		/// Lower bound of the goods sales count range, used with Txt_MaximumGoodsSaleCount and
		/// CbGoodsSaleCount.
		/// </summary>
		private TextBox Txt_LowestGoodsSaleCount;

		private TextBox Txt_LowestGoodsCount;

		private Panel panel6;

		private Panel panel4;

		private TextBox Txt_MaximumGoodsSaleCount;

		private TextBox Txt_MaximumGoodsCount;

		private Panel panel5;

		private Panel panel3;

		private CheckBox CbGoodsSaleCount;

		private CheckBox cbGoodsCount;

		/// <summary>
		/// This form's only import control, alongside the importGoods list.
		/// </summary>
		private Button btnImportShopsLink;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;

		private DataGridViewTextBoxColumn ShopId;

		private DataGridViewTextBoxColumn MappingKeyWord;

		private DataGridViewTextBoxColumn ShopName;

		/// <summary>
		/// One of three score columns, alongside LogisticsScore and ShopScore.
		/// </summary>
		private DataGridViewTextBoxColumn ProductScore;

		private DataGridViewTextBoxColumn LogisticsScore;

		private DataGridViewTextBoxColumn ShopScore;

		private DataGridViewTextBoxColumn ShopSalesVolume;

		private DataGridViewTextBoxColumn ShopGoodsCount;
	}
}
