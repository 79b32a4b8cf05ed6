/*
 * Declares a window that hosts a Chromium browser in its own request context for a chosen
 * platform. It has a goods link box, search and save-image buttons, radio choices labelled by
 * goods id or by platform name and goods id, original or Pdd picture choices, and a timeout mask
 * form.
 */
using System.Runtime.Remoting.Contexts;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium;
using Newtonsoft.Json;
using ClientSideBusinessModels.GatherModels;
using ClientSideBusiness.Forms.CommonForms;
using FontAwesome.Sharp;
using CCWin.SkinControl;

namespace ClientSideBusiness.Forms.FormGatherImages
{
    public partial class GatherImages : Form
    {
        ChromiumWebBrowser ChromeBrowser;
        CfxRequestContext mCfxRequestContext;

        /// <summary>
        /// An enum field with no initializer starts at the member whose value is 0.
        /// </summary>
        WebPlatformEnum webPlatformEnum;//平台

        string platformName;

        FormOutTimeMask _formMask;//下载超时遮幅

        private System.ComponentModel.IContainer components;
        private Label label1;
        private Panel panel1;
        private Button BtnOpenSaveFolder;
        private CheckBox IsSaveFolderPath;
        private RadioButton Rb_GoodsId;
        private RadioButton Rb_PlatformNameAndGoodsId;
        private Label label3;
        private Panel PanWebChormeBrowser;
        private Label lblTip;
        private Button BtnHideTip;
        private Button BtnViewTip;
        private IconButton Btn_Serach;
        private IconButton Btn_SaveImages;
        private Panel panel4;
        private RadioButton Rb_ToPdd;
        private RadioButton Rb_OriginaPicture;
        private Label label4;
        private SkinTextBox txtGoodsLink;
    }
}
