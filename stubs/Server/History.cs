// Part of the stand-in for the call-centre server (stubs/Server): the call history (call records, their edits, the operator
// status log and the reply log), served as the month files the client's SynchHistoryData downloads, and record edits (HistoryData.aspx).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;

namespace SybeTecServer
{
    public partial class StubServer
    {
        /// <summary>Call records per history file (files are numbered from 1).</summary>
        public int HistoryRecordsPerFile = 100;

        private void RegisterHistoryRoutes()
        {
            // SynchHistoryData: POST mdko/mdkfilestream.ashx?accountid=, fields zt (stage), accountid, operatorid, sid, datamonth (ticks),
            // readline, readposition, currentfilenumber (history stage). Reply: a 256-byte NUL-padded "|" header, then the body.
            Route("/mdko/mdkfilestream.ashx", HandleFileStream);
            // JsHistoryObject.UpdateHistoryItem: POST HistoryData.aspx?p={accountid}&format=json&time=, the edited fields. Reply {error, message}.
            Route("/HistoryData.aspx", HandleHistoryUpdate);
        }

        /// <summary>
        /// One stage of the month's history download. Each stage has its own "nothing (more) here" code, which the client
        /// reads as "go to the next stage": history "end", edit log "error", operator log "nofiledata", reply log "waitdownload".
        /// History: "ok|1|length|file|maxfile" + the zipped file (the client skips the lines it has read), or
        /// "okdata|0|file|0|maxfile" when the last file has been read. Logs: "ok|0|length|0|0" + bzip2 of the lines from readline.
        /// </summary>
        public Reply HandleFileStream(Request req)
        {
            string zt = req.Field("zt") ?? "";
            DateTime month = new DateTime(req.ParamLong("datamonth"));
            month = new DateTime(month.Year, month.Month, 1);
            int readline = (int)req.ParamLong("readline");
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                if (acc == null || Store.FindSession(req.ParamLong("sid"), acc.accountid, req.ParamLong("operatorid")) == null)
                {
                    return new Reply(); // no header: the client reports an illegal access
                }
                switch (zt)
                {
                    case "beginfilehistory":
                        List<List<string>> files = HistoryFiles(acc, month);
                        if (files.Count == 0) return FileReply("end");
                        int file = Math.Max(1, (int)req.ParamLong("currentfilenumber", 1));
                        if (file <= files.Count && readline >= files[file - 1].Count && file < files.Count)
                        {
                            file++; // this file is read: send the next one from its start
                        }
                        else if (file > files.Count || readline >= files[file - 1].Count)
                        {
                            return FileReply("okdata|0|" + files.Count + "|0|" + files.Count);
                        }
                        byte[] text = Lines(files[file - 1]);
                        return FileReply("ok|1|" + text.Length + "|" + file + "|" + files.Count, Zip(text));
                    case "beginfileeditlog":
                        return LogReply("error", acc.editlog.Where(e => InMonth(e.calltime, month)).SelectMany(e => e.Lines()), readline);
                    case "beginfileoperatorlog":
                        return LogReply("nofiledata", acc.operatorlog.Where(o => InMonth(o.time, month)).OrderBy(o => o.time).Select(o => o.Line()), readline);
                    case "beginfilereplylog":
                        return LogReply("waitdownload", acc.replylog.Where(r => InMonth(r.time, month)).OrderBy(r => r.time).Select(r => r.Line(acc)), readline);
                    default:
                        return FileReply("error");
                }
            }
        }

        /// <summary>Stores the edits of a call record (by callid; the result fields also on every record of the same recording file) and logs them.</summary>
        public Reply HandleHistoryUpdate(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("p"));
                if (acc == null || Store.FindSession(req.ParamLong("SID"), acc.accountid, req.ParamLong("OperatorID")) == null)
                {
                    return Reply.Json(new { error = true, message = "会话已失效，请重新登录" });
                }
                CallRecord call = acc.calls.FirstOrDefault(c => c.callid == req.Field("callid"));
                if (call == null)
                {
                    return Reply.Json(new { error = true, message = "通话记录不存在" });
                }
                call.userid = req.Field("userid") ?? call.userid;
                call.fansid = req.Field("fansid") ?? call.fansid;
                call.begintime = req.Field("begintime") ?? call.begintime;
                call.endtime = req.Field("endtime") ?? call.endtime;
                call.remark = req.Field("remark") ?? call.remark;
                call.memo = req.Field("memo") ?? call.memo;
                foreach (CallRecord same in acc.calls.Where(c => c == call || (!string.IsNullOrEmpty(call.filename) && c.filename == call.filename)))
                {
                    same.dictid = req.ParamLong("dictid");
                    same.userprice = Number(req.Field("userprice"));
                    same.fansprice = Number(req.Field("fansprice"));
                    same.total = Number(req.Field("total"));
                    same.updatetime = req.Field("updatetime") ?? same.updatetime;
                }
                acc.editlog.Add(new HistoryEdit
                {
                    id = acc.editlog.Count + 1,
                    callid = call.callid,
                    calltime = call.calltime,
                    fields = string.Join("&", req.Fields.Where(f => f.Key != "OperatorID" && f.Key != "SID" && f.Key != "action")
                        .Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value ?? ""))),
                });
                return Reply.Json(new { error = false, message = "" });
            }
        }

        /// <summary>The month's call records as history lines, split into files.</summary>
        private List<List<string>> HistoryFiles(Account acc, DateTime month)
        {
            List<string> lines = acc.calls.Where(c => InMonth(c.calltime, month)).OrderBy(c => c.calltime).ThenBy(c => c.callid).Select(c => c.Line()).ToList();
            List<List<string>> files = new List<List<string>>();
            for (int i = 0; i < lines.Count; i += HistoryRecordsPerFile)
            {
                files.Add(lines.Skip(i).Take(HistoryRecordsPerFile).ToList());
            }
            return files;
        }

        private static bool InMonth(DateTime time, DateTime month)
        {
            return time >= month && time < month.AddMonths(1);
        }

        private static Reply LogReply(string nothing, IEnumerable<string> lines, int readline)
        {
            List<string> rest = lines.Skip(Math.Max(0, readline)).ToList();
            if (rest.Count == 0) return FileReply(nothing);
            byte[] text = Lines(rest);
            return FileReply("ok|0|" + text.Length + "|0|0", BZip2(text));
        }

        private static byte[] Lines(IEnumerable<string> lines)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n");
        }

        private static Reply FileReply(string header, byte[] body = null)
        {
            byte[] head = new byte[256];
            byte[] text = Encoding.UTF8.GetBytes(header);
            Buffer.BlockCopy(text, 0, head, 0, Math.Min(text.Length, head.Length));
            body = body ?? new byte[0];
            byte[] all = new byte[head.Length + body.Length];
            Buffer.BlockCopy(head, 0, all, 0, head.Length);
            Buffer.BlockCopy(body, 0, all, head.Length, body.Length);
            return new Reply { ContentType = "application/octet-stream", Body = all };
        }

        private static byte[] Zip(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (Stream entry = zip.CreateEntry("history.txt").Open())
                {
                    entry.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        private static byte[] BZip2(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BZip2OutputStream bz = new BZip2OutputStream(ms) { IsStreamOwner = false })
                {
                    bz.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        private static double Number(string text)
        {
            double v;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        /// <summary>A text field of a history line: the line is split on spaces, so spaces become no-break spaces.</summary>
        internal static string Field(string text)
        {
            return (text ?? "").Replace(' ', '\u00a0').Replace('\r', '\u00a0').Replace('\n', '\u00a0');
        }
    }

    public partial class Account
    {
        /// <summary>Call records (the client's T_Record rows).</summary>
        public List<CallRecord> calls = new List<CallRecord>();
        /// <summary>Edits made through HistoryData.aspx (the edit log).</summary>
        public List<HistoryEdit> editlog = new List<HistoryEdit>();
        /// <summary>Operator status changes (the operator log: the attendance and online-time reports).</summary>
        public List<OperatorLogEntry> operatorlog = new List<OperatorLogEntry>();
        /// <summary>Replies sent by the operators (the reply log).</summary>
        public List<ReplyLogEntry> replylog = new List<ReplyLogEntry>();
    }

    /// <summary>
    /// A call record. calltype 0 outbound, 1 inbound; operatorid the agent who answered or dialled (0: an inbound call nobody answered);
    /// accepttime seconds waited, handletime seconds talked; status 0 not connected, 1 connected, 2 voice mail, 3 transferred, 4 failed.
    /// </summary>
    public class CallRecord
    {
        public string callid = "";
        public string userid = "";
        public string fansid = "";
        public string usertel = "";
        public string fanstel = "";
        public string fansexten = "";
        public string filename = "";
        public int calltype;
        public int status;
        public int handletime;
        public int accepttime;
        public string begintime = "";
        public string endtime = "";
        public string remark = "";
        public string memo = "";
        public int filesize;
        public string updatetime = "";
        public long operatorid;
        public long dictid;
        public DateTime calltime;
        public double userprice;
        public double fansprice;
        public double total;

        /// <summary>
        /// The history line the client's HistoryData.SaveHistoryData reads: 39 space-separated fields, times as ticks
        /// (19 call time, 21 distribution time, 22 end time, 32 call time again), unused fields 0 or empty.
        /// </summary>
        public string Line()
        {
            string F(string s) => StubServer.Field(s);
            string N(double d) => d.ToString("0.00", CultureInfo.InvariantCulture);
            string[] f =
            {
                F(callid), F(userid), F(fansid), F(usertel), F(fanstel), F(fansexten), F(filename),
                calltype.ToString(), status.ToString(), handletime.ToString(), accepttime.ToString(),
                F(begintime), F(endtime), F(remark), F(memo), filesize.ToString(), F(updatetime),
                operatorid.ToString(), dictid.ToString(), calltime.Ticks.ToString(), "0", calltime.Ticks.ToString(),
                calltime.AddSeconds(accepttime + handletime).Ticks.ToString(), N(userprice), N(fansprice), "0", "0", N(total),
                "0", "0", "0", "", calltime.Ticks.ToString(), "0", "", "", "0", "", "",
            };
            return string.Join(" ", f);
        }
    }

    /// <summary>An edit of a call record: two edit-log lines, "add {id}" and "update {id} {callid} {the edited fields, url-encoded}".</summary>
    public class HistoryEdit
    {
        public long id;
        public string callid = "";
        public DateTime calltime;
        public string fields = "";

        public IEnumerable<string> Lines()
        {
            yield return "add " + id;
            yield return "update " + id + " " + StubServer.Field(callid) + " " + StubServer.Field(fields);
        }
    }

    /// <summary>An operator's status change: 0 offline, 1 online, 2 away, 3 busy.</summary>
    public class OperatorLogEntry
    {
        public long operatorid;
        public string operatorname = "";
        public int status;
        public DateTime time;
        public string ip = "";
        public string location = "";

        /// <summary>The operator-log line SaveOperatorLogData reads: owner ownerguid type actiontime taskid roundid phaseid ip mac execstatus.</summary>
        public string Line()
        {
            return string.Join(" ", StubServer.Field(operatorname), operatorid, status, time.ToString("yyyy-MM-dd'T'HH:mm:ss"), 0, 0, 0,
                StubServer.Field(ip), StubServer.Field(location), "ok");
        }
    }

    /// <summary>A reply an operator sent to a customer.</summary>
    public class ReplyLogEntry
    {
        public long id;
        public long operatorid;
        public string operatorname = "";
        public string tel = "";
        public string message = "";
        public DateTime time;

        /// <summary>
        /// The reply-log line SaveReplyLogData reads: msgid message nickname(base64) device handle(base64) type operatorid
        /// ticks account friend(base64) kind.
        /// </summary>
        public string Line(Account acc)
        {
            string B(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
            return string.Join(" ", id, StubServer.Field(message), B(operatorname), "pc", B(tel), 0, operatorid, time.Ticks, acc.accountid, B(tel), 1);
        }
    }
}
