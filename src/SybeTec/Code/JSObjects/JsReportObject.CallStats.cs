/*
 * Both methods turn a date-range string from the embedded browser page into a whole-day time
 * window, query call history for the current operatorid over that window, and send the result back
 * to the page. The JSON is passed to the page's funcationback function on the fReport form's UI
 * thread. loadVoice fetches a dictionary from GetReportCall, and loadVoiceOut fetches a list of
 * CallOutItem from GetReportCallOut. Any exception, including one from parsing or the query, is
 * logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using Newtonsoft.Json;
using SybeTec.Code.Data;

namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        public void loadVoice(string times)
        {
            try
            {
                DateTime begintime = DateTime.Now;
                DateTime endtime = DateTime.Now;
                long operatorid = this.operatorid;
                if (!string.IsNullOrEmpty(times))
                {
                    if (times.IndexOf(';') > -1)
                    {
                        // Because a ';' is present, Split always yields at least two parts, so
                        // this branch always runs and any parts after the second are ignored.
                        string[] arr = times.Split(';');
                        if (arr.Length > 1)
                        {
                            string date1 = arr[0];
                            string date2 = arr[1];
                            begintime = CheckData.Check_DateTime(date1);
                            endtime = CheckData.Check_DateTime(date2);
                        }
                    }
                    else
                    {
                        int cday = CheckData.Check_Int(times);
                        if (cday < -1)
                        {
                            cday++;
                        }
                        begintime = DateTime.Now.AddDays(cday);
                        endtime = DateTime.Now;

                        bool be = CheckData.Check_Int(times) == -1;
                        if (be)
                        {
                            endtime = DateTime.Now.AddDays(-1);
                        }
                    }
                }
                else
                {
                    begintime = DateTime.Now;
                    endtime = DateTime.Now.AddDays(-1);
                }

                // This widens the window to whole days, from midnight of the begin date to
                // 23:59:59 of the end date, so the time of day the request arrived does not
                // matter.
                begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);
                endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);

                Dictionary<string, object> list = new HistoryData().GetReportCall(begintime, endtime, operatorid);
                // BeginInvoke needs a window handle, so the result is dropped rather than posted
                // when the form has no handle yet or is already disposed.
                if (this.fReport.IsHandleCreated && !this.fReport.IsDisposed)
                {
                    // This posts to the form's UI thread without waiting, so this method returns
                    // before the script runs.
                    this.fReport.BeginInvoke(new Action(() =>
                    {
                        this.fReport.Chromium.ExecuteJavascript("funcationback(" + JsonConvert.SerializeObject(list) + ",500);");
                    }));
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("加载出错：|" + ex.ToString());
            }
        }

        public void loadVoiceOut(string times)
        {

            try
            {
                DateTime begintime = DateTime.Now;
                DateTime endtime = DateTime.Now;
                long operatorid = this.operatorid;
                if (!string.IsNullOrEmpty(times))
                {
                    if (times.IndexOf(';') > -1)
                    {
                        string[] arr = times.Split(';');
                        if (arr.Length > 1)
                        {
                            string date1 = arr[0];
                            string date2 = arr[1];
                            begintime = CheckData.Check_DateTime(date1);
                            endtime = CheckData.Check_DateTime(date2);
                        }
                    }
                    else
                    {
                        // The same offset rule as loadVoice applies: "-7" gives the last seven
                        // days including today, and "-1" gives yesterday only.
                        int cday = CheckData.Check_Int(times);
                        if (cday < -1)
                        {
                            cday++;
                        }
                        begintime = DateTime.Now.AddDays(cday);
                        endtime = DateTime.Now;

                        bool be = CheckData.Check_Int(times) == -1;
                        if (be)
                        {
                            endtime = DateTime.Now.AddDays(-1);
                        }
                    }
                }
                else
                {
                    begintime = DateTime.Now;
                    endtime = DateTime.Now.AddDays(-1);
                }

                begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);
                endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);

                // Unlike loadVoice's dictionary, this result is a list, so the page receives a
                // JSON array.
                List<Models.CallOutItem> list = new HistoryData().GetReportCallOut(begintime, endtime, operatorid);
                if (this.fReport.IsHandleCreated && !this.fReport.IsDisposed)
                {
                    this.fReport.BeginInvoke(new Action(() =>
                    {
                        this.fReport.Chromium.ExecuteJavascript("funcationback(" + JsonConvert.SerializeObject(list) + ",500);");
                    }));
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("加载出错：|" + ex.ToString());
            }

        }
    }
}
