/*
 * Imports a line-based, space-separated chat history dump from a stream into the 聊天记录 table and
 * records sync progress in HistorySynMarkItem. SaveReplyLogData holds the shared _HistoryRew write
 * lock for the whole import, then opens one connection and one transaction. Inside it, three
 * prepared commands are reused: one computes the next row ID, one inserts a row, and one upserts
 * the mark row. Each line with at least 10 fields becomes one insert. Afterwards the mark's line
 * counter is advanced by every line read and saved, keyed by its datamonth.
 */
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
            // result becomes true only once the mark step has run. With an empty connection string
            // the method only logs and returns false.
            bool result = false;
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                try
                {
                    // Taking the write lock before opening the connection serializes this import
                    // against other code that takes _HistoryRew. The finally block releases it on
                    // every path through the try.
                    _HistoryRew.EnterWriteLock();
                    using (SQLiteConnection cn = new SQLiteConnection(_ConnectionString))
                    {
                        cn.Open();
                        // All inserts and the mark upsert share this transaction and are committed
                        // together. If an exception occurs before Commit, the transaction is
                        // disposed uncommitted and none of the rows from this call persist.
                        using (SQLiteTransaction sts = cn.BeginTransaction())
                        {
                            using (SQLiteCommand nextIdCmd = new SQLiteCommand(cn))
                            {
                                // Next ID is the table's stored sequence value plus one, or 1 when
                                // SQLITE_SEQUENCE has no row for the table; e.g. seq 41 yields 42.
                                // It runs on the same connection inside the open transaction, so
                                // any sequence update made by an earlier insert in this loop is
                                // visible to it.
                                nextIdCmd.CommandText = @"select ifnull((select SQLITE_SEQUENCE.seq from SQLITE_SEQUENCE WHERE name ='聊天记录'),0)+1";
                                SQLiteParameter pSeqMsgLocalID = new SQLiteParameter("@MsgLocalID", System.Data.DbType.Int64);
                                nextIdCmd.Parameters.Add(pSeqMsgLocalID);
                                using (SQLiteCommand insertCmd = new SQLiteCommand(cn))
                                {
                                    SQLiteParameter pID = new SQLiteParameter("@ID", System.Data.DbType.Int64);
                                    insertCmd.Parameters.Add(pID);
                                    SQLiteParameter pInputMessage = new SQLiteParameter("@InputMessage", DbType.String);
                                    insertCmd.Parameters.Add(pInputMessage);
                                    SQLiteParameter pDevice = new SQLiteParameter("@Device", System.Data.DbType.String);
                                    insertCmd.Parameters.Add(pDevice);
                                    SQLiteParameter pHandle = new SQLiteParameter("@Handle", System.Data.DbType.String);
                                    insertCmd.Parameters.Add(pHandle);
                                    SQLiteParameter pContent = new SQLiteParameter("@Content", System.Data.DbType.Int32);
                                    insertCmd.Parameters.Add(pContent);
                                    SQLiteParameter pContactId = new SQLiteParameter("@ContactId", System.Data.DbType.Int32);
                                    insertCmd.Parameters.Add(pContactId);
                                    SQLiteParameter pIsSend = new SQLiteParameter("@IsSend", System.Data.DbType.DateTime);
                                    insertCmd.Parameters.Add(pIsSend);
                                    SQLiteParameter pMsgLocalID = new SQLiteParameter("@MsgLocalID", System.Data.DbType.Int64);
                                    insertCmd.Parameters.Add(pMsgLocalID);
                                    SQLiteParameter pUIN = new SQLiteParameter("@UIN", System.Data.DbType.String);
                                    insertCmd.Parameters.Add(pUIN);
                                    SQLiteParameter pFriendID = new SQLiteParameter("@FriendID", System.Data.DbType.String);
                                    insertCmd.Parameters.Add(pFriendID);
                                    SQLiteParameter pNickName = new SQLiteParameter("@NickName", System.Data.DbType.String);
                                    insertCmd.Parameters.Add(pNickName);
                                    SQLiteParameter pDisplayName = new SQLiteParameter("@DisplayName", System.Data.DbType.String);
                                    insertCmd.Parameters.Add(pDisplayName);
                                    SQLiteParameter pSbType = new SQLiteParameter("@sbType", System.Data.DbType.Int32);
                                    insertCmd.Parameters.Add(pSbType);
                                    // The INSERT has no column list, so these 13 values must stay
                                    // in the table's column order.
                                    insertCmd.CommandText = @"INSERT INTO ""聊天记录"" VALUES ( @ID, @InputMessage, @Device, @Handle, @Content, @ContactId, @IsSend, @MsgLocalID, @UIN, @FriendID, @NickName, @DisplayName, @sbType)";
                                    using (SQLiteCommand markCmd = new SQLiteCommand(cn))
                                    {
                                        SQLiteParameter pDataMonth = new SQLiteParameter("@start_time", System.Data.DbType.DateTime);
                                        markCmd.Parameters.Add(pDataMonth);
                                        SQLiteParameter pReadLine = new SQLiteParameter("@row_count", System.Data.DbType.Int32);
                                        markCmd.Parameters.Add(pReadLine);
                                        SQLiteParameter pTicks = new SQLiteParameter("@end_time", DbType.Int64);
                                        markCmd.Parameters.Add(pTicks);
                                        // row_count counts every line read, including skipped
                                        // ones, so the saved counter reflects lines consumed
                                        // rather than rows inserted.
                                        int row_count = 0, synRowCount = mark.replylogreadline;
                                        long msgLocalID = 0, nextId = 0;
                                        // Lines are decoded as UTF-8. Disposing the StreamReader
                                        // also closes ms, so the caller cannot reuse the stream
                                        // afterwards.
                                        using (StreamReader sr = new StreamReader(ms, Encoding.UTF8))
                                        {
                                            string line;
                                            char[] separator = new char[] { ' ' };
                                            string[] values;
                                            while ((line = sr.ReadLine()) != null)
                                            {
                                                row_count++;
                                                // Split keeps empty entries, so two adjacent spaces
                                                // produce an empty field and shift every later field
                                                // by one.
                                                values = line.Split(separator);
                                                if (values.Length < 2)
                                                {
                                                    continue;
                                                }
                                                // Lines with fewer than 10 fields are skipped; an
                                                // 11th field is optional.
                                                if (values.Length < 10)
                                                {
                                                    continue;
                                                }
                                                // Field 0 is the message's local ID and goes into
                                                // MsgLocalID; the row's own ID comes from the
                                                // sequence query instead.
                                                msgLocalID = values[0].Check_Long();
                                                pSeqMsgLocalID.Value = msgLocalID;
                                                nextId = nextIdCmd.ExecuteScalar().Check_Long();
                                                // The line is skipped without inserting if the
                                                // next-ID result converts to 0.
                                                if (nextId == 0)
                                                {
                                                    continue;
                                                }
                                                pID.Value = nextId;
                                                // Field layout: 1 InputMessage, 3 Device and 8 UIN
                                                // are stored as read; 2 NickName, 4 Handle and 9
                                                // FriendID are Base64-decoded; 5 and 6 are converted
                                                // to integers.
                                                pInputMessage.Value = values[1];
                                                pDevice.Value = values[3];
                                                pHandle.Value = values[4].Base64Decode();
                                                pContent.Value = values[5].Check_Int();
                                                pContactId.Value = values[6].Check_Int();
                                                // Field 7 is read as DateTime ticks; e.g. "0" gives
                                                // DateTime.MinValue.
                                                pIsSend.Value = new DateTime(values[7].Check_Long());
                                                pMsgLocalID.Value = msgLocalID;
                                                pUIN.Value = values[8];
                                                pFriendID.Value = values[9].Base64Decode();
                                                pNickName.Value = values[2].Base64Decode();
                                                // DisplayName is always stored empty. sbType
                                                // defaults to 1 and is overridden only when an 11th
                                                // field exists.
                                                pDisplayName.Value = string.Empty;
                                                pSbType.Value = 1;
                                                if (values.Length > 10)
                                                {
                                                    // e.g. an 11-field line ending in "2" stores sbType
                                                    // 2, while a 10-field line stores 1. Any fields past
                                                    // the 11th are ignored.
                                                    pSbType.Value = values[10].Check_Int();
                                                }
                                                insertCmd.ExecuteNonQuery();
                                            }
                                        }
                                        // The mark object is updated in memory before the database
                                        // write, so the caller's instance carries the new count;
                                        // e.g. 500 previous lines plus 120 read gives 620.
                                        mark.replylogreadline = mark.replylogreadline + row_count;
                                        pDataMonth.Value = mark.datamonth;
                                        pReadLine.Value = mark.replylogreadline;
                                        pTicks.Value = mark.replylogticks;
                                        // Upsert keyed by dm: the existing row for this datamonth
                                        // is updated, and an insert runs only when the update
                                        // matched no row.
                                        markCmd.CommandText = "update HistorySynMarkItem set replylogreadline=@row_count,replylogticks=@end_time where dm=@start_time";
                                        if (markCmd.ExecuteNonQuery() == 0)
                                        {
                                            markCmd.CommandText = "insert into HistorySynMarkItem(dm,replylogreadline,replylogticks) values(@start_time,@row_count,@end_time)";
                                            markCmd.ExecuteNonQuery();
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
                    // Exceptions are logged and not rethrown, so the caller learns of a failure
                    // only through the return value.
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
