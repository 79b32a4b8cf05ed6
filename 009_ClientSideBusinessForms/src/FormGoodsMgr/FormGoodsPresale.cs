/*
 * Declares the state and controls of a presale window over goods in PddMall shops. A shop picker
 * and a search box sit above a grid of items showing each item's shop, name, id, price, presale
 * status and sold count. Beside them are presale or no-presale choices, a presale time, and a
 * choice between whole-goods and low-SKU presale. Optional price and sold ranges, each with its
 * check box, an all-goods check box and delay settings complete the form, with paging starting
 * from page 1.
 */
using ClientSideBusiness.Common;
using ClientSideBusinessModels.PddModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGoodsMgr
{
    public class FormGoodsPresale : Form
    {
        /// <summary>
        /// 拼多多店铺列表
        /// </summary>
        List<PddMall> malls = new List<PddMall>();

        bool refState = false;

        bool isRuning = false;

        /// <summary>
        /// One-based: the first page is 1, not 0.
        /// </summary>
        int page = 1;

        /// <summary>
        /// Null until assigned; invoking it while null throws NullReferenceException.
        /// </summary>
        Func<string> GetPddAntiContent;

        private System.ComponentModel.IContainer components;
        private DataGridView DgvHandleItems;
        private DataGridViewCheckBoxColumn auto;
        private CheckBox allSelectd;
        private Label label2;
        private RichTextBox errorMsg;
        private Button button5;
        private Label lbEndTime;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox gbBtns;
        private GroupBox groupBox4;
        private Label label3;
        private ComboBox cbMalls;
        private Label label8;
        private Label label7;
        private TextBox tbSearch;
        private Label lbSearch;
        private RadioButton rbUnPreSale;
        private DateTimePicker dtPreSaleTime;
        private RadioButton rbPreSale;
        private Button btnPreSale;
        private Panel panel2;
        private RadioButton rbGoodsPresale;
        private RadioButton rbLowSkuPresale;
        private Panel panel1;
        /// <summary>
        /// The range bounds are kept as text, so each has to be parsed before any comparison, and
        /// empty or non-numeric text fails that parse.
        /// </summary>
        private TextBox tbHightSold;
        private TextBox tbHightPrice;
        private TextBox tbLowSold;
        private CheckBox cbSold;
        private TextBox tbLowPrice;
        private CheckBox cbPrice;
        private CheckBox cbAllGoodsPresale;
        private DataGridViewCheckBoxColumn select;
        private DataGridViewTextBoxColumn index;
        private DataGridViewTextBoxColumn MallName;
        private DataGridViewTextBoxColumn GoodsName;
        private DataGridViewTextBoxColumn GoodsId;
        private DataGridViewTextBoxColumn GoodsPrice;
        private DataGridViewTextBoxColumn PresaleStatus;
        private DataGridViewTextBoxColumn GoodsSold;
        private Label label9;
        private CheckBox checkBox1;
        private Label label6;
        private Label label1;
        private CheckBox cbDelay;
        private TextBox tbDelayTime;
        private TextBox tbDelayGoodsCount;
        private Button btnDelLocalMall;
        private Button btnAddLocalMall;
        private GroupBox groupBox3;
    }
}
