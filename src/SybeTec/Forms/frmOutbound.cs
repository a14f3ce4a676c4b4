/*
 * Hosts a Chromium page in a WinForms window and pushes app and session data into it. When the
 * main frame finishes loading, it builds a JSON object from config values, role permissions and
 * cached group and operator lists, then passes it to the page function InboundSetAppInfo. For two
 * specific account IDs, the load handler registers a hotkey that WndProc later turns into opening
 * the browser dev tools. API calls are built from server, account, operator and session values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Net.HtmlUI;
using Chromium.WebBrowser;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Chromium.Event;
using Chromium;
using SybeTec.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Forms
{
    public partial class frmOutbound : WinFormium
    {
        private void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Sub-frames such as iframes also raise LoadEnd, so only the main frame runs the
                // injection; otherwise the page function would be called once per frame.
                if (e.Frame.IsMain)
                {
                    JObject json = new JObject();
                    json.Add("AppTitle", AppResource.AppTitle);
                    json.Add("AccountID", Config.AccountID);
                    json.Add("OperatorID", Config.OperatorID);
                    json.Add("OperatorName", Config.OperatorName);
                    json.Add("GroupID", Config.GroupID);
                    json.Add("ServerURL", Config.ServerURL);
                    json.Add("UploadURL", Config.UploadURL);
                    json.Add("AvatarURL", Config.AvatarURL);
                    json.Add("Avatar", Config.Avatar);
                    json.Add("operators", JToken.FromObject(Config.UserSetting));
                    // The cache key is built from the role id, e.g. role 3 gives "roleid=3"; an
                    // uncached role sends an empty permission string.
                    RoleItem roleitem = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID);
                    json.Add("OperatorPermission", roleitem == null ? "" : PermissionHelper.GetOperatorPermissionString(roleitem.permission));
                    json.Add("AccountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                    json.Add("MPHost", Config.MPHost);
                    json.Add("SMSHost", Config.SMSHost);
                    json.Add("WeiboHost", Config.WeiboHost);
                    List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>();
                    // A missing cached list is sent as null instead of being passed to
                    // JToken.FromObject.
                    json.Add("groups", groups == null ? null : JToken.FromObject(groups));
                    List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                    json.Add("OperatorList", operators == null ? null : JToken.FromObject(operators));
                    // The object is serialized on a single line and spliced directly into the call
                    // as a JavaScript object literal.
                    ExecuteJavascript("InboundSetAppInfo(" + JsonConvert.SerializeObject(json, Formatting.None) + ");");
                }
            }
            catch (Exception ex)
            {
                // Failures while building or running the script are only logged, so a page load
                // does not raise out of this handler.
                LogHelper.Log("执行JavaScript脚本时出错: " + ex);
            }
        }

        private void frmOutbound_Load(object sender, EventArgs e)
        {
            if (Config.AccountID == 10000 || Config.AccountID == 10001) { WindowHelper.RegisterDevToolsHotKey(this); }
        }

        public string SybeTecHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            // The ticks value changes on every call, so each request URL differs and is not served
            // from a cache.
            string url = Config.ServerURL + "api.aspx?api=" + api + "&accountid=" + Config.AccountID + "&ticks=" + DateTime.Now.Ticks + "&operatorid=" + Config.OperatorID + "&sid=" + Config.SID;
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base form handles every message first; the hotkey check only adds behaviour on
            // top.
            base.WndProc(ref m);

            // WParam carries the id of the pressed hotkey, so other registered hotkeys are
            // ignored.
            if ((m.Msg == WindowHelper.WM_HOTKEY) 
                && (int)m.WParam == WindowHelper.DevToolsHotKeyID)
                Chromium.ShowDevTools();
        }

        private void ShowDevTools_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 573);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "frmOutbound";
            this.Text = "外呼";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmOutbound_Load);
            this.ResumeLayout(false);
        }
    }
}
