using System;
using System.Data;
using System.Data.SQLite;
using System.Text;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System.IO;

namespace SybeTec.Code.Data
{
    public partial class HistoryData : BaseData
    {
        /// <summary>
        /// 保存历史机台数据
        /// </summary>
        public bool SaveHistoryData(Stream ms, HistorySynMarkItem mark, bool zip = false)
        {
            var res = false;

            // With no connection string there is nothing to write to, so the method logs and
            // returns false before taking the lock or touching the stream.
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("文件不存在！");
                return res;
            }

            // Serializes this import with any other code that locks the same _HistoryRew object,
            // so two imports cannot interleave row counters or mark updates on the database.
            lock (_HistoryRew)
            {
                try
                {
                    var conn =
                        new SQLiteConnection(_ConnectionString);

                    using (conn)
                    {
                        conn.Open();

                        using (var sc = new SQLiteCommand(conn)
                        {
                            CommandText = "PRAGMA cache_size = 10000;" +
                                          "PRAGMA case_sensitive_like = TRUE;" +
                                          "PRAGMA encoding = 'UTF-8';" +
                                          "PRAGMA foreign_keys = 0;" +
                                          "PRAGMA ignore_check_constraints = TRUE;" +
                                          "PRAGMA journal_mode = MEMORY;" +
                                          "PRAGMA synchronous= OFF;" +
                                          "PRAGMA secure_delete = FALSE;" +
                                          "PRAGMA temp_store = 2  ;"
                        })
                        {
                            // ExecuteScalar is used only to run the batch; its result is
                            // discarded.
                            sc.ExecuteScalar();
                        }

                        // Seeded with the current row count of T_Record and then raised by one for
                        // each accepted line, so with 500 existing rows the first imported line
                        // gets 501.
                        var i = 0L;
                        using (var count = new SQLiteCommand(conn)
                        {
                            CommandText = "SELECT COUNT(*) FROM T_Record"
                        })
                        {
                            i = Convert.ToInt64(count.ExecuteScalar());
                        }

                        // SQLite transactions belong to the connection, so every statement run on
                        // conn below, including the detail inserts and the mark upsert, commits or
                        // rolls back together.
                        using (var trans = conn.BeginTransaction())
                        using (var cmd = new SQLiteCommand(conn)
                        {
                            CommandText =
                                "replace INTO T_Record(callid,userid,fansid,usertel,fanstel,fansexten,filename,CallType,status,HandleTime,AcceptTime,begintime,endtime,remark,memo,filesize,updatetime,InOperatorID,dictid,ActualTime,DistributeLastTime,userprice,fansprice,total) VALUES(@col0,@col1,@col2,@col3,@col4,@col5,@col6,@col7,@col8,@col9,@col10,@col11,@col12,@col13,@col14,@col15,@col16,@col17,@col18,@col19,@col21,@col23,@col24,@col27)"
                        })
                        using (var cmdDetail = new SQLiteCommand(conn)
                        {
                            CommandText =
                                "INSERT INTO hismachinedatadetail(machinedatamasterid, machineid, datetime,data_id,fileid) VALUES(@machinedatamasterid, @machineid, @datetime,@data_id,@fileid)"
                        })
                        using (var cmdMachine = new SQLiteCommand(conn))
                        {
                            // Everything from parsing the first line to the commit sits inside
                            // this try, so a single bad number or date anywhere in the stream
                            // discards all rows of this call and the mark update.
                            try
                            {
                                // These four parameters are reused for both the UPDATE and the
                                // fallback INSERT of the mark; their names do not match the mark
                                // fields they carry, which are assigned after the read loop.
                                SQLiteParameter parStartTime = new SQLiteParameter("@starttime", DbType.DateTime);
                                cmdMachine.Parameters.Add(parStartTime);
                                SQLiteParameter parFileId = new SQLiteParameter("@fileid", DbType.Int32);
                                cmdMachine.Parameters.Add(parFileId);
                                SQLiteParameter parMaterId = new SQLiteParameter("@machinedatamasterid", DbType.Int32);
                                cmdMachine.Parameters.Add(parMaterId);
                                SQLiteParameter parRowId = new SQLiteParameter("@data_id", DbType.Int64);
                                cmdMachine.Parameters.Add(parRowId);

                                #region 历史数据保存

                                // Counts every line read after the skipped prefix, including lines
                                // later rejected as too short, so the saved position advances past
                                // malformed lines too.
                                var rows = 0;
                                // A local copy of the already-consumed line count; decrementing it
                                // while skipping leaves mark.historyreadline unchanged until the
                                // loop ends.
                                var pMaster = mark.historyreadline;
                                string senHot = string.Empty;
                                int fixVariyFlag = 0;

                                // Encoding.Default depends on the platform, so the input must use
                                // the encoding that the running runtime picks. Disposing this
                                // reader at the end of the using block also closes the caller's
                                // stream.
                                var dataReader = new StreamReader(ms, Encoding.Default);

                                using (dataReader)
                                {
                                    var str = String.Empty;
                                    bool hasDetails = false;
                                    while ((str = dataReader.ReadLine()) != null)
                                    {
                                        // With zip set, the first historyreadline lines are
                                        // skipped and not counted; without zip every line is
                                        // imported and counted again on each call.
                                        if (zip && pMaster > 0)
                                        {
                                            pMaster--;
                                            continue;
                                        }

                                        rows++;

                                        // Splits on single spaces, so two spaces in a row produce
                                        // an empty field and shift every later index by one.
                                        var substr = str.Split(new char[] { ' ' });
                                        // Lines with fewer than 39 fields, including blank lines
                                        // (one field), are ignored but still counted in rows.
                                        if (substr.Length < 39)
                                        {
                                            continue;
                                        }

                                        // Parameters are rebuilt per line so no value from the
                                        // previous line survives; every later branch adds each
                                        // optional parameter, so each line ends up with the same
                                        // set.
                                        cmd.Parameters.Clear();
                                        cmdDetail.Parameters.Clear();

                                        // The counter moves only for lines that pass the
                                        // field-count check, and its value is passed as @rowid
                                        // here and as @masterrowid to the detail command.
                                        i++;
                                        string rowKey = substr[0];
                                        cmd.Parameters.AddWithValue("@rowid", i);
                                        cmd.Parameters.AddWithValue("@col0", rowKey);
                                        string machineKey = substr[1].Trim();
                                        cmd.Parameters.AddWithValue("@col1", machineKey);
                                        cmd.Parameters.AddWithValue("@col2", substr[2].Trim());
                                        cmd.Parameters.AddWithValue("@col3", substr[3].Trim());
                                        cmd.Parameters.AddWithValue("@col4", substr[4].Trim());
                                        cmd.Parameters.AddWithValue("@col5", substr[5].Trim());
                                        cmd.Parameters.AddWithValue("@col6", substr[6].Trim());
                                        cmd.Parameters.AddWithValue("@col7", Convert.ToInt32(substr[7]));
                                        cmd.Parameters.AddWithValue("@col8", Convert.ToInt32(substr[8]));
                                        cmd.Parameters.AddWithValue("@col9", Convert.ToInt32(substr[9]));
                                        cmd.Parameters.AddWithValue("@col10", Convert.ToInt32(substr[10]));
                                        cmd.Parameters.AddWithValue("@col11", substr[11].Trim());
                                        cmd.Parameters.AddWithValue("@col12", substr[12].Trim());
                                        cmd.Parameters.AddWithValue("@col13", substr[13].Trim());
                                        cmd.Parameters.AddWithValue("@col14", substr[14].Trim());
                                        cmd.Parameters.AddWithValue("@col15", Convert.ToInt32(substr[15]));
                                        cmd.Parameters.AddWithValue("@col16", substr[16].Trim());
                                        cmd.Parameters.AddWithValue("@col17", Convert.ToInt32(substr[17]));
                                        cmd.Parameters.AddWithValue("@col18", Convert.ToInt32(substr[18]));
                                        // Fields 19, 21, 22, 32 and 46 to 49 hold DateTime ticks,
                                        // in 100-nanosecond units counted from DateTime.MinValue;
                                        // a value of 0 gives DateTime.MinValue.
                                        cmd.Parameters.AddWithValue("@col19", new DateTime(Convert.ToInt64(substr[19])));
                                        cmd.Parameters.AddWithValue("@col20", Convert.ToInt32(substr[20]));
                                        cmd.Parameters.AddWithValue("@col21", new DateTime(Convert.ToInt64(substr[21])));
                                        cmd.Parameters.AddWithValue("@col22", new DateTime(Convert.ToInt64(substr[22])));
                                        cmd.Parameters.AddWithValue("@col23", substr[23].Trim());
                                        cmd.Parameters.AddWithValue("@col24", substr[24].Trim());
                                        cmd.Parameters.AddWithValue("@col25", Convert.ToInt32(substr[25]));
                                        cmd.Parameters.AddWithValue("@col26", Convert.ToInt32(substr[26]));
                                        cmd.Parameters.AddWithValue("@col27", substr[27].Trim());
                                        cmd.Parameters.AddWithValue("@col28", Convert.ToInt32(substr[28]));
                                        cmd.Parameters.AddWithValue("@col29", Convert.ToInt32(substr[29]));
                                        cmd.Parameters.AddWithValue("@col30", Convert.ToInt32(substr[30]));
                                        string extInfo = substr[31].Trim();
                                        cmd.Parameters.AddWithValue("@col31", extInfo);
                                        cmd.Parameters.AddWithValue("@col32", new DateTime(Convert.ToInt64(substr[32])));
                                        cmd.Parameters.AddWithValue("@col33", Convert.ToInt32(substr[33]));
                                        cmd.Parameters.AddWithValue("@col34", substr[34].Trim());
                                        cmd.Parameters.AddWithValue("@col35", substr[35].Trim());
                                        cmd.Parameters.AddWithValue("@col36", Convert.ToInt32(substr[36]));
                                        cmd.Parameters.AddWithValue("@col37", substr[37].Trim());

                                        // Field 38 carries the detail list; an empty field sets
                                        // hasDetails to false and no detail insert runs for this
                                        // line.
                                        string detailText = substr[38].Trim();
                                        hasDetails = !string.IsNullOrEmpty(detailText);

                                        if (hasDetails)
                                        {
                                            // Details are separated by commas and each detail's
                                            // items by spaces; a detail with fewer than 11 items
                                            // is skipped without error.
                                            string[] details = detailText.Split(new char[] { ',' });
                                            for (int k = 0; k < details.Length; k++)
                                            {
                                                string detail = details[k];
                                                string[] detailItems = detail.Split(new char[] { ' ' });
                                                if (detailItems.Length < 11)
                                                {
                                                    continue;
                                                }

                                                // Convert.ToDateTime parses text using the current
                                                // culture, so the date format in the input has to
                                                // match the machine's settings or the whole import
                                                // rolls back.
                                                DateTime subTime = Convert.ToDateTime(detailItems[0]);
                                                fixVariyFlag = Convert.ToInt32(detailItems[2]);
                                                senHot = detailItems[1].Trim();

                                                cmdDetail.Parameters.AddWithValue("@col0", rowKey);
                                                cmdDetail.Parameters.AddWithValue("@masterrowid", i);
                                                cmdDetail.Parameters.AddWithValue("@subcol1", senHot);
                                                cmdDetail.Parameters.AddWithValue("@subcol2", Convert.ToInt32(detailItems[2]));
                                                cmdDetail.Parameters.AddWithValue("@subcol3", Convert.ToInt32(detailItems[3]));
                                                cmdDetail.Parameters.AddWithValue("@col19", subTime);
                                                cmdDetail.Parameters.AddWithValue("@subcol4", detailItems[4].Trim());
                                                cmdDetail.Parameters.AddWithValue("@subcol5", detailItems[5].Trim());
                                                cmdDetail.Parameters.AddWithValue("@subcol6", detailItems[6].Trim());
                                                cmdDetail.Parameters.AddWithValue("@subcol7", detailItems[7].Trim());
                                                cmdDetail.Parameters.AddWithValue("@subcol8", detailItems[8].Trim());
                                                cmdDetail.Parameters.AddWithValue("@subcol9", detailItems[9]);
                                                cmdDetail.Parameters.AddWithValue("@subcol10", detailItems[10].Trim());
                                                // Runs once per usable detail item, inside the same
                                                // transaction as the master rows.
                                                cmdDetail.ExecuteNonQuery();
                                            }
                                        }

                                        // Length > 40 means at least 41 fields, so indexes 39 and
                                        // 40 both exist; a line with exactly 40 fields still takes
                                        // the zero defaults.
                                        if (substr.Length > 40)
                                        {
                                            cmd.Parameters.AddWithValue("@col39", Convert.ToInt32(substr[39]));
                                            cmd.Parameters.AddWithValue("@col40", Convert.ToInt32(substr[40]));
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col39", 0);
                                            cmd.Parameters.AddWithValue("@col40", 0);
                                        }

                                        // Needs at least 44 fields. Shorter lines fall back to
                                        // fields 17 and 26 of the same line for @col41 and @col43,
                                        // with @col42 set to 0.
                                        if (substr.Length > 43)
                                        {
                                            // Field 41 is read as Int64, while the fallback uses
                                            // field 17 read as Int32.
                                            cmd.Parameters.AddWithValue("@col41", Convert.ToInt64(substr[41]));
                                            cmd.Parameters.AddWithValue("@col42", Convert.ToInt32(substr[42]));
                                            cmd.Parameters.AddWithValue("@col43", Convert.ToInt32(substr[43]));
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col41", Convert.ToInt32(substr[17]));
                                            cmd.Parameters.AddWithValue("@col42", 0);
                                            cmd.Parameters.AddWithValue("@col43", Convert.ToInt32(substr[26]));
                                        }

                                        if (substr.Length > 44)
                                        {
                                            cmd.Parameters.AddWithValue("@col44", Convert.ToInt32(substr[44]));
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col44", 0);
                                        }

                                        if (substr.Length > 45)
                                        {
                                            // Unlike most text fields, field 45 is passed without
                                            // trimming.
                                            cmd.Parameters.AddWithValue("@col45", substr[45]);
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col45", "");
                                        }

                                        // The four tick fields are taken only when all of them are
                                        // present (50 or more fields); otherwise all four become
                                        // DateTime.MinValue.
                                        if (substr.Length > 49)
                                        {
                                            cmd.Parameters.AddWithValue("@col46", new DateTime(Convert.ToInt64(substr[46])));
                                            cmd.Parameters.AddWithValue("@col47", new DateTime(Convert.ToInt64(substr[47])));
                                            cmd.Parameters.AddWithValue("@col48", new DateTime(Convert.ToInt64(substr[48])));
                                            cmd.Parameters.AddWithValue("@col49", new DateTime(Convert.ToInt64(substr[49])));
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col46", DateTime.MinValue);
                                            cmd.Parameters.AddWithValue("@col47", DateTime.MinValue);
                                            cmd.Parameters.AddWithValue("@col48", DateTime.MinValue);
                                            cmd.Parameters.AddWithValue("@col49", DateTime.MinValue);
                                        }

                                        if (substr.Length > 50)
                                        {
                                            cmd.Parameters.AddWithValue("@col50", Convert.ToInt32(substr[50]));
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col50", 0);
                                        }

                                        // Field 31 is itself comma-separated. Its third part is
                                        // used only when there are at least four parts:
                                        // "a,b,123,d" gives 123, while "a,b,123" gives 0.
                                        string[] extParts = extInfo.Split(new char[] { ',' });
                                        if (extParts.Length > 3)
                                        {
                                            cmd.Parameters.AddWithValue("@col51", Convert.ToInt64(extParts[2]));
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@col51", 0);
                                        }

                                        // REPLACE deletes any existing row that conflicts on a
                                        // unique key before inserting, so re-importing a line with
                                        // the same key overwrites that row.
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                // Adds only lines read in this call. For example, with zip, a
                                // saved count of 100 and a 150-line stream, 100 lines are skipped,
                                // rows is 50 and the mark becomes 150. The in-memory mark is
                                // advanced here, before the database update and commit.
                                mark.historyreadline = mark.historyreadline + rows;
                                // Maps mark fields onto the reused parameters: datamonth is the
                                // key dm, historynumber goes to @fileid, historyreadline to
                                // @machinedatamasterid and historyticks to @data_id.
                                parStartTime.Value = mark.datamonth;
                                parFileId.Value = mark.historynumber;
                                parMaterId.Value = mark.historyreadline;
                                parRowId.Value = mark.historyticks;

                                cmdMachine.CommandText =
                                    "update HistorySynMarkItem set historynumber=@fileid,historyreadline=@machinedatamasterid,historyticks=@data_id where dm=@starttime";
                                // Upsert by dm: the UPDATE runs first, and the INSERT runs only
                                // when no row for this datamonth existed, leaving one mark row per
                                // month.
                                if (cmdMachine.ExecuteNonQuery() == 0)
                                {
                                    cmdMachine.CommandText =
                                        "insert into HistorySynMarkItem(dm,historynumber,historyreadline,historyticks) values(@starttime,@fileid,@machinedatamasterid,@data_id)";
                                    cmdMachine.ExecuteNonQuery();
                                }

                                #endregion

                                // Commits the imported rows, details and mark position together;
                                // only after this does the method report success.
                                trans.Commit();
                                res = true;
                            }
                            catch (Exception ex)
                            {
                                // Logs the full exception text, then rolls back so no row from
                                // this call remains in the database.
                                LogHelper.Log("保存历史数据文件：" + ex.ToString());
                                trans.Rollback();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Uses the same log text as the inner handler, so the logged exception, not
                    // the message, shows which stage failed.
                    LogHelper.Log("保存历史数据文件：" + ex.ToString());
                }
            }

            // Returns true only when the transaction committed.
            return res;
        }
    }
}
