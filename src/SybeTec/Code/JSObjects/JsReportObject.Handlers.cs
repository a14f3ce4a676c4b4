using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using SybeTec.Properties;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 报表页的查询函数：参数同导出函数 {datatype: 时间范围, num: 坐席ID, name: 坐席名称}
    /// </summary>
    public partial class JsReportObject : JSObject
    {
        //当前报表的坐席（0为全部）
        private long operatorid;
        //GetReportData填入的导出列名，WriteToFile写出后清空
        private Dictionary<string, string> exportColumns = new Dictionary<string, string>();

        private static string GetString(int id)
        {
            return StringTable.Get(id);
        }

        /// <summary>
        /// 提示框：type 为1是成功的提示，其余为警告
        /// </summary>
        private void ShowMessageBox(int type, string message)
        {
            fReport.BeginInvoke(new Action(() => MessageBox.Show(fReport, message, fReport.Text, MessageBoxButtons.OK, type == 1 ? MessageBoxIcon.Information : MessageBoxIcon.Warning)));
        }

        private JObject ReportArgs(CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length <= 0) return null;
            JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            if (jo == null) return null;
            operatorid = CheckData.Check_Long(jo["num"]);
            return jo;
        }

        //getData：坐席考勤明细
        private void OnGetData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo == null) return;
            AttendanceDetailTask task = new AttendanceDetailTask { times = CheckData.Check_String(jo["datatype"]), operatorid = operatorid, operatorname = CheckData.Check_String(jo["name"]), owner = this };
            new Action(task.Run).BeginInvoke(null, null);
        }

        //GetReport：电话接入统计
        private void OnGetReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) loadVoice(CheckData.Check_String(jo["datatype"]));
        }

        //GetInbound：来电处理（按坐席）
        private void OnGetInbound(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) loadCallInReport(CheckData.Check_String(jo["datatype"]));
        }

        //GetCallOut：外呼统计（按小时）
        private void OnGetCallOut(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) loadVoiceOut(CheckData.Check_String(jo["datatype"]));
        }

        //GetIdle：坐席考勤统计
        private void OnGetIdle(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) GetCustomerAttendanceList(CheckData.Check_String(jo["datatype"]), CheckData.Check_String(jo["name"]));
        }

        //GetContactors：坐席工作统计
        private void OnGetContactors(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) GetCustomerWorkList(CheckData.Check_String(jo["datatype"]), CheckData.Check_String(jo["name"]));
        }

        //GetOperators：去电处理（按坐席）
        private void OnGetOperators(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) loadCallOutWorkReport(CheckData.Check_String(jo["datatype"]));
        }

        //OnSearch：来电统计（按小时）
        private void OnSearch(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo = ReportArgs(e);
            if (jo != null) Search(CheckData.Check_String(jo["datatype"]));
        }

        /// <summary>
        /// 报表文件的完整路径（文件名中不能用的字符换成_）
        /// </summary>
        private static string ReportFile(string dir, string name, string ext)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return Path.Combine(dir, name.Replace(':', '_') + ext);
        }

        /// <summary>
        /// 把报表写到目录下的Excel文件，列名取GetReportData填入的dicFormPathValue
        /// </summary>
        private void WriteToFile(string dir, string name, string ext, ref DataTable data)
        {
            Directory.CreateDirectory(dir);
            NPOIHelper.PageSaveToXls(ReportFile(dir, name, ext), data, exportColumns);
            exportColumns.Clear();
        }

        private sealed partial class AttendanceDetailTask
        {
            public string times;
            public DateTime begintime;
            public DateTime endtime;
            public string operatorname;
            public long operatorid;
            public JsReportObject owner;
        }

        private sealed partial class HistoryXlsExportResult
        {
            internal void Notify()
            {
                BrowserCore browser = this.owner.owner.fReport.Chromium;
                if (this.success)
                {
                    browser.ExecuteJavascript("HideLoading();");
                    browser.ExecuteJavascript("AddDataToXlsSuccess(" + (this.dt == null || this.dt.Rows.Count == 0 ? mQmeXe82EJrePsMkeD.PtNEvRdENba2hk8uNa.relcpTU88B() : mQmeXe82EJrePsMkeD.PtNEvRdENba2hk8uNa.A44cJooPgX()) + ");");
                    return;
                }
                browser.ExecuteJavascript("AddDataToXlsFailed(" + mQmeXe82EJrePsMkeD.PtNEvRdENba2hk8uNa.N8tckicc8y() + ");");
            }
        }

        /// <summary>
        /// 生成报表：按坐席的来电处理表送给页面
        /// </summary>
        private sealed class CreateReportTask
        {
            public JsReportObject owner;
            public string times;
            public long operatorid;
            public DateTime begintime;
            public DateTime endtime;

            internal void Run()
            {
                try
                {
                    Dictionary<string, string> columns = new Dictionary<string, string>();
                    DataTable dt = owner.GetReportTable(times, operatorid, 0, null, ref columns);
                    if (owner.fReport.IsHandleCreated && !owner.fReport.IsDisposed)
                    {
                        owner.fReport.BeginInvoke(new Action(() =>
                        {
                            owner.fReport.Chromium.ExecuteJavascript("HandleReportCallBack(" + JsonConvert.SerializeObject(dt) + ",500)");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetString(32394) + ex.ToString());
                    if (owner.fReport.IsHandleCreated && !owner.fReport.IsDisposed)
                        owner.fReport.BeginInvoke(new Action(() => owner.fReport.Chromium.ExecuteJavascript("HandleReportCallBack(null,500)")));
                }
            }
        }

        /// <summary>
        /// 导出报表：按坐席的来电处理表写到报表目录下的Excel文件
        /// </summary>
        private sealed class ExportReportTask
        {
            public JsReportObject owner;
            public string times;
            public long operatorid;
            public DateTime begintime;
            public DateTime endtime;

            internal void Run()
            {
                Directory.CreateDirectory(owner.fReport.dlgFilePath);
                string filename = ReportFile(owner.fReport.dlgFilePath, Settings.TeamReportName + "_" + times, ".xlsx");
                new XlsExportTask { times = times, operatorid = operatorid, datatype = 0, filename = filename, owner = owner }.Run();
            }
        }
    }
}
