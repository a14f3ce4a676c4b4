/*
 * Keeps an in-memory cache in one static typed DataSet with the tables ChatSession, ChatMessage,
 * ChatTrack, TransferSession and CloudTask, and lets callers read, insert, update and delete rows
 * through generic methods keyed by a model type. Each method picks its table by comparing
 * typeof(T).Name with fixed strings, so a type name that matches no case leaves the cache
 * untouched and yields the method's default result. Rows and model objects are converted through
 * CheckData, and the where and orderby strings are DataTable expressions passed straight through
 * from the caller. Every method holds the shared ReaderWriterLockSlim, using the read lock for
 * queries and the write lock for changes, and logs any exception instead of throwing it.
 */
using SybeTec.Code.Common;
using SybeTec.Code.DS;
using SybeTec.Code.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace SybeTec.Code
{
    public class SessionCacheManager
    {
        /// <summary>
        /// Guards every access to ds; it is created with the default no-recursion policy, so a
        /// method of this class that holds it must not call another method of this class.
        /// </summary>
        static ReaderWriterLockSlim alock;
        /// <summary>
        /// The single cache shared by all callers in the process; it is built once in the static
        /// constructor and is never replaced.
        /// </summary>
        static DSSessionCache ds;
        /// <summary>
        /// Runs once, before the first use of the class, so the lock and the DataSet exist before
        /// any method can touch them.
        /// </summary>
        static SessionCacheManager()
        {
            alock = new ReaderWriterLockSlim();
            ds = new DSSessionCache();
        }

        /// <summary>
        /// Empties every table in the cache under the write lock, then calls AcceptChanges so no
        /// deleted rows are left pending.
        /// </summary>
        public static void Clear()
        {
            try
            {
                alock.EnterWriteLock();
                if (ds != null)
                {
                    ds.Clear();
                    ds.AcceptChanges();
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:Clear} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns one model built from the rows that match where, sorted by orderby, or default(T)
        /// when the table is empty, the type name matches no case, or an exception is logged.
        /// </summary>
        public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
        {
            T t = default(T);
            // The return statements inside the try still run the finally block, so the read lock
            // is released on every path.
            alock.EnterReadLock();
            try
            {
                // Only the simple type name is compared, so two model types with the same name in
                // different namespaces go to the same table.
                string name = typeof(T).Name;
                switch (name)
                {
                    case "DummySessionItem":
                        {
                            // Rows.Count also counts rows marked Deleted that no AcceptChanges has
                            // removed yet, so this early exit only catches a table with no rows at
                            // all.
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return t;
                            // A null where and an empty orderby make Select return every current
                            // row in the table's default order; rows marked Deleted are left out.
                            t = CheckData.RowsToModel<T>(ds.ChatSession.Select(where, orderby));
                            break;
                        }
                    case "SessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return t;
                            t = CheckData.RowsToModel<T>(ds.ChatSession.Select(where, orderby));
                            break;
                        }
                    case "MessageItem":
                        {
                            if (ds.ChatMessage == null || ds.ChatMessage.Rows.Count == 0)
                                return t;
                            t = CheckData.RowsToModel<T>(ds.ChatMessage.Select(where, orderby));
                            break;
                        }
                    case "TransferItem":
                        {
                            if (ds.ChatTrack == null || ds.ChatTrack.Rows.Count == 0)
                                return t;
                            t = CheckData.RowsToModel<T>(ds.ChatTrack.Select(where, orderby));
                            break;
                        }
                    case "DummyCloudTaskItem":
                        {
                            if (ds.CloudTask == null || ds.CloudTask.Rows.Count == 0)
                                return t;
                            t = CheckData.RowsToModel<T>(ds.CloudTask.Select(where, orderby));
                            break;
                        }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:GetCacheModel} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitReadLock();
            }
            return t;
        }

        /// <summary>
        /// Inserts the item as a new row, or overwrites the existing row with the same key, in the
        /// table chosen by T; returns false for a null item or when an exception is logged, and
        /// true otherwise, including for type names with no case.
        /// </summary>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            // Checked before the lock is taken, so a null item never enters the write lock.
            if (item == null)
                return false;
            alock.EnterWriteLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "DummySessionItem":
                        // The conversion result is checked for null, and a null result skips the
                        // write while the method still returns true.
                        DummySessionItem dititem = CheckData.ChangeType<DummySessionItem>(item);
                        if (dititem != null)
                        {
                            // FindBysessionid looks up the row whose key equals the session id, so
                            // an existing session is updated in place instead of imported a second
                            // time with the same key.
                            DataRow row = ds.ChatSession.FindBysessionid(dititem.sessionid);
                            if (row != null)
                            {
                                // The existing row keeps its place in the table and receives the
                                // item's values through ModifyModel.
                                CheckData.ModifyModel<T>(row, item);
                            }
                            else
                            {
                                ds.ChatSession.ImportRow(CheckData.ModelToRow<T>(item));
                            }
                        }
                        break;
                    // A message sent by this operator with a client message id replaces any
                    // earlier copy with the same id, so sending the same message again leaves one
                    // row instead of two.
                    case "MessageItem":
                        MessageItem ditItem = CheckData.ChangeType<MessageItem>(item);
                        // Unlike the other cases, the converted message is used without a null
                        // check, so a failed conversion throws here and the method logs and
                        // returns false.
                        if (!string.IsNullOrEmpty(ditItem.clientmsgid) && string.Compare(ditItem.sender, Config.OperatorID.ToString()) == 0)
                        {
                            // Rows are deleted before the import, and the AcceptChanges at the end
                            // removes them, so the new row is the only one left for that client
                            // message id and sender.
                            DataRow[] rows = ds.ChatMessage.Select("clientmsgid ='" + ditItem.clientmsgid + "' AND sender = '" + Config.OperatorID + "'");
                            foreach (DataRow row in rows)
                            {
                                row.Delete();
                            }
                        }
                        // Every message is imported, whether or not older copies were removed
                        // above.
                        ds.ChatMessage.ImportRow(CheckData.ModelToRow<MessageItem>(ditItem));
                        break;
                    case "TransferItem":
                        // Track rows are always appended with no key lookup, so adding the same
                        // item twice stores two rows.
                        ds.ChatTrack.ImportRow(CheckData.ModelToRow<T>(item));
                        break;
                    // This case converts the item to TransferItem to read its sessionid, but it
                    // writes the row to the TransferSession table rather than ChatTrack.
                    case "TransferSessionItem":
                        TransferItem ditransferitem = CheckData.ChangeType<TransferItem>(item);
                        if (ditransferitem != null)
                        {
                            DataRow row = ds.TransferSession.FindBysessionid(ditransferitem.sessionid);
                            if (row != null)
                            {
                                CheckData.ModifyModel<T>(row, item);
                            }
                            else
                            {
                                ds.TransferSession.ImportRow(CheckData.ModelToRow<T>(item));
                            }
                        }
                        break;
                    case "DummyCloudTaskItem":
                        DummyCloudTaskItem cloudItem = CheckData.ChangeType<DummyCloudTaskItem>(item);
                        if (cloudItem != null)
                        {
                            // Cloud tasks are matched by id rather than sessionid, with the same
                            // update-or-import rule as sessions.
                            DataRow row = ds.CloudTask.FindByid(cloudItem.id);
                            if (row != null)
                            {
                                CheckData.ModifyModel<T>(row, item);
                            }
                            else
                            {
                                ds.CloudTask.ImportRow(CheckData.ModelToRow<T>(item));
                            }
                        }
                        break;
                }
                // Commits the rows added, changed or deleted by the chosen case, so every row is
                // Unchanged when the write lock is released and a later Delete marks the row
                // instead of detaching it.
                if (ds.HasChanges())
                    ds.AcceptChanges();
                return true;
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:AddCacheModel} Error:" + exp.ToString());
                return false;
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Same upsert as the session case of AddCacheModel, but reports through isnew whether a
        /// new row was imported; isnew is only ever set to true here, so the caller must set it to
        /// false before the call.
        /// </summary>
        public static bool AddSessionCacheModel<T>(T item,ref bool isnew) where T : new()
        {
            if (item == null)
                return false;
            alock.EnterWriteLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "DummySessionItem":
                        DummySessionItem dititem = CheckData.ChangeType<DummySessionItem>(item);
                        if (dititem != null)
                        {
                            DataRow row = ds.ChatSession.FindBysessionid(dititem.sessionid);
                            if (row != null)
                            {
                                CheckData.ModifyModel<T>(row, item);
                            }
                            else
                            {
                                // Set before ImportRow, so if the import throws, isnew is already
                                // true while the method returns false.
                                isnew = true;
                                ds.ChatSession.ImportRow(CheckData.ModelToRow<T>(item));
                            }
                        }
                        break;
                    
                }
                if (ds.HasChanges())
                    ds.AcceptChanges();
                return true;
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:AddSessionCacheModel} Error:" + exp.ToString());
                return false;
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Upserts a DummySessionItem row by sessionid; every other type name changes nothing but
        /// still returns true.
        /// </summary>
        public static bool AddSessionCacheModel<T>(T item) where T : new()
        {
            if (item == null)
                return false;
            alock.EnterWriteLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "DummySessionItem":
                        DummySessionItem dititem = CheckData.ChangeType<DummySessionItem>(item);
                        if (dititem != null)
                        {
                            DataRow row = ds.ChatSession.FindBysessionid(dititem.sessionid);
                            if (row != null)
                            {
                                CheckData.ModifyModel<T>(row, item);
                            }
                            else
                            {
                                ds.ChatSession.ImportRow(CheckData.ModelToRow<T>(item));
                            }
                        }
                        break;

                }
                if (ds.HasChanges())
                    ds.AcceptChanges();
                return true;
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:AddSessionCacheModel} Error:" + exp.ToString());
                return false;
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the largest ticks value among the rows that match where, or 0 when the table is
        /// empty, the type has no case, or an exception is logged.
        /// </summary>
        public static long GetMaxTicks<T>(string where = null) where T : new()
        {
            long t = 0;
            alock.EnterReadLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "DummySessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return t;
                            // Compute evaluates the aggregate over the rows the filter selects,
                            // and a null filter means all rows; when no row matches, Compute
                            // returns DBNull, which is passed on to Check_Long.
                            t = CheckData.Check_Long(ds.ChatSession.Compute("MAX(ticks)", where));
                            break;
                        }
                    case "SessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return t;
                            t = CheckData.Check_Long(ds.ChatSession.Compute("MAX(ticks)", where));
                            break;
                        }
                    case "MessageItem":
                        {
                            if (ds.ChatMessage == null || ds.ChatMessage.Rows.Count == 0)
                                return t;
                            t = CheckData.Check_Long(ds.ChatMessage.Compute("MAX(ticks)", where));
                            break;
                        }
                    case "TransferItem":
                        {
                            if (ds.ChatTrack == null || ds.ChatTrack.Rows.Count == 0)
                                return t;
                            t = CheckData.Check_Long(ds.ChatTrack.Compute("MAX(ticks)", where));
                            break;
                        }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:GetMaxTicks} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitReadLock();
            }
            return t;
        }

        /// <summary>
        /// Writes the values in dicData into every row that matches where, matching dictionary keys
        /// to column names; for example, with {"ticks": 5, "foo": 1}, only the ticks column
        /// changes, because no column is named foo.
        /// </summary>
        public static bool UpdateCacheModel<T>(Dictionary<string, object> dicData, string where = null) where T : new()
        {
            // Returns false when no row matches or when an exception is logged, such as a null
            // dicData or a value that the column cannot hold; returns true when rows were changed
            // or the type name has no case.
            alock.EnterWriteLock();
            try
            {
                string tname = typeof(T).Name;
                switch (tname)
                {
                    case "SessionItem":
                        var columns = ds.ChatSession.Columns;
                        // A null where selects every row, so a call without a filter overwrites
                        // the named columns in the whole table.
                        var rows = ds.ChatSession.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        foreach (var row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object p = "";
                                // The initial empty string is always replaced by TryGetValue, so
                                // only keys that are present are written, and their values are
                                // written as they are, including null.
                                if (dicData.TryGetValue(columns[i].ColumnName, out p))
                                {
                                    row[columns[i].ColumnName] = p;
                                }
                            }
                        }
                        break;
                    case "DummySessionItem":
                        columns = ds.ChatSession.Columns;
                        rows = ds.ChatSession.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        foreach (var row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object p = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out p))
                                {
                                    row[columns[i].ColumnName] = p;
                                }
                            }
                        }
                        break;
                    case "MessageItem":
                        columns = ds.ChatMessage.Columns;
                        rows = ds.ChatMessage.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        foreach (var row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object p = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out p))
                                {
                                    row[columns[i].ColumnName] = p;
                                }
                            }
                        }
                        break;
                    case "DummyCloudTaskItem":
                        columns = ds.CloudTask.Columns;
                        rows = ds.CloudTask.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        foreach (var row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object p = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out p))
                                {
                                    row[columns[i].ColumnName] = p;
                                }
                            }
                        }
                        break;
                }
                if (ds.HasChanges())
                    ds.AcceptChanges();
                return true;
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:UpdateCacheModel} Error:" + exp.ToString());
                return false;
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the matching rows as a list of T, ordered by orderby; the result is never null,
        /// and an empty table, an unknown type name or a logged exception all give an empty list.
        /// </summary>
        public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
        {
            List<T> list = new List<T>();
            alock.EnterReadLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "DummySessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatSession.Select(where, orderby));
                            break;
                        }
                    case "SessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatSession.Select(where, orderby));
                            break;
                        }
                    case "MessageItem":
                        {
                            if (ds.ChatMessage == null || ds.ChatMessage.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatMessage.Select(where, orderby));
                            break;
                        }
                    case "TransferItem":
                        {
                            if (ds.ChatTrack == null || ds.ChatTrack.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatTrack.Select(where, orderby));
                            break;
                        }
                    // Transfer sessions are the one table that can be listed here but not read
                    // through GetCacheModel or GetMaxTicks.
                    case "TransferSessionItem":
                        {
                            if (ds.TransferSession == null || ds.TransferSession.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.TransferSession.Select(where, orderby));
                            break;
                        }
                    // The Receive model types read the same tables as the plain session, message
                    // and track types, so one row can be read into either model shape.
                    case "ReceiveSessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatSession.Select(where, orderby));
                            break;
                        }
                    case "ReceiveMessageItem":
                        {
                            if (ds.ChatMessage == null || ds.ChatMessage.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatMessage.Select(where, orderby));
                            break;
                        }
                    case "ReceiveFileItem":
                        {
                            if (ds.ChatTrack == null || ds.ChatTrack.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.ChatTrack.Select(where, orderby));
                            break;
                        }
                    case "DummyCloudTaskItem":
                        {
                            if (ds.CloudTask == null || ds.CloudTask.Rows.Count == 0)
                                return list;
                            list = CheckData.RowsToList<T>(ds.CloudTask.Select(where, orderby));
                            break;
                        }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:GetCacheList} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitReadLock();
            }
            return list;
        }


        /// <summary>
        /// Lists the messages that match where and, when at least one is found, sets maxticks to
        /// the ticks of the last one; with the default ascending order that is the largest ticks
        /// value among them.
        /// </summary>
        public static List<MessageItem> GetDisplayMessages(string where,ref long maxticks, string orderby = "ticks ASC")
        {
            List<MessageItem> list = new List<MessageItem>();
            alock.EnterReadLock();
            try
            {

                if (ds.ChatMessage == null || ds.ChatMessage.Rows.Count == 0)
                {
                    return list;
                }
                list = CheckData.RowsToList<MessageItem>(ds.ChatMessage.Select(where, orderby));
                if (list.Count > 0)
                {
                    // maxticks is left as the caller passed it when no message matches, so a
                    // caller can pass the last value it saw and get it back unchanged.
                    maxticks = list[list.Count - 1].ticks;
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:GetDisplayMessages} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// Deletes every row that matches where in the table chosen by T and returns true; it
        /// returns false when nothing matches or an exception is logged, and a null where deletes
        /// the whole table.
        /// </summary>
        public static bool RemoveCacheModel<T>(string where = null) where T : new()
        {
            alock.EnterWriteLock();
            try
            {
                string tname = typeof(T).Name;
                switch (tname)
                {
                    case "DummySessionItem":
                        var columns = ds.ChatSession.Columns;
                        // The rows are taken from Select before any of them is deleted, so
                        // deleting them one by one does not change the array being looped over.
                        var rows = ds.ChatSession.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        for (int i = 0; i < rows.Length; i++)
                            rows[i].Delete();
                        break;
                    case "MessageItem":
                        columns = ds.ChatMessage.Columns;
                        rows = ds.ChatMessage.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        for (int i = 0; i <rows.Length; i++)
                            rows[i].Delete();
                        break;
                    case "TransferItem":
                        columns = ds.ChatTrack.Columns;
                        rows = ds.ChatTrack.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        for (int i = 0; i < rows.Length; i++)
                            rows[i].Delete();
                        break;
                    case "TransferSessionItem":
                        columns = ds.TransferSession.Columns;
                        rows = ds.TransferSession.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        for (int i = 0; i < rows.Length; i++)
                            rows[i].Delete();
                        break;
                    case "DummyCloudTaskItem":
                        columns = ds.CloudTask.Columns;
                        rows = ds.CloudTask.Select(where);
                        if (rows == null || rows.Length == 0)
                            return false;
                        for (int i = 0; i < rows.Length; i++)
                            rows[i].Delete();
                        break;
                }
                // Removes the deleted rows from the table for good, so they no longer count in
                // Rows.Count.
                if (ds.HasChanges())
                    ds.AcceptChanges();
                return true;
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:RemoveCacheModel} Error:" + exp.ToString());
                return false;
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Despite its name, this returns the sum of the transcount column over the matching rows,
        /// not a number of rows; for example, rows with transcount 2 and 3 give 5.
        /// </summary>
        public static int GetCacheCount<T>(string where = null) where T : new()
        {
            int t = 0;
            alock.EnterReadLock();
            try
            {
                string name = typeof(T).Name;
                switch (name)
                {
                    case "TransferSessionItem":
                        {
                            if (ds.TransferSession == null || ds.TransferSession.Rows.Count == 0)
                                return t;
                            // Only TransferSession and ChatSession are handled, and any other type
                            // name returns 0.
                            t = CheckData.Check_Int(ds.TransferSession.Compute("SUM(transcount)", where));
                            break;
                        }
                    case "SessionItem":
                        {
                            if (ds.ChatSession == null || ds.ChatSession.Rows.Count == 0)
                                return t;
                            t = CheckData.Check_Int(ds.ChatSession.Compute("SUM(transcount)", where));
                            break;
                        }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:GetCacheCount} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitReadLock();
            }
            return t;
        }

        /// <summary>
        /// Deletes every chat session row whose datatime is at or before timeout, along with all
        /// rows that share its sid, and returns the distinct sids it removed in the order they were
        /// found.
        /// </summary>
        public static List<string> ClearTimeoutSessions(DateTime timeout)
        {
            List<string> sids = new List<string>();
            alock.EnterWriteLock();
            try
            {

                // The cutoff is inserted into the filter as timeout.ToString(), so the comparison
                // follows the current culture's date format.
                DataRow[] rows = ds.ChatSession.Select("datatime<='" + timeout.ToString() + "'", "chatdirection ASC");
                if (rows.Length == 0)
                    return sids;
                string sid = string.Empty;
                for (int i = 0; i < rows.Length; i++)
                {
                    // Deleting every row with the same sid below also marks later rows in this
                    // array as Deleted, and reading a column of a Deleted row throws, so those
                    // rows are skipped.
                    if (rows[i].RowState == DataRowState.Deleted || rows[i].RowState == DataRowState.Detached)
                        continue;
                    sid = CheckData.Check_String(rows[i]["sid"]);
                    if (!sids.Contains(sid))
                    {
                        sids.Add(sid);
                    }
                    // No AcceptChanges follows, so these rows stay in the table marked Deleted
                    // until the next method that commits changes; Select leaves them out in the
                    // meantime.
                    rows[i].Delete();
                    DataRow[] sessions = ds.ChatSession.Select("sid ='" + sid + "'");
                    for (int j = 0; j < sessions.Length; j++)
                    {
                        sessions[j].Delete();
                    }

                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:ClearTimeoutSessions} Error:" + exp.ToString());
            }
            finally
            {
                alock.ExitWriteLock();
            }
            return sids;
        }

        /// <summary>
        /// For each id, deletes the session's rows from ChatSession, ChatMessage, ChatTrack and
        /// TransferSession, and returns the session ids that had a ChatSession row; returns null
        /// when an exception is logged, which is different from an empty array when nothing
        /// matched.
        /// </summary>
        public static string[] ClearTimeOutSessions(string[] sids)
        {
            alock.EnterWriteLock();
            try
            {
                List<string> list = new List<string>();
                foreach (var sid in sids)
                {
                    // Each string is turned into a number with Check_Long before it is put into
                    // the filter, so the filter compares numbers as sessionid =42 rather than
                    // quoted text.
                    long id = CheckData.Check_Long(sid);
                    DataRow[] rows = (DataRow[])(ds.ChatSession.Select("sessionid =" + id));
                    // An id with no ChatSession row is skipped entirely, so its messages, tracks
                    // and transfer rows are left in place.
                    if (rows == null || rows.Length == 0)
                        continue;
                    string sid1 = string.Empty;
                    for (int i = 0; i < rows.Length; i++)
                    {
                        // The returned value is read back from the row, so it is the column's text
                        // form of the id and not the string that was passed in.
                        sid1 =rows[i]["sessionid"].ToString();
                        if(!list.Contains(sid1))
                         list.Add(sid1);
                        rows[i].Delete();

                    }
                    // Related rows in the other tables are deleted by the same numeric session id
                    // once the session itself has been found.
                    DataRow[] messagerows = (DataRow[])(ds.ChatMessage.Select("sessionid =" + id));
                    for (int i = 0; i < messagerows.Length; i++)
                    {
                        messagerows[i].Delete();
                    }
                    DataRow[] trackrows = (DataRow[])(ds.ChatTrack.Select("sessionid =" + id));
                    for (int i = 0; i < trackrows.Length; i++)
                    {
                        trackrows[i].Delete();
                    }
                    DataRow[] transferrows = (DataRow[])(ds.TransferSession.Select("sessionid =" + id));
                    for (int i = 0; i < transferrows.Length; i++)
                    {
                        transferrows[i].Delete();
                    }
                }
                // As in ClearTimeoutSessions, no AcceptChanges is called, so the deletions remain
                // pending in the DataSet after the lock is released.
                return list.ToArray();

            }
            catch (Exception exp)
            {
                LogHelper.Log("{SessionCacheManager:ClearTimeOutSessions} Error:" + exp.ToString());
                // Any exception, including a null sids array, ends up here, and rows already
                // deleted before the failure stay marked Deleted.
                return null;
            }
            finally
            {
                alock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 按会话编号查询的条件前缀
        /// </summary>
        public static string sessionItemPrefix = "sessionid=";
    }
}
