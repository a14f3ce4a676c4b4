/*
 * Reads and writes chat session and message history in a SQLite database as part of the
 * HistoryData class. Every method first checks _ConnectionString, then opens its own connection
 * while holding the shared reader/writer lock _HistoryRew. The insert takes the write lock and the
 * session queries take read locks, and each method releases its lock in a finally block.
 * AddMessageItem numbers each new HistoryMsg row from the session's MaxMsgID in HSession. The
 * three readers query HSession either by id or by an AddTime range, with an optional filter,
 * ordering and paging supplied by the caller. Errors are logged through LogHelper and reported as
 * a false, null or empty result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using SybeTec.Code.Common;
using SybeTec.Code.Models;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 客服消息的数据访问
    /// </summary>
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// 添加消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddMessageItem(SybeTec.Code.Models.MessageItem msg)
        {
            // The result stays false unless the insert statement runs without throwing.
            bool isSuccess = false;
            // This check runs before the lock is taken, so an unset connection string returns
            // false without touching _HistoryRew.
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("错误：数据库或数据表不存在");
                return isSuccess;
            }
            // The write lock is held across reading MaxMsgID and inserting the row. Other callers
            // that take the same lock therefore cannot read the same maximum between the two
            // steps.
            _HistoryRew.EnterWriteLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    // The lookup and the insert share one transaction. An early return or an
                    // exception disposes it without Commit, so nothing from this call is kept.
                    using (SQLiteTransaction tx = conn.BeginTransaction())
                    {
                        using (SQLiteCommand check = new SQLiteCommand(conn))
                        {
                            // Reads the current highest message number stored on the session row.
                            // The new message is numbered from this value.
                            check.CommandText = @"select MaxMsgID from HSession where SessionId=:SessionId";
                            SQLiteParameter pSessionId = new SQLiteParameter(":SessionId", System.Data.DbType.Int64);

                            check.Parameters.Add(pSessionId);
                            // A second command on the same connection carries the insert. Its
                            // parameters are created once here and filled in below from the
                            // message.
                            using (SQLiteCommand comm = new SQLiteCommand(conn))
                            {
                                SQLiteParameter pmsgID = new SQLiteParameter(":MsgID", System.Data.DbType.Int64);
                                SQLiteParameter HMsgID = new SQLiteParameter(":HMsgID", System.Data.DbType.String);
                                SQLiteParameter AdminCode = new SQLiteParameter(":AdminCode", System.Data.DbType.String);
                                SQLiteParameter Type = new SQLiteParameter(":Type", System.Data.DbType.Int32);
                                SQLiteParameter VisitStatus = new SQLiteParameter(":VisitStatus", System.Data.DbType.Int32);
                                SQLiteParameter CreateTimeN = new SQLiteParameter(":CreateTime", System.Data.DbType.DateTime);
                                SQLiteParameter psessionId = new SQLiteParameter(":SessionId", System.Data.DbType.Int64);
                                SQLiteParameter AdminName = new SQLiteParameter(":AdminName", System.Data.DbType.String);
                                SQLiteParameter VisitorCode = new SQLiteParameter(":VisitorCode", System.Data.DbType.String);
                                SQLiteParameter VisitorName = new SQLiteParameter(":VisitorName", System.Data.DbType.String);
                                SQLiteParameter Content = new SQLiteParameter(":Content", System.Data.DbType.String);
                                SQLiteParameter PravateToCode = new SQLiteParameter(":PravateToCode", System.Data.DbType.String);
                                SQLiteParameter pIsRevoke = new SQLiteParameter(":IsRevoke", System.Data.DbType.Int32);

                                comm.Parameters.Add(pmsgID);
                                comm.Parameters.Add(HMsgID);
                                comm.Parameters.Add(AdminCode);
                                comm.Parameters.Add(Type);
                                comm.Parameters.Add(VisitStatus);
                                comm.Parameters.Add(CreateTimeN);
                                comm.Parameters.Add(psessionId);
                                comm.Parameters.Add(AdminName);
                                comm.Parameters.Add(VisitorCode);
                                comm.Parameters.Add(VisitorName);
                                comm.Parameters.Add(Content);
                                comm.Parameters.Add(PravateToCode);
                                comm.Parameters.Add(pIsRevoke);
                                comm.CommandText = @"insert into HistoryMsg(MsgID,HMsgID,SessionId,Type,CreateTime,AdminCode,AdminName,VisitorCode,VisitorName,Content,PravateToCode,
                                        VisitStatus,IsRevoke) values 
                                        (:MsgID,:HMsgID,:SessionId,:Type,:CreateTime,:AdminCode,:AdminName,:VisitorCode,:VisitorName,:Content,:PravateToCode,
                                        :VisitStatus,:IsRevoke)";
                                // If no HSession row matches, ExecuteScalar returns null and
                                // MaxMsgID stays 0, so the first message of that session gets
                                // MsgID 1.
                                long MaxMsgID = 0;
                                // The session id comes from the message's extended info. The same
                                // value is also written to the inserted row below.
                                pSessionId.Value = CheckData.GetIsSessionIdMsgExtendInfo(msg);
                                object maxmid = check.ExecuteScalar();
                                if (maxmid != null)
                                {
                                    MaxMsgID = (long)maxmid;
                                }
                                // A session id of 0 ends the call with false. The lookup above has
                                // already run, but no row is inserted and the transaction is left
                                // uncommitted.
                                if ((long)pSessionId.Value == 0)
                                {
                                    return isSuccess;
                                }
                                // Worked example: with MaxMsgID 41 on the session row, the new row
                                // gets MsgID 42. This method does not write MaxMsgID back to
                                // HSession.
                                pmsgID.Value = MaxMsgID + 1;
                                HMsgID.Value = CheckData.GetHposendMsgMID(msg);
                                AdminCode.Value = CheckData.GetHMsgAMAdminCode(msg);
                                Type.Value = msg.msgtype;
                                VisitStatus.Value = CheckData.GetStatusMsgExtendInfo(msg);
                                CreateTimeN.Value = CheckData.GetMsgBodyMsgItemMessageBodyTime(msg);
                                psessionId.Value = CheckData.GetIsSessionIdMsgExtendInfo(msg);
                                AdminName.Value = CheckData.GetHMsgAMAdminName(msg);
                                VisitorCode.Value = CheckData.GetVCodeMsgExtendInfo(msg);
                                VisitorName.Value = CheckData.GetVNameMsgExtendInfo(msg);
                                Content.Value = CheckData.GetMsgBodyMsgItemMessageBodyMessage(msg);
                                // Every row inserted here gets an empty PravateToCode and an
                                // IsRevoke of 1, whatever the message holds.
                                PravateToCode.Value = string.Empty;
                                pIsRevoke.Value = 1;
                                comm.ExecuteNonQuery();
                                isSuccess = true;
                            }
                        }
                        // The commit happens only after the insert has run. An exception in the
                        // lookup or the insert skips it and goes to the catch below.
                        tx.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the full exception text, and the method still returns
                // the current isSuccess value.
                SybeTec.Code.Common.LogHelper.Log("AddMessageItem:" + ex.ToString());
            }
            finally
            {
                // The write lock is released on every path after it was taken, including the early
                // return for a zero session id.
                _HistoryRew.ExitWriteLock();
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取会话信息
        /// </summary>
        /// <param name="sessionid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HSessionItem GetHSessionItem(long sessionid)
        {
            // Stays null when the connection string is empty, when no row matches, or when the
            // query throws.
            HSessionItem item = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("错误：数据库或数据库中没有HSession表");
                return item;
            }
            _HistoryRew.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    // The command is created without a connection and attached after Open.
                    // SQLiteHelper then runs its queries through this command.
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        // The inner try catches query and mapping errors so that conn.Close still
                        // runs. The outer catch handles failures in opening the connection.
                        try
                        {
                            string sql = @"select SessionId,AdminCode,AdminName,VisitorCode,VisitorName,AddTime,MaxMsgID,IsRead,Visitor from HSession 
                                       where SessionId=:SessionId";
                            Dictionary<string, object> poc = new Dictionary<string, object>();
                            // The session id is passed as a bound parameter, not concatenated into
                            // the SQL text.
                            poc.Add(":SessionId", sessionid);
                            DataTable dt = helper.Select(sql, poc);
                            // Only the first row is mapped into an HSessionItem. Any further rows
                            // with the same SessionId are ignored.
                            if (dt.Rows.Count > 0)
                            {
                                item = CheckData.RowToModel<HSessionItem>(dt.Rows[0]);
                            }

                        }
                        catch (Exception ex)
                        {

                            SybeTec.Code.Common.LogHelper.Log("GetHSessionItem:" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("GetHSessionItem:" + ex.ToString());
            }
            finally
            {
                // The read lock lets several readers run at once but blocks while AddMessageItem
                // holds the write lock.
                _HistoryRew.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// 获取会话列表
        /// </summary>
        /// <param name="currPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="recordCount"></param>
        /// <param name="sql"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<HSessionItem> GetHSessionList(int currPage, int pageSize, ref int recordCount,
            DateTime begintime, DateTime endtime, string sql, string order)
        {
            // Starts as an empty list, so an unset connection string returns an empty list here,
            // not null.
            List<HSessionItem> items = new List<HSessionItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                SybeTec.Code.Common.LogHelper.Log("EMsg_Post_Anonymity表数据库不存在！");
                return items;
            }

            _HistoryRew.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            //取数据
                            string query = @"select SessionId,AdminCode,AdminName,VisitorCode,VisitorName,AddTime,
                                        MaxMsgID,IsRead,Visitor from HSession where AddTime between :begintime and :endtime";

                            //取行数
                            string qrycount = @"select count(*) from HSession where AddTime between :begintime and :endtime";

                            // The caller's sql text is appended after "and" to both queries, so
                            // the count matches the same filtered rows as the page.
                            if (!string.IsNullOrEmpty(sql))
                            {
                                query += @" and " + sql;
                                qrycount += @" and " + sql;
                            }
                            // The order text is appended directly after the WHERE clause with no
                            // separator, so it must start with a space, for example " order by
                            // AddTime desc". It is added to the data query only.
                            if (!string.IsNullOrEmpty(order))
                            {
                                query += order;   // 加入排序语句
                            }
                            // Paging is zero-based. For example, currPage 3 with pageSize 20 gives
                            // "limit 20 offset 40", which returns rows 41 to 60.
                            query += @" limit " + pageSize + @" offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize));    // 分页
                            Dictionary<string, object> poc = new Dictionary<string, object>();
                            // Both bounds are inclusive because of BETWEEN. The same dictionary is
                            // reused for the count query below.
                            poc.Add(":begintime", begintime);
                            poc.Add(":endtime", endtime);
                            DataTable dt = helper.Select(query, poc);
                            items = CheckData.TableToList<HSessionItem>(dt);

                            // The same command object is used for the count, so any parameters
                            // left on it by the data query are cleared before poc is bound again.
                            cmd.Parameters.Clear();
                            // recordCount is the total number of matching rows across all pages,
                            // not the number of rows on this page.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(qrycount, poc));

                        }
                        catch (Exception ex)
                        {
                            // A failure inside the queries turns the result into null. An empty
                            // list therefore means no matches, while null means an error, and
                            // recordCount keeps the value the caller passed in.
                            items = null;
                            SybeTec.Code.Common.LogHelper.Log("会话列表数据库查询出错:" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("会话列表数据库查询出错:" + ex.ToString());
            }
            finally
            {
                _HistoryRew.ExitReadLock();
            }

            // An exception from opening the connection is caught by the outer handler and leaves
            // the list as it was, which is empty at that point.
            return items;
        }

        /// <summary>
        /// 获取会话列表
        /// </summary>
        /// <param name="currPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="recordCount"></param>
        /// <param name="sql"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetHSessionDataTable(int currPage, int pageSize, ref int recordCount, ref int recordTotalPage,
            DateTime begintime, DateTime endtime, string sql, string order)
        {
            // Unlike GetHSessionList, an unset connection string returns null here, not an empty
            // result.
            DataTable items = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                SybeTec.Code.Common.LogHelper.Log("EMsg_Post_Anonymity表数据库不存在！");
                return items;
            }
            _HistoryRew.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            //取数据
                            string query = @"select SessionId,AdminCode,AdminName,VisitorCode,VisitorName,AddTime,
                                        MaxMsgID,IsRead,Visitor from HSession where AddTime between :begintime and :endtime";

                            //取行数
                            string qrycount = @"select count(SessionId) from HSession where AddTime between :begintime and :endtime";

                            // The time-range parameters are built before the filter is appended.
                            // The caller's sql and order text therefore go into the query as plain
                            // text, while only the two bounds are bound as parameters.
                            Dictionary<string, object> poc = new Dictionary<string, object>();
                            poc.Add(":begintime", begintime);
                            poc.Add(":endtime", endtime);

                            if (!string.IsNullOrEmpty(sql))
                            {
                                query = query + @" and " + sql;
                                qrycount = qrycount + @" and " + sql;
                            }
                            if (!string.IsNullOrEmpty(order))
                            {
                                query += order;   // 加入排序语句
                            }

                            // The offset is computed the same way as in GetHSessionList. For
                            // example, currPage 1 gives offset 0.
                            query = query + @" limit " + pageSize + @" offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize));    // 分页
                            // The page is returned as the raw DataTable, without mapping it to
                            // HSessionItem.
                            items = helper.Select(query, poc);
                            cmd.Parameters.Clear();
                            // The parameters are cleared before the count query reuses poc. If the
                            // count throws, items already holds the page, so a table can be
                            // returned while recordCount and recordTotalPage keep the values
                            // passed in.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(qrycount, poc));
                            // Worked example: 45 matching rows with pageSize 20 gives 45 / 20 =
                            // 2.25, which rounds up to 3 pages.
                            recordTotalPage = (int)Math.Ceiling((double)recordCount / (double)pageSize);
                        }
                        catch (Exception ex)
                        {
                            SybeTec.Code.Common.LogHelper.Log("会话列表数据库查询出错:" + ex.ToString());
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("会话列表数据库查询出错:" + ex.ToString());
            }
            finally
            {
                _HistoryRew.ExitReadLock();
            }
            // Returns null if the connection could not be opened or the data query failed, and
            // otherwise the selected page.
            return items;
        }
    }
}
