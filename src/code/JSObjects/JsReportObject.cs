using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using SybeTec.Forms;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        private frmReport fReport;

        internal JsReportObject(frmReport frm)
        {
            fReport = frm;

            AddFunction("getData").Execute += I72UH4OReQ;
            AddFunction("GetReport").Execute += tOwUECnKuF;
            AddFunction("GetInbound").Execute += SbvUfAo4Yb;
            AddFunction("GetCallOut").Execute += S2lUM7bT0m;
            AddFunction("GetIdle").Execute += KOJU0t3gPh;
            AddFunction("GetContactors").Execute += d8UUnt1s2E;
            AddFunction("GetOperators").Execute += R7eUrOvKNj;
            AddFunction("OnSearch").Execute += RM5UCafxJL;
            AddFunction("GetTeams").Execute += OnGetTeams;
            AddFunction("GetHistory").Execute += OnGetHistory;
            AddFunction("OnSaveExcel").Execute += OnSaveExcel;
        }

        private void OnGetTeams(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length <= 0) return;
                var jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null || jo.Count == 0) return;
                var times = jo["datatype"].ToString();
                var operatorname = jo["name"].ToString();
                var operatorid = jo["num"].ToString();
                var begintime = DateTime.Now;
                var endtime = DateTime.Now;
                new Action(() =>
                {
                    var data = GetReportData(times, EntitySettings.Default.LoginUid, 0, ref dicFormPathValue);
                    WriteToFile(fReport.dlgFilePath, times + "_" + begintime,
                        ".xlsx", ref data);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetTeams error:" + ex);
            }
        }

        private void OnSaveExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length <= 0) return;
                var jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null || jo.Count == 0) return;
                var sfd = new SaveFileDialog
                {
                    Filter = "Excel | *.xls;*.xlsx"
                };
                sfd.FileName = Settings.TeamReportName + ".xlsx";
                if (sfd.ShowDialog() != DialogResult.OK) return;
                fReport.wbReport.ExecuteScriptAsync("showLoading('" + Settings.LoadingText + "')");
                var filename = sfd.FileName;
                var times = jo["datatype"].ToString();
                var operatorid = Convert.ToInt64(jo["num"]);
                var datatype = Convert.ToInt32(jo["page"]);
                var operatorname = jo["name"].ToString();
                new Action(() =>
                {
                    var data = GetReportData(times, operatorid, datatype, ref dicFormPathValue);
                    data.ToExcelCommon(filename, filename.Contains(".xlsx"));
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OnSaveExcel error:" + ex);
            }
        }

        private void OnGetHistory(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length <= 0) return;
                var jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null || jo.Count == 0) return;
                var sfd = new SaveFileDialog
                {
                    Filter = "Excel | *.xls;*.xlsx"
                };
                sfd.FileName = Settings.HistoryReportName + ".xlsx";
                if (sfd.ShowDialog() != DialogResult.OK) return;
                fReport.wbReport.ExecuteScriptAsync("showLoading('" + Settings.LoadingText + "')");
                var filename = sfd.FileName;
                var times = jo["datatype"].ToString();
                var operatorid = Convert.ToInt64(jo["num"]);
                var datatype = Convert.ToInt32(jo["page"]);
                new Action(() =>
                {
                    var data = GetReportData(times, operatorid, datatype, ref dicFormPathValue);
                    var option =
                        JsonConvert.DeserializeObject<ExcelOption>(File.ReadAllText(Settings.ExcelOptionFilePath));
                    var stream = CheckData.ToDataStream(data, option);
                    File.WriteAllBytes(filename, stream.ToArray());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetHistory error:" + ex);
            }
        }

        private DataTable GetReportData(string dataType, long num, int reportType, ref Dictionary<string, string> columnName)
        {
            var tDataTable = new DataTable();
            var beginTime = DateTime.Now;
            var endTime = DateTime.Now;

            if (!string.IsNullOrEmpty(dataType))
            {
                if (dataType.IndexOf(';') > -1)
                {
                    var split = dataType.Split(';');
                    if (split.Length > 1)
                    {
                        beginTime = Convert.ToDateTime(split[0]);
                        endTime = Convert.ToDateTime(split[1]);
                    }
                }
                else
                {
                    var dType = Convert.ToInt32(dataType);
                    if (dType < -1)
                    {
                        dType++;
                    }

                    var now = DateTime.Now;
                    beginTime = now.AddDays(dType);
                    endTime = DateTime.Now;
                    if (dType == -1)
                    {
                        endTime = DateTime.Now.AddDays(-1d);
                    }
                }
            }

            beginTime = new DateTime(beginTime.Year, beginTime.Month, beginTime.Day, 0, 0, 0);
            endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);

            if (reportType == 0)
            {
                var inboundItems = new HistoryData().GetReportInbound(beginTime, endTime, num);
                tDataTable = inboundItems.ToDataTable();
                columnName.Add("ContactorUid", "员工id");
                columnName.Add("InCall", "振入");
                columnName.Add("InCallAnswer", "振入接听");
                columnName.Add("InCallUnanswer", "振入未接听");
                columnName.Add("CustomerCall", "CCID结果");
                columnName.Add("CustomerCallAnswer", "CCID接听");
                columnName.Add("CustomerCallUnanswer", "CCID未接听");
                columnName.Add("SumIdleDuration", "总休息时长");
                columnName.Add("SumConnectDuration", "自动外呼接通时长");

                foreach (DataRow r in tDataTable.Rows)
                {
                    r["SumIdleDuration"] = CheckData.TimeFormat(r["SumIdleDuration"].ToString());
                    r["SumConnectDuration"] = CheckData.TimeFormat(r["SumConnectDuration"].ToString());
                }
            }
            else
            {
                var callOutItems = new HistoryData().GetReportCallOut(beginTime, endTime, num);
                tDataTable = callOutItems.ToDataTable();
                columnName.Add("ContactorUid", "员工id");
                columnName.Add("PreviewCall", "预览外呼结果");
                columnName.Add("PreviewCallAnswer", "预览外呼接听");
                columnName.Add("PreviewCallUnanswer", "预览外呼未接听");
                columnName.Add("SumConnectDuration", "自动外呼接通时长");

                foreach (DataRow r in tDataTable.Rows)
                {
                    r["SumConnectDuration"] = CheckData.TimeFormat(r["SumConnectDuration"].ToString());
                }
            }

            return tDataTable;
        }
    }
}
