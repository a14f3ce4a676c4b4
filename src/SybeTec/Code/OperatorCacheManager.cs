/*
 * Keeps an in-memory cache of operators, roles, groups and general items in one shared typed
 * DataSet, with every access guarded by a single static reader-writer lock. Each generic method
 * chooses the table from the simple name of the type argument T, so a type whose name matches no
 * case does nothing. Reads filter the table with a DataTable.Select expression and map the rows
 * into models. Writes change rows in place, insert rows, or clear every table, and then call
 * AcceptChanges so that cached rows never stay in a pending state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SybeTec.Code.DS;
using SybeTec.Code.Models;
using SybeTec.Code.Common;
using System.Threading;

namespace SybeTec.Code
{
    public class OperatorCacheManager
    {
        /// <summary>
        /// Shared by all callers. Readers may hold it together, while a writer holds it alone. The
        /// lock is created with the default no-recursion policy, so a thread that already holds it
        /// must not call another method of this class.
        /// </summary>
        static System.Threading.ReaderWriterLockSlim rwlock;
        /// <summary>
        /// The single cache store. All tables live here, and every method reads or changes this one
        /// instance, so callers never get their own copy.
        /// </summary>
        static DS.DSOperatorCache ds;

        /// <summary>
        /// Runs once, before the first use of the class, so both fields are set before any method
        /// takes the lock.
        /// </summary>
        static OperatorCacheManager()
        {
            ds = new DSOperatorCache();
            rwlock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// 清理缓存
        /// </summary>
        public static void Clear()
        {
            try
            {
                rwlock.EnterWriteLock();
                if (ds != null)
                {
                    // Removes the rows of every table in the DataSet. AcceptChanges then commits
                    // the removal, so HasChanges reports false afterwards.
                    ds.Clear();
                    ds.AcceptChanges();
                }
            }
            catch(Exception ex)
            {
                // Errors are only logged. The caller gets no signal that the clear failed.
                LogHelper.Log("OperatorCacheManager.Clear Error："+ex.ToString());
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
        }
        /// <summary>
        /// 更新缓存指定数据
        /// </summary>
        /// <param name="dicData"></param>
        public static bool UpdateCacheModel<T>(Dictionary<string, object> dicData, string where = null) where T : new()
        {
            // The lock is taken before the try, so the finally releases it only after a successful
            // enter. The early return false inside the try still passes through that finally.
            rwlock.EnterWriteLock();
            try
            {
                // Dispatch uses the simple type name, so a class with the same name in another
                // namespace takes the same branch.
                string name = typeof(T).Name;
                switch (name)
                {
                    case "OperatorItem":
                    case "OperatorBaseInfo":
                        DataColumnCollection cols = ds.Operators.Columns;
                        // The where string is a DataTable filter expression, and every matching
                        // row is updated. If no row matches, the method returns false and changes
                        // nothing.
                        DataRow[] result = ds.Operators.Select(where);
                        if (result == null || result.Length == 0) return false;
                        foreach (DataRow dr in result)
                        {
                            // Only keys that equal a column name are written, and keys that match
                            // no column are ignored. For example, with {"name": "A", "foo": 1}
                            // only the name column changes, and every other column keeps its old
                            // value.
                            for (int i = 0; i < cols.Count; i++)
                            {
                                object temp = "";
                                if (dicData.TryGetValue(cols[i].ColumnName, out temp))
                                {
                                    dr[cols[i].ColumnName] = temp;
                                }
                            }
                        }
                        break;
                    case "DummyOperatorItem":
                        // Same per-column copy as the branch above, and it also writes into the
                        // Operators table.
                        DataColumnCollection cols1 = ds.Operators.Columns;
                        DataRow[] result1 = ds.Operators.Select(where);
                        if (result1 == null || result1.Length == 0) return false;
                        foreach (DataRow dr in result1)
                        {
                            for (int i = 0; i < cols1.Count; i++)
                            {
                                object temp = "";
                                if (dicData.TryGetValue(cols1[i].ColumnName, out temp))
                                {
                                    dr[cols1[i].ColumnName] = temp;
                                }
                            }
                        }
                        break;
                    default:
                        // An unrecognised type name touches nothing, yet the method still returns
                        // true.
                        break;
                }
                if (ds.HasChanges()) ds.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新缓存出错"+ex.ToString());
                // Failures, including a value that does not suit the type of a column, are logged
                // and reported as false rather than thrown.
                return false;
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取缓存列表
        /// </summary>
        public static List<T> GetCacheList<T>(string where = null,string orderby="") where T : new()
        {
            // Created before the lock, so an unmatched type, an empty table or a logged error all
            // return an empty list rather than null.
            List<T> list = new List<T>();
            rwlock.EnterReadLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "OperatorItem":
                    case "SimpleOperatorItem":
                    case "DummyOperatorItem":
                        // The three operator model types, and OperatorBaseInfo below, all read
                        // from the same Operators table and differ only in how RowsToList maps the
                        // columns.
                        if (ds.Operators == null || ds.Operators.Rows.Count == 0) return list;
                        // The orderby string is a DataTable sort expression, such as "name DESC".
                        // The default empty string leaves the rows unsorted.
                        list = Code.Common.CheckData.RowsToList<T>(ds.Operators.Select(where, orderby));
                        break;
                    case "RoleItem":
                        if (ds.OperatorRoles == null || ds.OperatorRoles.Rows.Count == 0) return list;
                        list = Code.Common.CheckData.RowsToList<T>(ds.OperatorRoles.Select(where, orderby));
                        break;
                    case "GeneralItem":
                        if (ds.GeneralItems == null || ds.GeneralItems.Rows.Count == 0) return list;
                        list = Code.Common.CheckData.RowsToList<T>(ds.GeneralItems.Select(where, orderby));
                        break;
                    case "OperatorGroupItem":
                        if (ds.OperatorGroups == null || ds.OperatorGroups.Rows.Count == 0) return list;
                        list = Code.Common.CheckData.RowsToList<T>(ds.OperatorGroups.Select(where, orderby));
                        break;
                    case "OperatorBaseInfo":
                        if (ds.Operators == null || ds.Operators.Rows.Count == 0) return list;
                        list = Code.Common.CheckData.RowsToList<T>(ds.Operators.Select(where, orderby));
                        break;
                    default:
                        break;
                }
            }
            catch(Exception ex)
            {
                // Logged and swallowed. The caller still gets whatever list was built, which may
                // be empty.
                LogHelper.Log("获取缓存列表出错" + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 获取员工列表，当前登录的员工排在最前
        /// </summary>
        /// <returns></returns>
        public static List<SimpleOperatorItem> GetOperators()
        {
            // Reads every cached operator without a filter, then moves the current login to the
            // front.
            List<SimpleOperatorItem> list = GetCacheList<SimpleOperatorItem>();
            int index = -1;
            for (int i = 0; i < list.Count; i++)
            {
                // Stops at the first match. If no row has Config.OperatorID, the list comes back
                // in its cached order.
                if (list[i].operatorid == Config.OperatorID)
                {
                    index = i;
                    break;
                }
            }
            if (index > -1)
            {
                // Moves that item to the front and keeps the order of the rest. For example, ids
                // [5, 7, 9] with current id 9 become [9, 5, 7].
                SimpleOperatorItem item = list[index];
                list.RemoveAt(index);
                list.Insert(0, item);
            }
            return list;
        }

        /// <summary>
        /// 获取缓存实体
        /// </summary>
        public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
        {
            // Stays default(T), which is null for reference types, when the table is empty, the
            // type name is not matched, or an error is logged.
            T model = default(T);
            rwlock.EnterReadLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "OperatorItem":
                    case "SimpleOperatorItem":
                    case "DummyOperatorItem":
                        if (ds.Operators == null || ds.Operators.Rows.Count == 0) return model;
                        // RowsToModel receives every row that matches the filter and sort, so the
                        // where string should pick out the intended record.
                        model = Code.Common.CheckData.RowsToModel<T>(ds.Operators.Select(where, orderby));
                        break;
                    case "OperatorBaseInfo":
                        if (ds.Operators == null || ds.Operators.Rows.Count == 0) return model;
                        model = Code.Common.CheckData.RowsToModel<T>(ds.Operators.Select(where, orderby));
                        break;
                    case "RoleItem":
                        if (ds.OperatorRoles == null || ds.OperatorRoles.Rows.Count == 0) return model;
                        model = Code.Common.CheckData.RowsToModel<T>(ds.OperatorRoles.Select(where, orderby));
                        break;
                    case "OperatorGroupItem":
                        if (ds.OperatorGroups == null || ds.OperatorGroups.Rows.Count == 0) return model;
                        model = Code.Common.CheckData.RowsToModel<T>(ds.OperatorGroups.Select(where, orderby));
                        break;
                    case "GeneralItem":
                        if (ds.GeneralItems == null || ds.GeneralItems.Rows.Count == 0) return model;
                        model = Code.Common.CheckData.RowsToModel<T>(ds.GeneralItems.Select(where, orderby));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取缓存列表出错" + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return model;
        }

        /// <summary>
        /// 更新数据到缓存
        /// </summary>
        /// <param name="item"></param>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            // A null item is rejected before the lock is taken.
            if (item == null) return false;
            rwlock.EnterWriteLock();
            try
            {
                string name = typeof(T).Name;
                // Works as an upsert keyed on the primary key of each table: an existing row is
                // changed in place, and otherwise a new row is built from the model and imported.
                // OperatorItem and SimpleOperatorItem have no case here, so adding them changes
                // nothing and still returns true.
                switch (name)
                {
                    case "DummyOperatorItem":
                        DummyOperatorItem dummy = Code.Common.CheckData.ChangeType<DummyOperatorItem>(item);
                        if (dummy != null)
                        {
                            // Looks up by the operatorid key. An existing row is overwritten field
                            // by field rather than replaced.
                            DataRow dr = ds.Operators.FindByoperatorid(dummy.operatorid);
                            if (dr != null)
                            {
                                CheckData.ModifyModel<T>(dr, (T)item);
                            }
                            else
                            {
                                // ImportRow copies the built row into the Operators table, so the
                                // row from ModelToRow is not itself attached to the table.
                                ds.Operators.ImportRow(CheckData.ModelToRow<T>((T)item));
                            }
                        }
                        break;
                    case "RoleItem":
                        RoleItem role = Code.Common.CheckData.ChangeType<RoleItem>(item);
                        if (role != null)
                        {
                            DataRow dr = ds.OperatorRoles.FindByroleid(role.roleid);
                            if (dr != null)
                            {
                                CheckData.ModifyModel<T>(dr, (T)item);
                            }
                            else
                            {
                                ds.OperatorRoles.ImportRow(CheckData.ModelToRow<T>((T)item));
                            }
                        }
                        break;
                    case "OperatorGroupItem":
                        OperatorGroupItem group = Code.Common.CheckData.ChangeType<OperatorGroupItem>(item);
                        if (group != null)
                        {
                            DataRow oldGroup = ds.OperatorGroups.FindBygroupid(group.groupid);
                            if (oldGroup != null)
                            {
                                CheckData.ModifyModel<T>(oldGroup, (T)item);
                            }
                            else
                            {
                                ds.OperatorGroups.ImportRow(CheckData.ModelToRow<T>((T)item));
                            }
                        }
                        break;
                    case "OperatorBaseInfo":
                        OperatorBaseInfo member = Code.Common.CheckData.ChangeType<OperatorBaseInfo>(item);
                        if (member != null)
                        {
                            DataRow dr = ds.Operators.FindByoperatorid(member.operatorid);
                            if (dr != null)
                            {
                                CheckData.ModifyModel<T>(dr, (T)item);
                            }
                            else
                            {
                                ds.Operators.ImportRow(CheckData.ModelToRow<T>((T)item));
                            }
                        }
                        break;
                    case "GeneralItem":
                        GeneralItem general = Code.Common.CheckData.ChangeType<GeneralItem>(item);
                        if (general != null)
                        {
                            DataRow dr = ds.GeneralItems.FindBygeneralid(general.generalid);
                            if (dr != null)
                            {
                                CheckData.ModifyModel<T>(dr, (T)item);
                            }
                            else
                            {
                                ds.GeneralItems.ImportRow(CheckData.ModelToRow<T>((T)item));
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Commits the inserts and edits, so every row is left Unchanged, as in the other
                // write paths.
                if (ds.HasChanges()) ds.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the read and update methods, errors here are rethrown to the caller
                // instead of logged. The finally still releases the write lock.
                throw ex;
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 更新列表数据到缓存
        /// </summary>
        /// <param name="list"></param>
        public static void AddListToCache<T>(List<T> list) where T : new()
        {
            // A null or empty list is a no-op.
            if (list == null || list.Count == 0) return;
            // Each item takes and releases the write lock on its own, so readers can see a list
            // that is only partly applied. An exception from one item stops the loop and leaves
            // the items before it in the cache, and null items are skipped because AddCacheModel
            // returns false for them.
            foreach (T item in list)
            {
                AddCacheModel<T>(item);
            }
        }
    }
}
