/*
 * Declares the state and controls of a coupon window for goods in PddMall shops. It has a shop
 * picker, a search box, and inputs for user limit, discount, added days and initial quantity. A
 * grid lists each item's shop, name, id, price, coupon price, status and times. Paging starts from
 * page 1, and delay settings and local shop add and remove buttons sit beside two run flags.
 */
using ClientSideBusinessModels.PddModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGoodsMgr
{
    public  class FormGoodsCoupons : Form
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
        private Button button1;
        private DataGridView DgvHandleItems;
        private DataGridViewCheckBoxColumn auto;
        private Button button2;
        private CheckBox allSelectd;
        private Label label2;
        private RichTextBox errorMsg;
        private Button button5;
        private Label lbEndTime;
        private Button BtnUploadAllSold;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox gbBtns;
        private GroupBox groupBox4;
        private Button btnDelAll;
        private Label label3;
        private ComboBox cbMalls;
        private Button button3;
        private Button button4;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label1;
        /// <summary>
        /// These boxes hold text, so each value has to be parsed into a number, and empty or
        /// non-numeric input fails that parse.
        /// </summary>
        private TextBox tbUserLimit;
        private TextBox tbDiscount;
        private TextBox tbAddDay;
        private TextBox tbInitQuantity;
        private Label label8;
        private Label label7;
        private DataGridViewCheckBoxColumn select;
        private DataGridViewTextBoxColumn index;
        private DataGridViewTextBoxColumn MallName;
        private DataGridViewTextBoxColumn GoodsName;
        private DataGridViewTextBoxColumn GoodsId;
        private DataGridViewTextBoxColumn GoodsPrice;
        private DataGridViewTextBoxColumn CouponPrice;
        private DataGridViewTextBoxColumn Status;
        private DataGridViewTextBoxColumn SurplusTime;
        private DataGridViewTextBoxColumn LastTime;
        private TextBox tbSearch;
        private Label lbSearch;
        private Label label9;
        private Label label10;
        private Label label11;
        private CheckBox cbDelay;
        private TextBox tbDelayTime;
        private TextBox tbDelayGoodsCount;
        private Button btnDelLocalMall;
        private Button btnAddLocalMall;
        private GroupBox groupBox3;
    }
}
