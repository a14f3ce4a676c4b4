/*
 * Builds report tables from call and customer history and handles browser-side calls that start
 * report creation or export. GetReportTable turns a times string into a whole-day range, loads one
 * of four history lists for that range, converts it to a DataTable, and fills the caller's columns
 * dictionary with column-name to label pairs. OnCreateReport and OnExportReport read a JSON
 * argument into a task object and run that task in the background. Exceptions in the two handlers
 * are logged rather than returned to the caller.
 */
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;

namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// The columns dictionary must not already hold any key that the chosen branch adds, since
        /// Dictionary.Add throws on duplicates. A reportType outside 0 to 3 returns an empty table
        /// and leaves columns unchanged.
        /// </summary>
        private DataTable GetReportTable(string times, long operatorId, int reportType, string filter, ref Dictionary<string, string> columns)
        {
            DataTable dataTable = new DataTable();
            DateTime begintime = DateTime.Now;
            DateTime endtime = DateTime.Now;

            // With no times value, both ends stay at now, so the range is today only.
            if (!string.IsNullOrEmpty(times))
            {
                // A value containing ';' is read as explicit begin and end dates, and
                // Convert.ToDateTime throws on text it cannot parse.
                if (times.IndexOf(';') > -1)
                {
                    string[] array = times.Split(';');
                    if (array.Length > 1)
                    {
                        string begintimes = times.Split(';')[0];
                        string endtimes = times.Split(';')[1];
                        begintime = Convert.ToDateTime(begintimes);
                        endtime = Convert.ToDateTime(endtimes);
                    }
                }
                else
                {
                    // Otherwise the value is a day offset from today. For values below -1 the
                    // offset is moved one day toward zero, so "-7" gives num -6 and, counting
                    // today, a seven-day range.
                    int num = Convert.ToInt32(times);
                    if (num < -1)
                    {
                        num++;
                    }
                    DateTime now = DateTime.Now;
                    begintime = now.AddDays(num);
                    endtime = DateTime.Now;
                    // The value -1 is handled separately: begin and end both fall on yesterday, so
                    // today is excluded.
                    if (Convert.ToInt32(times) == -1)
                    {
                        now = DateTime.Now;
                        endtime = now.AddDays(-1);
                    }
                }
            }

            // Both ends are widened to whole days, from 00:00:00 on the begin date to 23:59:59 on
            // the end date.
            begintime = new DateTime(begintime.Year, begintime.Month, begintime.Day, 0, 0, 0);
            endtime = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);

            // Types 0 and 1 filter by operatorId, while types 2 and 3 pass filter instead.
            if (reportType == 0)
            {
                List<CallInWork> inworklist = new HistoryData().GetCallInWorkList(begintime, endtime, operatorId);
                dataTable = CheckData.ToDataTable<CallInWork>(inworklist);
                columns.Add(GetString(10484), GetString(32018));
                columns.Add(GetString(31634), GetString(31658));
                columns.Add(GetString(31698), GetString(31722));
                columns.Add(GetString(31732), GetString(31758));
                columns.Add(GetString(32030), GetString(32056));
                columns.Add(GetString(31844), GetString(31872));
                columns.Add(GetString(31888), GetString(31908));
                // The added column is filled row by row below; the converted list does not supply
                // it.
                dataTable.Columns.Add(GetString(10484));
                foreach (DataRow row in dataTable.Rows)
                {
                    // The operator is looked up in the cache by a string prefix plus the row's
                    // operator id. If it is not cached, a fixed fallback string is written instead
                    // of a friendly name.
                    OperatorItem operatoritem = OperatorCacheManager.GetCacheModel<OperatorItem>(GetString(8354) + Convert.ToInt64(row[GetString(5810)]), "");
                    if (operatoritem != null)
                    {
                        row[GetString(10484)] = operatoritem.friendlyname;
                    }
                    else
                    {
                        row[GetString(10484)] = GetString(32066);
                    }
                    // These values are formatted in place, replacing the raw value in the same
                    // column.
                    row[GetString(31844)] = CheckData.TimeFormat(row[GetString(31844)].ToString());
                    row[GetString(31888)] = CheckData.TimeFormat(row[GetString(31888)].ToString());
                }
            }
            else if (reportType == 1)
            {
                List<CallOutWork> outworklist = new HistoryData().GetCallOutWorkList(begintime, endtime, operatorId);
                dataTable = CheckData.ToDataTable<CallOutWork>(outworklist);
                columns.Add(GetString(10484), GetString(32018));
                columns.Add(GetString(32080), GetString(31948));
                columns.Add(GetString(32104), GetString(31978));
                columns.Add(GetString(32128), GetString(32008));
                columns.Add(GetString(32030), GetString(32056));
                columns.Add(GetString(31888), GetString(31908));
                dataTable.Columns.Add(GetString(10484));
                foreach (DataRow row in dataTable.Rows)
                {
                    OperatorItem operatoritem2 = OperatorCacheManager.GetCacheModel<OperatorItem>(GetString(8354) + Convert.ToInt64(row[GetString(5810)]), "");
                    if (operatoritem2 != null)
                    {
                        row[GetString(10484)] = operatoritem2.friendlyname;
                    }
                    else
                    {
                        row[GetString(10484)] = GetString(32066);
                    }
                    row[GetString(31888)] = CheckData.TimeFormat(row[GetString(31888)].ToString());
                }
            }
            else if (reportType == 2)
            {
                List<CustomerWork> customerworklist = new HistoryData().GetCustomerWorkList(begintime, endtime, filter);
                dataTable = CheckData.ToDataTable<CustomerWork>(customerworklist);
                columns.Add(GetString(10484), GetString(32018));
                columns.Add(GetString(32154), GetString(32184));
                columns.Add(GetString(32198), GetString(32224));
                // Unlike the branches above, no column is added here: the formatted value read
                // from one column is written into a different column that the converted list
                // already has.
                foreach (DataRow row in dataTable.Rows)
                {
                    row[GetString(32154)] = CheckData.TimeFormat(row[GetString(32238)].ToString());
                    row[GetString(32198)] = CheckData.TimeFormat(row[GetString(31888)].ToString());
                }
            }
            else if (reportType == 3)
            {
                List<CustomerAttendance> list = new HistoryData().GetCustomerAttendanceList(begintime, endtime, filter);
                dataTable = CheckData.ToDataTable<CustomerAttendance>(list);
                columns.Add(GetString(10484), GetString(32018));
                columns.Add(GetString(32154), GetString(32262));
                columns.Add(GetString(32274), GetString(32300));
                columns.Add(GetString(32312), GetString(32340));
                foreach (DataRow row in dataTable.Rows)
                {
                    row[GetString(32154)] = CheckData.TimeFormat(row[GetString(32238)].ToString());
                    row[GetString(32274)] = CheckData.TimeFormat(row[GetString(32352)].ToString());
                    row[GetString(32312)] = CheckData.TimeFormat(row[GetString(32372)].ToString());
                }
            }

            return dataTable;
        }

        private void OnCreateReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Only the first argument is read; calls with no arguments do nothing.
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    CreateReportTask task = new CreateReportTask();
                    task.owner = this;
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // An empty JSON object ends the call silently without starting a task.
                    if (json == null || json.Count == 0)
                    {
                        return;
                    }
                    task.times = json[GetString(31352)].ToString();
                    // Convert.ToInt64 throws if the value is missing or not numeric, and the catch
                    // below logs it.
                    task.operatorid = Convert.ToInt64(json[GetString(5810)]);
                    // Both range fields start at the current time; the times string is passed
                    // along unchanged for the task to use.
                    task.begintime = DateTime.Now;
                    task.endtime = DateTime.Now;
                    // BeginInvoke runs Run asynchronously, and EndInvoke is never called, so this
                    // try block cannot catch exceptions thrown inside Run.
                    new Action(task.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(32394) + ex.ToString());
            }
        }

        private void OnExportReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    // This mirrors OnCreateReport step for step. Only the task type and the log
                    // prefix differ.
                    ExportReportTask task = new ExportReportTask();
                    task.owner = this;
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json == null || json.Count == 0)
                    {
                        return;
                    }
                    task.times = json[GetString(31352)].ToString();
                    task.operatorid = Convert.ToInt64(json[GetString(5810)]);
                    task.begintime = DateTime.Now;
                    task.endtime = DateTime.Now;
                    new Action(task.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(32450) + ex.ToString());
            }
        }
    }
}
