/*
 * Reads and updates the T_Record call history table in SQLite, and builds hourly reports of
 * inbound and outbound calls from it. Every method first checks _ConnectionString; if it is empty,
 * the method logs and returns its initial value. Otherwise it opens a new connection for that
 * call, wraps the command in SQLiteHelper, and holds the shared _HistoryRew lock until a finally
 * block releases it. Paging takes two calls that use the same filter fragment: GetHistoryDataPage
 * counts the rows and pages, then GetHistoryData fetches one page. The two report methods load the
 * matching rows once, then slice them by hour in memory with DataTable.Select and Compute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using SybeTec.Code.Common;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 历史数据处理
    /// </summary>
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// 获取历史记录数据
        /// </summary>
        /// <param name="begintime">开始时间</param>
        /// <param name="endtime">结束时间</param>
        /// <param name="sql">查询条件</param>
        /// <param name="order">排序</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="pageIndex">页码</param>
        /// <returns></returns>
        public DataTable GetHistoryData(DateTime begintime, DateTime endtime, string sql, string order, int pageSize = 60000, int pageIndex = 0)
        {
            // dt stays null when there is no connection string or when any exception is caught, so
            // callers must check for null before using the table.
            DataTable dt = null;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("未登记数据库，无法报表查询！");
            }
            else
            {
                try
                {
                    // The write side of _HistoryRew is held here, so this query excludes every
                    // other method in this class that holds either side of the lock until the
                    // finally block releases it.
                    _HistoryRew.EnterWriteLock();
                    using (SQLiteConnection cn = new SQLiteConnection(this._ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cn.Open();
                            cmd.Connection = cn;
                            SQLiteHelper sh = new SQLiteHelper(cmd);
                            try
                            {
                                //分页
                                string sqlRows = string.Format("SELECT * FROM {0}", "T_Record");
                                Dictionary<string, object> parms = new Dictionary<string, object>();
                                //判断是否存在sql
                                //判断排序

                                if (sql != "" && sql != null )
                                {
                                    // The fragment is appended as is, right after the table name,
                                    // so the caller must include its own keyword, for example a
                                    // full WHERE clause; only the paging values are bound as
                                    // parameters.
                                    sqlRows += string.Format("  {0}", sql);
                                }
                               
                                
                                if (order != "" && order != null)
                                {
                                    // Like sql, order is appended verbatim, so it must contain the
                                    // ORDER BY keywords itself.
                                    sqlRows += string.Format("  {0}", order);
                                    
                                }
                                else
                                {
                                    // With no order given, the newest records by ActualTime come
                                    // first, so page 1 holds the latest calls.
                                    sqlRows += "  ORDER BY ActualTime DESC";
                                }
                              
                                sqlRows += string.Format("  LIMIT @PageSize OFFSET @PageOffset ");
                                parms.Add("@PageSize", pageSize);
                                // pageIndex counts from 1 here: pageIndex 3 with pageSize 50 gives
                                // offset 100, which returns rows 101 to 150.
                                parms.Add("@PageOffset", (pageIndex - 1) * pageSize);
                                dt = sh.Select(sqlRows, parms);
                            }
                            catch (Exception ex)
                            {
                                // A failed query is only logged, and dt remains null; the
                                // connection is still closed on the next line.
                                LogHelper.Log("e-mail：" + ex.ToString());
                            }
                            cn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    dt = null;
                    LogHelper.Log("e-mail：" + ex.ToString());
                }
                finally
                {
                    // The lock is released whether the query succeeded, failed inside, or failed
                    // while opening the connection.
                    _HistoryRew.ExitWriteLock();
                }

            }
            return dt;
        }

        /// <summary>
        /// 获取历史记录总数及总页数
        /// </summary>
        /// <param name="pageSize">每页条数</param>
        /// <param name="begintime">开始时间</param>
        /// <param name="endtime">结束时间</param>
        /// <param name="sql">查询条件</param>
        /// <param name="recordTotalPage">总页数</param>
        /// <returns></returns>
        public int GetHistoryDataPage(int pageSize, DateTime begintime, DateTime endtime, string sql, ref int recordTotalPage)
        {
            // On any failure total stays 0, and recordTotalPage keeps whatever value the caller
            // passed in.
            int total = 0;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("未登记数据库，无法报表查询！");
            }
            else
            {
                try
                {
                    _HistoryRew.EnterWriteLock();
                    using (SQLiteConnection cn = new SQLiteConnection(this._ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cn.Open();
                            cmd.Connection = cn;
                            SQLiteHelper sh = new SQLiteHelper(cmd);
                            try
                            {
                                //只得到总页数
                                string sqlCount = string.Format("SELECT COUNT(*) FROM {0}", "T_Record");
                                Dictionary<string, object> parms = new Dictionary<string, object>();
                                if (sql != "" && sql != null)
                                {
                                    // Pass the same filter fragment given to GetHistoryData so
                                    // that the page count matches the rows that paging will
                                    // return.
                                    sqlCount += string.Format("  {0}", sql);
                                }
                                // parms stays empty because the only conditions come from the
                                // verbatim fragment; the scalar COUNT(*) result is converted to
                                // int.
                                total = Convert.ToInt32(sh.ExecuteScalar(sqlCount, parms));
                                // Rounds up so that a partial last page still counts: 125 rows
                                // with pageSize 50 gives 2.5, which becomes 3 pages.
                                recordTotalPage = (int)Math.Ceiling((double)total / (double)pageSize);//总页数

                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("e-mail" + ex.ToString());
                            }
                            cn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("e-mail" + ex.ToString());
                }
                finally
                {
                    _HistoryRew.ExitWriteLock();
                }
            }
            return total;
        }

        /// <summary>
        /// 修改历史记录的列值
        /// </summary>
        /// <returns></returns>
        public bool UpdateHistoryItemColumns(Dictionary<string, object> dic, Dictionary<string, object> dicData)
        {
            // result starts true and becomes false only when the update or the connection throws.
            bool result = true;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                SybeTec.Code.Common.LogHelper.Log("未登记数据库，无法修改归属开始日期");
                // With no connection string, the method returns true without touching the
                // database.
                return result;
            }
            // An empty or null set of column values returns false before any lock or connection is
            // taken.
            if (dicData == null || dicData.Count == 0) return false;
            try
            {
                _HistoryRew.EnterWriteLock();
                using (SQLiteConnection cn = new SQLiteConnection(this._ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cn.Open();
                        cmd.Connection = cn;
                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        try
                        {
                            // dicData and dic are handed to SQLiteHelper.Update for T_Record in
                            // this order; this method adds no conditions of its own.
                            sh.Update("T_Record", dicData, dic);
                        }
                        catch (Exception ex)
                        {
                            result = false;
                            SybeTec.Code.Common.LogHelper.Log("修改归属开始日期错误：" + ex.ToString());
                        }
                        cn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                SybeTec.Code.Common.LogHelper.Log("修改归属开始日期错误：" + ex.ToString());
            }
            finally
            {
                _HistoryRew.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 获取来电统计
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="operatorid">座席ID，大于0时按座席统计</param>
        /// <returns></returns>
        public List<SybeTec.Code.Models.InboundItem> GetReportInbound(DateTime begin, DateTime end,long operatorid)
        {
            // items starts as an empty list, so a failure outside the inner try returns an empty
            // list rather than null.
            List<SybeTec.Code.Models.InboundItem> items = new List<SybeTec.Code.Models.InboundItem>();
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                SybeTec.Code.Common.LogHelper.Log("未登记数据库，无法报表查询！");
            }
            else
            {
                try
                {
                    _HistoryRew.EnterReadLock();
                    using (SQLiteConnection cn = new SQLiteConnection(this._ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cn.Open();
                            cmd.Connection = cn;

                            SQLiteHelper sh = new SQLiteHelper(cmd);
                            try
                            {
                                Dictionary<string, object> parms = new Dictionary<string, object>();
                                items = new List<SybeTec.Code.Models.InboundItem>();
                                string hourFilter = string.Empty;//多条件查询所用词缀
                                string strSql = string.Empty;//SQLite查询条件
                                // Only inbound rows (CallType not 0) inside the caller's
                                // ActualTime range are loaded, and only the four columns that the
                                // hourly slices read.
                                string sql = "SELECT [InOperatorID], [DistributeLastTime], [AcceptTime], [HandleTime] FROM [T_Record] WHERE [CallType]<>0 and [ActualTime]>=@begin and [ActualTime]<=@end ";
                                parms.Add("@begin", begin);
                                parms.Add("@end", end);
                                // An operatorid of 0 or less leaves the filter off, so the report
                                // covers all agents.
                                if (operatorid > 0)
                                {
                                    sql += "and [InOperatorID] = @operatorid ";
                                    parms.Add("@operatorid", operatorid);
                                }
                                // This is the only database round trip; every count and sum below
                                // runs on dt in memory.
                                DataTable dt = sh.Select(sql, parms);

                                #region 拆分日期到小时
                                // The bounds are widened only after @begin and @end were bound, so
                                // the database filter uses the caller's exact times while the
                                // buckets cover whole days: a range within one day gives 24
                                // buckets, and one spanning two days gives 48. Hours with no rows
                                // still produce zero-filled items.
                                begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                                end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                                while (begin <= end)
                                {
                                    string beginTime = begin.ToString("yyyy-MM-dd HH:mm:ss");
                                    // Each bucket runs from the start of the hour to 59 seconds
                                    // before the next, for example 13:00:00 to 13:59:59, and both
                                    // ends are inclusive in the filter.
                                    string endTime = begin.AddHours(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
                                    SybeTec.Code.Models.InboundItem item = new SybeTec.Code.Models.InboundItem();
                                    item.calltimes = beginTime + "--" + endTime;
                                    // Rows are placed in hours by DistributeLastTime, not by
                                    // ActualTime, which the SQL query filtered on.
                                    hourFilter = "[DistributeLastTime]>='" + beginTime + "' and [DistributeLastTime]<='" + endTime + "'";
                                    //总数
                                    item.inboundnum = dt.Select(hourFilter).Count();
                                    //未接
                                    strSql = " and [InOperatorID] = '0'";
                                    // A row whose InOperatorID is '0' counts as missed; the next
                                    // filter counts rows above '0' as connected.
                                    item.missnum = dt.Select(hourFilter + strSql).Count();
                                    //接通
                                    strSql = " and [InOperatorID] > '0'";
                                    item.throughnum = dt.Select(hourFilter + strSql).Count();
                                    //未接率
                                    item.missrate = "0.00";
                                    //接通率
                                    item.throughrate = "0.00";
                                    //服务率
                                    strSql = " and [InOperatorID] > '0'";
                                    // satisfiednum uses the same connected filter as throughnum,
                                    // so servicesrate is computed from the same count as
                                    // throughrate.
                                    int satisfiednum = dt.Select(hourFilter + strSql).Count();
                                    item.servicesrate = "0.00";
                                    if (item.inboundnum > 0)
                                    {
                                        // Rates are fractions with two decimals, not percentages:
                                        // 3 missed out of 12 inbound gives "0.25"; they stay
                                        // "0.00" when the hour has no calls.
                                        item.missrate = string.Format("{0:N2}", (Convert.ToDouble(item.missnum) / Convert.ToDouble(item.inboundnum)));
                                        item.servicesrate = string.Format("{0:N2}", (Convert.ToDouble(satisfiednum) / Convert.ToDouble(item.inboundnum)));
                                        item.throughrate = string.Format("{0:N2}", (Convert.ToDouble(item.throughnum) / Convert.ToDouble(item.inboundnum)));
                                    }
                                    //平均响应时间
                                    strSql = " and [InOperatorID] > '0'";
                                    // Compute returns DBNull when no row matches, and its string
                                    // form is empty, so the next line turns that into "0" before
                                    // the conversion.
                                    string AcceptTime = dt.Compute("Sum([AcceptTime])", hourFilter + strSql).ToString();
                                    AcceptTime = (AcceptTime == "") ? "0" : AcceptTime;
                                    //平均处理时间
                                    strSql = " and [InOperatorID] > '0'";
                                    string HandleTime = dt.Compute("Sum([HandleTime])", hourFilter + strSql).ToString();
                                    HandleTime = (HandleTime == "") ? "0" : HandleTime;

                                    if (item.throughnum > 0)
                                    {
                                        // Integer division truncates the average: an AcceptTime
                                        // sum of 125 over 4 connected calls gives "31"; the else
                                        // branch covers the zero-divisor case.
                                        item.responsetime = (Convert.ToInt32(AcceptTime) / Convert.ToInt32(item.throughnum)).ToString();
                                        item.duration = (Convert.ToInt32(HandleTime) / Convert.ToInt32(item.throughnum)).ToString();
                                    }
                                    else
                                    {
                                        item.responsetime = "0";
                                        item.duration = "0";
                                    }
                                    items.Add(item);
                                    begin = begin.AddHours(1);
                                    #endregion
                                }

                            }
                            catch (Exception ex)
                            {
                                // An exception during the query or the hourly loop makes the
                                // result null. A failure before this point, such as opening the
                                // connection, leaves the empty list, so callers may see either
                                // one.
                                items = null;
                                SybeTec.Code.Common.LogHelper.Log("来电统计：" + ex.ToString());
                            }
                            cn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    SybeTec.Code.Common.LogHelper.Log("来电统计：" + ex.ToString());
                }
                finally
                {
                    // The read side lets the two report methods run at the same time, but they
                    // wait for and block any holder of the write side.
                    _HistoryRew.ExitReadLock();
                }

            }
            return items;
        }

        /// <summary>
        /// 获取外呼统计
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="operatorid">座席ID，大于0时按座席统计</param>
        /// <returns></returns>
        public List<SybeTec.Code.Models.CallOutItem> GetReportCallOut(DateTime begin, DateTime end,long operatorid)
        {
            List<SybeTec.Code.Models.CallOutItem> items = new List<SybeTec.Code.Models.CallOutItem>();
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                SybeTec.Code.Common.LogHelper.Log("未登记数据库，无法报表查询！");
            }
            else
            {
                try
                {
                    _HistoryRew.EnterReadLock();
                    using (SQLiteConnection cn = new SQLiteConnection(this._ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cn.Open();
                            cmd.Connection = cn;
                            SQLiteHelper sh = new SQLiteHelper(cmd);
                            try
                            {
                                Dictionary<string, object> parms = new Dictionary<string, object>();
                                items = new List<SybeTec.Code.Models.CallOutItem>();
                                string hourFilter = string.Empty;//多条件查询所用词缀
                                string strSql = string.Empty;//SQLite查询条件
                                // Only outbound rows (CallType 0) are loaded; the hourly slicing
                                // below follows the same bucket rules as GetReportInbound.
                                string sql = "SELECT [DistributeLastTime], [CallType], [InOperatorID], [HandleTime] FROM [T_Record] WHERE [CallType]=0 and [ActualTime]>=@begin and [ActualTime]<=@end ";
                                parms.Add("@begin", begin);
                                parms.Add("@end", end);
                                if (operatorid > 0)
                                {
                                    sql += "and [InOperatorID] = @operatorid ";
                                    parms.Add("@operatorid", operatorid);
                                }
                                DataTable dt = sh.Select(sql, parms);
                                #region 拆分日期到小时
                                begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                                end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                                while (begin <= end)
                                {
                                    string beginTime = begin.ToString("yyyy-MM-dd HH:mm:ss");
                                    string endTime = begin.AddHours(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
                                    SybeTec.Code.Models.CallOutItem item = new SybeTec.Code.Models.CallOutItem();
                                    item.calltimes = beginTime + "--" + endTime;
                                    hourFilter = "[DistributeLastTime]>='" + beginTime + "' and [DistributeLastTime]<='" + endTime + "'";
                                    //总数
                                    item.calloutsum = dt.Select(hourFilter).Count();
                                    //接通
                                    strSql = " and [HandleTime]>0";
                                    // An outbound call counts as connected when its HandleTime is
                                    // positive.
                                    item.callnum = dt.Select(hourFilter + strSql).Count();
                                    //接通率
                                    item.callrate = "0.00";
                                    if (item.calloutsum > 0)
                                    {
                                        // For example, 5 connected out of 20 dialled gives "0.25";
                                        // with no calls in the hour it stays "0.00".
                                        item.callrate = string.Format("{0:N2}", (Convert.ToDouble(item.callnum) / Convert.ToDouble(item.calloutsum)));
                                    }
                                    //平均处理时间
                                    strSql = " and [HandleTime]>0";
                                    // There is no empty-string fallback here because HandleTime is
                                    // only converted when callnum is positive, which means at
                                    // least one row matched and the sum is not DBNull.
                                    string HandleTime = dt.Compute("Sum([HandleTime])", hourFilter + strSql).ToString();
                                    if (item.callnum > 0)
                                    {
                                        // The average handling time is truncated by integer
                                        // division: a sum of 95 over 2 calls gives "47".
                                        item.duration = (Convert.ToInt32(HandleTime) / Convert.ToInt32(item.callnum)).ToString();
                                    }
                                    else
                                    {
                                        item.duration = "0";
                                    }
                                    items.Add(item);
                                    begin = begin.AddHours(1);
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // As in GetReportInbound, a failure inside the query or the loop
                                // returns null, while an earlier failure returns the empty list.
                                items = null;
                                SybeTec.Code.Common.LogHelper.Log("外呼统计：" + ex.ToString());
                            }
                            cn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    SybeTec.Code.Common.LogHelper.Log("来电统计：" + ex.ToString());
                }
                finally
                {
                    _HistoryRew.ExitReadLock();
                }

            }
            return items;
        }

    }
}
