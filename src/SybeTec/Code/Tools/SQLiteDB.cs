using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using SybeTec.Code.Common;

namespace SybeTec.Code.Tools
{
    /// <summary>
    /// 本地实体库：按实体类名建表（列为实体的公共字段和属性），每个类型只建一次
    /// </summary>
    public static class SQLiteDB
    {
        static readonly HashSet<Type> created = new HashSet<Type>();

        public static string DataFile
        {
            get { return Config.CacheDir + "SQLiteDB.db"; }
        }

        public static void CreateTable<T>()
        {
            lock (created)
            {
                if (!created.Add(typeof(T))) return;
                try
                {
                    Directory.CreateDirectory(Config.CacheDir);
                    IEnumerable<string> columns = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name)
                        .Concat(typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => p.Name));
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + DataFile + ";"))
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "create table if not exists " + typeof(T).Name + "(" + string.Join(",", columns) + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    created.Remove(typeof(T));
                    LogHelper.Log("--建表异常:" + ex.ToString());
                }
            }
        }
    }
}
