using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using SybeTec.Code.Models;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 历史数据：打开当前账号缓存目录下的历史库（不存在时从模板复制）
    /// </summary>
    public partial class HistoryData : BaseData
    {
        public const string FileName = "HistoryData.db";

        private const string KEY_STARTTIME = "starttime";
        private const string KEY_ENDTIME = "endtime";
        private const string KEY_OPERATORID = "operatorid";

        private static ReaderWriterLockSlim _HistoryRew;

        public HistoryData()
        {
            string file = GetSqliteFile(FileName, FileName);
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }

        /// <summary>
        /// 连接串指向的数据库文件是否存在
        /// </summary>
        private static bool DbFileExists(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return false;
            }
            return File.Exists(new SQLiteConnectionStringBuilder(connectionString).DataSource);
        }

        private static void OpenConn(SQLiteConnection conn)
        {
            conn.Open();
        }

        private static void NewCommand(SQLiteCommand comm, SQLiteConnection conn)
        {
            comm.Connection = conn;
        }

        private static void CloseConn(SQLiteConnection conn)
        {
            conn.Close();
        }

        /// <summary>
        /// 新月份的同步标记：从第一个历史文件的开头读起
        /// </summary>
        private static void InitHistorySynMarkItem(HistorySynMarkItem item, DateTime dm)
        {
            item.datamonth = dm;
        }
    }
}
