/*
 * Runs the report page's slow work on a worker thread: it loads attendance rows or writes an Excel
 * file, then hands a small result object back to the report form with BeginInvoke so that
 * JavaScript in its embedded Chromium view runs on the UI thread. Each task holds its inputs in
 * public fields plus an owner reference. Its Run method does the work and returns early, without a
 * callback, if the form has no handle or is disposed. The result objects reach the browser through
 * their owner chain: result, task, JsReportObject, fReport.Chromium.
 */
namespace SybeTec.Code.JSObjects
{
    using SybeTec.Code.Common;
    using SybeTec.Code.Data;
    using SybeTec.Code.Models;
    using Chromium.WebBrowser;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public partial class JsReportObject : JSObject
    {
        private sealed partial class AttendanceDetailTask
        {
            /// <summary>
            /// Works out the date range from times, queries the attendance rows, and posts ShowList
            /// to the form; any exception is only logged, so the page gets no callback.
            /// </summary>
            internal void Run()
            {
                try
                {
                    AttendanceDetailDisplay display = new AttendanceDetailDisplay();
                    display.owner = this;
                    if (!string.IsNullOrEmpty(this.times))
                    {
                        // times is either "start;end" with two dates, or a day offset. With a
                        // semicolon but fewer than two parts, begintime and endtime keep their
                        // current values.
                        if (this.times.IndexOf(';') > -1)
                        {
                            string[] strArray = this.times.Split(new char[] { ';' });
                            if (strArray.Length > 1)
                            {
                                this.begintime = CheckData.Check_DateTime(strArray[0]);
                                this.endtime = CheckData.Check_DateTime(strArray[1]);
                            }
                        }
                        else
                        {
                            int days = CheckData.Check_Int(this.times);
                            // Offsets below -1 move one day toward zero so the range counts that
                            // many calendar days including today. For example, -7 becomes -6,
                            // giving today minus 6 through today, which is 7 days. An offset of 0
                            // gives today only.
                            if (days < -1)
                            {
                                days++;
                            }
                            this.begintime = DateTime.Now.AddDays(days);
                            this.endtime = DateTime.Now;
                            // An offset of -1 is not adjusted above, and the end also moves to
                            // yesterday, so the range is yesterday alone.
                            if (CheckData.Check_Int(this.times) == -1)
                            {
                                this.endtime = DateTime.Now.AddDays(-1);
                            }
                        }
                    }
                    // Widens the range to whole days, from 00:00:00 on the first day to 23:59:59
                    // on the last.
                    this.begintime = new DateTime(this.begintime.Year, this.begintime.Month, this.begintime.Day, 0, 0, 0);
                    this.endtime = new DateTime(this.endtime.Year, this.endtime.Month, this.endtime.Day, 23, 59, 59);
                    display.list = new HistoryData().GetAttendanceDetailList(this.begintime, this.endtime, this.operatorname);
                    // BeginInvoke needs a created handle, so a closed form drops the result
                    // instead of throwing.
                    if (!this.owner.fReport.IsHandleCreated || this.owner.fReport.IsDisposed)
                    {
                        return;
                    }
                    this.owner.fReport.BeginInvoke(new Action(display.ShowList));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("AddDataToExcel: " + exception.ToString());
                }
            }
        }

        private sealed class AttendanceDetailDisplay
        {
            public List<AttendanceDetail> list;
            public JsReportObject.AttendanceDetailTask owner;

            internal void ShowList()
            {
                // Builds the call ShowAttendanceDetail(json, operatorid), where the list is
                // serialized on one line and its dates are formatted by Consts.DateTimeConverter.
                this.owner.owner.fReport.Chromium.ExecuteJavascript(string.Concat(new string[] { "ShowAttendanceDetail(", JsonConvert.SerializeObject(this.list, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), ", ", this.owner.operatorid.ToString(), ");" }));
            }
        }

        private sealed class XlsExportTask
        {
            public string times;
            public long operatorid;
            public int datatype;
            public string operatorname;
            public string filename;
            public JsReportObject owner;

            internal void Run()
            {
                Dictionary<string, string> sheettransfer = null;
                try
                {
                    XlsExportResult result = new XlsExportResult();
                    result.owner = this;
                    result.success = false;
                    result.dt = new DataTable();
                    sheettransfer = new Dictionary<string, string>();
                    // GetReportTable returns the table and fills sheettransfer through ref. Both
                    // are then given to PageSaveToXls.
                    result.dt = this.owner.GetReportTable(this.times, this.operatorid, this.datatype, this.operatorname, ref sheettransfer);
                    // success is true only when PageSaveToXls reports that the file was saved.
                    result.success = NPOIHelper.PageSaveToXls(this.filename, result.dt, sheettransfer);
                    if (!this.owner.fReport.IsHandleCreated || this.owner.fReport.IsDisposed)
                    {
                        return;
                    }
                    this.owner.fReport.BeginInvoke(new Action(result.Notify));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("AddDatatoXls: " + exception.ToString());
                    // On an exception, a new result with success left false is posted, so the page
                    // still gets the failure callback if the form is alive.
                    if (this.owner.fReport.IsHandleCreated && !this.owner.fReport.IsDisposed)
                        this.owner.fReport.BeginInvoke(new Action(new XlsExportResult { owner = this }.Notify));
                }
            }
        }

        private sealed class XlsExportResult
        {
            public bool success;
            public DataTable dt;
            public JsReportObject.XlsExportTask owner;

            /// <summary>
            /// Both success branches call HideLoading and then AddDataToXlsSuccess. The argument
            /// differs for a null or empty table and for a table with rows. The failure path calls
            /// AddDataToXlsFailed without HideLoading.
            /// </summary>
            internal void Notify()
            {
                BrowserCore browser = this.owner.owner.fReport.Chromium;
                if (this.success)
                {
                    if (this.dt == null || this.dt.Rows.Count == 0)
                    {
                        browser.ExecuteJavascript("HideLoading();");
                        browser.ExecuteJavascript("AddDataToXlsSuccess(" + mQmeXe82EJrePsMkeD.PtNEvRdENba2hk8uNa.relcpTU88B() + ");");
                    }
                    else
                    {
                        browser.ExecuteJavascript("HideLoading();");
                        browser.ExecuteJavascript("AddDataToXlsSuccess(" + mQmeXe82EJrePsMkeD.PtNEvRdENba2hk8uNa.A44cJooPgX() + ");");
                    }
                    return;
                }
                browser.ExecuteJavascript("AddDataToXlsFailed(" + mQmeXe82EJrePsMkeD.PtNEvRdENba2hk8uNa.N8tckicc8y() + ");");
            }
        }

        private sealed class HistoryXlsExportTask
        {
            public string times;
            public long operatorid;
            public int datatype;
            public string filename;
            public JsReportObject owner;

            /// <summary>
            /// Follows the same steps as XlsExportTask.Run but reads through GetReportData, with no
            /// operator name, and reports through HistoryXlsExportResult.
            /// </summary>
            internal void Run()
            {
                Dictionary<string, string> sheettransfer = null;
                try
                {
                    JsReportObject.HistoryXlsExportResult result = new JsReportObject.HistoryXlsExportResult();
                    result.owner = this;
                    result.success = false;
                    result.dt = new DataTable();
                    sheettransfer = new Dictionary<string, string>();
                    result.dt = this.owner.GetReportData(this.times, this.operatorid, this.datatype, ref sheettransfer);
                    result.success = NPOIHelper.PageSaveToXls(this.filename, result.dt, sheettransfer);
                    if (!this.owner.fReport.IsHandleCreated || this.owner.fReport.IsDisposed)
                    {
                        return;
                    }
                    this.owner.fReport.BeginInvoke(new Action(result.Notify));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("AddDatatoXlsweixiuxinxi: " + exception.ToString());
                    // Posts a result whose success is false, as in XlsExportTask.
                    if (this.owner.fReport.IsHandleCreated && !this.owner.fReport.IsDisposed)
                        this.owner.fReport.BeginInvoke(new Action(new JsReportObject.HistoryXlsExportResult { owner = this }.Notify));
                }
            }
        }

        private sealed partial class HistoryXlsExportResult
        {
            /// <summary>
            /// success stays false unless PageSaveToXls returns true. dt is the table that was
            /// written, or a new empty table if the work failed before the query returned.
            /// </summary>
            public bool success;
            public DataTable dt;
            public JsReportObject.HistoryXlsExportTask owner;
        }
    }
}
