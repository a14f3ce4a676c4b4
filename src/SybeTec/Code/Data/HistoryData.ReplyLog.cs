using System;
using System.Text;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;

namespace SybeTec.Code.Data
{
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// 从字节流数组保存历史聊天数据
        /// </summary>
        ///<returns>成功返回 true，失败返回 false</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveReplyLogData(Stream ms, HistorySynMarkItem mark)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                try
                {
                    _HistoryRew.EnterWriteLock();
                    using (SQLiteConnection cn = new SQLiteConnection(_ConnectionString))
                    {
                        cn.Open();
                        using (SQLiteTransaction sts = (SQLiteTransaction)cn.BeginTransaction())
                        {
                            using (SQLiteCommand cd0 = new SQLiteCommand(cn))
                            {
                                cd0.CommandText = @"select ifnull((select SQLITE_SEQUENCE.seq from SQLITE_SEQUENCE WHERE name ='聊天记录'),0)+1";
                                SQLiteParameter p0 = new SQLiteParameter("@MsgLocalID", System.Data.DbType.Int64);
                                cd0.Parameters.Add(p0);
                                using (SQLiteCommand cd = new SQLiteCommand(cn))
                                {
                                    SQLiteParameter p1 = new SQLiteParameter("@ID", System.Data.DbType.Int64);
                                    cd.Parameters.Add(p1);
                                    SQLiteParameter p2 = new SQLiteParameter("@InputMessage", DbType.String);
                                    cd.Parameters.Add(p2);
                                    SQLiteParameter p5 = new SQLiteParameter("@Device", System.Data.DbType.String);
                                    cd.Parameters.Add(p5);
                                    SQLiteParameter p6 = new SQLiteParameter("@Handle", System.Data.DbType.String);
                                    cd.Parameters.Add(p6);
                                    SQLiteParameter p7 = new SQLiteParameter("@Content", System.Data.DbType.Int32);
                                    cd.Parameters.Add(p7);
                                    SQLiteParameter p8 = new SQLiteParameter("@ContactId", System.Data.DbType.Int32);
                                    cd.Parameters.Add(p8);
                                    SQLiteParameter p9 = new SQLiteParameter("@IsSend", System.Data.DbType.DateTime);
                                    cd.Parameters.Add(p9);
                                    SQLiteParameter p10 = new SQLiteParameter("@MsgLocalID", System.Data.DbType.Int64);
                                    cd.Parameters.Add(p10);
                                    SQLiteParameter p11 = new SQLiteParameter("@UIN", System.Data.DbType.String);
                                    cd.Parameters.Add(p11);
                                    SQLiteParameter p12 = new SQLiteParameter("@FriendID", System.Data.DbType.String);
                                    cd.Parameters.Add(p12);
                                    SQLiteParameter p13 = new SQLiteParameter("@NickName", System.Data.DbType.String);
                                    cd.Parameters.Add(p13);
                                    SQLiteParameter p14 = new SQLiteParameter("@DisplayName", System.Data.DbType.String);
                                    cd.Parameters.Add(p14);
                                    SQLiteParameter p15 = new SQLiteParameter("@sbType", System.Data.DbType.Int32);
                                    cd.Parameters.Add(p15);
                                    cd.CommandText = @"INSERT INTO ""聊天记录"" VALUES ( @ID, @InputMessage, @Device, @Handle, @Content, @ContactId, @IsSend, @MsgLocalID, @UIN, @FriendID, @NickName, @DisplayName, @sbType)";
                                    using (SQLiteCommand cd1 = new SQLiteCommand(cn))
                                    {
                                        SQLiteParameter p16 = new SQLiteParameter("@start_time", System.Data.DbType.DateTime);
                                        cd1.Parameters.Add(p16);
                                        SQLiteParameter p17 = new SQLiteParameter("@row_count", System.Data.DbType.Int32);
                                        cd1.Parameters.Add(p17);
                                        SQLiteParameter p18 = new SQLiteParameter("@end_time", DbType.Int64);
                                        cd1.Parameters.Add(p18);
                                        int row_count = 0, synRowCount = mark.replylogreadline;
                                        long msgLocalID = 0, insert_start_time = 0;
                                        using (StreamReader sr = new StreamReader(ms, Encoding.UTF8))
                                        {
                                            string line;
                                            char[] separator = new char[] { ' ' };
                                            string[] values;
                                            while ((line = sr.ReadLine()) != null)
                                            {
                                                row_count++;
                                                values = line.Split(separator);
                                                if (values.Length < 2)
                                                {
                                                    continue;
                                                }
                                                if (values.Length < 10)
                                                {
                                                    continue;
                                                }
                                                msgLocalID = values[0].Check_Long();
                                                p0.Value = msgLocalID;
                                                insert_start_time = cd0.ExecuteScalar().Check_Long();
                                                if (insert_start_time == 0)
                                                {
                                                    continue;
                                                }
                                                p1.Value = insert_start_time;
                                                p2.Value = values[1];
                                                p5.Value = values[3];
                                                p6.Value = values[4].Base64Decode();
                                                p7.Value = values[5].Check_Int();
                                                p8.Value = values[6].Check_Int();
                                                p9.Value = new DateTime(values[7].Check_Long());
                                                p10.Value = msgLocalID;
                                                p11.Value = values[8];
                                                p12.Value = values[9].Base64Decode();
                                                p13.Value = values[2].Base64Decode();
                                                p14.Value = string.Empty;
                                                p15.Value = 1;
                                                if (values.Length > 10)
                                                {
                                                    p15.Value = values[10].Check_Int();
                                                }
                                                cd.ExecuteNonQuery();
                                            }
                                        }
                                        mark.replylogreadline = mark.replylogreadline + row_count;
                                        p16.Value = mark.datamonth;
                                        p17.Value = mark.replylogreadline;
                                        p18.Value = mark.replylogticks;
                                        cd1.CommandText = "update HistorySynMarkItem set replylogreadline=@row_count,replylogticks=@end_time where dm=@start_time";
                                        if (cd1.ExecuteNonQuery() == 0)
                                        {
                                            cd1.CommandText = "insert into HistorySynMarkItem(dm,replylogreadline,replylogticks) values(@start_time,@row_count,@end_time)";
                                            cd1.ExecuteNonQuery();
                                        }
                                        result = true;
                                    }
                                }
                            }
                            sts.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SaveReplyLogData data error:" + ex.ToString());
                }
                finally
                {
                    _HistoryRew.ExitWriteLock();
                }
            }
            else
            {
                LogHelper.Log("SaveReplyLogData connection string is empty");
            }
            return result;
        }
    }
}
