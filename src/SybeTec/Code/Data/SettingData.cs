/*
 * Keeps per-operator settings in a SQLite file under an account's cache directory, with a
 * single-value write, a batch write and a full read into a SettingItem. Each call opens its own
 * connection from the connection string the constructor builds, runs SQL text looked up from
 * StringTable by numeric id through SQLiteHelper, and closes it. One static reader-writer lock
 * makes writers wait for each other while letting readers overlap, across every instance whatever
 * account or operator it was opened for. Failures are logged rather than thrown: writes return
 * false, and the read returns whatever it had filled.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using SybeTec.Code.Models;
using SybeTec.Code.Common;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 系统设置数据操作
    /// </summary>
    public class SettingData : BaseData
    {
        /// <summary>
        /// Static, so one lock covers every instance; writes to different operators' files still
        /// wait on each other.
        /// </summary>
        static ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Put in front of the operator id to name the file, so operator 42 gives setting_42.db.
        /// </summary>
        public const string FilePrefix = "setting_";

        /// <summary>
        /// 打开账号缓存目录下操作员的设置库（不存在时从模板复制）
        /// </summary>
        public SettingData(long accountId, long operatorId)
        {
            // GetSqliteFile gets the template name, the per-operator file name and the account
            // cache directory. When it returns null the connection string stays unset, and every
            // method then logs and returns its default result without opening a connection.
            string file = GetSqliteFile("SettingData.db", FilePrefix + operatorId + ".db", Config.GetAccountCacheDir(accountId));
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }

        /// <summary>
        /// Every SQL statement, parameter name, column name and log message in this class comes
        /// from StringTable through this id lookup.
        /// </summary>
        private static string GetString(int id)
        {
            return StringTable.Get(id);
        }
        
        /// <summary>
        /// 更新单个设置值
        /// </summary>
        public bool UpdateSetting(string name, object value)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                try
                {
                    // Held across both statements below, so no reader can run between them.
                    rwLock.EnterWriteLock();
                    
                    string sql = string.Empty;
                    using (SQLiteConnection sqlConnection = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            sqlConnection.Open();
                            cmd.Connection = sqlConnection;
                            
                            try
                            {
                                SQLiteHelper helper = new SQLiteHelper(cmd);
                                Dictionary<string, object> parameters = new Dictionary<string, object>();
                                // The same two-entry parameter set, keyed by names from the string
                                // table, feeds both statements below.
                                parameters.Add(GetString(12054), name);
                                parameters.Add(GetString(12076), value);
                                // Both statements run in this order with the same name and value,
                                // whatever the first one does. An exception in either skips result
                                // = true, so the method returns false.
                                sql = GetString(73050);
                                helper.Execute(sql, parameters);
                                sql = GetString(73156);
                                helper.Execute(sql, parameters);
                                result = true;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log(GetString(73316) + ex.ToString());
                            }
                            
                            sqlConnection.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetString(73316) + ex.ToString());
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
            }
            else
            {
                LogHelper.Log(GetString(72974));
            }
            return result;
        }
        
        /// <summary>
        /// 批量更新设置值
        /// </summary>
        public bool UpdateSettings(Dictionary<string, object> settings)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log(GetString(73372));
                return result;
            }
            
            try
            {
                // Exclusive for the whole batch, so a reader sees the settings either before or
                // after all keys are written.
                rwLock.EnterWriteLock();
                
                // 快速更新活动时间
                try { Directory.SetLastWriteTime(Config.AccountCacheDir, DateTime.Now); } catch { }
                
                string sql = string.Empty;
                using (SQLiteConnection sqlConnection = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        sqlConnection.Open();
                        cmd.Connection = sqlConnection;
                        
                        try
                        {
                            SQLiteHelper helper = new SQLiteHelper(cmd);
                            Dictionary<string, object> parameters = new Dictionary<string, object>();
                            // The parameter dictionary is cleared and refilled for each key, so
                            // one instance serves the whole loop. A null settings argument throws
                            // here and is logged, leaving result false.
                            foreach (var kvp in settings)
                            {
                                parameters.Clear();
                                parameters.Add(GetString(12054), kvp.Key);
                                parameters.Add(GetString(12076), kvp.Value);
                                
                                // 先检查是否存在
                                sql = GetString(73450);
                                // Check_Int turns the scalar into an int. A count above zero picks
                                // the statement at 73590; otherwise 73156 runs, the same statement
                                // that UpdateSetting runs second.
                                if (CheckData.Check_Int(helper.ExecuteScalar(sql, parameters)) > 0)
                                {
                                    sql = GetString(73590);
                                    helper.Execute(sql, parameters);
                                }
                                else
                                {
                                    sql = GetString(73156);
                                    helper.Execute(sql, parameters);
                                }
                            }
                            // Set only after every key has gone through; an exception part way
                            // through leaves result false.
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log(GetString(73740) + ex.ToString());
                        }
                        
                        sqlConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(73740) + ex.ToString());
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
            return result;
        }
        
        /// <summary>
        /// 获取系统设置
        /// </summary>
        public SettingItem GetSettingItem()
        {
            // Created up front so callers always get a non-null SettingItem, left unfilled when
            // the file is unset or the query fails.
            SettingItem result = new SettingItem();
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                try
                {
                    // A read lock, so several reads may run together but none overlaps a write.
                    rwLock.EnterReadLock();
                    
                    string sql = GetString(73876);
                    using (SQLiteConnection sqlConnection = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            sqlConnection.Open();
                            cmd.Connection = sqlConnection;
                            
                            try
                            {
                                SQLiteHelper helper = new SQLiteHelper(cmd);
                                DataTable dt = helper.Select(sql);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    foreach (DataRow row in dt.Rows)
                                    {
                                        // Each row's name column picks the SettingItem member that
                                        // CheckData.SetField sets, and the raw value column is
                                        // passed as is. Rows are applied in the order the query
                                        // returns them.
                                        CheckData.SetField<SettingItem>(
                                            result, 
                                            row[GetString(12054)].ToString(), 
                                            row[GetString(12076)]);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log(GetString(73932) + ex.ToString());
                            }
                            
                            sqlConnection.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetString(73932) + ex.ToString());
                }
                finally
                {
                    rwLock.ExitReadLock();
                }
            }
            else
            {
                // Reached only when the constructor got no file, so the returned item is the
                // unfilled one.
                LogHelper.Log(GetString(73798));
            }
            return result;
        }
    }
}
