/*
 * Reads and writes dictionary rows in the SQLite table DictionaryItem, using a connection string
 * resolved once in the constructor. Each method opens its own connection, runs one statement or
 * one transaction, and closes it again. All instances share one static reader-writer lock, so
 * queries can overlap while the two update methods run alone. Exceptions inside the methods are
 * logged rather than thrown: readers then return null (or -1 for the maximum ticks), and writers
 * return false. Rows are mapped to DictionaryItem objects by CheckData helpers, and list queries
 * order them by ticks.
 */
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using SybeTec.Code;


namespace SybeTec.Code.Data
{
    /// <summary> 数据字典 </summary>
    public class DictionaryData : BaseData
    {
        /// <summary>
        /// Static, so one lock guards the database for every DictionaryData instance in the
        /// process. Any number of readers may hold it at once, while UpdateDictionaryColumns and
        /// UpdateLocalDictionary hold it alone and wait for readers to leave.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim readerWriterLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// 打开当前账号缓存目录下的字典库（不存在时从模板复制）
        /// </summary>
        public DictionaryData()
        {
            // GetSqliteFile turns the two names into a database file path. When it returns null,
            // the connection string is not assigned here, and every method below checks for a null
            // or empty string first and returns its failure value without touching the database.
            string file = GetSqliteFile("DictionaryData.db", "dictionary.db");
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }

        /// <summary>
        /// 获取数据字典最大的ticks
        /// </summary>
        public long GetMaxTicks()
        {
            // Stays -1 when there is no connection string or the query throws before ticks is
            // assigned, so callers can treat -1 as "unknown".
            long ticks = -1;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return ticks;
            }
            else
            {
                try
                {
                    // The read lock keeps any in-process writer from changing the table while the
                    // maximum is read. The finally block below releases it on every path.
                    readerWriterLock.EnterReadLock();
                    string sql = "select Max(ticks)  from DictionaryItem";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                // MAX over an empty table yields NULL in SQLite, so the result is
                                // whatever Check_Long makes of a null. If the query throws, the
                                // inner catch logs it and ticks keeps -1, while errors opening the
                                // connection reach only the outer catch.
                                ticks = CheckData.Check_Long(db.ExecuteScalar(sql));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("查询数据字典出错：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("查询数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitReadLock();
                }
                // This runs after the lock is released. GetSQLiteConnectionString is asked for a
                // string named "dbSybeTecMySQL"; if it gives null or empty, only a log line is
                // written, and the ticks value returned is the same either way.
                bool hasCloudConnection = false;
                string mySqlConnection = GetSQLiteConnectionString("dbSybeTecMySQL");
                if (!string.IsNullOrEmpty(mySqlConnection)) hasCloudConnection = true;
                if (!hasCloudConnection)
                {
                    LogHelper.Log("没有云端连接，使用本地数据库。");
                }
                return ticks;
            }
        }

        /// <summary>
        /// 获取数据字典表
        /// </summary>
        public DataTable GetDictionaryItemTable()
        {
            // Stays null when the connection string is missing or the query throws, so callers
            // must check for null before reading rows.
            DataTable dictionaryItemTable = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return dictionaryItemTable;
            }
            else
            {

                try
                {
                    readerWriterLock.EnterReadLock();
                    // SQLite sorts NULL ticks first in ascending order, so the last row carries
                    // the same ticks value that GetMaxTicks reports.
                    string sql = "select * from DictionaryItem order by ticks";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                dictionaryItemTable = db.Select(sql);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("查询数据字典出错：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("查询数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitReadLock();
                }
                return dictionaryItemTable;
            }
        }

        /// <summary> 
        /// 获取字典明细
        /// </summary>
        public DictionaryItem GetDictionaryItem(long dictid)
        {
            DictionaryItem dictitem = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return dictitem;
            }
            else
            {
                try
                {
                    readerWriterLock.EnterReadLock();
                    string sql = "select * from DictionaryItem where dictid=@dictid";
                    using (SQLiteConnection connection = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            connection.Open();
                            command.Connection = connection;
                            // The id is passed as a named parameter through the helper rather than
                            // spliced into the SQL text.
                            Dictionary<string, object> dicParam = new Dictionary<string, object>();
                            dicParam.Add("dictid", dictid);
                            SQLiteHelper db = new SQLiteHelper(command);
                            try
                            {
                                DataTable dt = db.Select(sql, dicParam);
                                // With no matching row, dictitem stays null. If several rows share
                                // the dictid, only the first one returned is mapped.
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    dictitem = CheckData.RowToModel<DictionaryItem>(dt.Rows[0]);//取第一行数据返回 
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("查询数据字典出错：" + ex.ToString());
                            }
                            connection.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("查询数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitReadLock();
                }
                return dictitem;
            }
        }

        /// <summary> 
        /// 获取指定类型的字典列表
        /// </summary>
        public List<DictionaryItem> GetDictionaryItemList(int kind = 0)
        {
            // Null is returned both when the connection string is missing and when the query or
            // the mapping throws. An empty table gives whatever RowsToList returns for zero rows.
            List<DictionaryItem> dicList = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return dicList;
            }
            else
            {
                try
                {
                    readerWriterLock.EnterReadLock();
                    string sql = "select * from DictionaryItem ";
                    // A kind of 0 or below adds no filter and returns every row. A positive kind
                    // such as 3 yields "select * from DictionaryItem  where kind=3 order by
                    // ticks". Kind is an int, so only digits reach the SQL text.
                    sql += (kind > 0 ? (" where kind=" + kind + " ") : "");
                    sql += "order by ticks";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                DataTable dt = db.Select(sql);
                                // dt.Select("") returns all rows of the table as an array for
                                // RowsToList. If db.Select returned null, the resulting exception
                                // lands in the catch below and dicList stays null.
                                dicList = CheckData.RowsToList<DictionaryItem>(dt.Select(""));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("查询数据字典出错：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("查询数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitReadLock();
                }
                return dicList;
            }
        }

        /// <summary> 
        /// 获取指定类型的字典列表
        /// </summary>
        public List<DictionaryItem> GetDictionaryItemList(EnumDictionaryKind kind = EnumDictionaryKind.unknown)
        {
            List<DictionaryItem> dicList = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return dicList;
            }
            else
            {
                try
                {
                    readerWriterLock.EnterReadLock();
                    string sql = "select * from DictionaryItem ";
                    // Builds the same query as the int overload, with one difference: the filter
                    // is skipped only for unknown, not for every value at or below zero. Any other
                    // member is cast to its integer value for the where clause.
                    sql += (kind != EnumDictionaryKind.unknown ? (" where kind=" + (int)kind + " ") : "");
                    sql += "order by ticks";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                DataTable dt = db.Select(sql);
                                dicList = CheckData.RowsToList<DictionaryItem>(dt.Select(""));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("查询数据字典出错：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("查询数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitReadLock();
                }
                return dicList;
            }
        }

        /// <summary>
        /// Returns rows of the two kinds MedicalBoxColor and BinColor together in one list ordered
        /// by ticks. On failure it returns null, the same as the other list readers.
        /// </summary>
        public List<DictionaryItem> GetGroupTagList()
        {
            List<DictionaryItem> dicList = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return dicList;
            }
            else
            {
                try
                {
                    readerWriterLock.EnterReadLock();
                    string sql = "select * from DictionaryItem where kind=" + (int)EnumDictionaryKind.MedicalBoxColor + " or kind=" + (int)EnumDictionaryKind.BinColor + " order by ticks ";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {

                                DataTable dt = db.Select(sql);
                                dicList = CheckData.RowsToList<DictionaryItem>(dt.Select(""));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("查询数据字典出错：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("查询数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitReadLock();
                }
                return dicList;
            }
        }

        /// <summary>
        /// 更新数据字典相关的列信息
        /// </summary>
        /// <param name="dictid">dictid</param>
        /// <param name="dicData">完整内容：Key键名，Value：数据值</param>
        public bool UpdateDictionaryColumns(long dictid, Dictionary<string, object> dicData)
        {
            // Starts true, so a null or empty dicData counts as success, and only a logged
            // exception turns it false.
            bool returnBool = true;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return false;
            }
            else
            {
                try
                {
                    // The write lock shuts out every reader and writer in this process. The early
                    // return for empty data below still passes through finally, so the lock is
                    // released on that path too.
                    readerWriterLock.EnterWriteLock();
                    if (dicData == null || dicData.Count == 0) return returnBool;
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                // Each key in dicData names a column to set to its value, and the
                                // row is selected by dictid. For example, {"name": "Red"} with
                                // dictid 12 updates name on the row whose dictid is 12.
                                db.Update("DictionaryItem", dicData, "dictid", dictid);
                            }
                            catch (Exception ex)
                            {
                                returnBool = false;
                                LogHelper.Log("更新数据字典出错：" + ex.ToString());
                            }

                            conn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                    returnBool = false;
                    LogHelper.Log("更新数据字典出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitWriteLock();
                }
                return returnBool;
            }
        }

        /// <summary>
        /// 更新本地数据字典表
        /// </summary>
        public bool UpdateLocalDictionary(List<DictionaryItem> list)
        {
            // Stays false until Commit succeeds, so an exception anywhere in the batch, including
            // in Commit itself, returns false.
            bool returnBool = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("连接为空，请检查配置！");
                return returnBool;
            }
            else
            {
                try
                {
                    readerWriterLock.EnterWriteLock();
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        conn.Open();// 默认开启就是 读写方式
                        // All rows are written in one transaction. Either they are committed
                        // together, or an exception disposes the transaction without Commit and
                        // the whole batch is rolled back.
                        using (SQLiteTransaction transaction = conn.BeginTransaction())
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(conn))
                            {
                                cmd.CommandText = "";
                                // The nine parameters are created once and rebound for each item,
                                // so one command object serves the whole batch.
                                SQLiteParameter pDictid = new SQLiteParameter("@dictid", System.Data.DbType.Int64);
                                cmd.Parameters.Add(pDictid);
                                SQLiteParameter pName = new SQLiteParameter("@name", System.Data.DbType.String);
                                cmd.Parameters.Add(pName);
                                SQLiteParameter pContent = new SQLiteParameter("@content", System.Data.DbType.String);
                                cmd.Parameters.Add(pContent);
                                SQLiteParameter pKind = new SQLiteParameter("@kind", System.Data.DbType.Int32);
                                cmd.Parameters.Add(pKind);
                                SQLiteParameter pSeq = new SQLiteParameter("@seq", System.Data.DbType.Int32);
                                cmd.Parameters.Add(pSeq);
                                SQLiteParameter pIsdel = new SQLiteParameter("@isdel", System.Data.DbType.Int32);
                                cmd.Parameters.Add(pIsdel);
                                SQLiteParameter pTicks = new SQLiteParameter("@ticks", System.Data.DbType.Int64);
                                cmd.Parameters.Add(pTicks);
                                SQLiteParameter pPid = new SQLiteParameter("@pid", System.Data.DbType.Int64);
                                cmd.Parameters.Add(pPid);
                                SQLiteParameter pNum = new SQLiteParameter("@num", System.Data.DbType.Int32);
                                cmd.Parameters.Add(pNum);
                                // The chained assignment sets all nine parameters to DBNull before
                                // any item is bound.
                                pDictid.Value = pName.Value = pContent.Value = pKind.Value = pSeq.Value = pIsdel.Value = pTicks.Value = pPid.Value = pNum.Value = System.DBNull.Value;
                                // A null list throws here; the exception is caught, the batch
                                // rolls back and the method returns false. An empty list commits
                                // an empty transaction and returns true.
                                foreach (var item in list)
                                {
                                    pDictid.Value = item.dictid;
                                    pName.Value = item.name;
                                    pContent.Value = item.content;
                                    pKind.Value = item.kind;
                                    pSeq.Value = item.seq;
                                    pIsdel.Value = item.isdel;
                                    pTicks.Value = item.ticks;
                                    pPid.Value = item.pid;
                                    pNum.Value = item.num;
                                    // With INSERT OR REPLACE, a row that collides with an existing
                                    // one on a primary key or unique constraint makes SQLite
                                    // delete the old row and insert this one. Re-sending the same
                                    // items therefore overwrites them instead of failing.
                                    cmd.CommandText = "insert or replace into DictionaryItem(dictid,name,content,kind,seq,isdel,ticks,pid,num) values(@dictid,@name,@content,@kind,@seq,@isdel,@ticks,@pid,@num)";
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            // Commit runs only after every item has executed, and returnBool is
                            // set afterwards, so a failed Commit still yields false.
                            transaction.Commit();
                            returnBool = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("更新同步数据出错：" + ex.ToString());
                }
                finally
                {
                    readerWriterLock.ExitWriteLock();
                }
                return returnBool;
            }
        }
    }
}
