using System;
using System.Collections.Generic;
using System.Data;
using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.JSObjects;
using SybeTec.Code.Models;

namespace SybeTec.Forms
{
    /// <summary>
    /// 通话记录：按条件分页查询本地历史库的通话记录，导出与修改（JsHistoryObject）
    /// </summary>
    public class frmHistory : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        //当前查询：时间范围、条件（WHERE子句）、排序，导出时沿用
        public DateTime beginTime = DateTime.Today;
        public DateTime endTime = DateTime.Today.AddDays(1).AddSeconds(-1);
        public string sql = string.Empty;
        public string order = string.Empty;
        private int pageSize = 20;
        private int pageIndex = 1;

        public frmHistory()
        {
            InitializeComponent();
        }

        private void Chromium_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject jsObject = new JObject();
                jsObject.Add("AppTitle", AppResource.AppTitle);
                jsObject.Add("AccountID", Config.AccountID);
                jsObject.Add("OperatorID", Config.OperatorID);
                jsObject.Add("OperatorName", Config.OperatorName);
                jsObject.Add("ServerURL", Config.ServerURL);
                jsObject.Add("RecordURL", Config.RecordURL);
                jsObject.Add("HistoryColumns", Config.UserSetting == null ? "" : Config.UserSetting.HistoryColumns);
                jsObject.Add("Operators", JToken.FromObject(OperatorCacheManager.GetOperators()));
                this.ExecuteJavascript("DataManager.init(" + JsonConvert.SerializeObject(jsObject, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("通话记录页出现异常:" + ex.ToString());
            }
        }

        /// <summary>
        /// 开始查询：{begintime, endtime, tel, calltype, operatorid, pagesize}，从第一页显示
        /// </summary>
        public void BeginSearch(JObject pargs)
        {
            DateTime begin = CheckData.Check_DateTime(pargs["begintime"]);
            DateTime end = CheckData.Check_DateTime(pargs["endtime"]);
            beginTime = begin == DateTime.MinValue ? DateTime.Today : begin.Date;
            endTime = (end == DateTime.MinValue ? beginTime : end.Date).AddDays(1).AddSeconds(-1);
            List<string> where = new List<string>();
            where.Add("[ActualTime]>='" + beginTime.ToString("yyyy-MM-dd HH:mm:ss") + "'");
            where.Add("[ActualTime]<='" + endTime.ToString("yyyy-MM-dd HH:mm:ss") + "'");
            string tel = CheckData.Check_String(pargs["tel"]).Trim().Replace("'", "''");
            if (tel.Length > 0)
            {
                where.Add("([usertel] like '%" + tel + "%' or [fanstel] like '%" + tel + "%')");
            }
            if (pargs["calltype"] != null && CheckData.Check_Int(pargs["calltype"]) >= 0)
            {
                where.Add(CheckData.Check_Int(pargs["calltype"]) == 0 ? "[CallType]=0" : "[CallType]<>0");
            }
            if (CheckData.Check_Long(pargs["operatorid"]) > 0)
            {
                where.Add("[InOperatorID]=" + CheckData.Check_Long(pargs["operatorid"]));
            }
            sql = "WHERE " + string.Join(" and ", where);
            if (CheckData.Check_Int(pargs["pagesize"]) > 0)
            {
                pageSize = CheckData.Check_Int(pargs["pagesize"]);
            }
            RecordList("1");
        }

        /// <summary>
        /// 显示当前查询的第page页：setRecordList({rows, total, pages, page, pagesize})
        /// </summary>
        public void RecordList(string page)
        {
            pageIndex = Math.Max(1, CheckData.Check_Int(page));
            int size = pageSize, index = pageIndex;
            DateTime begin = beginTime, end = endTime;
            string where = sql, orderby = order;
            new Action(() =>
            {
                try
                {
                    HistoryData data = new HistoryData();
                    int pages = 0;
                    int total = data.GetHistoryDataPage(size, begin, end, where, ref pages);
                    DataTable rows = data.GetHistoryData(begin, end, where, orderby, size, index);
                    if (rows == null) throw new Exception("通话记录查询失败");     //查询出错时HistoryData已记录并返回null
                    JObject result = new JObject();
                    result.Add("rows", JArray.FromObject(rows));
                    result.Add("total", total);
                    result.Add("pages", pages);
                    result.Add("page", index);
                    result.Add("pagesize", size);
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Chromium.ExecuteJavascript("setRecordList(" + JsonConvert.SerializeObject(result, Formatting.None) + ")");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("通话记录查询出现异常:" + ex.ToString());
                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() => this.Chromium.ExecuteJavascript("setCallResult('" + PageLanguages.PageLang.HistoryData_Fail + "')")));
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 改变每页条数，从第一页重新显示
        /// </summary>
        public void PageChange(int size)
        {
            if (size > 0)
            {
                pageSize = size;
            }
            RecordList("1");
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
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 573);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "frmHistory";
            this.Text = "通话记录";
            this.Icon = AppResource.Logo();
            this.ResumeLayout(false);
            this.LoadHandler.OnLoadEnd += Chromium_OnLoadEnd;
            this.GlobalObject.Add("JsHistoryObject", new JsHistoryObject(this));
        }
    }
}
