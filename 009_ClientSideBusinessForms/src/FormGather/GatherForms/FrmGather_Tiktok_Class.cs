/*
 * Holds the state and controls of a short-video marketplace gathering window that works by
 * category. It has a category ComboBox, Lowest/Maximum price and sales boxes each declared beside
 * a CheckBox, a maximum-page box, buyer management, start, stop and export buttons, and two grids
 * with pagination links. State is a bound list of GatherGoods, first-in first-out queues of goods
 * and buyers, a display counter, a source string and a lock object. The constructor builds the
 * controls and then restricts typed input in the pagination panel and flowLayoutPanel1 to digits.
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
using System.Windows.Forms;
using ClientSideBusinessCore.Services.AttributeServices;
using Cookie = System.Net.Cookie;
using HttpItem = ClientSideBusinessModels.RequestModels.HttpItem;
using ClientSideBusinessCommon.Extensions;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    [Pages("Forms.FormGather.GatherForms.FrmGather_Tiktok_Class")]
    public partial class FrmGather_Tiktok_Class : Form
    {
        #region ——Grid控件/数据源



        /// <summary>
        /// Starts at zero for each new window.
        /// </summary>
        private int DisplayCount = 0;
        /// <summary>
        /// BindingList raises ListChanged on each add or remove, so bound grids refresh without a
        /// manual reset. Readonly keeps the one instance a binding holds.
        /// </summary>
        private readonly BindingList<GatherGoods> DgvDataSource = new BindingList<GatherGoods>();
        /// <summary>
        /// First-in first-out buffer of GatherGoods. Queue&lt;T&gt; has no internal
        /// synchronization, so any use from more than one thread needs a lock taken around it.
        /// </summary>
        private readonly Queue<GatherGoods> unrealDataSource = new Queue<GatherGoods>();
        /// <summary>
        /// Buyers dequeue in the order they were added. Readonly means the queue is emptied or
        /// refilled but never swapped.
        /// </summary>
        private readonly Queue<Buyer> buyers = new Queue<Buyer>();

        private string currentSource;
        /// <summary>
        /// Private readonly monitor object. Outside code cannot lock on it and its reference never
        /// changes, so every lock on it refers to the same instance.
        /// </summary>
        private readonly object queueLock = new object();
        #endregion

        public FrmGather_Tiktok_Class()
        {
            // Runs first because the two containers read below are null until the designer code
            // creates them.
            InitializeComponent();
            #region ——当采集参数控件为TextBox时，处理KeyPress事件，只允许数字
            // Only direct children of PanelDataPagination are visited, so a TextBox inside a
            // nested panel is skipped.
            foreach (Control control in PanelDataPagination.Controls)
            {
                if (control is TextBox)
                {
                    control.KeyPress += (sender, e) =>
                    {
                        // Backspace and other control characters pass so the box can still be
                        // edited, and digits pass. Anything else, such as '.', '-' or a letter, is
                        // rejected, so typing 1, 0, '.', 5 leaves 105.
                        if (!char.IsControl(e.KeyChar)
                            && !char.IsDigit(e.KeyChar))
                        {
                            // Marks the key as handled, so the TextBox drops the character.
                            e.Handled = true;
                        }
                    };
                }
            }
            // Same digits-only rule for TextBoxes sitting directly in flowLayoutPanel1. It acts on
            // keystrokes only, so text set from code is not checked.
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
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Declared beside the Lowest/Maximum price and sales boxes. These range boxes get the
        /// digit filter only if they sit directly in one of the two filtered containers.
        /// </summary>
        private System.Windows.Forms.TextBox Txt_MaximumPage;
        private System.Windows.Forms.TextBox Txt_LowestSale;
        private System.Windows.Forms.TextBox Txt_LowestPrice;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TextBox Txt_MaximumSale;
        private System.Windows.Forms.TextBox Txt_MaximumPrice;
        private System.Windows.Forms.Panel panel16;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckBox cbGoodsSale;
        private System.Windows.Forms.CheckBox cbGoodsPrice;
        private System.Windows.Forms.ComboBox cbGoodsClass;
        private System.Windows.Forms.Label label4;
        #endregion
    }
}
