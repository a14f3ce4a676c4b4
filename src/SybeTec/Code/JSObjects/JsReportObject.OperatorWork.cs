/*
 * Two report loaders turn a day-range string from the page script into a whole-day begin/end pair,
 * then fetch the current operator's records through HistoryData on a background task. The list
 * goes back to the Chromium page as JSON through a HandleReportCallBack call posted on the form's
 * UI thread. Both methods parse the range the same way and differ only in the query and record
 * type. Exceptions thrown inside the task are logged, and in that case no callback is posted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Code.Data;
using Newtonsoft.Json;
using Chromium;
using Chromium.WebBrowser;

namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// Accepts either "begin;end" or a single day offset; if times is empty, both bounds stay
        /// at DateTime's default value.
        /// </summary>
        public void loadCallInReport(string times)
        {
            DateTime begintime = new DateTime();
            DateTime endtime = new DateTime();
            // Copies the field so the task queries the operator that was current when the call was
            // made.
            long operatorid = this.operatorid;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool flag = false;
                    string[] timeArr = null;
                    if (!string.IsNullOrEmpty(times))
                    {
                        // A semicolon selects the explicit two-date form; otherwise times is read
                        // as a day offset.
                        flag = times.IndexOf(';') > -1;
                        if (flag)
                        {
                            timeArr = times.Split(';');
                            // With fewer than two parts, both bounds keep their default values.
                            if (timeArr.Length > 1)
                            {
                                begintime = CheckData.Check_DateTime(timeArr[0]);
                                endtime = CheckData.Check_DateTime(timeArr[1]);
                            }
                        }
                        else
                        {
                            int timeflag = CheckData.Check_Int(times);
                            // Offsets below -1 are moved one toward zero so the span counts today,
                            // e.g. "-7" gives -6: from six days ago through today, seven days in
                            // all.
                            if (timeflag < -1)
                            {
                                timeflag++;
                            }
                            begintime = DateTime.Now.AddDays(timeflag);
                            endtime = DateTime.Now;
                            // An offset of exactly -1 means yesterday only, so begin and end both
                            // fall on yesterday.
                            if (CheckData.Check_Int(times) == -1)
                            {
                                endtime = DateTime.Now.AddDays(-1);
                            }
                        }
                    }
                    // Widens the range to whole days: begin at midnight, end at 23:59:59 of the
                    // end date.
                    begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);
                    endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);

                    HistoryData data = new HistoryData();
                    List<CallInWork> list = data.GetCallInWorkList(begintime, endtime, operatorid);
                    // BeginInvoke needs a live window handle, so the result is dropped if the form
                    // is not ready or is already closed.
                    if (this.fReport.IsHandleCreated && !this.fReport.IsDisposed)
                    {
                        this.fReport.BeginInvoke(new Action(() =>
                            {
                                // The list is embedded as a JSON literal in the script call; the
                                // second argument is the fixed value 500.
                                this.fReport.Chromium.ExecuteJavascript("HandleReportCallBack(" + JsonConvert.SerializeObject(list) + ",500)");
                            }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("sybetec生成来电登记统计报表发生异常：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Same range parsing, whole-day widening and page callback as loadCallInReport, but it
        /// queries CallOutWork records.
        /// </summary>
        public void loadCallOutWorkReport(string times)
        {
            DateTime begintime = new DateTime();
            DateTime endtime = new DateTime();
            long operatorid = this.operatorid;
            Task.Factory.StartNew(() =>
            {
                bool flag = false;
                string[] timeArr = null;
                try
                {
                    if (!string.IsNullOrEmpty(times))
                    {
                        flag = times.IndexOf(';') > -1;
                        if (flag)
                        {
                            timeArr = times.Split(';');
                            if (timeArr.Length > 1)
                            {
                                begintime = CheckData.Check_DateTime(timeArr[0]);
                                endtime = CheckData.Check_DateTime(timeArr[1]);
                            }
                        }
                        else
                        {
                            // As above: "-7" spans six days ago through today, and "-1" spans only
                            // yesterday.
                            int timeflag = CheckData.Check_Int(times);
                            if (timeflag < -1)
                            {
                                timeflag++;
                            }
                            begintime = DateTime.Now.AddDays(timeflag);
                            endtime = DateTime.Now;
                            if (CheckData.Check_Int(times) == -1)
                            {
                                endtime = DateTime.Now.AddDays(-1);
                            }
                        }
                    }
                    begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);
                    endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);

                    HistoryData data = new HistoryData();
                    List<CallOutWork> list = data.GetCallOutWorkList(begintime, endtime, operatorid);
                    // Same guard as above, because BeginInvoke cannot run without a window handle.
                    if (this.fReport.IsHandleCreated && !this.fReport.IsDisposed)
                    {
                        this.fReport.BeginInvoke(new Action(() =>
                            {
                                this.fReport.Chromium.ExecuteJavascript("HandleReportCallBack(" + JsonConvert.SerializeObject(list) + ",500)");
                            }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("sybetec生成通知工单统计报表发生异常：" + ex.ToString());
                }
            });
        }
    }
}
