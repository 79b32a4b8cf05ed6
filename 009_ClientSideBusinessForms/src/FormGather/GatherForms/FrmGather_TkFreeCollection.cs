/*
 * Declares the state and controls of a second goods-gathering window that fills a bindable
 * GatherGoods list for DgvData, alongside a PaginationControl. Search settings cover a sort
 * choice, a minimum and maximum price, a start page and a page count, keyword filtering and a
 * proxy check box. A second grid, DGVUnreal, sits beside a GatherGoods queue. A running total
 * guarded by its own lock, a shared FrmPddAnti window, a status label and a string-returning
 * delegate make up the rest of the state.
 */
using CCWin.SkinControl;
using ClientSideBusiness.Common;
using ClientSideBusinessModels.GatherModels;
using ClientSideBusinessModels.PddModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmGather_TkFreeCollection : Form
    {
        /// <summary>
        /// 分页控件
        /// </summary>
        PaginationControl paginationControl = new PaginationControl();

        /// <summary>
        /// DgvDataSource
        /// </summary>
        BindingList<GatherGoods> dgvDataSource = new BindingList<GatherGoods>();

        /// <summary>
        /// First-in, first-out and not thread-safe; Dequeue on an empty queue throws
        /// InvalidOperationException.
        /// </summary>
        Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();

        /// <summary>
        /// Static, so one reference is shared by every instance of this form in the process; it is
        /// null until something assigns it.
        /// </summary>
        private static FrmPddAnti frmPddAnti;

        /// <summary>
        /// Readonly lock object named for pddGatherTotal; the counter is only protected if every
        /// read and write of it takes this same object.
        /// </summary>
        private readonly object pddGatherTotalLock = new object();

        /// <summary>
        /// An unguarded ++ is a read, an add and a write: two threads that both read 5 would both
        /// store 6, and one count would be lost.
        /// </summary>
        private int pddGatherTotal;

        /// <summary>
        /// Readonly with no initializer, so it can be set only in a constructor and is null
        /// otherwise.
        /// </summary>
        private readonly string currentSource;

        /// <summary>
        /// Null until assigned; invoking a null delegate throws NullReferenceException, so it must
        /// be set before use.
        /// </summary>
        Func<string> GetPddAntiContent;

        private IContainer components;
        private ComboBox cbSort;
        private Label label8;
        private Panel PanConditionSetting;
        private GroupBox groupBox1;
        private SkinRadioButton cbSalesDescSort;
        private SkinRadioButton cbPriceDescSort;
        private SkinRadioButton cbSalesAscSort;
        private SkinRadioButton cbPriceAscSort;
        private SkinRadioButton cbDefaultSort;
        private GroupBox groupBox4;
        private Label label3;
        private Label label2;
        private GroupBox groupBox2;
        private SkinTextBox txtMaxPrice;
        private Label label4;
        private SkinTextBox txtMinPrice;
        private Label label1;
        private DataGridView DgvData;
        private DataGridViewTextBoxColumn GoodsId;
        private DataGridViewTextBoxColumn MappingKeyWord;
        private DataGridViewTextBoxColumn GoodsName;
        private DataGridViewTextBoxColumn GoodsPrice;
        private DataGridViewTextBoxColumn GoodsSalesVolume;
        private DataGridViewTextBoxColumn ShopName;
        private Panel PanGather;
        private Panel PanGatherData;
        private Panel PanGatherOperating;
        private Panel PanelDataPagination;
        private SkinLabel skinLabel1;
        private SkinTextBox txtGatherPage;
        private SkinButton BtnExportGatherData;
        private SkinButton BtnStopGather;
        private SkinButton BtnStartGather;
        private SkinTextBox txtGatherStartPage;
        private Label label5;
        private Label label6;
        private SkinButton skinButton1;
        private Panel panel1;
        private Label label88;
        private CheckBox CbCrawlerByProxyIp;
        private CheckBox cbIsFilterGoodsByKeyWord;
        private Panel panAntiStatus;
        private Label label9;
        private PictureBox pictureBox2;
        private Label lblAntiStatus;
        private Label label10;
        private DataGridView DGVUnreal;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private Button btnFilterKeyWordSetting;
        private Button btnKeyWordSetting;
    }
}
