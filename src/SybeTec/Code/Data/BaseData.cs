/*
 * Supplies a local SQLite database file and a connection string for it. GetSqliteFile finds the
 * file in the given folder or the account cache folder, creating the folder when needed. When the
 * file is missing, it copies a template from the application start path. UserHistoryPwd decides
 * whether that copy has its password reset and which password source GetSQLiteConnectionString
 * uses.
 */
using System;
using System.IO;

using System.Data.SQLite;
using SybeTec.Code.Common;

namespace SybeTec.Code.Data
{
    public class BaseData
    {
        public string _ConnectionString = string.Empty;

        /// <summary>
        /// When true, new copies are passed to SQLiteHelper.ResetPassword, and the connection
        /// string takes Config.HistoryPWD instead of the decrypted resource key.
        /// </summary>
        public bool UserHistoryPwd = false;

        public virtual string GetSqliteFile(string template, string filename, string path = null)
        {
            try
            {
                string result;

                string FolderName;
                if (!string.IsNullOrEmpty(path))
                {
                    FolderName = path;
                }
                else
                {
                    FolderName = Config.AccountCacheDir;
                }
                if (!Directory.Exists(FolderName))
                {
                    Directory.CreateDirectory(FolderName);
                }
                // Plain concatenation, so FolderName must end with a directory separator, e.g.
                // "C:\cache\" + "a.db" gives "C:\cache\a.db".
                string NewSqliteFile = FolderName + filename;
                if (File.Exists(NewSqliteFile))
                {
                    // Exact comparison, so any extra flag such as ReadOnly sends the file through
                    // SetAttributes, leaving it Normal.
                    if ((File.GetAttributes(NewSqliteFile) == FileAttributes.Normal))
                    {
                        result = NewSqliteFile;
                    }
                    else
                    {
                        File.SetAttributes(NewSqliteFile, FileAttributes.Normal);
                        result = NewSqliteFile;
                    }
                }
                else
                {
                    string SourceSqliteFile = Config.AppStartPath + template;
                    File.Copy(SourceSqliteFile, NewSqliteFile);
                    if (UserHistoryPwd)
                    {

                        string encrypt_key = Config.EncryptKey;
                        SQLiteHelper.ResetPassword(NewSqliteFile, Config.HistoryPWD, SybeTec.Code.Common.Encryption.Decrypt(global::SybeTec.Resources.Resources.text_sqlite_key, encrypt_key));
                    }
                    result = NewSqliteFile;
                }
                return result;
            }
            catch (Exception ex)
            {

                LogHelper.Log(ex.ToString());
                // Any failure (missing template, IO error, password reset) is logged and returns
                // null, which callers must check for.
                return null;
            }
        }
        public virtual string GetSQLiteConnectionString(string sqlitePath)
        {
            string connstring = string.Format("Data Source={0}{1}", sqlitePath, ";");
            if (UserHistoryPwd)
            {
                connstring = string.Format(connstring, Config.HistoryPWD);
            }
            else
            {
                connstring = string.Format(connstring, SybeTec.Code.Common.Encryption.Decrypt(global::SybeTec.Resources.Resources.text_sqlite_key, Config.EncryptKey));
            }
            return connstring;
        }
    }

}
