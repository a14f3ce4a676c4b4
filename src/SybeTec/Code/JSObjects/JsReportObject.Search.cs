/*
 * Turns a date-range request from page script into an inbound report query and passes the result
 * back to the page's ShowReport function as JSON. The range is widened to whole days before
 * querying, and the script call is posted to the report form's UI thread.
 */
using Chromium;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;
using System.Management;
using Net.HtmlUI;
//给JS使用的对象
namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        public void Search(string times)
        {
            try
            {
                // Without a times value, the range defaults to yesterday only.
                DateTime begintime = DateTime.Now.AddDays(-1);
                DateTime endtime = DateTime.Now.AddDays(-1);

                if (!string.IsNullOrEmpty(times))
                {
                    if (times.IndexOf(';') > -1)
                    {
                        // In the "start;end" form, both parts are parsed as dates and any further
                        // parts are ignored.
                        var arr = times.Split(';');
                        if (arr.Length > 1)
                        {
                            var start = arr[0];
                            var end = arr[1];
                            begintime = start.Check_DateTime();
                            endtime = end.Check_DateTime();
                        }
                    }
                    else
                    {
                        var date = CheckData.Check_Int(times);
                        // This is a day offset: -7 becomes -6, so begin is six days back and end
                        // is today, covering seven calendar days including today.
                        if (date < -1)
                            date++;
                        begintime = DateTime.Now.AddDays(date);
                        endtime = DateTime.Now;
                        // -1 means yesterday alone, so the end also moves back one day.
                        if (CheckData.Check_Int(times) == -1)
                            endtime = DateTime.Now.AddDays(-1);
                    }
                }

                // Widen the range to 00:00:00 on the first day and 23:59:59 on the last day.
                begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);
                endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);

                var list = new HistoryData().GetReportInbound(begintime,endtime,operatorid);
                // Skipped if the form has no handle or is disposed; BeginInvoke runs the script
                // call on the UI thread.
                if (fReport.IsHandleCreated && !fReport.IsDisposed)
                {
                    fReport.BeginInvoke(new Action(() => {
                        fReport.Chromium.ExecuteJavascript("ShowReport" + "(" + JsonConvert.SerializeObject(list)+","+500+")");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the page receives no call.
                LogHelper.Log("{122}"+ ex.ToString());
            }
        }
    }
}
