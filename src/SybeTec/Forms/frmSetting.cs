/*
 * Hosts the settings page in an embedded Chromium window. The constructor registers six
 * script-facing objects under global names and hooks the page's load-end event. That handler
 * pushes a JSON snapshot of configuration and cached operator data into the page by calling its
 * ExecuteParms function. The helper methods build server handler URLs from Config and hand
 * requests to RequestCommon. Dev tools open on form load for two account IDs, or when a matching
 * window message arrives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.JSObjects;
using SybeTec.Code.Models;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Net.HtmlUI;
using Chromium.WebBrowser;
using SybeTec;

namespace SybeTec.Forms
{
    public class frmSetting : WinFormium
    {
        /// <summary>
        /// Disposed in Dispose when not null; InitializeComponent never assigns it, so here it
        /// stays null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public frmSetting()
        {
            InitializeComponent();
            // Each object gets a reference to this form; the string keys are the global names the
            // page's script sees.
            this.GlobalObject.Add("JsOperatorObject", new JsOperatorObject(this));
            this.GlobalObject.Add("JsUserInfoObject", new JsUserInfoObject(this));
            this.GlobalObject.Add("JsOnDutyObject", new JsOnDutyObject(this));
            this.GlobalObject.Add("JsCustomObject", new JsCustomObject(this));
            this.GlobalObject.Add("JsVoiceSettings", new JsVoiceSettings(this));
            this.GlobalObject.Add("JsCostSettings", new JsCostSettings(this));
            // Fires for each finished load, so the page receives its parameters again after any
            // reload.
            this.LoadHandler.OnLoadEnd += SettingPageLoadEnd;
        }

        private void Setting_Load(object sender, EventArgs e)
        {
            // Only these two account IDs get dev tools automatically on load; for others WndProc
            // is the only path shown here.
            if (Config.AccountID==10000 || Config.AccountID==10001) {
                this.ShowDevTools();
            }
        }

        private void SettingLoad(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            this.ShowDevTools();
        }

        private void SettingPageLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // The keys are the property names the page's ExecuteParms reads, so renaming one
                // here breaks the page side.
                JObject pageParams = new JObject();
                pageParams.Add("currentColumns", Config.UserSetting.HistoryColumns);
                pageParams.Add("avatar", Config.Avatar);
                pageParams.Add("avatarURL", Config.AvatarURL);
                pageParams.Add("uploadURL", Config.UploadURL);
                pageParams.Add("serverURL", Config.ServerURL);
                pageParams.Add("groupID", Config.GroupID);
                pageParams.Add("operatorID", Config.OperatorID);
                pageParams.Add("operatorName", Config.OperatorName);
                pageParams.Add("SMSHost", Config.SMSHost);
                pageParams.Add("MPHost", Config.MPHost);
                pageParams.Add("generalNum", Config.Generalnum);
                pageParams.Add("maxGeneral", Config.MaxGeneral);
                pageParams.Add("generalIds", Config.GeneralIds);
                pageParams.Add("accountID", Config.AccountID);
                pageParams.Add("customerFields", Config.CustomerFieldsName);
                pageParams.Add("version", AppResource.AppTitle);
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID, "");
                // With no cached role the page gets an empty permission string rather than null.
                pageParams.Add("perView", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                List<OperatorGroupItem> cacheList = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                // A missing cache list becomes a JSON null value, so the key is still present for
                // the script.
                pageParams.Add("operatorGroups", cacheList == null ? null : JToken.FromObject(cacheList));
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                pageParams.Add("operators", operators == null ? null : JToken.FromObject(operators));

                pageParams.Add("generals", JToken.FromObject(OperatorCacheManager.GetCacheList<GeneralItem>(null, "")));
                // The JSON is serialized without indentation and spliced into a call expression,
                // so the object arrives as the function's single argument.
                this.ExecuteJavascript("ExecuteParms(" + JsonConvert.SerializeObject(pageParams, Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                // Any failure while building or sending the parameters is only logged, and the
                // page then receives nothing.
                LogHelper.Log("页面加载异常:" + ex.ToString());
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal message processing is unchanged and the check
            // below only adds behaviour.
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case 0x210:
                    {
                        switch ((int)m.WParam)
                        {
                            // Dev tools open only when both the message code and its WParam equal
                            // these exact values.
                            case 0x10447:
                                {
                                    this.Chromium.ShowDevTools();
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        public string SybeTecHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            // Tick counts make each URL distinct; two calls one millisecond apart differ by 10,000
            // ticks.
            string url = Config.ServerURL + "/FENSALIX_Server/Handle/" + api + ".ashx?accountId=" + Config.AccountID + "&timeStamp=" + DateTime.Now.Ticks + "&opId=" + Config.OperatorID + "&sessionId=" + Config.SID;
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        /// <summary>
        /// Sends the requested keys as raw JSON with the group ID and flag to the settings
        /// handler's gets action. Unlike SybeTecHttpRequest, the URL carries no operator or session
        /// ID.
        /// </summary>
        public string GetSettings(List<SettingParam> parms, long groupid = 1L, string other = "1")
        {
            Dictionary<string, string> dicdata = new Dictionary<string, string>();
            dicdata.Add("groupID", groupid.ToString());
            dicdata.Add("flag", other);
            dicdata.Add("parms", JsonConvert.SerializeObject(parms, Formatting.None));
            string url = Config.ServerURL + "/FENSALIX_Server/Handle/API_Setting.ashx?accountId=" + Config.AccountID + "&timeStamp=" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "gets", dicdata);
        }

        public string UpdateSettings(List<object> parms, long groupid = 1L)
        {
            Dictionary<string, string> dicdata = new Dictionary<string, string>();
            dicdata.Add("groupID", groupid.ToString());
            // The serialized list is URL-encoded here, whereas GetSettings passes its JSON
            // unencoded.
            dicdata.Add("parms", HttpUtility.UrlEncode(JsonConvert.SerializeObject(parms, Formatting.None)));
            string url = Config.ServerURL + "/FENSALIX_Server/Handle/API_Setting.ashx?accountId=" + Config.AccountID + "&timeStamp=" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "update", dicdata);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The base class is always disposed, whether or not components existed.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a maximized, centered window whose minimum size exceeds its client size, and wires
        /// Load to Setting_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1042, 613);
            this.MinimumSize = new Size(1050, 640);
            this.Load += new EventHandler(this.Setting_Load);
            this.Name = "frmSetting";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmSetting";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
    }
}
