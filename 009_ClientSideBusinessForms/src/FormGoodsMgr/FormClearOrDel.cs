/*
 * Declares the state and controls of a window for clearing and deleting goods across a list of
 * PddMall shops. The shops are shown in DgvHandleItems with their online, sale and down counts.
 * Options include a clear date, zero view, collection and sale check boxes, survive and max
 * counts, an upload time, a delay after a number of goods and a jump-next count. Errors collect in
 * errorMsg.
 */
using ClientSideBusiness.Common;
using ClientSideBusinessModels.PddModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGoodsMgr
{
    public class FormClearOrDel : Form
    {
        /// <summary>
        /// 拼多多店铺列表
        /// </summary>
        List<PddMall> malls = new List<PddMall>();

        /// <summary>
        /// Both this flag and isRuning start false.
        /// </summary>
        bool refState = false;

        bool isRuning = false;

        /// <summary>
        /// No initializer, so null until assigned.
        /// </summary>
        string webspiderrule;

        /// <summary>
        /// Null until assigned; invoking it while null throws NullReferenceException.
        /// </summary>
        Func<string> GetPddAntiContent;

        private System.ComponentModel.IContainer components;
        private Button btnClear;
        private ComboBox CbClearDate;
        private Label label1;
        private DataGridView DgvHandleItems;
        private DataGridViewCheckBoxColumn auto;
        private CheckBox CbJumpBy7;
        private CheckBox cbViewZero;
        private CheckBox cbCollZero;
        private CheckBox cbSelaZero;
        private Button btnDelUnSale;
        private CheckBox allSelectd;
        private CheckBox cbJumpByLimit;
        private Label label2;
        private RichTextBox errorMsg;
        private Button btnStop;
        private Label lbEndTime;
        private Button BtnUploadAllSold;
        private Label label5;
        private Label label4;
        /// <summary>
        /// These boxes hold text, so the counts have to be parsed into numbers, and empty or
        /// non-numeric text fails that parse.
        /// </summary>
        private TextBox tbSurviveNum;
        private TextBox tbMaxNum;
        private CheckBox cbSurviveNum;
        private CheckBox cbMaxNum;
        private DateTimePicker dtpUploadTime;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox gbBtns;
        private GroupBox groupBox4;
        private Button btnDelAll;
        private Label label3;
        private CheckBox cbDelay;
        private TextBox tbDelayGoodsCount;
        private Label label6;
        private Label label7;
        private CheckBox cbJumpNext;
        private TextBox tbJumpNextCount;
        private TextBox tbDelayTime;
        private Label label8;
        private Button btnAddLocalMall;
        private Button btnDelLocalMall;
        private DataGridViewCheckBoxColumn select;
        private DataGridViewTextBoxColumn MallName;
        private DataGridViewTextBoxColumn OnlineShopNum;
        private DataGridViewTextBoxColumn SelaShopNum;
        private DataGridViewTextBoxColumn DownShopNum;
    }
}
