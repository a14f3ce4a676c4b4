/*
 * Exposes report functions to page script running in the embedded Chromium browser and turns those
 * calls into Excel exports. Each handler reads a JSON object from the first script argument and
 * does nothing if it is missing or empty. It then does its export work on a thread-pool thread
 * through delegate BeginInvoke, so the script call returns at once. GetReportData turns the page's
 * date selection into a whole-day range, loads inbound or call-out statistics into a DataTable,
 * and fills a map from column name to display header.
 */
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
using SybeTec.Properties;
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
        /// <summary>
        /// Form hosting the browser; handlers use its Chromium control for dialogs and scripts and
        /// its dlgFilePath as an output location.
        /// </summary>
        private frmReport fReport;

        /// <summary>
        /// Each AddFunction call makes a named function callable from page script, and the matching
        /// handler runs when the page calls it.
        /// </summary>
        internal JsReportObject(frmReport frm)
        {
            fReport = frm;

            AddFunction("getData").Execute += OnGetData;
            AddFunction("GetReport").Execute += OnGetReport;
            AddFunction("GetInbound").Execute += OnGetInbound;
            AddFunction("GetCallOut").Execute += OnGetCallOut;
            AddFunction("GetIdle").Execute += OnGetIdle;
            AddFunction("GetContactors").Execute += OnGetContactors;
            AddFunction("GetOperators").Execute += OnGetOperators;
            AddFunction("OnSearch").Execute += OnSearch;
            AddFunction("GetTeams").Execute += OnGetTeams;
            AddFunction("GetHistory").Execute += OnGetHistory;
            AddFunction("OnSaveExcel").Execute += OnSaveExcel;
            AddFunction("OnCreateReport").Execute += OnCreateReport;
            AddFunction("OnExportReport").Execute += OnExportReport;
        }

        private void OnGetTeams(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length <= 0) return;
                // The page passes one JSON string whose fields (datatype, name, num, page) drive
                // the export.
                var jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null || jo.Count == 0) return;
                var times = jo["datatype"].ToString();
                var operatorname = jo["name"].ToString();
                var operatorid = jo["num"].ToString();
                var begintime = DateTime.Now;
                var endtime = DateTime.Now;
                // The report is built and written in the background; nothing waits for or reports
                // back its completion.
                new Action(() =>
                {
                    // Report type 0 selects the inbound statistics, and the export column headers
                    // are added into exportColumns.
                    var data = GetReportData(times, CheckData.Check_Long(operatorid), 0, ref exportColumns);
                    // The output name joins the date selection string with the current time's
                    // default string form.
                    WriteToFile(fReport.dlgFilePath, times + "_" + begintime,
                        ".xlsx", ref data);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetTeams error:" + ex);
            }
        }

        private void OnSaveExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length <= 0) return;
                var jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null || jo.Count == 0) return;
                // The dialog proposes the configured team report name with an .xlsx extension.
                var sfd = new SaveFileDialog
                {
                    Filter = "Excel | *.xls;*.xlsx"
                };
                sfd.FileName = Settings.TeamReportName + ".xlsx";
                // If the user cancels the dialog, no loading overlay is shown and no export is
                // started.
                if (fReport.Chromium.ShowSaveFileDialog(sfd) != DialogResult.OK) return;
                // The loading overlay is shown before the background task starts, while the export
                // runs.
                fReport.Chromium.ExecuteJavascript("showLoading('" + Settings.LoadingText + "')");
                var filename = sfd.FileName;
                var times = jo["datatype"].ToString();
                var operatorid = Convert.ToInt64(jo["num"]);
                var datatype = Convert.ToInt32(jo["page"]);
                var operatorname = jo["name"].ToString();
                // The task object carries every parameter plus this object as owner, so its Run
                // method has what it needs on the background thread.
                new Action(new XlsExportTask { times = times, operatorid = operatorid, datatype = datatype, operatorname = operatorname, filename = filename, owner = this }.Run).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OnSaveExcel error:" + ex);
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
                if (fReport.Chromium.ShowSaveFileDialog(sfd) != DialogResult.OK) return;
                fReport.Chromium.ExecuteJavascript("showLoading('" + Settings.LoadingText + "')");
                var filename = sfd.FileName;
                var times = jo["datatype"].ToString();
                var operatorid = Convert.ToInt64(jo["num"]);
                var datatype = Convert.ToInt32(jo["page"]);
                // Same flow as OnSaveExcel but with the history report name and task, and no
                // operator name.
                new Action(new HistoryXlsExportTask { times = times, operatorid = operatorid, datatype = datatype, filename = filename, owner = this }.Run).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistory error:" + ex);
            }
        }

        /// <summary>
        /// Builds the statistics table for one operator number and adds each exported column's
        /// header into columnName, which must not already hold these keys because Dictionary.Add
        /// throws on a duplicate.
        /// </summary>
        private DataTable GetReportData(string dataType, long num, int reportType, ref Dictionary<string, string> columnName)
        {
            var tDataTable = new DataTable();
            var beginTime = DateTime.Now;
            var endTime = DateTime.Now;

            if (!string.IsNullOrEmpty(dataType))
            {
                // A value like "2024-01-01;2024-01-31" gives an explicit begin and end date.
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
                    // Otherwise the value is a day offset from today: "0" gives today only, and
                    // "-7" becomes -6, so the range covers today plus the six days before it,
                    // seven calendar days in all.
                    var dType = Convert.ToInt32(dataType);
                    if (dType < -1)
                    {
                        dType++;
                    }

                    var now = DateTime.Now;
                    beginTime = now.AddDays(dType);
                    endTime = DateTime.Now;
                    if (Convert.ToInt32(dataType) == -1)
                    {
                        // "-1" is not adjusted and means yesterday only, so the end moves back one
                        // day as well.
                        endTime = DateTime.Now.AddDays(-1d);
                    }
                }
            }

            // The range is widened to whole days, from midnight of the first day to 23:59:59 of
            // the last; a null or empty selection therefore means today.
            beginTime = new DateTime(beginTime.Year, beginTime.Month, beginTime.Day, 0, 0, 0);
            endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);

            // Report type 0 loads inbound call statistics, and any other value loads call-out
            // statistics.
            if (reportType == 0)
            {
                var inboundItems = new HistoryData().GetReportInbound(beginTime, endTime, num);
                tDataTable = inboundItems.ToDataTable();
                // Keys are the DataTable's column names and values are the Chinese headers written
                // to the sheet.
                columnName.Add("calltimes", "时段");
                columnName.Add("inboundnum", "来电数");
                columnName.Add("missnum", "未接数");
                columnName.Add("throughnum", "接通数");
                columnName.Add("missrate", "未接率");
                columnName.Add("throughrate", "接通率");
                columnName.Add("servicesrate", "服务率");
                columnName.Add("responsetime", "平均响应时长");
                columnName.Add("duration", "平均通话时长");

                foreach (DataRow r in tDataTable.Rows)
                {
                    // Durations are rewritten through CheckData.TimeFormat so the sheet shows
                    // formatted times, not raw values.
                    r["responsetime"] = CheckData.TimeFormat(r["responsetime"].ToString());
                    r["duration"] = CheckData.TimeFormat(r["duration"].ToString());
                }
            }
            else
            {
                var callOutItems = new HistoryData().GetReportCallOut(beginTime, endTime, num);
                tDataTable = callOutItems.ToDataTable();
                columnName.Add("calltimes", "时段");
                columnName.Add("calloutsum", "外呼数");
                columnName.Add("callnum", "接通数");
                columnName.Add("callrate", "接通率");
                columnName.Add("duration", "平均通话时长");

                foreach (DataRow r in tDataTable.Rows)
                {
                    r["duration"] = CheckData.TimeFormat(r["duration"].ToString());
                }
            }

            return tDataTable;
        }
    }
}
