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
        private sealed partial class hh
        {
            internal void abo()
            {
                try
                {
                    AttendanceDetailDisplay display = new AttendanceDetailDisplay();
                    display.owner = this;
                    if (!string.IsNullOrEmpty(this.times))
                    {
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
                            if (days < -1)
                            {
                                days++;
                            }
                            this.begintime = DateTime.Now.AddDays(days);
                            this.endtime = DateTime.Now;
                            if (CheckData.Check_Int(this.times) == -1)
                            {
                                this.endtime = DateTime.Now.AddDays(-1);
                            }
                        }
                    }
                    this.begintime = new DateTime(this.begintime.Year, this.begintime.Month, this.begintime.Day, 0, 0, 0);
                    this.endtime = new DateTime(this.endtime.Year, this.endtime.Month, this.endtime.Day, 23, 59, 59);
                    display.list = new HistoryData().GetAttendanceDetailList(this.begintime, this.endtime, this.operatorname);
                    if (!this.abn.fReport.IsHandleCreated || this.abn.fReport.IsDisposed)
                    {
                        return;
                    }
                    this.abn.fReport.BeginInvoke(new Action(display.ShowList));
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
            public JsReportObject.hh owner;

            internal void ShowList()
            {
                this.owner.abn.fReport.Chromium.ExecuteJavascript(string.Concat(new string[] { "ShowAttendanceDetail(", JsonConvert.SerializeObject(this.list, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), ", ", this.owner.operatorid.ToString(), ");" }));
            }
        }

        private sealed class hj
        {
            public string times;
            public long operatorid;
            public int datatype;
            public string operatorname;
            public string filename;
            public JsReportObject abr;

            internal void abs()
            {
                Dictionary<string, string> sheettransfer = null;
                try
                {
                    XlsExportResult result = new XlsExportResult();
                    result.owner = this;
                    result.success = false;
                    result.dt = new DataTable();
                    sheettransfer = new Dictionary<string, string>();
                    result.dt = this.abr.GetReportTable(this.times, this.operatorid, this.datatype, this.operatorname, ref sheettransfer);
                    result.success = NPOIHelper.PageSaveToXls(this.filename, result.dt, sheettransfer);
                    if (!this.abr.fReport.IsHandleCreated || this.abr.fReport.IsDisposed)
                    {
                        return;
                    }
                    this.abr.fReport.BeginInvoke(new Action(result.Notify));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("AddDatatoXls: " + exception.ToString());
                    if (this.abr.fReport.IsHandleCreated && !this.abr.fReport.IsDisposed)
                        this.abr.fReport.BeginInvoke(new Action(new XlsExportResult { owner = this }.Notify));
                }
            }
        }

        private sealed class XlsExportResult
        {
            public bool success;
            public DataTable dt;
            public JsReportObject.hj owner;

            internal void Notify()
            {
                BrowserCore browser = this.owner.abr.fReport.Chromium;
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

        private sealed class hl
        {
            public string times;
            public long operatorid;
            public int datatype;
            public string filename;
            public JsReportObject abv;

            internal void abw()
            {
                Dictionary<string, string> sheettransfer = null;
                try
                {
                    JsReportObject.hm result = new JsReportObject.hm();
                    result.abx = this;
                    result.success = false;
                    result.dt = new DataTable();
                    sheettransfer = new Dictionary<string, string>();
                    result.dt = this.abv.GetReportData(this.times, this.operatorid, this.datatype, ref sheettransfer);
                    result.success = NPOIHelper.PageSaveToXls(this.filename, result.dt, sheettransfer);
                    if (!this.abv.fReport.IsHandleCreated || this.abv.fReport.IsDisposed)
                    {
                        return;
                    }
                    this.abv.fReport.BeginInvoke(new Action(result.aby));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("AddDatatoXlsweixiuxinxi: " + exception.ToString());
                    if (this.abv.fReport.IsHandleCreated && !this.abv.fReport.IsDisposed)
                        this.abv.fReport.BeginInvoke(new Action(new JsReportObject.hm { abx = this }.aby));
                }
            }
        }

        private sealed partial class hm
        {
            public bool success;
            public DataTable dt;
            public JsReportObject.hl abx;
        }
    }
}
