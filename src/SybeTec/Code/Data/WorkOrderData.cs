/*
 * Reads and writes work-order rows in a local SQLite file for the current account, covering
 * counts, paged and per-visitor lists, single inserts, batch upserts and column updates. Every
 * public method follows the same sequence: check the connection string, take the shared lock, open
 * a fresh connection, run its SQL through SQLiteHelper, close, then release the lock. Queries hold
 * the read lock and inserts and updates hold the write lock, so reads run in parallel and writes
 * run alone. Failures are logged and never rethrown, so callers only see a default or false
 * result.
 */
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using System.Runtime.CompilerServices;

namespace SybeTec.Code.Data
{
    public class WorkOrderData : BaseData
    {
        /// <summary>
        /// Static, so one lock is shared by every WorkOrderData instance in the process. Two
        /// instances pointing at the same file still serialize their writes against each other's
        /// reads.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim m_lock;

        static WorkOrderData()
        {
            m_lock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// 打开当前账号缓存目录下的工单库（不存在时从模板复制）
        /// </summary>
        public WorkOrderData()
        {
            // If no file is resolved, _ConnectionString stays unset. Every method below then logs
            // and returns its default result without touching the database.
            string file = GetSqliteFile("WorkOrderData.db", "workorder.db");
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }

        #region [ 获取最大时间戳 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetMaxTicks()
        {
            // -1 is the result both when there is no connection string and when the query throws,
            // since the catch blocks leave it untouched.
            long _ticks = -1;

            // The same guard opens every method, so an instance built without a database file
            // degrades to empty results rather than exceptions.
            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return _ticks;
            }

            try
            {
                // The lock is taken inside the try so the finally block always pairs it with
                // ExitReadLock. The connection is created and disposed while the lock is held.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);

                        // The highest ticks value stored by UpdateLocalData. Rows added through
                        // AddWorkOrderItem are written with ticks 0, so they add nothing above 0
                        // to this maximum.
                        var sql = "SELECT MAX(ticks) FROM c_workorderitem";

                        try
                        {
                            _ticks = CheckData.Check_Long(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetMaxTicks : " + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetMaxTicks : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }

            return _ticks;
        }

        #endregion

        #region [ 获取工单统计 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int[] GetCount(long operatorid)
        {
            // Five slots, all starting at 0. If one query throws, the slots already filled keep
            // their values and the remaining ones stay 0.
            int[] ret = new int[5];

            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return ret;
            }

            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);

                        var sql = String.Empty;
                        try
                        {
                            // Slot 0 counts rows in state 0 or 1 whose handler equals operatorid.
                            // A NULL handler is read as 0, so passing operatorid 0 counts rows
                            // that have no handler.
                            sql = "SELECT count(0) FROM c_workorderitem where ifnull(handler,0)=" + operatorid + " and state in (0,1)";
                            ret[0] = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // Slot 1 counts state-0 rows allotted to operatorid, whatever their
                            // handler.
                            sql = "SELECT count(0) FROM c_workorderitem where state=0 and (allotoperatorid=" + operatorid + ")";
                            ret[1] = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            sql = "SELECT count(0) FROM c_workorderitem where id=0";
                            ret[2] = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // Slot 3 counts state-0 rows with no allotted operator and no handler,
                            // with NULL read as 0 in both columns. For example, a row with
                            // allotoperatorid NULL, handler 0 and state 0 is counted.
                            sql = "SELECT count(0) FROM c_workorderitem where ifnull(allotoperatorid,0)=0 and state=0 and ifnull(handler,0)=0";
                            ret[3] = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // Slot 4 counts every row whose state is not 0, with no operator
                            // filter.
                            sql = "SELECT count(0) FROM c_workorderitem where state<>0";
                            ret[4] = CheckData.Check_Int(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetCount : " + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCount : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkOrderCount GetWorkOrderCount(long operatorid, long groupid, bool onlyself = false)
        {
            // A new WorkOrderCount is returned as-is on early exit or failure. Fields not reached
            // before an exception keep whatever the WorkOrderCount constructor gives them.
            WorkOrderCount ret = new WorkOrderCount();

            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return ret;
            }

            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);

                        var sql = String.Empty;
                        try
                        {
                            // waitme needs all four conditions: allotted to this operator, in this
                            // group, no handler yet (NULL read as 0), and state 0.
                            sql = @"SELECT count(0) FROM c_workorderitem where allotoperatorid=" + operatorid + " and groupid=" + groupid + " and ifnull(handler,0)=0 and state=0";
                            ret.waitme = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // ccme uses the same filter as slot 1 in GetCount: state 0 and
                            // allotted to operatorid. Unlike waitme, it ignores groupid and
                            // handler.
                            sql = "SELECT count(0) FROM c_workorderitem where state=0 and (allotoperatorid=" + operatorid + ")";
                            ret.ccme = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // Without onlyself, waitallot counts every unhandled state-0 row. With
                            // onlyself, the row must also be allotted to, or handled by,
                            // operatorid. Since handler is already 0 here, the handler branch only
                            // matches when operatorid is 0.
                            sql = @"SELECT count(0) FROM c_workorderitem where ifnull(handler,0)=0 and state=0"
                                        + (onlyself ? " and (allotoperatorid=" + operatorid + " or handler=" + operatorid + ")" : "");
                            ret.waitallot = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // State 1 is split by handletime: rows that have one count as
                            // waitreply, and rows without one count under processing below. Each
                            // state-1 row therefore falls into exactly one of the two totals.
                            sql = @"SELECT count(0) FROM c_workorderitem where state=1 and handletime IS NOT NULL" + (onlyself ? " and (allotoperatorid=" + operatorid + " or creator=" + operatorid + " or handler=" + operatorid + ")" : "");
                            ret.waitreply = CheckData.Check_Int(helper.ExecuteScalar(sql));

                            // processing covers state 1 without a handle time plus all of states 2
                            // and 3. With onlyself, it adds the same three-column operator filter
                            // as waitreply, so an operator who is allotted, creator or handler
                            // sees the row.
                            sql = @"SELECT count(0) FROM c_workorderitem where ((state = 1 and handletime IS NULL) or state = 2 or state = 3)" 
                                        + (onlyself ? " and (allotoperatorid=" + operatorid + " or creator=" + operatorid + " or handler=" + operatorid + ")" : "");
                            ret.processing = CheckData.Check_Int(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetCount : " + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetWorkOrderCount : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return ret;
        }



        #endregion

        #region [ 本地插入工单数据 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddWorkOrderItem(WorkOrderItem item)
        {
            bool ret = false;

            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return ret;
            }

            // A null item returns false before any lock is taken.
            if (item == null) return ret;

            try
            {
                m_lock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        // A transaction wraps this single statement so a failed insert is rolled
                        // back before the connection closes.
                        helper.BeginTransaction();

                        try
                        {
                            // This sets ticks on the caller's object, so the item passed in keeps
                            // ticks 0 after the call. Locally created rows are then told apart
                            // from synced ones, which carry the ticks value supplied to
                            // UpdateLocalData.
                            item.ticks = 0;
                            // A plain INSERT whose column list leaves out handletime and handler,
                            // so those columns take the table's defaults. Any constraint failure
                            // goes to the catch, rolls back and returns false.
                            var sql = @"INSERT INTO [c_workorderitem]([id],[createtime],[state],[typeid],[creator],[allotoperatorid],[groupid],[cc],[channel],[deadline],[replys],[level],[content],[contenttype],[isdel],[ticks],[visitorid],[sessionid]) VALUES (@id,@createtime,@state,@typeid,@creator,@allotoperatorid,@groupid,@cc,@channel,@deadline,@replys,@level,@content,@contenttype,@isdel,@ticks,@visitorid,@sessionid);";
                            
                            Dictionary<string, Object> dicData = new Dictionary<string, Object>();

                            dicData.Add("@id", item.id); 
                            dicData.Add("@createtime", item.createtime); 
                            dicData.Add("@state", item.state); 
                            dicData.Add("@typeid", item.typeid); 
                            dicData.Add("@creator", item.creator);
                            dicData.Add("@allotoperatorid", item.allotoperatorid);
                            dicData.Add("@groupid", item.groupid);
                            dicData.Add("@cc", item.cc); 
                            dicData.Add("@channel", item.channel);
                            // DateTime.MinValue is the in-memory marker for "no deadline" and is
                            // stored as NULL rather than as a date.
                            if (item.deadline == DateTime.MinValue)
                                dicData.Add("@deadline", DBNull.Value);
                            else
                                dicData.Add("@deadline", item.deadline); 
                            dicData.Add("@replys", item.replys); 
                            dicData.Add("@level", item.level);
                            dicData.Add("@content", item.content);
                            dicData.Add("@contenttype", item.contenttype);
                            dicData.Add("@isdel", item.isdel);
                            dicData.Add("@ticks", item.ticks);
                            dicData.Add("@visitorid", item.visitorid);
                            dicData.Add("@sessionid", item.sessionid);

                            helper.Execute(sql, dicData);

                            helper.Commit();
                            ret = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("WorkOrderData AddWorkOrderItem : " + ex.ToString());
                            helper.Rollback();
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("WorkOrderData AddWorkOrderItem : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitWriteLock();
            }

            return ret;
        }

        #endregion

        #region [ 更新本地工单数据 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateLocalData(List<WorkOrderItem> list)
        {
            bool bRet = false;
            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return bRet;
            }
            // A null list returns false. An empty list opens and commits an empty transaction and
            // returns true.
            if (list == null) return bRet; 
            try
            {
                m_lock.EnterWriteLock();
                using (SQLiteConnection oConnection = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand oCommand = new SQLiteCommand())
                    {
                        oConnection.Open();
                        oCommand.Connection = oConnection;

                        SQLiteHelper helper = new SQLiteHelper(oCommand);
                        // One transaction covers the whole batch. If any row throws, every row
                        // written in this call is rolled back and false is returned.
                        helper.BeginTransaction();
                        try
                        {
                            var sql = "";

                            // INSERT OR REPLACE makes each row an upsert: when a row conflicts on
                            // a unique key, SQLite deletes the old row and inserts the new one.
                            // Columns not in this list are not carried over from the old row.
                            // Unlike AddWorkOrderItem, this writes handletime and handler and
                            // keeps the item's own ticks.
                            sql = @"INSERT OR REPLACE INTO [c_workorderitem] ([id],[createtime],[state],[typeid],[creator],[allotoperatorid],[groupid],[cc],[channel],[deadline],[handletime],[handler],[replys],[level],[content],[contenttype],[isdel],[ticks],[visitorid],[sessionid]) VALUES (@id,@createtime,@state,@typeid,@creator,@allotoperatorid,@groupid,@cc,@channel,@deadline,@handletime,@handler,@replys,@level,@content,@contenttype,@isdel,@ticks,@visitorid,@sessionid);";
                            // A single dictionary is reused for every item. Each key is
                            // overwritten by indexer on every pass, so no values leak from the
                            // previous row.
                            Dictionary<string, Object> dicData = new Dictionary<string, Object>();
                            foreach (var item in list)
                            {
                                dicData["@id"] = item.id;
                                dicData["@createtime"] = item.createtime;
                                dicData["@state"] = item.state;
                                dicData["@typeid"] = item.typeid;
                                dicData["@creator"] = item.creator;
                                dicData["@allotoperatorid"] = item.allotoperatorid;
                                dicData["@groupid"] = item.groupid;
                                dicData["@cc"] = item.cc;
                                dicData["@channel"] = item.channel;
                                // The same MinValue-to-NULL rule as in AddWorkOrderItem, applied
                                // to both deadline and handletime. The cast to object lets both
                                // branches of the conditional share one type.
                                dicData["@deadline"] = item.deadline == DateTime.MinValue ? (object)DBNull.Value : item.deadline;
                                dicData["@handletime"] = item.handletime == DateTime.MinValue ? (object)DBNull.Value : item.handletime;
                                dicData["@handler"] = item.handler;
                                dicData["@replys"] = item.replys;
                                dicData["@level"] = item.level;
                                dicData["@content"] = item.content;
                                dicData["@contenttype"] = item.contenttype;
                                dicData["@isdel"] = item.isdel;
                                dicData["@ticks"] = item.ticks;
                                dicData["@visitorid"] = item.visitorid;
                                dicData["@sessionid"] = item.sessionid;
                                helper.Execute(sql, dicData);
                            }
                            helper.Commit();
                            bRet = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("UpdateLocalData : " + ex.ToString());
                            helper.Rollback();
                        }

                        oConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateLocalData : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitWriteLock();
            }

            return bRet;
        }

        #endregion


        #region [ 本地更新工单数据 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateWorkOrderColumns(String id, Dictionary<String, Object> dicData)
        {
            // Starts true and is cleared only by an exception. A call that matches no row still
            // returns true as long as Update does not throw.
            bool ret = true;

            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return false;
            }

            // Returns false when the id is null or empty, or when the dictionary is null or has no
            // entries, because there would be no target row or no columns to set.
            if (dicData == null || dicData.Count == 0 || String.IsNullOrEmpty(id)) return false;

            try
            {
                m_lock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);

                        try
                        {
                            // The dictionary goes to the helper with "id" as the key column and
                            // the given id as its value. This runs without a transaction, unlike
                            // the insert paths.
                            helper.Update("c_workorderitem", dicData, "id", id);
                        }
                        catch (Exception ex)
                        {
                            ret = false;
                            LogHelper.Log("WorkOrderData UpdateWorkOrderColumns : " + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;

                LogHelper.Log("WorkOrderData UpdateWorkOrderColumns : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitWriteLock();
            }

            return ret;

        }

        #endregion


        #region [ 获取工单列表 ]


        /// <summary>
        /// Returns one page of rows plus, through recordCount, the total number of rows that match.
        /// sql is a bare condition without the word "where". order is appended verbatim, so it must
        /// supply its own leading space and ORDER BY.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<WorkOrderItem> GetWorkOrderList(int currPage, int pageSize, ref int recordCount, String sql, String order)
        {
            List<WorkOrderItem> list = new List<WorkOrderItem>();

            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return list;
            }

            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);

                        try
                        {
                            var sql_find = @"select * from c_workorderitem";
                            var sql_count = @"select count(0) from c_workorderitem";
                            // Both queries get the same condition, so recordCount always counts
                            // the rows the page is drawn from, whatever the limit or order.
                            if (!String.IsNullOrEmpty(sql))
                            {
                                sql_find = sql_find + " where " + sql;
                                sql_count = sql_count + " where " + sql;
                            }

                            if (!String.IsNullOrEmpty(order))
                            {
                                sql_find += order;
                            }

                            // currPage is 1-based. For example, currPage 3 and pageSize 20 give
                            // "limit 20 offset 40", which returns rows 41 to 60. currPage 1 gives
                            // offset 0.
                            sql_find = sql_find + " limit " + pageSize +
                                          " offset " + ((CheckData.Check_Int(currPage) - 1) * (CheckData.Check_Int(pageSize)));

                            DataTable dt = helper.Select(sql_find);
                            list = CheckData.TableToList<WorkOrderItem>(dt);

                            // The command is shared with the helper, so its parameter collection
                            // is emptied before the same command runs the count query.
                            cmd.Parameters.Clear();

                            // recordCount is only assigned here. If anything above throws, the
                            // caller's value stays as it was passed in.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(sql_count));

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("WorkOrderData GetWorkOrderList : " + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("WorkOrderData GetWorkOrderList : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }

            return list;
        }

        #endregion

        #region [ 根据访客获取工单列表 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<WorkOrderItem> GetWorkOrderListByVisitorID(String visitorid, int max = 50)
        {
            List<WorkOrderItem> list = new List<WorkOrderItem>();

            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return list;
            }

            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);

                        try
                        {
                            Dictionary<String, Object> dicData = new Dictionary<String, Object>();
                            dicData.Add("@visitorid", visitorid);

                            // visitorid is bound as a parameter. Rows come back newest first by
                            // createtime, so the limit keeps the most recent ones.
                            var sql_find = @"select * from c_workorderitem where visitorid=@visitorid order by createtime desc";
                            // With max left at its default, at most 50 rows are returned. SQLite
                            // treats a negative LIMIT as no upper bound.
                            sql_find = sql_find + " limit " + max;
                            DataTable dt = helper.Select(sql_find, dicData);
                            list = CheckData.TableToList<WorkOrderItem>(dt);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("WorkOrderData GetWorkOrderListByVisitorID : " + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("WorkOrderData GetWorkOrderListByVisitorID : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }

            return list;
        }

        #endregion

        #region [ 获取未处理工单数量 ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetUntreatedCount(long operatorid = 0)
        {
            int iCount = 0;
            if (String.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串异常");
                return iCount;
            }
            try
            {
                m_lock.EnterReadLock();
                // "Untreated" here means state 1 with no handle time. ifnull(...,'') = '' treats
                // both NULL and an empty string as "no handle time".
                var select_sql = @"SELECT count(0) FROM c_workorderitem where state=1 and ifnull(handletime,'') = ''";
                // Only a positive operatorid narrows the count to that handler. A value of 0 or
                // below counts all matching rows.
                if (operatorid > 0)
                {
                    select_sql = @"SELECT count(0) FROM c_workorderitem where state=1 and handler =" + operatorid + " and ifnull(handletime,'') = ''";
                }

                using (SQLiteConnection oConnection = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand oCommand = new SQLiteCommand())
                    {
                        oConnection.Open();
                        oCommand.Connection = oConnection;

                        SQLiteHelper helper = new SQLiteHelper(oCommand);
                        try
                        {
                            // The SQL string is built before the connection opens, and this is the
                            // only query the method runs. On failure the count stays 0.
                            iCount = CheckData.Check_Int(helper.ExecuteScalar(select_sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("WorkOrderData GetUntreatedCount : " + ex.ToString());
                        }
                        oConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("WorkOrderData GetUntreatedCount : " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }

            return iCount;
        }

        #endregion
    }
}
