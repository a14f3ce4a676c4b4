/*
 * Keeps a process-wide settings cache in one typed DataSet, guarded by a single static
 * reader-writer lock. Each generic method picks its table by the type name of T, handling only
 * "DictionaryItem" and "TokenItem"; other names match no case. GetCacheList and AddCacheModel
 * build the cache on first use, while GetCacheModel, RemoveCacheModel and ReloadCahce treat an
 * unbuilt cache as empty. GetSMSAccessToken reads the kind 1 token, fetches a new one from the
 * server when it is near expiry and stores it through AddCacheModel. Exceptions are logged and
 * swallowed, so callers get empty, default or false results.
 */
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.DS;
using SybeTec.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace SybeTec.Code;

public class SettingCacheManager
{
    /// <summary>
    /// One lock for all access: lookups take read mode, GetCacheList takes upgradeable mode so it
    /// can build the cache, and every change to dsCache or its tables takes write mode.
    /// </summary>
    private static ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Stays null until InitCache runs. Clear empties the tables but keeps the instance, so
    /// GetCacheList does not reload dictionary items afterwards; ReloadCahce does.
    /// </summary>
    private static DSSettingCache dsCache;

    public static void Clear()
    {
        try
        {
            cacheLock.EnterWriteLock();
            if (dsCache != null)
            {
                dsCache.Clear();
                // Committing the cleared state leaves HasChanges false for the methods that check
                // it.
                dsCache.AcceptChanges();
            }
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.Clear()出错：" + ex.ToString());
        }
        finally
        {
            cacheLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Takes no lock itself, so callers must already hold the write lock. Only the dictionary table
    /// is filled here; tokens start empty and arrive through AddCacheModel.
    /// </summary>
    private static void InitCache()
    {
        if (dsCache == null)
        {
            // dsCache is assigned before the query runs, so if the load throws, the cache stays
            // non-null and empty and is not filled again on later calls.
            dsCache = new DSSettingCache();
            DictionaryData dictionaryData = new DictionaryData();
            DataTable dictionaryItemTable = dictionaryData.GetDictionaryItemTable();
            if (dictionaryItemTable != null && dictionaryItemTable.Rows.Count > 0)
            {
                dsCache.Dictionary.Merge(dictionaryItemTable);
            }
            dsCache.AcceptChanges();
        }
    }

    public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
    {
        List<T> list = new List<T>();
        // Only one thread at a time can hold upgradeable mode, so concurrent GetCacheList calls
        // run one after another while plain readers continue.
        cacheLock.EnterUpgradeableReadLock();
        try
        {
            if (dsCache == null)
            {
                cacheLock.EnterWriteLock();
                try
                {
                    if (dsCache == null)
                    {
                        InitCache();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SettingCacheManager.GetCacheList()出错：" + ex.ToString());
                }
                finally
                {
                    cacheLock.ExitWriteLock();
                }
                // This is null only when constructing the DataSet itself failed, because a failed
                // query still leaves an empty cache.
                if (dsCache == null)
                {
                    return list;
                }
            }
            string name = typeof(T).Name;
            if (name == "DictionaryItem")
            {
                if (dsCache.Dictionary == null || dsCache.Dictionary.Rows.Count == 0)
                {
                    return list;
                }
                // DataTable.Select applies the where text as a filter expression and orderby as
                // the sort; a null where returns every row.
                list = CheckData.RowsToList<T>(dsCache.Dictionary.Select(where, orderby));
            }
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.GetCacheList()出错：" + ex.ToString());
        }
        finally
        {
            cacheLock.ExitUpgradeableReadLock();
        }
        return list;
    }

    /// <summary>
    /// Replaces all dictionary rows with a fresh load. It does nothing when the cache has never
    /// been built, and it leaves tokens as they are.
    /// </summary>
    public static void ReloadCahce<T>()
    {
        try
        {
            cacheLock.EnterWriteLock();
            if (dsCache == null)
            {
                return;
            }
            string name = typeof(T).Name;
            if (name == "DictionaryItem")
            {
                if (dsCache.Dictionary.Count > 0)
                {
                    dsCache.Dictionary.Clear();
                }
                DataTable dictionaryItemTable = new DictionaryData().GetDictionaryItemTable();
                if (dictionaryItemTable != null && dictionaryItemTable.Rows.Count > 0)
                {
                    dsCache.Dictionary.Merge(dictionaryItemTable);
                }
            }
            if (dsCache.HasChanges())
            {
                dsCache.AcceptChanges();
            }
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.GetCacheList()出错：" + ex.ToString());
        }
        finally
        {
            cacheLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Only the read lock is taken, so this never builds the cache. It returns default(T) when the
    /// cache is unbuilt, the table is empty or T is unhandled.
    /// </summary>
    public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
    {
        T val = default(T);
        cacheLock.EnterReadLock();
        try
        {
            if (dsCache == null)
            {
                return val;
            }
            switch (typeof(T).Name)
            {
            case "DictionaryItem":
                if (dsCache.Dictionary == null || dsCache.Dictionary.Rows.Count == 0)
                {
                    return val;
                }
                val = CheckData.RowsToModel<T>(dsCache.Dictionary.Select(where, orderby));
                break;
            case "TokenItem":
                if (dsCache.Tokens == null || dsCache.Tokens.Rows.Count == 0)
                {
                    return val;
                }
                val = CheckData.RowsToModel<T>(dsCache.Tokens.Select(where, orderby));
                break;
            }
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.GetCacheModel()出错：" + ex.ToString());
        }
        finally
        {
            cacheLock.ExitReadLock();
        }
        return val;
    }

    /// <summary>
    /// Upserts the item: an existing row with the same key is updated in place, and otherwise a new
    /// row is added. Dictionary items are keyed by dictid and tokens by kind.
    /// </summary>
    public static bool AddCacheModel<T>(T item) where T : new()
    {
        if (item == null)
        {
            return false;
        }
        cacheLock.EnterWriteLock();
        try
        {
            if (dsCache == null)
            {
                InitCache();
            }
            switch (typeof(T).Name)
            {
            case "DictionaryItem":
            {
                DictionaryItem dictionaryItem = CheckData.ChangeType<DictionaryItem>(item);
                if (dictionaryItem != null)
                {
                    DataRow dataRow = dsCache.Dictionary.FindBydictid(dictionaryItem.dictid);
                    if (dataRow != null)
                    {
                        CheckData.ModifyModel<T>(dataRow, item, "");
                    }
                    else
                    {
                        // ImportRow copies the built row into the cached table.
                        dsCache.Dictionary.ImportRow(CheckData.ModelToRow<T>(item));
                    }
                }
                break;
            }
            case "TokenItem":
            {
                TokenItem tokenItem = CheckData.ChangeType<TokenItem>(item);
                if (tokenItem != null)
                {
                    DataRow tokenRow = dsCache.Tokens.FindBykind(tokenItem.kind);
                    if (tokenRow != null)
                    {
                        CheckData.ModifyModel<T>(tokenRow, item, "");
                    }
                    else
                    {
                        dsCache.Tokens.ImportRow(CheckData.ModelToRow<T>(item));
                    }
                }
                break;
            }
            }
            // Committing marks every row Unchanged, so later HasChanges checks see only new edits.
            if (dsCache.HasChanges())
            {
                dsCache.AcceptChanges();
            }
            return true;
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.AddCacheModel()出错：" + ex.ToString());
            return false;
        }
        finally
        {
            cacheLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Only tokens can be removed. It returns false when the cache is unbuilt or no token row
    /// matches the filter.
    /// </summary>
    public static bool RemoveCacheModel<T>(string where = null) where T : new()
    {
        cacheLock.EnterWriteLock();
        try
        {
            if (dsCache == null)
            {
                return false;
            }
            DataRow[] array;
            switch (typeof(T).Name)
            {
            case "TokenItem":
                array = dsCache.Tokens.Select(where);
                if (array == null || array.Length == 0)
                {
                    return false;
                }
                for (int i = 0; i < array.Length; i++)
                {
                    // Delete only marks each row; the AcceptChanges below then drops the marked
                    // rows from the table.
                    array[i].Delete();
                }
                break;
            }
            if (dsCache.HasChanges())
            {
                dsCache.AcceptChanges();
            }
            return true;
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.RemoveCacheModel()出错：" + ex.ToString());
            return false;
        }
        finally
        {
            cacheLock.ExitWriteLock();
        }
    }

    public static TokenItem GetSMSAccessToken(bool refresh = true)
    {
        TokenItem tokenItem = null;
        try
        {
            tokenItem = GetCacheModel<TokenItem>("kind=1");
            // A refresh happens only when refresh is true and the token is missing or within 20
            // minutes of expiry. For example, with expires_in 7200000 ms and createtime 10:00, the
            // token is refetched from 11:40 on. With refresh false, the cached token is returned
            // unchecked.
            bool flag = (tokenItem == null || tokenItem.createtime.AddMilliseconds(tokenItem.expires_in).AddMinutes(-20.0) < DateTime.Now) & refresh;
            if (flag)
            {
                // Ticks gives each request URL a distinct value.
                string text = Config.ServerURL + "authapi/getAccessToken?access_id=" + Config.AccountID + "&_ukey=" + DateTime.Now.Ticks;
                string text2 = RequestCommon.HttpGetData(text, "{}", null);
                // Only a response other than the literal "{}" is parsed.
                if (string.Compare("{}", text2) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(text2) as JObject;
                    // A code that converts to false is taken as success, and its data becomes the
                    // new token. Any other code is logged and the cached token is kept.
                    if (!CheckData.Check_Bool(jObject["code"]))
                    {
                        tokenItem = JsonConvert.DeserializeObject<TokenItem>(jObject["data"].ToString());
                        tokenItem.kind = 1;
                        // GetCacheModel has already released its read lock, which matters because
                        // AddCacheModel needs the write lock and ReaderWriterLockSlim rejects
                        // recursion by default.
                        AddCacheModel(tokenItem);
                    }
                    else
                    {
                        LogHelper.Log("通讯服务器error:" + CheckData.Check_String(jObject["code"]));
                    }
                }
                // The token is dropped only if its full lifetime has passed. A token inside the 20
                // minute margin is still returned when the fetch failed.
                if (tokenItem != null && tokenItem.createtime.AddMilliseconds(tokenItem.expires_in) < DateTime.Now)
                {
                    tokenItem = null;
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Log("SettingCacheManager.GetSMSAccessToken()异常：" + ex.ToString());
        }
        return tokenItem;
    }

    /// <summary>
    /// Deleting the cached token makes the next refreshing GetSMSAccessToken call fetch a new one.
    /// </summary>
    public static bool ResetSMSAccessToken()
    {
        return RemoveCacheModel<TokenItem>("kind=1");
    }
}
