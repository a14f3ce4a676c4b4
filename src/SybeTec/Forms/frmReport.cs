/*
 * Hosts a report page in an embedded Chromium window and hands the page its session data once it
 * has loaded. When loading ends, it gathers account and operator settings, role permissions,
 * operator groups and operators into one JSON object and passes it to the page's DataManager.init.
 * Script on the page can reach JsReportObject and a ShowDevTools function. For account 10000, a
 * system-menu item also opens dev tools.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using SybeTec.Code.Common;
using SybeTec.Code;
using SybeTec.Code.Models;
using SybeTec.Code.JSObjects;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRISATOR;

namespace SybeTec.Forms
{
    public class frmReport : WinFormium
    {
        //导出报表文件的目录
        public string dlgFilePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public frmReport()
        {
            InitializeComponent();
        }

        private void frmReport_Load(object sender, EventArgs e)
        {
            // The dev-tools system-menu item is added only for account 10000; WndProc below reacts
            // when it is clicked.
            if (Config.AccountID == 10000)
            {
                SystemMenuHelper.AddSystemMenuItem(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal system commands still work; only the custom
            // menu id opens dev tools.
            base.WndProc(ref m);
            if (m.Msg == SystemMenuHelper.WmSysCommand && (int)m.WParam == SystemMenuHelper.MenuItemId)
            {
                this.Chromium.ShowDevTools();
            }
        }

        private void frmReport_OnHandleShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools();
        }

        private void Chromium_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // A missing role gives an empty permission string, and missing caches are sent as
                // JSON null.
                JObject jsObject = new JObject();
                jsObject.Add("AppTitle", AppResource.AppTitle);
                jsObject.Add("AccountID", Config.AccountID);
                jsObject.Add("OperatorID", Config.OperatorID);
                jsObject.Add("OperatorName", Config.OperatorName);
                jsObject.Add("GroupID", Config.GroupID);
                jsObject.Add("ServerURL", Config.ServerURL);
                jsObject.Add("AvatarURL", Config.AvatarURL);
                jsObject.Add("MPHost", Config.MPHost);
                jsObject.Add("SMSHost", Config.SMSHost);
                jsObject.Add("Avatar", Config.Avatar);
                jsObject.Add("HistoryColumns", Config.UserSetting.HistoryColumns);
                RoleItem roleModel = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID, "");
                jsObject.Add("DataPermissions", roleModel == null ? "" : PermissionHelper.GetOperatorPermissionString(roleModel.permission));
                List<OperatorGroupItem> cacheList = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                jsObject.Add("OperatorGroups", cacheList == null ? null : JToken.FromObject(cacheList));
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                jsObject.Add("Operators", operators == null ? null : JToken.FromObject(operators));
                // Formatting.None yields single-line JSON, which is placed directly as the
                // argument literal of the script call.
                this.ExecuteJavascript("DataManager.init(" + JsonConvert.SerializeObject(jsObject, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                // On failure the error is only logged, and the page receives no init call.
                LogHelper.Log("报表页出现异常:" + ex.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handlers and script globals are registered here, before the form loads.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 573);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.components = new System.ComponentModel.Container();
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Text = "报表";
            this.Load += new System.EventHandler(this.frmReport_Load);
            this.Name = "frmReport";
            this.LoadHandler.OnLoadEnd += Chromium_OnLoadEnd;
            this.GlobalObject.Add("JsReportObject", new JsReportObject(this));
            this.GlobalObject.AddFunction("ShowDevTools").Execute += frmReport_OnHandleShowDevTools;
        }

        private System.ComponentModel.IContainer components = null;
    }

}
