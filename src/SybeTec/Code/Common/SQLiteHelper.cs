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
                string name = pair.Key.StartsWith("@") || pair.Key.StartsWith(":") ? pair.Key : "@" + pair.Key;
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

        /// <summary>
        /// 按条件列更新数据
        /// </summary>
        public int Update(string table, Dictionary<string, object> data, string condColumn, object condValue)
        {
            return Update(table, data, new Dictionary<string, object> { { condColumn.TrimStart('@'), condValue } });
        }

        /// <summary>
        /// 按条件（列=值，多列为且）更新数据
        /// </summary>
        public int Update(string table, Dictionary<string, object> data, Dictionary<string, object> cond)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in data) parameters["@" + pair.Key.TrimStart('@')] = pair.Value;
            foreach (KeyValuePair<string, object> pair in cond) parameters["@w_" + pair.Key.TrimStart('@')] = pair.Value;
            string sql = "update " + table + " set " + string.Join(",", data.Keys.Select(k => k.TrimStart('@') + "=@" + k.TrimStart('@')))
                + " where " + string.Join(" and ", cond.Keys.Select(k => k.TrimStart('@') + "=@w_" + k.TrimStart('@')));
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

        /// <summary>
        /// 在命令的连接上开始事务（之后的语句都在事务中，直到Commit或Rollback）
        /// </summary>
        public void BeginTransaction()
        {
            cmd.Transaction = cmd.Connection.BeginTransaction();
        }

        public void Commit()
        {
            cmd.Transaction.Commit();
            cmd.Transaction = null;
        }

        public void Rollback()
        {
            if (cmd.Transaction == null) return;
            cmd.Transaction.Rollback();
            cmd.Transaction = null;
        }

        /// <summary>
        /// 执行语句，返回受影响的行数
        /// </summary>
        public int Read(string sql, Dictionary<string, object> parameters = null)
        {
            return Execute(sql, parameters);
        }
    }
}
