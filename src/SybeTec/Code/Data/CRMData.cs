/*
 * Keeps a local SQLite copy of CRM customers, customer-to-tag links, types and groups, and serves
 * paged and counted queries over it. The constructor finds the database file; if none is found,
 * every method logs and returns its failure value without touching SQLite. The MaxTicks methods
 * report the largest ticks value per table. UpdateLocalData replaces batches of customer and link
 * rows in one transaction, while the single-row writers stamp local edits with ticks 0 or change
 * chosen columns. Each method opens and closes its own connection inside one process-wide
 * reader/writer lock, so reads overlap and each write runs alone. Errors are logged and swallowed,
 * and several queries splice caller-supplied condition and order text straight into the SQL.
 */
#region Using Directives
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading;
#endregion

namespace SybeTec.Code.Data
{
    /// <summary>
    /// CRM数据操作类
    /// </summary>
    public class CRMData : BaseData
    {
        /// <summary>
        /// DB文件读写锁
        /// </summary>
        private static ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();

        /// <summary>
        /// 打开当前账号缓存目录下的CRM库（不存在时从模板复制）
        /// </summary>
        public CRMData()
        {
            // A null result leaves _ConnectionString unset. Every method below then logs that the
            // local database was not found and returns its failure value (-1, false, null, an
            // empty list or the input list) without opening SQLite.
            string file = GetSqliteFile("CRMData.db", "crm.db");
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }

        #region 增量更新时间戳

        /// <summary>
        /// 获取类型表的最大时间戳值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public long GetTypeMaxTicks(long ownerid)
        {
            // -1 is the failure value. It is returned at once when no database is configured, and
            // it also survives a failed query, because ticks is only assigned when ExecuteScalar
            // returns.
            long ticks = -1;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return ticks;
            }

            try
            {
                // The lock is released in the finally block, so it is given back even when opening
                // the connection or running the query throws. The read lock lets this query
                // overlap other reads but not a write.
                m_rwLock.EnterReadLock();
                // ownerid is a long, so concatenating it yields a plain integer literal; for
                // example ownerid 7 gives "select max(ticks) from CustomType where ownerid=7".
                // Unlike the other three MaxTicks methods, this one is limited to a single owner's
                // rows.
                string strSql = "select max(ticks) from CustomType where ownerid=" + ownerid;
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            // max() over no matching rows still returns one row holding NULL. So
                            // an empty table, or an owner with no types, hands a NULL value to
                            // Check_Long, and whatever Check_Long makes of it becomes the result.
                            ticks = CheckData.Check_Long(helper.ExecuteScalar(strSql));
                        }
                        catch (Exception ex)
                        {
                            // The inner catch handles query errors while the connection is open,
                            // so Close below still runs. The outer catch handles failures that
                            // happen before the query, such as opening the connection.
                            LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
                        }
                        // Closing here only ends the connection before the using blocks dispose of
                        // it; the read lock is still held until the finally block.
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return ticks;
        }

        /// <summary>
        /// 获取客户表的最大时间戳值
        /// </summary>
        public long GetMaxTicks()
        {
            long ticks = -1;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return ticks;
            }

            try
            {
                m_rwLock.EnterReadLock();
                // Covers every CustomItem row, including deleted ones, since isdel is not
                // filtered. Rows written by UpdateCustomItem carry ticks 0, so they never raise
                // this maximum.
                string strSql = "select max(ticks) from CustomItem";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            ticks = CheckData.Check_Long(helper.ExecuteScalar(strSql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return ticks;
        }

        /// <summary>
        /// 获取客户组的最大时间戳值
        /// </summary>
        public long GetGroupMaxTicks()
        {
            long ticks = -1;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return ticks;
            }

            try
            {
                m_rwLock.EnterReadLock();
                // Covers all groups regardless of isdel. None of the write methods in this class
                // touch CustomGroup, so this value is not changed by anything done through this
                // class.
                string strSql = "select max(ticks) from CustomGroup";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            ticks = CheckData.Check_Long(helper.ExecuteScalar(strSql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return ticks;
        }

        /// <summary>
        /// 获取客户与类型关系的最大时间戳值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public long GetTagMaxTicks()
        {
            long ticks = -1;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return ticks;
            }

            try
            {
                m_rwLock.EnterReadLock();
                // Rows written by AddCustomTagItem get ticks 0, so only rows stored through
                // UpdateLocalData, with their own ticks, can raise this maximum.
                // UpdateCustomTagColumns leaves ticks as it was.
                string strSql = "select max(ticks) from CustomTagItem";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            ticks = CheckData.Check_Long(helper.ExecuteScalar(strSql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取最大时间戳失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return ticks;
        }

        #endregion

        #region 数据同步

        /// <summary>
        /// 更新本地数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool UpdateLocalData(List<CustomTagItem> tags, List<CustomItem> items)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return result;
            }

            try
            {
                // The write lock waits until every reader and writer in the process has left. As a
                // result, none of the query methods can see the tables halfway through this batch.
                m_rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        // One transaction covers both lists. If any row fails, the catch rolls
                        // back every row written so far, customers and links alike, and false is
                        // returned. BeginTransaction sits outside the inner try, so a failure to
                        // start the transaction goes to the outer catch, where no rollback is
                        // attempted.
                        helper.BeginTransaction();
                        try
                        {
                            string strSql = "";
                            // One dictionary is reused for every row and cleared first, so each
                            // Execute sees exactly the current row's 40 customer values or 7 link
                            // values.
                            Dictionary<string, object> dicParams = new Dictionary<string, object>();

                            if (items != null && items.Count > 0)
                            {
                                // In SQLite, REPLACE deletes any existing row that conflicts on a
                                // primary or unique key and then inserts the new row. A resent row
                                // therefore overwrites its local copy completely, including isdel
                                // and ticks, rather than merging with it.
                                strSql = "replace into CustomItem(customid, channel, channelnote, webid, oaid, oamark, appid, appmark, wxid, wxuin, name, age, sex, tel, qq, weixin, weibo, address, email, remark, company, os, browser, pageurl, pagetitle, pagerefer, searchkey, country, province, city, createtime, updatetime, modifier, owner, shares, groupid, tags, ticks, isdel, contact) values (@customid, @channel, @channelnote, @webid, @oaid, @oamark, @appid, @appmark, @wxid, @wxuin, @name, @age, @sex, @tel, @qq, @weixin, @weibo, @address, @email, @remark, @company, @os, @browser, @pageurl, @pagetitle, @pagerefer, @searchkey, @country, @province, @city, @createtime, @updatetime, @modifier, @owner, @shares, @groupid, @tags, @ticks, @isdel, @contact)";
                                foreach (CustomItem item in items)
                                {
                                    dicParams.Clear();
                                    dicParams.Add("@customid", item.customid);
                                    dicParams.Add("@channel", item.channel);
                                    dicParams.Add("@channelnote", item.channelnote);
                                    dicParams.Add("@webid", item.webid);
                                    dicParams.Add("@oaid", item.oaid);
                                    dicParams.Add("@oamark", item.oamark);
                                    dicParams.Add("@appid", item.appid);
                                    dicParams.Add("@appmark", item.appmark);
                                    dicParams.Add("@wxid", item.wxid);
                                    dicParams.Add("@wxuin", item.wxuin);
                                    dicParams.Add("@name", item.name);
                                    dicParams.Add("@age", item.age);
                                    dicParams.Add("@sex", item.sex);
                                    dicParams.Add("@tel", item.tel);
                                    dicParams.Add("@qq", item.qq);
                                    dicParams.Add("@weixin", item.weixin);
                                    dicParams.Add("@weibo", item.weibo);
                                    dicParams.Add("@address", item.address);
                                    dicParams.Add("@email", item.email);
                                    dicParams.Add("@remark", item.remark);
                                    dicParams.Add("@company", item.company);
                                    dicParams.Add("@os", item.os);
                                    dicParams.Add("@browser", item.browser);
                                    dicParams.Add("@pageurl", item.pageurl);
                                    dicParams.Add("@pagetitle", item.pagetitle);
                                    dicParams.Add("@pagerefer", item.pagerefer);
                                    dicParams.Add("@searchkey", item.searchkey);
                                    dicParams.Add("@country", item.country);
                                    dicParams.Add("@province", item.province);
                                    dicParams.Add("@city", item.city);
                                    dicParams.Add("@createtime", item.createtime);
                                    dicParams.Add("@updatetime", item.updatetime);
                                    dicParams.Add("@modifier", item.modifier);
                                    dicParams.Add("@owner", item.owner);
                                    dicParams.Add("@shares", item.shares);
                                    dicParams.Add("@groupid", item.groupid);
                                    dicParams.Add("@tags", item.tags);
                                    dicParams.Add("@ticks", item.ticks);
                                    dicParams.Add("@isdel", item.isdel);
                                    dicParams.Add("@contact", item.contact);

                                    // The command object is shared by all rows, so its parameter
                                    // collection is emptied before each Execute and the helper
                                    // starts from no parameters for every row.
                                    cmd.Parameters.Clear();
                                    helper.Execute(strSql, dicParams);
                                }
                            }

                            // Link rows are written after customers, inside the same transaction.
                            // Either list may be null or empty, and is then skipped.
                            if (tags != null && tags.Count > 0)
                            {
                                strSql = "replace into CustomTagItem(id, tagid, customid, createtime, operatorid, ticks, isdel) values (@id, @tagid, @customid, @createtime, @operatorid, @ticks, @isdel)";
                                foreach (CustomTagItem item in tags)
                                {
                                    dicParams.Clear();
                                    dicParams.Add("@id", item.id);
                                    dicParams.Add("@tagid", item.tagid);
                                    dicParams.Add("@customid", item.customid);
                                    dicParams.Add("@createtime", item.createtime);
                                    dicParams.Add("@operatorid", item.operatorid);
                                    dicParams.Add("@ticks", item.ticks);
                                    dicParams.Add("@isdel", item.isdel);
                                    cmd.Parameters.Clear();
                                    helper.Execute(strSql, dicParams);
                                }
                            }

                            // Reached even when both lists are null or empty, so an empty batch
                            // commits an empty transaction and still reports true.
                            helper.Commit();
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("更新本地数据库失败：" + ex.ToString());
                            helper.Rollback();
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新本地数据库失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 添加客户与类型关系
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AddCustomTagItem(CustomTagItem item)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return result;
            }
            // A null item returns false before the lock is taken.
            if (item == null) return result;

            try
            {
                m_rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            // Sets ticks to 0 both in the caller's object and in the stored row. A
                            // row with ticks 0 does not raise the value that GetTagMaxTicks
                            // reports.
                            item.ticks = 0;
                            // The same REPLACE statement as the batch path. A row that conflicts
                            // on a key is deleted and reinserted with these values, so the call
                            // acts as an insert-or-overwrite.
                            string strSql = "replace into CustomTagItem(id, tagid, customid, createtime, operatorid, ticks, isdel) values (@id, @tagid, @customid, @createtime, @operatorid, @ticks, @isdel)";
                            Dictionary<string, object> dicParams = new Dictionary<string, object>();
                            dicParams.Add("@id", item.id);
                            dicParams.Add("@tagid", item.tagid);
                            dicParams.Add("@customid", item.customid);
                            dicParams.Add("@createtime", item.createtime);
                            dicParams.Add("@operatorid", item.operatorid);
                            dicParams.Add("@ticks", item.ticks);
                            dicParams.Add("@isdel", item.isdel);
                            cmd.Parameters.Clear();
                            // There is no transaction here: the single statement stands on its
                            // own, and result is true whenever it did not throw.
                            helper.Execute(strSql, dicParams);
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("更新客户类型表失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新客户类型表失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 更新客户数据字段
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool UpdateCustomColumns(string id, Dictionary<string, object> dicData)
        {
            // Starts as true because having nothing to update counts as success. A null or empty
            // dicData, or an empty id, returns true without touching the database, while a missing
            // database returns false.
            bool result = true;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return false;
            }
            if (dicData == null || dicData.Count == 0 || string.IsNullOrEmpty(id)) return result;

            try
            {
                m_rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            // Hands dicData to the helper's Update for table CustomItem, with
                            // customid as the key column and id as its value. The outcome is not
                            // checked, so a call that matches no row still returns true as long as
                            // nothing throws. This path does not reset ticks itself.
                            helper.Update("CustomItem", dicData, "customid", id);
                        }
                        catch (Exception ex)
                        {
                            result = false;
                            LogHelper.Log("更新客户类型表失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Log("更新客户类型表失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 更新客户与类型关系数据字段
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool UpdateCustomTagColumns(string customid, long tagid, long operatorid)
        {
            // The result ends up true only when the helper reports that at least one row changed.
            // A customer with no CustomTagItem rows therefore yields false even though nothing
            // failed.
            bool result = true;
            string strSql = "";
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return false;
            }

            try
            {
                m_rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            Dictionary<string, object> dicParams = new Dictionary<string, object>();
                            dicParams.Add("tagid", tagid);
                            dicParams.Add("customid", customid);
                            dicParams.Add("operatorid", operatorid);
                            // Every CustomTagItem row of the customer is changed, including rows
                            // whose isdel is 1. A customer with several link rows ends up with all
                            // of them pointing at the same tagid. ticks is not touched.
                            strSql = "update CustomTagItem set tagid=@tagid,operatorid=@operatorid where customid=@customid";
                            // The count returned by the helper must be above 0. For example, a
                            // customer with 2 link rows gives 2 and true, while one with none
                            // gives 0 and false.
                            result = helper.ExecuteNonQuery(strSql, dicParams) > 0;
                        }
                        catch (Exception ex)
                        {
                            result = false;
                            LogHelper.Log("更新客户类型表失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Log("更新客户类型表失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 更新客户数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool UpdateCustomItem(CustomItem item)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return result;
            }
            if (item == null) return result;

            try
            {
                m_rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        // A transaction wraps the single update so that the Rollback in the catch
                        // can undo it; the commit happens only after Execute returns.
                        helper.BeginTransaction();
                        try
                        {
                            // Sets ticks to 0 in the caller's object and in the row. A locally
                            // edited customer then stops counting toward GetMaxTicks until
                            // UpdateLocalData replaces the row with one carrying its own ticks.
                            item.ticks = 0;
                            string strSql = "";
                            Dictionary<string, object> dicParams = new Dictionary<string, object>();
                            // The dictionary holds one more value than the SET list uses.
                            // @customid only selects the row in the WHERE clause, so the key
                            // column itself is never changed.
                            dicParams.Add("@customid", item.customid);
                            dicParams.Add("@channel", item.channel);
                            dicParams.Add("@channelnote", item.channelnote);
                            dicParams.Add("@webid", item.webid);
                            dicParams.Add("@oaid", item.oaid);
                            dicParams.Add("@oamark", item.oamark);
                            dicParams.Add("@appid", item.appid);
                            dicParams.Add("@appmark", item.appmark);
                            dicParams.Add("@wxid", item.wxid);
                            dicParams.Add("@wxuin", item.wxuin);
                            dicParams.Add("@name", item.name);
                            dicParams.Add("@age", item.age);
                            dicParams.Add("@sex", item.sex);
                            dicParams.Add("@tel", item.tel);
                            dicParams.Add("@qq", item.qq);
                            dicParams.Add("@weixin", item.weixin);
                            dicParams.Add("@weibo", item.weibo);
                            dicParams.Add("@address", item.address);
                            dicParams.Add("@email", item.email);
                            dicParams.Add("@contact", item.contact);
                            dicParams.Add("@remark", item.remark);
                            dicParams.Add("@company", item.company);
                            dicParams.Add("@os", item.os);
                            dicParams.Add("@browser", item.browser);
                            dicParams.Add("@pageurl", item.pageurl);
                            dicParams.Add("@pagetitle", item.pagetitle);
                            dicParams.Add("@pagerefer", item.pagerefer);
                            dicParams.Add("@searchkey", item.searchkey);
                            dicParams.Add("@country", item.country);
                            dicParams.Add("@province", item.province);
                            dicParams.Add("@city", item.city);
                            dicParams.Add("@createtime", item.createtime);
                            dicParams.Add("@updatetime", item.updatetime);
                            dicParams.Add("@modifier", item.modifier);
                            dicParams.Add("@owner", item.owner);
                            dicParams.Add("@shares", item.shares);
                            dicParams.Add("@groupid", item.groupid);
                            dicParams.Add("@tags", item.tags);
                            dicParams.Add("@ticks", item.ticks);
                            dicParams.Add("@isdel", item.isdel);
                            // A customid with no stored row updates nothing. Execute's return
                            // value is not checked, so result is still true in that case.
                            strSql = "update CustomItem set channel=@channel,channelnote=@channelnote,webid=@webid,oaid=@oaid,oamark=@oamark,appid=@appid,appmark=@appmark,wxid=@wxid,wxuin=@wxuin,name=@name,age=@age,sex=@sex,tel=@tel,qq=@qq,weixin=@weixin,weibo=@weibo,address=@address,email=@email,contact=@contact,remark=@remark,company=@company,os=@os,browser=@browser,pageurl=@pageurl,pagetitle=@pagetitle,pagerefer=@pagerefer,searchkey=@searchkey,country=@country,province=@province,city=@city,createtime=@createtime,updatetime=@updatetime,modifier=@modifier,owner=@owner,shares=@shares,groupid=@groupid,tags=@tags,ticks=@ticks,isdel=@isdel where customid=@customid";
                            helper.Execute(strSql, dicParams);
                            helper.Commit();
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("更新客户类型表失败：" + ex.ToString());
                            // Logging happens before the rollback; a failure to open the
                            // connection or begin the transaction goes to the outer catch instead,
                            // with no rollback.
                            helper.Rollback();
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新客户类型表失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
            return result;
        }
        #endregion

        #region 数据查询

        #region 客户相关

        /// <summary>
        /// 根据客户ID获取客户对象
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CustomItem GetCustomItemByID(string customid)
        {
            CustomItem item = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return item;
            }

            try
            {
                m_rwLock.EnterReadLock();
                // Deleted customers (isdel not 0) are invisible here, so a deleted id gives null
                // just like an unknown one. customid is bound as a parameter rather than spliced
                // into the text.
                string strSql = "select * from CustomItem where customid=@customid and isdel=0";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        Dictionary<string, object> dicParams = new Dictionary<string, object>();
                        dicParams.Add("@customid", customid);
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            DataTable data = helper.Select(strSql, dicParams);
                            if (data != null && data.Rows.Count > 0)
                            {
                                // Only the first row is mapped; if several live rows share the
                                // customid, the others are ignored.
                                item = data.Rows[0].RowToModel<CustomItem>();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            // null covers not found, deleted, no database and a failed read; the caller cannot
            // tell these cases apart from the result.
            return item;
        }

        /// <summary>
        /// 获取客户对象
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CustomItem GetCustomItem(string where, bool ignoredeleted = true)
        {
            CustomItem item = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return item;
            }

            try
            {
                m_rwLock.EnterReadLock();
                string strSql = "select * from CustomItem";
                // where is raw SQL condition text placed after WHERE exactly as given. It is not
                // parameterised, so any values in it must already be written as SQL literals, e.g.
                // "name='x'".
                if (!string.IsNullOrEmpty(where))
                {
                    strSql = strSql + " where " + where;
                }
                if (ignoredeleted)
                {
                    // Appends the delete filter with the right keyword. For example, where
                    // "name='x'" gives "select * from CustomItem where name='x' and isdel=0", and
                    // an empty where gives "select * from CustomItem where isdel=0". With
                    // ignoredeleted false the text is left alone, so deleted rows can be returned.
                    // Because AND binds tighter than OR, callers must parenthesise a condition
                    // that uses OR for the filter to apply to all of it.
                    strSql = strSql + (string.IsNullOrEmpty(where) ? " where" : " and") + " isdel=0";
                }
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            DataTable data = helper.Select(strSql);
                            if (data != null && data.Rows.Count > 0)
                            {
                                // Maps only the first row, in whatever order SQLite returns the
                                // rows, since no ORDER BY is added.
                                item = data.Rows[0].RowToModel<CustomItem>();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// 获取客户的类型列表
        /// </summary>
        public List<CustomTagItem> GetCustomTagList(string customid)
        {
            // null, rather than an empty list, is returned when there is no database or the read
            // fails.
            List<CustomTagItem> lists = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return lists;
            }

            try
            {
                m_rwLock.EnterReadLock();
                string strSql = "select * from CustomTagItem where customid=@customid and isdel=0";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            Dictionary<string, object> dicParams = new Dictionary<string, object>();
                            dicParams.Add("@customid", customid);
                            DataTable data = helper.Select(strSql, dicParams);
                            // data.Select() with no filter returns every row of the table as an
                            // array, which RowsToList maps. If the helper returned no table, this
                            // line throws; the catch logs it and lists stays null.
                            lists = data.Select().RowsToList<CustomTagItem>();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return lists;
        }

        /// <summary>
        /// 获取查询条件下类型客户数
        /// </summary>
        public List<DictionaryItem> GetGroupTagCount(List<DictionaryItem> dic, string sql = "")
        {
            // The list is both input and output. A null or empty list is handed straight back;
            // otherwise each entry's num is overwritten in place and the same list is returned.
            if (dic == null || dic.Count == 0) return dic;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return dic;
            }

            try
            {
                m_rwLock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            foreach (var item in dic)
                            {
                                // kind 1 counts live customers that have a live link row to tag
                                // dictid. kind 2 counts live customers whose groupid is dictid.
                                // Any other kind leaves num as it was.
                                if (item.kind == 1) //1类型2分组
                                {
                                    // count(*) counts joined rows, so a customer with two live
                                    // link rows for the same tag adds 2. The shared sql filter
                                    // must use unprefixed columns that exist only in CustomItem.
                                    // The kind 2 query has no a/b aliases, and customid,
                                    // createtime, ticks and isdel exist in both joined tables, so
                                    // naming them here would be ambiguous. Example: dictid 5 with
                                    // empty sql ends in "where b.tagid=5 and a.isdel=0 and
                                    // b.isdel=0".
                                    item.num = CheckData.Check_Int(helper.ExecuteScalar("select count(*) from CustomItem as a inner join CustomTagItem as b on (a.customid=b.customid) where b.tagid=" + item.dictid + " and a.isdel=0 and b.isdel=0" + (!string.IsNullOrEmpty(sql) ? " and " + sql : "")));
                                }
                                else if (item.kind == 2) //1类型2分组
                                {
                                    // Example: dictid 3 with sql "city='x'" gives "select count(*)
                                    // from CustomItem where isdel=0 and groupid=3 and city='x'".
                                    item.num = CheckData.Check_Int(helper.ExecuteScalar("select count(*) from CustomItem where isdel=0 and groupid=" + item.dictid + (!string.IsNullOrEmpty(sql) ? " and " + sql : "")));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // One catch surrounds the whole loop, so the first failing query stops
                            // it. Entries before that point keep their new counts, and later ones
                            // keep their old num.
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return dic;
        }

        /// <summary>
        /// 根据条件获取客户列表
        /// </summary>
        public List<CustomItem> GetCustomList(int currPage, int pageSize, ref int recordCount, string sql, string order)
        {
            // Starts as an empty list, so a failure returns an empty list rather than null, and
            // recordCount keeps whatever value the caller passed in.
            List<CustomItem> lists = new List<CustomItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return lists;
            }

            try
            {
                m_rwLock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            string strsql = "select * from CustomItem where isdel=0";
                            string strSqlCount = "select count(*) as c from CustomItem where isdel=0";
                            // The same condition is appended to both the page query and the count
                            // query, so recordCount is the total of matching live customers across
                            // all pages, not just this page.
                            if (!string.IsNullOrEmpty(sql))
                            {
                                strsql = strsql + " and " + sql;
                                strSqlCount = strSqlCount + " and " + sql;
                            }
                            if (!string.IsNullOrEmpty(order))
                            {
                                // order is appended with no separator, so it must bring its own
                                // leading space and keyword, e.g. " order by createtime desc". It
                                // is left out of the count query, which does not need it.
                                strsql += order;
                            }
                            // Paging is 1-based. For example, currPage 3 and pageSize 20 produce "
                            // limit 20 offset 40", i.e. rows 41 to 60 of the ordered result, and
                            // currPage 1 gives offset 0.
                            strsql += " limit " + pageSize + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize));
                            DataTable data = helper.Select(strsql);
                            lists = data.TableToList<CustomItem>();
                            // The page query runs before the count query on the shared command, so
                            // a failure in the page query leaves recordCount untouched.
                            cmd.Parameters.Clear();
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(strSqlCount));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return lists;
        }

        /// <summary>
        /// 根据条件视图客户列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<CustomItem> GetCustomListFromView(int currPage, int pageSize, ref int recordCount, string sql, string order)
        {
            List<CustomItem> lists = new List<CustomItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return lists;
            }

            try
            {
                m_rwLock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            // Same paging, condition and count logic as GetCustomList, but run
                            // against the vCustomItem view. Rows must have both isdel and tagisdel
                            // equal to 0, and sql and order may name the view's columns.
                            string strsql = "select * from vCustomItem where isdel=0 and tagisdel=0";
                            string strSqlCount = "select count(*) as c from vCustomItem where isdel=0 and tagisdel=0";
                            if (!string.IsNullOrEmpty(sql))
                            {
                                strsql = strsql + " and " + sql;
                                strSqlCount = strSqlCount + " and " + sql;
                            }
                            if (!string.IsNullOrEmpty(order))
                            {
                                strsql += order;
                            }
                            strsql += " limit " + pageSize + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize));
                            DataTable data = helper.Select(strsql);
                            lists = data.TableToList<CustomItem>();
                            cmd.Parameters.Clear();
                            // recordCount is counted over the same filtered view rows that the
                            // pages are cut from, so it agrees with the paging above.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(strSqlCount));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return lists;
        }

        #endregion

        #region 通用查询

        /// <summary>
        /// 根据条件获取数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable GetData(string sql, string order)
        {
            // null means no database or a failed query; otherwise the raw table is returned
            // without mapping it to a model.
            DataTable data = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地数据库文件未找到！");
                return data;
            }

            try
            {
                m_rwLock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            // Reads the ExprData table, not CustomItem, and applies no isdel
                            // filter. sql goes after WHERE as raw text, and order is appended with
                            // no separator, so it needs its own leading space and keyword.
                            string strsql = "select * from ExprData";
                            if (!string.IsNullOrEmpty(sql))
                            {
                                strsql = strsql + " where " + sql;
                            }
                            if (!string.IsNullOrEmpty(order))
                            {
                                strsql += order;
                            }
                            data = helper.Select(strsql);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取数据失败：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取数据失败：" + ex.ToString());
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return data;
        }

        #endregion

        #endregion
    }
}
