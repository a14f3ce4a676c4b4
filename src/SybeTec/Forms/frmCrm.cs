/*
 * Hosts the CRM screen as an HTML page in a Chromium window. When the main frame finishes loading,
 * it gathers the session's account, operator, server URLs, permissions, groups and operator list
 * into one JSON object and passes it to the page's loginSet function. For account IDs 10000 and
 * 10001 it adds a system menu item, and WndProc opens the browser developer tools when that item
 * is chosen. SybeTecHttpRequest builds a server API URL carrying the account, operator and session
 * values and hands the request to RequestCommon.HttpGet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using BRISATOR;
using Net.HtmlUI;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;

namespace SybeTec.Forms
{
    public partial class frmCrm : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 页面加载完成执行初始化
        /// </summary>
        private void Chromium_LoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            // Load end also fires for subframes, so only the main frame's load sends the
            // configuration to the page.
            if (!e.Frame.IsMain) return;

            try
            {
                var config = new Newtonsoft.Json.Linq.JObject();
                config.Add("FriendHost", AppResource.AppTitle);
                config.Add("AccountID", Config.AccountID);
                config.Add("OperatorID", Config.OperatorID);
                config.Add("OperatorName", Config.OperatorName);
                config.Add("GroupID", Config.GroupID);
                config.Add("ServerURL", Config.ServerURL);
                config.Add("UploadURL", Config.UploadURL);
                config.Add("AvatarURL", Config.AvatarURL);
                config.Add("Avatar", Config.Avatar);
                config.Add("UserSetting", Newtonsoft.Json.Linq.JToken.FromObject(Config.UserSetting));

                // The cache key is "roleid=" followed by the role ID, so role 5 looks up
                // "roleid=5"; if no entry is found, OperatorPermission is sent as an empty string.
                var model = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID);

                config.Add("OperatorPermission", model == null ? "" : PermissionHelper.GetOperatorPermissionString(model.permission));
                config.Add("AccountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));

                config.Add("MPHost", Config.MPHost);
                config.Add("SMSHost", Config.SMSHost);
                config.Add("WeiboHost", Config.WeiboHost);

                var groupList = OperatorCacheManager.GetCacheList<OperatorGroupItem>();
                config.Add("Group", null != groupList ? Newtonsoft.Json.Linq.JToken.FromObject(groupList) : null);

                var operatorlist = OperatorCacheManager.GetOperators();
                config.Add("Operators", null != operatorlist ? Newtonsoft.Json.Linq.JToken.FromObject(operatorlist) : null);

                // Formatting.None gives a single-line JSON literal, which is placed directly as
                // the argument of the page's loginSet call.
                ExecuteJavascript($"loginSet({Newtonsoft.Json.JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.None)})");
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the page gets no loginSet call for this load.
                SybeTec.Code.Common.LogHelper.Log("frmCrm.cs::Chromium_LoadEnd" + ex.ToString());
            }
        }

        private void frmCrm_Load(object sender, EventArgs e)
        {
            if (Config.AccountID == 10000 || Config.AccountID == 10001)
            {
                SystemMenuHelper.AddSystemMenuItem(this);
            }
        }

        private void ShowDevToolsFunction_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // base.WndProc runs first so normal system commands are still handled; only the added
            // menu item's ID opens the developer tools.
            if (m.Msg == SystemMenuHelper.WmSysCommand && (int)m.WParam == SystemMenuHelper.MenuItemId)
            {
                Chromium.ShowDevTools();
                return;
            }
        }
        public string SybeTecHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            // The tick count changes on every call, so a repeat request never reuses the exact
            // same URL.
            var url = Config.ServerURL + $@"/{api}.json?s={Config.AccountID}&_={DateTime.Now.Ticks}&operatorID={Config.OperatorID}&SID={Config.SID}";
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmCrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 573);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "frmCrm";
            this.Text = "frmCrm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(frmCrm_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
