/*
 * Declares the state and controls of a price window with two grids. DgvHandleItems lists PddMall
 * shops with online, down and on-edit counts, and DgvGoods lists goods with shop, name, id and
 * sold count. Price inputs include a market price, a single price, a price spread choice, a
 * minimum out price with its combo box, a group-to-Hy setting and a goods quantity, each with a
 * check box, plus postage, draft and max-count options. Buttons cover price changes, Hy searches,
 * clearing, quantity sync, shop login and cookie import, with delay and jump settings between
 * items.
 */
using ClientSideBusiness.Common;
using ClientSideBusinessModels.PddModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGoodsMgr
{
    public class FormGoodsPrice : Form
    {
        /// <summary>
        /// 拼多多店铺列表
        /// </summary>
        List<PddMall> malls = new List<PddMall>();

        bool refState = false;

        bool isRuning = false;

        /// <summary>
        /// Null until assigned; invoking it while null throws NullReferenceException.
        /// </summary>
        Func<string> GetPddAntiContent;

        private System.ComponentModel.IContainer components;
        private Button btnChangeAllPrice;
        private DataGridView DgvHandleItems;
        private DataGridViewCheckBoxColumn auto;
        private CheckBox cbSelaZero;
        private CheckBox allSelectd;
        private Label label2;
        private Label loadMsg;
        private RichTextBox errorMsg;
        private Button button5;
        private Label lbEndTime;
        private Button btnChangeOutPrice;
        private CheckBox cbSelectById;
        private TextBox tbSelectById;
        private TextBox tbHuoYuanMin;
        private Label label4;
        private Label label5;
        private ComboBox cbPriceSpread;
        private CheckBox cbSelectOuter;
        private CheckBox cbSelectNotOuter;
        private Button BtnSearchDownHy;
        private Button BtnDownNullHy;
        /// <summary>
        /// A second grid, separate from DgvHandleItems; its check box column, CbSelectGoods, marks
        /// which goods rows are picked.
        /// </summary>
        private DataGridView DgvGoods;
        private CheckBox CbSelectAllGoods;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        private GroupBox groupBox6;
        private Label label3;
        private Button BtnFastDown;
        private GroupBox groupBox7;
        private Label label8;
        private Label label7;
        /// <summary>
        /// Prices are entered as text, so each has to be parsed into a number before use, and empty
        /// or non-numeric text fails that parse.
        /// </summary>
        private TextBox TbMarketPrice;
        private CheckBox CbGoodsQuantity;
        private CheckBox CbMinOutPrices;
        private ComboBox CbGroupToHy;
        private TextBox TbSinglePrice;
        private Label label6;
        private ComboBox CbMinOutPrice;
        private TextBox TbGroupToHy;
        private TextBox TbGoodsQuantity;
        private TextBox TbMinOutPrice;
        private DataGridViewCheckBoxColumn CbSelectGoods;
        private DataGridViewTextBoxColumn TbMallName;
        private DataGridViewTextBoxColumn TbGoodsName;
        private DataGridViewTextBoxColumn TbGoodsId;
        private DataGridViewTextBoxColumn TbGoodsSold;
        private Button BtnClearDown;
        private CheckBox CbAddPostage;
        private RadioButton RbOnlyChangePrice;
        private RadioButton radioButton1;
        private RadioButton RbDrafts;
        private RadioButton radioButton3;
        private Panel panel1;
        private CheckBox CbMaxCount;
        private Label label1;
        private TextBox TbMaxCount;
        private Button BtnClearEdit;
        private DataGridViewCheckBoxColumn select;
        private DataGridViewTextBoxColumn MallName;
        private DataGridViewTextBoxColumn OnlineShopNum;
        private DataGridViewTextBoxColumn DownShopNum;
        private DataGridViewTextBoxColumn OnEdit;
        private Button BtnAnsyQuantity;
        private Label label9;
        private Label label10;
        private Label label11;
        private Label label12;
        private CheckBox cbJumpNext;
        private CheckBox cbDelay;
        private TextBox tbJumpNextCount;
        private TextBox tbDelayTime;
        private TextBox tbDelayGoodsCount;
        private Button btnDelLocalMall;
        private Button btnAddLocalMall;
        private Button btnSyncAppCookieTb;
        private Button BtnInputTK;
        private Button BtnLoginPdd;
    }
}
