/*
 * Hosts a Chromium page in a WinFormium form and hands it startup data. When the main frame
 * finishes loading, configuration values, role permissions and cached operator and group lists are
 * gathered into one JSON object and passed to the page's CC_PC.init function. Two helper methods
 * build API URLs from server settings plus account, operator and session query parameters, then
 * send them through RequestCommon.HttpGet. Developer tools can be opened by a registered key, but
 * that key is registered only for two specific account IDs.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace SybeTec.Forms
{
    public partial class frmBatchOutbound : WinFormium
    {
        void frmBatchOutbound_JSLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Load-end also fires for subframes, so init runs only once, when the top-level
                // frame finishes.
                if (e.Frame.IsMain)
                {
                    JObject resultData = new JObject();
                    resultData.Add("app_title", AppResource.AppTitle);
                    // The role is looked up in the operator cache by a "roleid=" key; a missing
                    // role gives an empty permission string instead of failing.
                    RoleItem roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID, "");

                    resultData.Add("operator_permission", roleItem == null ? "" : PermissionHelper.GetOperatorPermissionString(roleItem.permission));
                    resultData.Add("mp_host", Config.MPHost);
                    resultData.Add("sms_host", Config.SMSHost);
                    resultData.Add("account_permission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                    var groupcacheList = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                    resultData.Add("avatar", Config.Avatar);
                    resultData.Add("operator_name", Config.OperatorName);
                    resultData.Add("operator_id", Config.OperatorID);
                    resultData.Add("server_url", Config.ServerURL);
                    resultData.Add("agent_id", Config.AccountID);
                    resultData.Add("avatarurl_host", Config.AvatarURL);
                    resultData.Add("weibo_host", Config.WeiboHost);
                    resultData.Add("upload_url", Config.UploadURL);
                    resultData.Add("group_id", Config.GroupID);
                    resultData.Add("user_setting", JToken.FromObject(Config.UserSetting));
                    // Null cache lists are sent as JSON null, so the page must handle a missing
                    // list.
                    resultData.Add("thirdparty_group_list", groupcacheList == null ? null : JToken.FromObject(groupcacheList));
                    var operatorlist = OperatorCacheManager.GetOperators();

                    resultData.Add("operator_list", operatorlist == null ? null : JToken.FromObject(operatorlist));

                    // Formatting.None keeps the JSON on one line, and it is placed directly as the
                    // argument of the JavaScript call.
                    this.ExecuteJavascript("CC_PC.init(" + JsonConvert.SerializeObject(resultData, Formatting.None) + ")");
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or sending the data is logged and swallowed, leaving
                // the page uninitialised instead of closing the form.
                LogHelper.Log("frmBatchOutbound load end error: " + ex.ToString());
            }
        }

        void frmBatchOutbound_Load(object sender, EventArgs e)
        {
            // Accounts other than these two never get the developer-tools key registered.
            if (Config.AccountID == 10000 || Config.AccountID == 10001)
                WinAPI.RegisterDevToolsKey(this);
        }

        void ShowDevTools_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools();
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal key processing is unchanged, and developer
            // tools open only after that.
            base.WndProc(ref m);
            if (m.Msg == WinAPI.WM_KEYDOWN && m.WParam.ToInt32() == WinAPI.DevToolsKey)
            {
                this.Chromium.ShowDevTools();
            }
        }

        public string SybeTecHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            // The current tick count in _t makes every URL different, even for repeated identical
            // calls.
            string url = Config.ServerURL + "/api/" + api + "?&aid=" + Config.AccountID + "&_t=" + DateTime.Now.Ticks + "&oid=" + Config.OperatorID + "&sid=" + Config.SID;
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        public string SybeTecSmsHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            var tokenitem = SettingCacheManager.GetSMSAccessToken(true);
            // If no SMS access token is available, no request is sent and an empty string is
            // returned.
            if (tokenitem == null)
                return "";
            string url = Config.SMSHost + "/sms/" + api + "?&aid=" + Config.AccountID + "&_t=" + DateTime.Now.Ticks + "&_access_token=" + tokenitem.token;
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        protected override void Dispose(bool disposing)
        {
            // components can be null when the designer created no components, so it is checked
            // before disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmBatchOutbound
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 573);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "frmBatchOutbound";
            this.Text = "frmBatchOutbound";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(frmBatchOutbound_Load);
            this.ResumeLayout(false);
        }
    }
}
