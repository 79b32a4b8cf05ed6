/*
 * Declares the state and controls of a window for putting goods on and off sale across PddMall
 * shops. The shops are listed in DgvHandleItems with online and presale counts. A percent combo
 * and box, automatic up and down times with their button, presale radio choices with a time and a
 * button, limit and jump-next options and delay settings sit beside two run flags and a
 * string-returning delegate.
 */
using ClientSideBusiness.Common;
using ClientSideBusinessModels.PddModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGoodsMgr
{
    public class FormShopUpAndDown : Form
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
        private DataGridView DgvHandleItems;
        private DataGridViewCheckBoxColumn auto;
        private Button button3;
        private CheckBox allSelectd;
        private CheckBox cbJumpByLimit;
        private Label label2;
        private Button button4;
        private Label loadMsg;
        private RichTextBox errorMsg;
        private Button button5;
        private Label label1;
        private ComboBox cbPercent;
        /// <summary>
        /// The percent arrives as text and has to be parsed into a number before use.
        /// </summary>
        private TextBox tbPercent;
        private CheckBox checkBox3;
        /// <summary>
        /// A DateTimePicker always holds a value, so a time the user never set reads as the
        /// picker's default, not as null.
        /// </summary>
        private DateTimePicker dtAutoDownTime;
        private DateTimePicker dtAutoUpTime;
        private Label label7;
        private Label label6;
        private Button btnAutoUpAndDown;
        private DateTimePicker dtPreSaleTime;
        private RadioButton rbUnPreSale;
        private RadioButton rbPreSale;
        private Button btnPreSale;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox gbBtns;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        private CheckBox cbDelay;
        private TextBox tbDelayTime;
        private TextBox tbDelayGoodsCount;
        private Label label4;
        private Label label3;
        private CheckBox cbJumpNext;
        private TextBox tbJumpNextCount;
        private Label label5;
        private Label label8;
        private Button btnDelLocalMall;
        private Button btnAddLocalMall;
        private DataGridViewCheckBoxColumn select;
        private DataGridViewTextBoxColumn MallName;
        private DataGridViewTextBoxColumn OnlineShopNum;
        private DataGridViewTextBoxColumn PreSaleNum;
    }
}
