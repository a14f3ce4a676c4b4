/*
 * Builds call-centre report figures for a time window from a SQLite history database. It produces
 * one summary of inbound, outbound and follow-up activity, per-operator inbound and outbound work
 * lists, and per-operator talk and online time. Each method follows the same pattern: return an
 * empty result when no connection string is set, take the _HistoryRew read lock, open a fresh
 * connection, run its queries through SQLiteHelper, and release the lock in finally. The
 * report_group, inboundcall and leavingwords queries keep only records with starttime>=@starttime
 * and endtime<=@endtime, so only records lying wholly inside the window count.
 */
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace SybeTec.Code.Data
{
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// 电话接入
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="operatorid"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetReportCall(DateTime begin, DateTime end, long operatorid)
        {
            // Starts as an empty dictionary, so a missing connection string or a failure to open
            // the connection returns an empty result rather than null.
            Dictionary<string, object> dic = new Dictionary<string, object>();

            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("电话接入统计数据为空");
                return dic;
            }
            try
            {
                // Taken before the connection opens and released only in the finally below, so it
                // is held across every query of this method.
                _HistoryRew.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(cmd);

                        try
                        {
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            dic = new Dictionary<string, object>();
                            string search = string.Empty;
                            string sql = string.Empty;
                            string s;
                            // These two values are bound as parameters. The optional operator
                            // filter is added to the same dictionary.
                            param.Add(KEY_STARTTIME, begin);
                            param.Add(KEY_ENDTIME, end);
                            s = "select groupid,inboundnum,outnum,followupnum from report_group where starttime>=@starttime and endtime<=@endtime ";
                            // Zero or a negative id means no operator filter, so the records of
                            // all operators are summarised.
                            if (operatorid > 0)
                            {
                                s = s + " and operatorid=@operatorid ";
                                param.Add(KEY_OPERATORID, operatorid);
                            }

                            DataTable dt;
                            // Each row is one report_group record in the window. Every figure
                            // below is computed in memory from this one table, without further
                            // queries.
                            dt = sh.Select(s, param);
                            int ReportGroup_inboundnum, ReportGroup_outboundnum, ReportGroup_followupnum;
                            // ReportGroup counts records, not call totals. For example, rows
                            // (inbound,out,followup) (3,1,0), (0,2,0) and (5,0,1) give inboundnum
                            // 3, outboundnum 2 and followupnum 1.
                            ReportGroup_inboundnum = dt.Rows.Count;
                            ReportGroup_outboundnum = dt.Select("outnum>0").Count();
                            ReportGroup_followupnum = dt.Select("followupnum>0").Count();
                            var jsonObj = new JObject();
                            jsonObj["inboundnum"] = ReportGroup_inboundnum;
                            jsonObj["outboundnum"] = ReportGroup_outboundnum;
                            jsonObj["followupnum"] = ReportGroup_followupnum;
                            dic.Add("ReportGroup", jsonObj);


                            // NoAnswerCount keeps only records with inboundnum>0 and averages
                            // their inboundnum with integer division. With the example rows, the
                            // inbound count is 2 and the sum is 8, giving "4"; the outbound subset
                            // is row one, giving 3/1="3"; the follow-up subset is row three,
                            // giving "5".
                            search = "inboundnum>0";
                            int NoAnswerCount_inboundnum, NoAnswerCount_outboundnum, NoAnswerCount_followupnum;
                            NoAnswerCount_inboundnum = dt.Select(search).Count();
                            NoAnswerCount_outboundnum = dt.Select(search + " and outnum>0").Count();
                            NoAnswerCount_followupnum = dt.Select(search + " and followupnum>0").Count();
                            string sum_inboundnum, sum_outboundnum, sum_followupnum;
                            // Compute returns DBNull when no row matches, and its string is empty.
                            // The count checks below keep Convert.ToInt32 from ever receiving that
                            // empty string.
                            sum_inboundnum = dt.Compute("sum(inboundnum)", search).ToString();
                            sum_outboundnum = dt.Compute("sum(inboundnum)", search + " and outnum>0").ToString();
                            sum_followupnum = dt.Compute("sum(inboundnum)", search + " and followupnum>0").ToString();
                            // "-" stays in place of any average whose subset has no rows, which
                            // avoids division by zero.
                            string AvgNoAnswerCount_inboundnum = "-", AvgNoAnswerCount_outboundnum = "-", AvgNoAnswerCount_followupnum = "-";
                            if (NoAnswerCount_inboundnum > 0)
                            {
                                AvgNoAnswerCount_inboundnum = (Convert.ToInt32(sum_inboundnum) / Convert.ToInt32(NoAnswerCount_inboundnum)).ToString();
                            }
                            if (NoAnswerCount_outboundnum > 0)
                            {
                                AvgNoAnswerCount_outboundnum = (Convert.ToInt32(sum_outboundnum) / Convert.ToInt32(NoAnswerCount_outboundnum)).ToString();
                            }
                            if (NoAnswerCount_followupnum > 0)
                            {
                                AvgNoAnswerCount_followupnum = (Convert.ToInt32(sum_followupnum) / Convert.ToInt32(NoAnswerCount_followupnum)).ToString();
                            }
                            var jsonObj1 = new JObject();
                            jsonObj1["inboundnum"] = AvgNoAnswerCount_inboundnum;
                            jsonObj1["outboundnum"] = AvgNoAnswerCount_outboundnum;
                            jsonObj1["followupnum"] = AvgNoAnswerCount_followupnum;
                            dic.Add("NoAnswerCount", jsonObj1);

                            // Total holds ratios to two decimals. The inbound ratio is records
                            // with inbound calls over all records; the other two are the outbound
                            // and follow-up subsets over the inbound-record count. The example
                            // rows give "0.67", "0.50" and "0.50".
                            string Total_inboundnum = "-", Total_outboundnum = "-", Total_followupnum = "-";
                            if (ReportGroup_inboundnum > 0)
                            {
                                Total_inboundnum = string.Format("{0:F2}", (Convert.ToDouble(NoAnswerCount_inboundnum) / Convert.ToDouble(ReportGroup_inboundnum)));
                            }
                            if (NoAnswerCount_inboundnum > 0)
                            {
                                Total_outboundnum = string.Format("{0:F2}", (Convert.ToDouble(NoAnswerCount_outboundnum) / Convert.ToDouble(NoAnswerCount_inboundnum)));
                            }
                            if (NoAnswerCount_inboundnum > 0)
                            {
                                Total_followupnum = string.Format("{0:F2}", (Convert.ToDouble(NoAnswerCount_followupnum) / Convert.ToDouble(NoAnswerCount_inboundnum)));
                            }
                            var jsonObj2 = new JObject();
                            jsonObj2["inboundnum"] = Total_inboundnum;
                            jsonObj2["outboundnum"] = Total_outboundnum;
                            jsonObj2["followupnum"] = Total_followupnum;
                            dic.Add("Total", jsonObj2);

                        }
                        catch (Exception ex)
                        {
                            // Null marks a failed query, unlike the empty dictionary returned when
                            // nothing could be opened.
                            dic = null;
                            LogHelper.Log("查询历史统计数据为【GetReportCall】出错:" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the connection fails. dic then keeps whatever it held,
                // which is the empty dictionary at that point.
                LogHelper.Log("查询历史统计数据为【GetReportCall】出错:" + ex.ToString());
            }
            finally
            {
                // Runs on every path after the try began, including early failures.
                _HistoryRew.ExitReadLock();
            }
            return dic;
        }

        /// <summary>
        /// 来电处理
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="operatorid"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<CallInWork> GetCallInWorkList(DateTime begin, DateTime end, long operatorid)
        {
            List<CallInWork> list = new List<CallInWork>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("来电处理统计数据为空");
                return list;
            }
            try
            {
                _HistoryRew.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(cmd);

                        try
                        {
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            list = new List<CallInWork>();
                            string search = string.Empty;
                            string sql = string.Empty;
                            string s;
                            // Produces one CallInWork per distinct operator with report_group
                            // records in the window. Operators without records get no entry.
                            s = "select distinct operatorid from report_group where starttime>=@starttime and endtime<=@endtime ";
                            param.Add(KEY_STARTTIME, begin);
                            param.Add(KEY_ENDTIME, end);
                            if (operatorid > 0)
                            {
                                // The id is written into the SQL text as a number instead of a
                                // parameter. param therefore holds only the two times shared by
                                // every query in the loop.
                                s = s + " and operatorid=" + operatorid;
                            }
                            DataTable dt;
                            dt = sh.Select(s, param);
                            foreach (DataRow row in dt.Rows)
                            {
                                CallInWork c = new CallInWork();
                                c.operatorid = CheckData.Check_Long(row[KEY_OPERATORID]);
                                sql = "select sum(inboundnum) from report_group where operatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                // inboundnum sums all inbound calls. throughnum sums inboundnum
                                // only over records where answer1>0, so each qualifying record
                                // counts in full.
                                c.inboundnum = CheckData.Check_Long(sh.ExecuteScalar(sql, param));

                                sql = "select sum(inboundnum) from report_group where operatorid=" + c.operatorid + " and answer1>0 and starttime>=@starttime and endtime<=@endtime";
                                c.throughnum = CheckData.Check_Long(sh.ExecuteScalar(sql, param));

                                c.throughrate = "-";
                                if (c.inboundnum > 0)
                                {
                                    // Two decimals of answered over inbound. For example,
                                    // throughnum 6 with inboundnum 8 gives "0.75".
                                    c.throughrate = string.Format("{0:F2}", (Convert.ToDouble(c.throughnum) / Convert.ToDouble(c.inboundnum)));
                                }

                                // transfernum counts this operator's leavingwords rows inside the
                                // window.
                                sql = "select count(*) from leavingwords where operatorid=" + c.operatorid + " and operatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                c.transfernum = CheckData.Check_Long(sh.ExecuteScalar(sql, param));

                                sql = "select sum(waittimesec) from inboundcall where operatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                // Wait and talk seconds come from inboundcall, but they are
                                // divided by throughnum taken from report_group.
                                int waittimesec = CheckData.Check_Int(sh.ExecuteScalar(sql, param));
                                sql = "select sum(communicationsec) from inboundcall where operatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                int communicationsec = CheckData.Check_Int(sh.ExecuteScalar(sql, param));

                                // Integer division truncates: 50 wait seconds over 4 answered
                                // calls gives responsetime "12". Without answered calls, both
                                // fields are "-", which avoids division by zero.
                                if (c.throughnum > 0)
                                {
                                    c.responsetime = (Convert.ToInt32(waittimesec) / Convert.ToInt32(c.throughnum)).ToString();
                                    c.duration = (Convert.ToInt32(communicationsec) / Convert.ToInt32(c.throughnum)).ToString();
                                }
                                else
                                {
                                    c.responsetime = "-";
                                    c.duration = "-";
                                }

                                list.Add(c);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Null tells callers the query failed part way. Entries already built
                            // are discarded.
                            list = null;
                            LogHelper.Log("查询历史统计数据为【GetCallInWorkList】出错:" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询历史统计数据为【GetCallInWorkList】出错:" + ex.ToString());
            }
            finally
            {
                // Released on every path, matching the read lock taken above.
                _HistoryRew.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 去电处理
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="operatorid"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<CallOutWork> GetCallOutWorkList(DateTime begin, DateTime end, long operatorid)
        {
            List<CallOutWork> list = new List<CallOutWork>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("去电处理统计数据为空");
                return list;
            }
            try
            {
                _HistoryRew.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(cmd);

                        try
                        {
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            list = new List<CallOutWork>();
                            string search = string.Empty;
                            string sql = string.Empty;
                            string s;
                            param.Add(KEY_STARTTIME, begin);
                            param.Add(KEY_ENDTIME, end);
                            // Uses the same operator set as the inbound list. An operator with
                            // report_group records but no outbound calls still gets an entry.
                            s = "select distinct operatorid from report_group where starttime>=@starttime and endtime<=@endtime ";
                            if (operatorid > 0)
                            {
                                s = s + " and operatorid=" + operatorid;
                            }
                            DataTable dt;
                            dt = sh.Select(s, param);
                            foreach (DataRow row in dt.Rows)
                            {
                                CallOutWork c = new CallOutWork();
                                c.operatorid = CheckData.Check_Long(row[KEY_OPERATORID]);
                                sql = "select sum(outnum) from report_group where operatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                // calloutnum sums outnum. callingnum sums outnum only over records
                                // where answer1>0, the same column the inbound list uses.
                                c.calloutnum = CheckData.Check_Long(sh.ExecuteScalar(sql, param));

                                sql = "select sum(outnum) from report_group where operatorid=" + c.operatorid + " and answer1>0 and starttime>=@starttime and endtime<=@endtime";
                                c.callingnum = CheckData.Check_Long(sh.ExecuteScalar(sql, param));

                                c.callingrate = "-";
                                if (c.calloutnum > 0)
                                {
                                    // Two decimals of connected over placed calls. For example, 3
                                    // of 4 gives "0.75", and 0 placed calls leaves "-".
                                    c.callingrate = string.Format("{0:F2}", (Convert.ToDouble(c.callingnum) / Convert.ToDouble(c.calloutnum)));
                                }

                                // Outbound figures match the operator through the outoperatorid
                                // column, both here and in inboundcall below.
                                sql = "select count(*) from leavingwords where outoperatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                c.transfernum = CheckData.Check_Long(sh.ExecuteScalar(sql, param));

                                sql = "select sum(communicationsec) from inboundcall where outoperatorid=" + c.operatorid + " and starttime>=@starttime and endtime<=@endtime";
                                int communicationsec = CheckData.Check_Int(sh.ExecuteScalar(sql, param));

                                // Average talk seconds per connected call, with truncation: 125
                                // seconds over 2 calls gives "62".
                                if (c.callingnum > 0)
                                {
                                    c.duration = (Convert.ToInt32(communicationsec) / Convert.ToInt32(c.callingnum)).ToString();
                                }
                                else
                                {
                                    c.duration = "-";
                                }

                                list.Add(c);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Null marks a failed query, as in the inbound list.
                            list = null;
                            LogHelper.Log("查询历史统计数据为【GetCallOutWorkList】出错:" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询历史统计数据为【GetCallOutWorkList】出错:" + ex.ToString());
            }
            finally
            {
                // Released on every path, matching the read lock taken above.
                _HistoryRew.ExitReadLock();
            }
            return list;
        }


        /// <summary>
        /// 坐席工作统计
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="operatorname"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<CustomerWork> GetCustomerWorkList(DateTime begin, DateTime end, string operatorname)
        {
            List<CustomerWork> list = new List<CustomerWork>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("坐席工作统计数据为空");
                return list;
            }
            try
            {
                _HistoryRew.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(cmd);

                        try
                        {
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            list = new List<CustomerWork>();
                            string search = string.Empty;
                            string sql = string.Empty;
                            // Starts from operators with status=0, not from the report tables. The
                            // time parameters are bound now, although only the later queries use
                            // them.
                            string s = "select operatorid,operatorname from operators where status=0";
                            param.Add(KEY_STARTTIME, begin);
                            param.Add(KEY_ENDTIME, end);
                            // An empty name or the literal "全部" lists every such operator. Any
                            // other value must match exactly, with single quotes doubled so that
                            // a'b becomes a''b inside the literal.
                            if (!string.IsNullOrEmpty(operatorname) && operatorname != "全部")
                            {
                                s = s + " and operatorname='" + operatorname.Replace("'", "''") + "'";
                            }

                            DataTable dt;
                            dt = sh.Select(s, param);

                            // State for the status walk. It is declared once and reset for each
                            // operator below.
                            int preStatus = -1;
                            DateTime prestatusdt = DateTime.MinValue;
                            int nowStatus = -1;
                            DateTime nowstatusdt = DateTime.MinValue;
                            // foreach reads dt.Rows once. Reassigning dt to the status log further
                            // down therefore does not change which operators are visited.
                            foreach (DataRow row in dt.Rows)
                            {
                                CustomerWork c = new CustomerWork();
                                c.operatorname = CheckData.Check_String(row["operatorname"]);
                                // operatorid comes from the cache lookup by name, not from the
                                // row. An operator missing from the cache is skipped and gets no
                                // entry.
                                OperatorItem operatorItem = OperatorCacheManager.GetCacheModel<OperatorItem>("operatorname='" + c.operatorname.Replace("'", "''") + "'", "");
                                if (operatorItem == null)
                                {
                                    continue;
                                }

                                long operatorid = operatorItem.operatorid;

                                // Total talk seconds, not an average, counting calls where the
                                // operator is on either side.
                                s = "select sum(communicationsec) from inboundcall where (operatorid=" + operatorid + " or outoperatorid=" + operatorid + ") and starttime>=@starttime and endtime<=@endtime";
                                c.duration = CheckData.Check_Long(sh.ExecuteScalar(s, param));


                                // Status log rows are selected by createtime inside the window and
                                // ordered ascending. The walk below depends on that order.
                                s = "select createtime,status from operatorstatuslog where operatorname='" + (c.operatorname ?? string.Empty).Replace("'", "''") + "'";
                                s += " and createtime>=@starttime and createtime<=@endtime";
                                s += " order by createtime";
                                dt = sh.Select(s, param);
                                // An operator with no status log rows in the window is dropped
                                // entirely, even though its duration was already computed.
                                if (dt == null || dt.Rows.Count == 0)
                                {
                                    continue;
                                }

                                preStatus = -1;
                                prestatusdt = DateTime.MinValue;
                                foreach (DataRow logRow in dt.Rows)
                                {
                                    nowStatus = CheckData.Check_Int(logRow["status"]);
                                    nowstatusdt = CheckData.Check_DateTime(logRow["createtime"]);
                                    // The first row only sets the starting state. The status in
                                    // effect at begin is not looked up, so time before the first
                                    // row in the window adds nothing.
                                    if (preStatus == -1)
                                    {
                                        preStatus = nowStatus;
                                        prestatusdt = CheckData.Check_DateTime(logRow["createtime"]);
                                        continue;
                                    }
                                    // A repeated status keeps the earlier start time, so a run of
                                    // identical entries counts as one interval.
                                    if (nowStatus == preStatus)
                                    {
                                        continue;
                                    }
                                    // Only intervals spent in status 1 add to onlinetime. For
                                    // example, 09:00 status 1, 09:30 status 1 and 10:00 status 2
                                    // add 3600 seconds.
                                    if (preStatus == 1)
                                    {
                                        c.onlinetime += (nowstatusdt - prestatusdt).TotalSeconds;
                                    }
                                    preStatus = nowStatus;
                                    prestatusdt = CheckData.Check_DateTime(logRow["createtime"]);
                                }
                                // Closes the last interval at the earlier of end and the current
                                // time. A final status 1 at 11:00 with an end of 12:00 already
                                // past adds another 3600 seconds; a window reaching into the
                                // future counts only up to now.
                                if (preStatus != -1 && prestatusdt != DateTime.MinValue)
                                {
                                    nowstatusdt = end < DateTime.Now ? end : DateTime.Now;
                                    if (preStatus == 1)
                                    {
                                        c.onlinetime += (nowstatusdt - prestatusdt).TotalSeconds;
                                    }
                                }
                                // Added only after both the cache lookup and the status log checks
                                // have passed.
                                list.Add(c);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Null tells callers the query failed, unlike the empty list returned
                            // before the connection opens.
                            list = null;
                            LogHelper.Log("查询历史统计数据为【GetCustomerWorkList】出错:" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询历史统计数据为【GetCustomerWorkList】出错:" + ex.ToString());
            }
            finally
            {
                // Released on every path, matching the read lock taken at the start of this
                // method.
                _HistoryRew.ExitReadLock();
            }
            return list;
        }
    }
}
