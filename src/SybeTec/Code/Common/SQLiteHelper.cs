using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// SQLite命令助手：在调用方打开的连接上执行语句，参数名可带或不带@
    /// </summary>
    public class SQLiteHelper
    {
        readonly SQLiteCommand cmd;

        public SQLiteHelper(SQLiteCommand command)
        {
            cmd = command;
        }

        void Prepare(string sql, Dictionary<string, object> parameters)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            if (parameters == null) return;
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                string name = pair.Key.StartsWith("@") ? pair.Key : "@" + pair.Key;
                cmd.Parameters.AddWithValue(name, pair.Value ?? DBNull.Value);
            }
        }

        public int Execute(string sql, Dictionary<string, object> parameters = null)
        {
            Prepare(sql, parameters);
            return cmd.ExecuteNonQuery();
        }

        public int ExecuteNonQuery(string sql, Dictionary<string, object> parameters = null)
        {
            return Execute(sql, parameters);
        }

        public object ExecuteScalar(string sql, Dictionary<string, object> parameters = null)
        {
            Prepare(sql, parameters);
            return cmd.ExecuteScalar();
        }

        public DataTable Select(string sql, Dictionary<string, object> parameters = null)
        {
            Prepare(sql, parameters);
            DataTable table = new DataTable();
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                table.Load(reader);
            }
            return table;
        }

        /// <summary>
        /// 修改数据库文件的密码
        /// </summary>
        public static void ResetPassword(string dbFile, string newPassword, string oldPassword)
        {
            string connection = "Data Source=" + dbFile + ";" + (string.IsNullOrEmpty(oldPassword) ? "" : "Password=" + oldPassword + ";");
            using (SQLiteConnection conn = new SQLiteConnection(connection))
            {
                conn.Open();
                conn.ChangePassword(newPassword);
            }
        }
    }
}
