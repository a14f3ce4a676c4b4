/*
 * Hosts a Chromium web page in a WinForms window that runs a sub-task. The constructor exposes a
 * script object and a ShowDevTools function to the page and hooks load-end. When the main frame
 * finishes loading, account, operator, role, group and server settings, plus outcallid and
 * TaskInfo, are packed into one JSON object and passed to the page's InitParams function. Both
 * properties are read at load time, so the caller sets them before showing the form.
 * SybeTecHttpRequest builds a server URL from Config values for RequestCommon.HttpGet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using Chromium.Remote.Event;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.JSObjects;
using Net.HtmlUI;
using SybeTec.Code.Models;

namespace SybeTec.Forms
{
    /// <summary>
    /// 用于执行子任务的窗体
    /// </summary>
    public class frmOutTask : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// A nonzero value selects the "OutCallTask" title and is sent to the page as "outcallid".
        /// </summary>
        public long outcallid { get; set; }

        /// <summary>
        /// Sent to the page unchanged in the init JSON; null becomes JSON null.
        /// </summary>
        public string TaskInfo { get; set; }

        public frmOutTask()
        {
            InitializeComponent();
            // The object is given this form, so page script calls go through it back to this
            // window.
            this.GlobalObject.Add("JsOutTaskObject", new JsOutTaskObject(this));
            this.GlobalObject.AddFunction("ShowDevTools").Execute += ShowDevTools_Execute;
            // Fires for every frame's load end; Chromium_LoadCompleted filters to the main frame.
            this.LoadHandler.OnLoadEnd += Chromium_LoadCompleted;
        }

        private void frmOutTask_Load(object sender, EventArgs e)
        {
            // These two account IDs open maximized; all others keep the designer's centered
            // 715x541 size.
            if (Config.AccountID == 10000 || Config.AccountID == 10001)
            {
                WindowState = FormWindowState.Maximized;
            }

            if (outcallid != 0)
            {
                Text = "OutCallTask";
            }
            else
            {
                Text = "Task";
            }
        }

        private void ShowDevTools_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools();
        }

        protected override void WndProc(ref Message m)
        {
            // The base class handles the message first; F12 is checked afterwards and the message
            // is not swallowed.
            base.WndProc(ref m);
            if (m.Msg == WinAPI.WM_KEYDOWN)
            {
                // For WM_KEYDOWN, WParam carries the virtual-key code.
                if (m.WParam.ToInt32() == (int)Keys.F12)
                {
                    Chromium.ShowDevTools();
                }
            }
        }

        void Chromium_LoadCompleted(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                if (e.Frame.IsMain) // 只执行顶层窗口
                {
                    JObject dic = new JObject();                              // 公共信息
                    dic.Add("sysName", AppResource.AppTitle);                  // 系统名称
                    dic.Add("AccountID", Config.AccountID);                   // 账户ID
                    dic.Add("OperatorID", Config.OperatorID);                 // 操作员ID
                    dic.Add("OperatorName", Config.OperatorName);             // 操作员姓名
                    dic.Add("GroupID", Config.GroupID);                       // 分组ID
                    dic.Add("ApiServer", Config.ServerURL);                   // 服务器API
                    dic.Add("UploadUrl", Config.UploadURL);                   // fck 上传路径
                    dic.Add("baselink", Config.AvatarURL);                    // 头像根目录
                    dic.Add("AvatarUrl", Config.Avatar);                      // 头像上传API
                    dic.Add("UserSetting", JToken.FromObject(Config.UserSetting));
                    RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID);
                    // A role missing from the cache is sent as an empty string rather than null.
                    dic.Add("Role", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));// 角色权限
                    dic.Add("accpermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));//账户权限
                    dic.Add("MPHost", Config.MPHost);                         // 微信公众平台站点地址
                    dic.Add("SMSHost", Config.SMSHost);                       // SMS站点地址
                    dic.Add("WeiboHost", Config.WeiboHost);                   // 微博站点地址
                    List<OperatorGroupItem> OperatorGroup = OperatorCacheManager.GetCacheList<OperatorGroupItem>();// 遍历操作员所在的分组
                    // Missing cached lists are sent as JSON null so the page can tell them from
                    // empty lists.
                    dic.Add("OperatorGroup", OperatorGroup == null ? null : JToken.FromObject(OperatorGroup));
                    List<SimpleOperatorItem> operatorList = OperatorCacheManager.GetOperators();// 操作员列表
                    dic.Add("OperatorList", operatorList == null ? null : JToken.FromObject(operatorList));
                    dic.Add("OperatorGenList", JToken.FromObject(OperatorCacheManager.GetCacheList<GeneralItem>()));
                    dic.Add("outcallid", outcallid);                          // 任务ID
                    dic.Add("TaskInfo", TaskInfo);                            // 任务信息
                    // Wraps the JSON in a call, giving script text like
                    // InitParams({"sysName":...}), so the page must define InitParams.
                    String strJson = "InitParams(" + JsonConvert.SerializeObject(dic, Formatting.None) + ")";
                    this.ExecuteJavascript(strJson);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, leaving the page without its init
                // parameters.
                LogHelper.Log($"窗口CEF HOOK Common{ex.ToString()}");
            }
        }

        public String SybeTecHttpRequest(string api, string act, Dictionary<String, String> dicdata, string uploadfile = "")
        {
            // Ticks make each request URL distinct; the values are appended as plain text, and
            // act, dicdata and uploadfile pass to HttpGet unchanged.
            string url = Config.ServerURL + "?action=" + api + "&accid=" + Config.AccountID + "&timestamp=" + DateTime.Now.Ticks + "&operatorID=" + Config.OperatorID + "&sid=" + Config.SID;//指定该URL
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components go first, then WinFormium's own disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; also the only place frmOutTask_Load is attached to Load.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // frmOutTask
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(715, 541);
            Name = "frmOutTask";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "frmOutTask";
            Load += new EventHandler(frmOutTask_Load);
            ResumeLayout(false);
        }
    }
}
