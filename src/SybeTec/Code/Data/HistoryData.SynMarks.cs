/*
 * Keeps one progress record per `dm` date in the HistorySynMarkItem table of a SQLite database:
 * the history number, read line and ticks for the history source and for the edit, operator and
 * reply logs. One getter loads the record, and the update methods write it as an upsert: they try
 * an UPDATE first and INSERT only when no row matched. Every method opens its own connection and
 * closes it before returning, and all of them share one static reader-writer lock. Failures are
 * logged and come back as null or false rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using SybeTec.Code.Common;
using SybeTec.Code.Models;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 历史记录数据处理，该类中的方法都应该是直接访问数据库打开连接的
    /// </summary>
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// The lock is static, so it is shared by every HistoryData instance in the process. Reads
        /// may run together, but each write excludes reads and other writes, so no reader sees a
        /// half-done upsert.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim _ConnectionRew = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Returns the stored record for `dm`; when no row exists it returns a freshly initialised
        /// model instead. It returns null when the database check fails or an exception is thrown.
        /// </summary>
        public HistorySynMarkItem GetHistorySynMarkItem(DateTime dm)
        {
            // Stays null unless the query path assigns it, so every failure path returns null.
            HistorySynMarkItem model = null;
            // Returns before the lock is taken, so the finally block never exits a lock this call
            // did not enter.
            if (!DbFileExists(_ConnectionString))
            {
                LogHelper.Log("创建数据库文件失败");
                return model;
            }
            try
            {
                _ConnectionRew.EnterReadLock();
                // The alias copies `dm` into an extra column named `datamonth`, so the row mapper
                // can fill the model's `datamonth` property. The overload that takes a whole model
                // writes that property back as `dm`.
                string sql = "select *, dm as datamonth from HistorySynMarkItem where dm = @dm";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        OpenConn(conn);
                        NewCommand(comm, conn);
                        var para = new Dictionary<string, Object>();
                        para.Add("dm", dm);
                        var helper = new SQLiteHelper(comm);
                        try
                        {
                            DataTable dt = helper.Select(sql, para);
                            // A missing table result and an empty result are handled the same way;
                            // only the first row is used.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // `dm` is meant to identify one row, and any further rows that
                                // match are ignored.
                                model = CheckData.RowToModel<HistorySynMarkItem>(dt.Rows[0]);
                            }
                            else
                            {
                                // The default model is built in memory only. Nothing is inserted
                                // until one of the update methods is called.
                                model = new HistorySynMarkItem();
                                InitHistorySynMarkItem(model, dm);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The inner catch logs the error and lets execution continue, so
                            // CloseConn below still runs after a failed query.
                            LogHelper.Log("GetHistorySynMarkItem查询错误" + ex.ToString());
                        }
                        CloseConn(conn);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Log("GetHistorySynMarkItem查询错误" + ex.ToString()); }
            finally
            { _ConnectionRew.ExitReadLock(); }
            // Callers must be ready for null here: it means the check failed or an error occurred,
            // which is different from "no row yet".
            return model;
        }

        /// <summary>
        /// Writes the three history columns for `dm` and returns true when the update or the insert
        /// touched a row. The editlog, operatorlog and replylog columns of an existing row are left
        /// unchanged.
        /// </summary>
        public bool UpdateHistorySynMarkItem(DateTime dm,int num,int line,long ticks)
        {
            bool result = false;
            if (!DbFileExists(_ConnectionString))
            {
                LogHelper.Log("创建数据库文件失败");
                return result;
            }
            try
            {
                // The write lock is held across both the UPDATE and any INSERT. This keeps two
                // callers in this process from both seeing zero updated rows and each inserting a
                // row for the same `dm`.
                _ConnectionRew.EnterWriteLock();
                string sql = string.Empty;
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        OpenConn(conn);
                        NewCommand(comm, conn);
                        var para = new Dictionary<string, Object>();
                        para.Add("dm", dm);
                        para.Add("num", num);
                        para.Add("line", line);
                        para.Add("ticks", ticks);
                        var helper = new SQLiteHelper(comm);
                        try
                        {
                            // All four parameters go into one dictionary, so the same `para` can
                            // serve both this statement and the INSERT fallback.
                            sql = "update HistorySynMarkItem set historynumber=@num,historyreadline=@line,historyticks=@ticks where dm = @dm";
                            int r = 0;
                            // The count returned by the helper decides the branch. Zero means no
                            // row exists for `dm` yet. For example, on a new month the UPDATE
                            // returns 0, the INSERT returns 1, and the method returns true.
                            if ((r = helper.Read(sql, para)) == 0)
                            {
                                // The INSERT names only the history columns, so the other progress
                                // columns of the new row take the table's defaults.
                                sql = "insert into HistorySynMarkItem(dm,historynumber,historyreadline,historyticks) values(@dm,@num,@line,@ticks)";
                                r = helper.Read(sql, para);
                            }
                            // False when both statements touched no row or when an exception
                            // skipped this line.
                            result = r > 0;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("UpdateHistorySynMarkItem查询错误" + ex.ToString());
                        }
                        CloseConn(conn);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Log("UpdateHistorySynMarkItem查询错误" + ex.ToString()); }
            finally
            { _ConnectionRew.ExitWriteLock(); }
            return result;
        }

        /// <summary>
        /// Does the same upsert as the overload above, but takes its values from a model, usually
        /// one returned by GetHistorySynMarkItem and then changed by the caller.
        /// </summary>
        public bool UpdateHistorySynMarkItem(HistorySynMarkItem mark)
        {
            bool result = false;
            if (!DbFileExists(_ConnectionString))
            {
                LogHelper.Log("创建数据库文件失败");
                return result;
            }
            try
            {
                _ConnectionRew.EnterWriteLock();
                string sql = string.Empty;
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        OpenConn(conn);
                        NewCommand(comm, conn);
                        var para = new Dictionary<string, Object>();
                        // Uses the `datamonth` property as the key; this is the value the getter's
                        // alias fills from `dm`.
                        para.Add("dm", mark.datamonth);
                        para.Add("num", mark.historynumber);
                        para.Add("line", mark.historyreadline);
                        para.Add("ticks", mark.historyticks);
                        var helper = new SQLiteHelper(comm);
                        try
                        {
                            sql = "update HistorySynMarkItem set historynumber=@num,historyreadline=@line,historyticks=@ticks where dm = @dm";
                            int r = 0;
                            if ((r = helper.Read(sql, para)) == 0)
                            {
                                sql = "insert into HistorySynMarkItem(dm,historynumber,historyreadline,historyticks) values(@dm,@num,@line,@ticks)";
                                r = helper.Read(sql, para);
                            }
                            result = r > 0;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("UpdateHistorySynMarkItem查询错误" + ex.ToString());
                        }
                        CloseConn(conn);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Log("UpdateHistorySynMarkItem查询错误" + ex.ToString()); }
            finally
            { _ConnectionRew.ExitWriteLock(); }
            return result;
        }

        /// <summary>
        /// Upserts only the editlog read line and ticks for `dm`. Because the partial INSERT and
        /// the column-limited UPDATE leave other columns alone, the updates for each source can be
        /// called in any order. For example, an editlog insert followed by a history update leaves
        /// one row holding both sets of values.
        /// </summary>
        public bool UpdateEditLogSynMarkItem(DateTime dm,int line,long ticks)
        {
            bool result = false;
            if (!DbFileExists(_ConnectionString))
            {
                LogHelper.Log("创建数据库文件失败");
                return result;
            }
            try
            {
                _ConnectionRew.EnterWriteLock();
                string sql = string.Empty;
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        OpenConn(conn);
                        NewCommand(comm, conn);
                        var para = new Dictionary<string, Object>();
                        para.Add("dm", dm);
                        para.Add("line", line);
                        para.Add("ticks", ticks);
                        var helper = new SQLiteHelper(comm);
                        try
                        {
                            // Sets only the two editlog columns. The history, operator and reply
                            // progress stored in the same row is left as it is.
                            sql = "update HistorySynMarkItem set editlogreadline=@line,editlogticks=@ticks where dm = @dm";
                            int r = 0;
                            if ((r = helper.Read(sql, para)) == 0)
                            {
                                // A row created here has default values in the history, operator
                                // and reply columns until their own update methods fill them in.
                                sql = "insert into HistorySynMarkItem(dm,editlogreadline,editlogticks) values(@dm,@line,@ticks)";
                                r = helper.Read(sql, para);
                            }
                            result = r > 0;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("UpdateEditLogSynMarkItem查询错误" + ex.ToString());
                        }
                        CloseConn(conn);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Log("UpdateEditLogSynMarkItem查询错误" + ex.ToString()); }
            finally
            { _ConnectionRew.ExitWriteLock(); }
            return result;
        }

        /// <summary>
        /// Does the same upsert as the editlog method, but for the operatorlog read line and ticks
        /// columns.
        /// </summary>
        public bool UpdateOperatorLogSynMarkItem(DateTime dm, int line, long ticks)
        {
            bool result = false;
            if (!DbFileExists(_ConnectionString))
            {
                LogHelper.Log("创建数据库文件失败");
                return result;
            }
            try
            {
                _ConnectionRew.EnterWriteLock();
                string sql = string.Empty;
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        OpenConn(conn);
                        NewCommand(comm, conn);
                        var para = new Dictionary<string, Object>();
                        para.Add("dm", dm);
                        para.Add("line", line);
                        para.Add("ticks", ticks);
                        var helper = new SQLiteHelper(comm);
                        try
                        {
                            sql = "update HistorySynMarkItem set operatorlogreadline=@line,operatorlogticks=@ticks where dm = @dm";
                            int r = 0;
                            if ((r = helper.Read(sql, para)) == 0)
                            {
                                // When the row is new, only the key and the operatorlog columns
                                // are set here.
                                sql = "insert into HistorySynMarkItem(dm,operatorlogreadline,operatorlogticks) values(@dm,@line,@ticks)";
                                r = helper.Read(sql, para);
                            }
                            result = r > 0;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("UpdateOperatorLogSynMarkItem查询错误" + ex.ToString());
                        }
                        CloseConn(conn);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Log("UpdateOperatorLogSynMarkItem查询错误" + ex.ToString()); }
            finally
            { _ConnectionRew.ExitWriteLock(); }
            return result;
        }

        /// <summary>
        /// Does the same upsert for the replylog read line and ticks columns. The method name keeps
        /// its own spelling, and callers must use it as written.
        /// </summary>
        public bool UpdateRelpyLogSynMarkItem(DateTime dm, int line, long ticks)
        {
            bool result = false;
            if (!DbFileExists(_ConnectionString))
            {
                LogHelper.Log("创建数据库文件失败");
                return result;
            }
            try
            {
                _ConnectionRew.EnterWriteLock();
                string sql = string.Empty;
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        OpenConn(conn);
                        NewCommand(comm, conn);
                        var para = new Dictionary<string, Object>();
                        para.Add("dm", dm);
                        para.Add("line", line);
                        para.Add("ticks", ticks);
                        var helper = new SQLiteHelper(comm);
                        try
                        {
                            // Touches only the replylog pair, so progress saved by the other
                            // sources for this `dm` stays unchanged.
                            sql = "update HistorySynMarkItem set replylogreadline=@line,replylogticks=@ticks where dm = @dm";
                            int r = 0;
                            if ((r = helper.Read(sql, para)) == 0)
                            {
                                sql = "insert into HistorySynMarkItem(dm,replylogreadline,replylogticks) values(@dm,@line,@ticks)";
                                r = helper.Read(sql, para);
                            }
                            result = r > 0;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("UpdateRelpyLogSynMarkItem查询错误" + ex.ToString());
                        }
                        CloseConn(conn);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Log("UpdateRelpyLogSynMarkItem查询错误" + ex.ToString()); }
            finally
            { _ConnectionRew.ExitWriteLock(); }
            // True only when a row for `dm` was updated or inserted. Returning false can mean the
            // database check failed or an error was logged.
            return result;
        }
    }
}
