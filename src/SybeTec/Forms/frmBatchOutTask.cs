/*
 * Hosts an embedded Chromium HTML page for batch outbound calls and feeds it the startup data it
 * needs. The constructor registers a `showDevTools` function and a `JsBatchOutTaskObject` for page
 * script, and it hooks the load-end event. When the main frame finishes loading, `browser_LoadEnd`
 * collects values from `Config` and from `OperatorCacheManager` into one JSON object, adds
 * `outcallid`, and passes the object to the page's `InitParams`. Because `outcallid` is read at
 * that moment and again in `frmBatchOutTask_Load`, callers must set it before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRISATOR;
using Net.HtmlUI;
using SybeTec.Code;
using SybeTec.Code.Common;
using Chromium.WebBrowser;
using Chromium.Event;
using Chromium.Remote.Event;
using SybeTec.Code.Models;
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Design;
using System.Data.SQLite;
using ICSharpCode.SharpZipLib.Zip;

namespace SybeTec.Forms
{
    /// <summary>
    /// 批量外呼
    /// </summary>
    public partial class frmBatchOutTask : WinFormium
    {
        /// <summary>
        /// 浏览器页面加载完整事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browser_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Sub-frames also raise OnLoadEnd, so this check keeps `InitParams` from running
                // again for each iframe.
                if (e.Frame.IsMain)
                {
                    var jsObj = new JObject();
                    jsObj.Add("AppTitle", Program.AppTitle);
                    jsObj.Add("AccountID", Config.AccountID);
                    jsObj.Add("CurrentOperatorID", Config.OperatorID);
                    jsObj.Add("OperatorName", Config.OperatorName);
                    jsObj.Add("GroupID", Config.GroupID);
                    jsObj.Add("ServerURL", Config.ServerURL);
                    jsObj.Add("UploadURL", Config.UploadURL);
                    jsObj.Add("AvatarURL", Config.AvatarURL);
                    jsObj.Add("Avatar", Config.Avatar);
                    jsObj.Add("UserSetting", JToken.FromObject(Config.UserSetting));
                    // The role is looked up with the cache key "roleid=" plus the current role ID.
                    // If no role is found, the page receives an empty string instead of a
                    // permission string.
                    var roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID, "");
                    jsObj.Add("RoleItem", roleItem == null ? "" : PermissionHelper.GetOperatorPermissionString(roleItem.permission));
                    jsObj.Add("AccountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                    jsObj.Add("MPHost", Config.MPHost);
                    jsObj.Add("SMSHost", Config.SMSHost);
                    jsObj.Add("WeiboHost", Config.WeiboHost);

                    // A missing cache list is sent to the page as JSON null rather than as an
                    // empty array.
                    var operatorGroups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                    jsObj.Add("OperatorGroups", operatorGroups == null ? null : JToken.FromObject(operatorGroups));
                    var groups = OperatorCacheManager.GetOperators();
                    jsObj.Add("OperGroups", groups == null ? null : JToken.FromObject(groups));
                    jsObj.Add("GeneralItems", JToken.FromObject(OperatorCacheManager.GetCacheList<GeneralItem>(null, "")));
                    jsObj.Add("OutcallID", outcallid);

                    // The whole object is serialised onto one line and placed directly inside the
                    // call, so page script receives it as an object literal.
                    this.ExecuteJavascript("javascript:InitParams(" + JsonConvert.SerializeObject(jsObj, Formatting.None) + ")");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the form stays open even when the page
                // never receives its parameters.
                LogHelper.Log("browser_LoadEnd异常：" + ex.ToString());
            }
        }

        #region 配置请求

        /// <summary>
        /// HttpClientGetRequest
        /// </summary>
        /// <param name="dicdata"></param>
        /// <param name="uploadfile"></param>
        public string SybeTecHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            // `DateTime.Now.Ticks` gives each request URL a different `t` value, for example
            // t=638000000000000000 on one call and a larger number on the next. The account,
            // operator and session ID are always appended to the query.
            string apiurl = Config.ServerURL + "/Api/" + api + "/?AccountID=" + Config.AccountID + "&t=" +
                DateTime.Now.Ticks + "&OperatorID=" + Config.OperatorID + "&SID=" + Config.SID;
            return RequestCommon.HttpGet(apiurl, act, dicdata, uploadfile);
        }

        #endregion 配置请求

        /// <summary>
        /// 显示开发者工具
        /// </summary>
        /// <returns></returns>
        private void ShowDevTools_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools();
        }

        /// <summary>
        /// 处理系统命令消息
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The base handler runs first. After that, a system command whose `WParam` equals
            // `WINDOW_MINSIZE` also opens the developer tools.
            if (m.Msg == SystemMenuHelper.WmSysCommand && (int)m.WParam == WinAPI.WINDOW_MINSIZE)
            {
                this.Chromium.ShowDevTools();
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public frmBatchOutTask()
        {
            InitializeComponent();
            // Page script can call `showDevTools()` to open the same developer tools window.
            GlobalObject.AddFunction("showDevTools").Execute += ShowDevTools_Execute;
            // The form passes itself into the JS bridge object, so calls from page script can
            // reach members such as `SybeTecHttpRequest`.
            GlobalObject.Add("JsBatchOutTaskObject", new Code.JSObjects.JsBatchOutTaskObject(this));
            // This handler is attached before any page load, so every later main-frame load runs
            // `browser_LoadEnd`.
            LoadHandler.OnLoadEnd += browser_LoadEnd;
        }
        /// <summary>
        /// InitializeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(715, 541);
            this.Name = "frmBatchOutTask";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmBatchOutTask";
            this.Load += new System.EventHandler(this.frmBatchOutTask_Load);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// 窗口加载.
        /// </summary>
        /// <param name="sender">触发源.</param>
        /// <param name="e">参数.</param>
        private void frmBatchOutTask_Load(object sender, EventArgs e)
        {
            // Only these two listed account IDs get the custom form icon.
            if (Config.AccountID == 10000 || Config.AccountID == 10001)
            {
                WinAPI.SetFormIcon(this);
            }
            // A nonzero ID titles the window "batch outbound call task". The default of 0 titles
            // it "request task list".
            if (outcallid != 0)
            {
                this.Text = "批量外呼任务";
            }
            else
            {
                this.Text = "请求任务列表";
            }
        }

        /// <summary>
        /// Defaults to 0. The value is sent to the page as `OutcallID`, and it also chooses the
        /// window title.
        /// </summary>
        public long outcallid { get; set; }
    }
}
