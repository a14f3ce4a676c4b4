/*
 * Hosts a Chromium page for SMS work inside a WinFormium window. InitializeComponent registers
 * four script-visible objects, each given this form, plus a ShowDevTools function and the load-end
 * handler. When the main frame finishes loading, OnLoadEnd gathers Config values, cached role
 * permissions, groups and operators into one JSON object and hands it to the page through a script
 * call. Two request helpers build query URLs from Config and pass them to RequestCommon.HttpGet;
 * the SMS helper first needs an access token. On load, two specific account IDs get an extra
 * system menu item, and WndProc opens developer tools when it is chosen.
 */
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.JSObjects;
using SybeTec.Code.Models;
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BRISATOR;

namespace SybeTec.Forms
{
    public class frmSms : WinFormium
    {
        public frmSms()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 网页初始化完成时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Child frames raise this event too; returning here means the data is pushed only
                // into the top-level page.
                if (!e.Frame.IsMain) return;

                JObject passData = new JObject();
                passData.Add("AppTitle", AppResource.AppTitle);
                passData.Add("AccountID", Config.AccountID);
                passData.Add("OperatorID", Config.OperatorID);
                passData.Add("OperatorName", Config.OperatorName);
                passData.Add("GroupID", Config.GroupID);
                passData.Add("ServerURL", Config.ServerURL);
                passData.Add("UploadURL", Config.UploadURL);
                passData.Add("AvatarURL", Config.AvatarURL);
                passData.Add("Avatar", Config.Avatar);
                passData.Add("UserSetting", JToken.FromObject(Config.UserSetting));
                // The cache key is built as "roleid=" plus the role ID, so RoleID 3 looks up
                // "roleid=3"; a missing entry gives an empty permission string instead of failing.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID, "");
                passData.Add("PermissionString", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                passData.Add("AccountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                passData.Add("MPHost", Config.MPHost);
                passData.Add("SMSHost", Config.SMSHost);
                passData.Add("WeiboHost", Config.WeiboHost);
                List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                // A null cache result is sent as JSON null, not an empty array, so the page must
                // handle both.
                passData.Add("Groups", groups == null ? null : JToken.FromObject(groups));
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                passData.Add("Operators", operators == null ? null : JToken.FromObject(operators));
                // The object is serialized without indentation and appended directly as the third
                // argument, so the JSON itself becomes a script object literal.
                this.ExecuteJavascript("NetEidBase.Restore('Operator','PassDataDesktop'," + JsonConvert.SerializeObject(passData, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                // Any failure while collecting or sending is only logged, and the page then
                // receives no data for this load.
                LogHelper.Log("onLoadEnd " + ex.ToString());
            }
        }

        /// <summary>
        /// 窗口加载完成后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmSms_Load(object sender, EventArgs e)
        {
            if (Config.AccountID == 10000 || Config.AccountID == 10001)
            {
                SystemMenuHelper.AddSystemMenuItem(this);
            }
        }

        /// <summary>
        /// 脚本调试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowDevTools_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            this.ShowDevTools();
        }

        /// <summary>
        /// 接收系统消息
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The base handler runs first, and both the message type and the menu ID must match,
            // so other system commands pass through unchanged.
            if (m.Msg == SystemMenuHelper.WmSysCommand && ((int)m.WParam) == SystemMenuHelper.MenuItemId)
            {
                this.Chromium.ShowDevTools();
            }
        }

        /// <summary>
        /// The tick count makes each URL differ from the previous call; act, dicdata and uploadfile
        /// reach HttpGet unchanged.
        /// </summary>
        public string SybeTecHttpRequest(String api, String act, Dictionary<string, string> dicdata, String uploadfile = "")
        {
            //api数据
            string url = Config.ServerURL + "?a=" + api + "&aid=" + Config.AccountID + "&_t=" + DateTime.Now.Ticks + "&opid=" + Config.OperatorID + "&s=" + Config.SID;

            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        public string SybeTecSmsHttpRequest(String api, String act, Dictionary<string, string> dicdata, String uploadfile = "")
        {
            TokenItem token = SettingCacheManager.GetSMSAccessToken(true);
            // Without a token no request is sent, and callers get the same empty string an empty
            // response would give.
            if (token == null)
            {
                return "";
            }
            //api数据
            string url = Config.SMSHost + "/api/v1/sms/" + api + "?aid=" + Config.AccountID + "&_t=" + DateTime.Now.Ticks + "&token=" + token.token;
            // The SMS host uses a path-based API with the token in the query, unlike the server
            // helper, which puts api in the "a" parameter.
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        /// <summary>
        /// 窗体关闭触发
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 初始化窗体
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 12.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 573);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "frmSms";
            this.Text = "frmSms";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmSms_Load);
            this.GlobalObject.Add("JsSMSSingleMsgObject", new JsSMSSingleMsgObject(this));
            this.GlobalObject.Add("JsSMSMassMsgObject", new JsSMSMassMsgObject(this));
            this.GlobalObject.Add("JsSMSTriggerObject", new JsSMSTriggerObject(this));
            this.GlobalObject.Add("JsSMSTriggerLogObject", new JsSMSTriggerLogObject(this));
            this.GlobalObject.AddFunction("ShowDevTools").Execute += this.ShowDevTools_Execute;
            this.LoadHandler.OnLoadEnd += this.OnLoadEnd;
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// 必需的设计器变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
