/*
 * Declares a verification window, derived from FormBase, that hosts a Chromium browser with its
 * own request context inside panChrome. It keeps the verify address and host path and holds a
 * completion callback that takes a string and a Form.
 */
using Chromium;
using Chromium.WebBrowser;
using ClientSideBusiness.Base;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace ClientSideBusiness.Forms.FormGather.GatherForms
{
    public class FrmVerifyX5sec : FormBase
    {
        // 验证地址
        private string verifyUrl;

        // 验证url主体地址
        private string hostPath;
        private Action<string, Form> verifyCompleteAction;

        CfxRequestContext mCfxRequestContext;
        ChromiumWebBrowser ChromeBrowser;

        private System.ComponentModel.IContainer components;
        private Panel panChrome;
        private Button BtnVerifyComplete;
        private Button BtnRefresh;
    }
}
