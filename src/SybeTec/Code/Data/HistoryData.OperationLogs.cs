/*
 * Imports text backups of the history operation log into the SQLite table C_HistoryOperationLog
 * and records how far each backup has been read in HistorySynMarkItem. Both methods follow the
 * same steps. They take the write side of _HistoryRew, open a connection and turn off synchronous
 * writes. Inside one transaction they run one prepared statement per space-separated line of the
 * stream. Then they advance the matching line counter on the passed mark and upsert that mark row
 * keyed by its datamonth. Each returns true only when the whole batch commits; a missing
 * connection string or any exception yields false.
 */
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 历史数据管理
    /// </summary>
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// 保存修改日志备份数据
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        public bool SaveEditLogData(Stream ms, HistorySynMarkItem mark)
        {
            bool result = false;
            // With no connection string, nothing is locked, read or written, the stream is left
            // untouched and the mark is not advanced.
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("历史数据-SaveEditLogData-result=false");
                return result;
            }
            try
            {
                // The write lock is held across the whole import and sync-mark update, so no other
                // user of _HistoryRew can enter it until the finally block releases it.
                _HistoryRew.EnterWriteLock();
                using (SQLiteConnection connection = new SQLiteConnection(_ConnectionString))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // synchronous=OFF makes SQLite skip waiting for disk flushes on this
                        // connection, which speeds up the many single-row writes at the cost of
                        // durability if power is lost.
                        cmd.CommandText = "PRAGMA synchronous=OFF;";
                        cmd.ExecuteNonQuery();
                    }
                    // All inserts, updates and the sync-mark upsert share this transaction, so an
                    // exception before Commit leaves none of them applied because the transaction
                    // is disposed uncommitted.
                    using (SQLiteTransaction tran = connection.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(connection))
                        {
                            SQLiteParameter param_id = new SQLiteParameter("@id", DbType.String);
                            // The same param_id object is added to cmd_update below, so setting
                            // its Value once serves whichever of the two statements runs next.
                            cmd.Parameters.Add(param_id);

                            // An "add" line creates only a placeholder row: OL_ID comes from the
                            // line and every other listed column is NULL, to be filled by later
                            // "update" lines.
                            cmd.CommandText = "insert into C_HistoryOperationLog ([OL_ID],[OL_OWNER],[OL_OWNERGUID],[OL_TYPE],[OL_ACTIONNAME],[OL_ACTIONTIME],[OL_IP],[OL_MAC],[OL_TASKID],[OL_PHASEID],[OL_ROUNDID],[OL_EXEC_STATUS]) "
                                                + "values(@id,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL)";
                            using (SQLiteCommand cmd_update = new SQLiteCommand(connection))
                            {
                                SQLiteParameter param_resultdata = new SQLiteParameter("@resultdata", DbType.String);
                                SQLiteParameter param_resultdata2 = new SQLiteParameter("@resultdata2", DbType.String);
                                cmd_update.Parameters.Add(param_resultdata);
                                cmd_update.Parameters.Add(param_resultdata2);
                                cmd_update.Parameters.Add(param_id);

                                // Rows are matched by OL_ID only; an "update" for an id that has
                                // no row changes nothing and raises no error.
                                cmd_update.CommandText = "update C_HistoryOperationLog set [OL_RESULTDATA]=@resultdata,[OL_RESULTDATAEX]=@resultdata2 where [OL_ID]=@id";

                                using (SQLiteCommand synmark_cmd = new SQLiteCommand(connection))
                                {
                                    SQLiteParameter date_param = new SQLiteParameter("@date", DbType.DateTime);
                                    SQLiteParameter version_param = new SQLiteParameter("@version", DbType.Int32);
                                    SQLiteParameter rowid_param = new SQLiteParameter("@rowid", DbType.Int64);

                                    synmark_cmd.Parameters.Add(date_param);
                                    synmark_cmd.Parameters.Add(version_param);
                                    synmark_cmd.Parameters.Add(rowid_param);

                                    int row_add_num = 0;
                                    int version = mark.editlogreadline;
                                    // Reading starts at the stream's current position, and
                                    // disposing the reader also closes ms, so the caller cannot
                                    // reuse the stream afterwards.
                                    using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                                    {
                                        string line = null;
                                        while ((line = reader.ReadLine()) != null)
                                        {
                                            // Every line read is counted, including lines skipped
                                            // below, so the stored counter tracks lines consumed
                                            // rather than rows written.
                                            row_add_num++;
                                            // Splitting on a single space means fields cannot
                                            // contain spaces, and two adjacent spaces yield an
                                            // empty field that shifts later positions.
                                            string[] items = line.Split(new char[] { ' ' });
                                            if (items.Length < 2)
                                            {
                                                continue;
                                            }
                                            // string.Compare here is case-sensitive, so only the
                                            // exact lowercase verbs "add" and "update" are acted
                                            // on; any other first word is skipped but still
                                            // counted.
                                            if (string.Compare(items[0], "add") != 0)
                                            {
                                                // An update line needs four fields: "update <id>
                                                // <resultdata> <resultdataex>"; for example "update
                                                // 42 A B" sets OL_RESULTDATA=A and OL_RESULTDATAEX=B
                                                // on the row whose OL_ID is 42. Tokens after the
                                                // fourth are ignored.
                                                if (string.Compare(items[0], "update") == 0 && items.Length >= 4)
                                                {
                                                    param_id.Value = items[1];
                                                    param_resultdata.Value = items[2];
                                                    param_resultdata2.Value = items[3];

                                                    cmd_update.ExecuteNonQuery();
                                                }
                                            }
                                            else
                                            {
                                                param_id.Value = items[1];
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                    }

                                    // Example: with editlogreadline at 100 and a stream of 5
                                    // lines, one of them malformed, the counter becomes 105. The
                                    // mark object is changed in memory before the commit below.
                                    mark.editlogreadline = mark.editlogreadline + row_add_num;
                                    date_param.Value = mark.datamonth;
                                    version_param.Value = mark.editlogreadline;
                                    // editlogticks is written back exactly as the caller set it;
                                    // this method never changes it.
                                    rowid_param.Value = mark.editlogticks;

                                    // Upsert by month: try to update the existing row for dm, and
                                    // only if no row matched insert a new one with the same three
                                    // values.
                                    synmark_cmd.CommandText = "update HistorySynMarkItem set editlogreadline=@version,editlogticks=@rowid where dm=@date";
                                    if (synmark_cmd.ExecuteNonQuery() < 1)
                                    {
                                        synmark_cmd.CommandText = "insert into HistorySynMarkItem(dm,editlogreadline,editlogticks) values(@date,@version,@rowid)";
                                        synmark_cmd.ExecuteNonQuery();
                                    }
                                    // result is set only after every statement has run; it is
                                    // returned as true only if the commit below also succeeds,
                                    // otherwise the catch leaves it false.
                                    result = true;
                                }
                            }
                        }
                        tran.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so callers learn of failure only through
                // the false return value.
                LogHelper.Log(string.Format("{0},{1}", "历史数据管理存储修改日志异常", e.ToString()));
            }
            finally
            {
                _HistoryRew.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 保存操作日志备份数据
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        public bool SaveOperatorLogData(Stream ms, HistorySynMarkItem mark)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log(string.Format("{0}", "历史数据-SaveOperatorLogData-result=false"));
                return result;
            }
            try
            {
                _HistoryRew.EnterWriteLock();
                using (SQLiteConnection connection = new SQLiteConnection(_ConnectionString))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // This connection also gets synchronous=OFF, trading crash durability for
                        // faster batch inserts.
                        cmd.CommandText = "PRAGMA synchronous=OFF;";
                        cmd.ExecuteNonQuery();
                    }
                    using (SQLiteTransaction tran = connection.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(connection))
                        {
                            SQLiteParameter param_owner = new SQLiteParameter("@owner", DbType.String);
                            SQLiteParameter param_ownerguid = new SQLiteParameter("@ownerguid", DbType.String);
                            SQLiteParameter param_type = new SQLiteParameter("@type", DbType.String);
                            SQLiteParameter param_actiontime = new SQLiteParameter("@actiontime", DbType.DateTime);
                            SQLiteParameter param_taskid = new SQLiteParameter("@taskid", DbType.Int32);
                            SQLiteParameter param_roundid = new SQLiteParameter("@roundid", DbType.Int32);
                            SQLiteParameter param_phaseid = new SQLiteParameter("@phaseid", DbType.Int32);
                            SQLiteParameter param_ip = new SQLiteParameter("@ip", DbType.String);
                            SQLiteParameter param_mac = new SQLiteParameter("@mac", DbType.String);
                            SQLiteParameter param_execstatus = new SQLiteParameter("@execstatus", DbType.String);

                            cmd.Parameters.Add(param_owner);
                            cmd.Parameters.Add(param_ownerguid);
                            cmd.Parameters.Add(param_type);
                            cmd.Parameters.Add(param_actiontime);
                            cmd.Parameters.Add(param_taskid);
                            cmd.Parameters.Add(param_roundid);
                            cmd.Parameters.Add(param_phaseid);
                            cmd.Parameters.Add(param_ip);
                            cmd.Parameters.Add(param_mac);
                            cmd.Parameters.Add(param_execstatus);

                            // Each valid line becomes one new row with OL_ID and OL_ACTIONNAME
                            // left NULL; parameters bind by name, so the order they were added in
                            // does not need to match the column order.
                            cmd.CommandText = "insert into C_HistoryOperationLog ([OL_ID],[OL_OWNER],[OL_OWNERGUID],[OL_TYPE],[OL_ACTIONNAME],[OL_ACTIONTIME],[OL_IP],[OL_MAC],[OL_TASKID],[OL_PHASEID],[OL_ROUNDID],[OL_EXEC_STATUS]) "
                                                + "values(NULL,@owner,@ownerguid,@type,NULL,@actiontime,@ip,@mac,@taskid,@phaseid,@roundid,@execstatus)";

                            using (SQLiteCommand synmark_cmd = new SQLiteCommand(connection))
                            {
                                SQLiteParameter date_param = new SQLiteParameter("@date", DbType.DateTime);
                                SQLiteParameter version_param = new SQLiteParameter("@version", DbType.Int32);
                                SQLiteParameter rowid_param = new SQLiteParameter("@rowid", DbType.Int64);

                                synmark_cmd.Parameters.Add(date_param);
                                synmark_cmd.Parameters.Add(version_param);
                                synmark_cmd.Parameters.Add(rowid_param);

                                int row_add_num = 0;
                                int version = mark.operatorlogreadline;
                                // The reader takes ownership of ms and closes it when disposed.
                                using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                                {
                                    string line = null;
                                    while ((line = reader.ReadLine()) != null)
                                    {
                                        // Skipped short lines still add to row_add_num, so a
                                        // re-read resumes after them rather than retrying them.
                                        row_add_num++;
                                        string[] items = line.Split(new char[] { ' ' });
                                        // A line must have at least ten space-separated fields;
                                        // any beyond the tenth are ignored.
                                        if (items.Length < 10)
                                        {
                                            continue;
                                        }

                                        // Field layout by position: owner, ownerguid, type,
                                        // actiontime, taskid, roundid, phaseid, ip, mac,
                                        // execstatus. Note that roundid is field 5 and phaseid
                                        // field 6.
                                        param_owner.Value = items[0];
                                        param_ownerguid.Value = items[1];
                                        param_type.Value = items[2];
                                        // The action time must be a single token with no spaces,
                                        // since it is taken from one split field and converted by
                                        // CheckData.Check_DateTime.
                                        param_actiontime.Value = CheckData.Check_DateTime(items[3]);
                                        param_taskid.Value = CheckData.Check_Int(items[4]);
                                        param_roundid.Value = CheckData.Check_Int(items[5]);
                                        param_phaseid.Value = CheckData.Check_Int(items[6]);
                                        param_ip.Value = items[7];
                                        param_mac.Value = items[8];
                                        param_execstatus.Value = items[9];
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                // Example: operatorlogreadline 20 plus 8 lines read gives 28,
                                // which is both stored on the mark object and written to the
                                // table.
                                mark.operatorlogreadline = mark.operatorlogreadline + row_add_num;
                                date_param.Value = mark.datamonth;
                                version_param.Value = mark.operatorlogreadline;
                                rowid_param.Value = mark.operatorlogticks;

                                // Only the operator-log columns of the month's row are touched
                                // here, so the edit-log progress kept in the same row is
                                // preserved.
                                synmark_cmd.CommandText = "update HistorySynMarkItem set operatorlogreadline=@version,operatorlogticks=@rowid where dm=@date";
                                if (synmark_cmd.ExecuteNonQuery() < 1)
                                {
                                    synmark_cmd.CommandText = "insert into HistorySynMarkItem(dm,operatorlogreadline,operatorlogticks) values(@date,@version,@rowid)";
                                    synmark_cmd.ExecuteNonQuery();
                                }

                                result = true;
                            }
                        }
                        // Nothing in the batch becomes visible to other connections until this
                        // commit succeeds.
                        tran.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a bad conversion or a failed insert, ends the whole
                // batch, is logged here and makes the method return false.
                LogHelper.Log(string.Format("{0},{1}", "历史数据管理存储历史操作登述异常", e.ToString()));
            }
            finally
            {
                _HistoryRew.ExitWriteLock();
            }

            return result;
        }
    }
}
