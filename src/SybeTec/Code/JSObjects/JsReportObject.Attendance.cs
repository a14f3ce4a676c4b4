/*
 * Serves two report queries to the embedded Chromium page: customer work records and customer
 * attendance records, each filtered by operator name. Each method turns the page's times string
 * into a whole-day date range and reads the rows through HistoryData. It then calls a JavaScript
 * function of the same name on the report form's UI thread, passing the rows. Both methods parse
 * the range the same way and differ only in the query and the callback name.
 */
using System;
using SybeTec.Code.Data;
using SybeTec.Code.Common;
using System.Windows.Forms;
using Newtonsoft.Json;
using SybeTec.Code.Models;

namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject: Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// times is either "start;end" or a day offset from today; an empty value leaves the range
        /// as today only.
        /// </summary>
        public void GetCustomerWorkList(string times,string operatorname)
        {
            try
            {
                DateTime begintime= DateTime.Now;
                DateTime endtime = DateTime.Now;
                if (!string.IsNullOrEmpty(times))
                {
                    bool isrange = times.IndexOf(';') > -1;
                    if (isrange)
                    {
                        string[] alltimes = times.Split(';');

                        bool isday = alltimes.Length > 1; //确认是否传入日期范围
                        if (isday)
                        {
                            // Only the first two parts are used; anything after a second ';' is
                            // ignored.
                            string minday = times.Split(';')[0];
                            string maxday = times.Split(';')[1];

                            begintime = CheckData.Check_DateTime(minday);
                            endtime = CheckData.Check_DateTime(maxday);
                        }
                    }
                    else
                    {
                        int days = CheckData.Check_Int(times);

                        // Offsets below -1 are moved up by one so the range counts today; for
                        // example, -7 becomes -6, so begin is six days ago and the span covers
                        // seven calendar days ending today.
                        if (days < -1)
                        {
                            days++;
                        }
                        begintime = DateTime.Now.AddDays(days);
                        endtime = DateTime.Now;
                        // An offset of -1 means yesterday alone, with begin and end both on
                        // yesterday; 0 gives today alone.
                        if (CheckData.Check_Int(times) == -1)
                        {
                            endtime = DateTime.Now.AddDays(-1);
                        }
                    }
                }
                // Widening to whole days includes records at any time on the first and last dates.
                endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day,23,59,59);
                begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day,0,0,0);

                var list = new HistoryData().GetCustomerWorkList(begintime, endtime, operatorname);
                // The data is loaded on the calling thread, and the script call is then queued
                // onto the form's UI thread; this check skips BeginInvoke when the form has no
                // live handle.
                if (fReport.IsHandleCreated&& !fReport.IsDisposed)
                    fReport.BeginInvoke(new Action(() =>
                        {
                            // The list is serialized to JSON and then wrapped as an escaped,
                            // single-quoted JavaScript string literal, so the page receives it as
                            // a string to parse.
                            fReport.Chromium.ExecuteJavascript("GetCustomerWorkList" + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(list), '\'') + "," + 500 + ")");
                        }));
            }
            catch (Exception ex)
            {
                // Exceptions raised before the callback is queued are logged here, and the page
                // gets no callback.
                LogHelper.Log("GetCustomerWorkList:" + ex.ToString());
            }
        }

        /// <summary>
        /// Uses the same times parsing and day widening as GetCustomerWorkList; only the query and
        /// the JavaScript callback differ.
        /// </summary>
        public void GetCustomerAttendanceList(string times,string operatorname)
        {
            try
            {
                DateTime begintime = DateTime.Now;
                DateTime endtime = DateTime.Now;
                if (!string.IsNullOrEmpty(times))
                {
                    bool isrange = times.IndexOf(';') > -1;
                    if (isrange)
                    {
                        string[] alltimes = times.Split(';');

                        bool isday = alltimes.Length > 1; //确认是否传入日期范围
                        if (isday)
                        {
                            string minday = times.Split(';')[0];
                            string maxday = times.Split(';')[1];

                            begintime = CheckData.Check_DateTime(minday);
                            endtime = CheckData.Check_DateTime(maxday);
                        }
                    }
                    else
                    {
                        int days = CheckData.Check_Int(times);

                        if (days < -1)
                        {
                            days++;
                        }
                        begintime = DateTime.Now.AddDays(days);
                        endtime = DateTime.Now;
                        if (CheckData.Check_Int(times) == -1)
                        {
                            endtime = DateTime.Now.AddDays(-1);
                        }
                    }
                }
                endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);
                begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);

                var list = new HistoryData().GetCustomerAttendanceList(begintime, endtime, operatorname);
                if (fReport.IsHandleCreated && !fReport.IsDisposed)
                    fReport.BeginInvoke(new Action(() =>
                    {
                        // Passes the same kind of single-quoted JSON string argument as the work
                        // list callback.
                        fReport.Chromium.ExecuteJavascript("GetCustomerAttendanceList" + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(list), '\'') + "," + 500 + ")");
                    }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerAttendanceList:" + ex.ToString());
            }
        }
    }
}
