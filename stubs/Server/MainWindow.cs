// Part of the stand-in for the call-centre server (stubs/Server): the main window's requests - the session and
// message sync (SynchData, SynchCommonData.SynchSessions/SynchMsgs/GetSession), the operator's status and general number.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        // message types of the sync (the client's EnumMsgType); 0 and the content types below 101 are chat messages
        public const int MsgClearSession = 101;
        public const int MsgUpdBaseInfo = 102;
        public const int MsgUpdSessionInfo = 103;
        public const int MsgStartCall = 104;
        public const int MsgCallStatusChange = 105;
        public const int MsgOperatorGeneralId = 106;
        public const int MsgOperatorStatusChange = 107;
        public const int MsgOperatorSessionChange = 108;

        private void RegisterMainWindowRoutes()
        {
            // SynchData / SynchCommonData: POST WebApi/Client/SessionData/{accountid}, multipart action=sessions|msgs|session
            Route("/WebApi/Client/SessionData/*", "sessions", HandleSynchSessions);
            Route("/WebApi/Client/SessionData/*", "msgs", HandleSynchMsgs);
            Route("/WebApi/Client/SessionData/*", "session", HandleGetSession);
            // frmMain.Set_ClientStatus / Set_OperatorStatus: POST Client/UpdateStatus, action=client_status (Status) | operator_status (OperatorStatus)
            Route("/Client/UpdateStatus", HandleUpdateStatus);
            // JsMainObject.baseSetting: frmMain.SybeTecHttpRequest("operator", "setgeneralnum", {generalid, generalnum, operatorid})
            Route("/operator", "setgeneralnum", HandleSetGeneralNum);
        }

        /// <summary>The signed-in operator's session: by the multipart SID (RequestCommon.HttpGetData) or the query's __sid (SybeTecHttpRequest).</summary>
        private Session Caller(Request req)
        {
            long sid = req.ParamLong("SID");
            if (sid == 0) sid = req.ParamLong("__sid");
            return Store.FindSession(sid);
        }

        /// <summary>Sync replies: base64(gzip(JSON)) {success, message, custom, ticks (server time)}.</summary>
        private static Reply SynchReply(JToken custom, string error = null)
        {
            return Reply.Packed(new JObject
            {
                { "success", error == null },
                { "message", error ?? "" },
                { "custom", custom ?? JValue.CreateNull() },
                { "ticks", DateTime.Now.Ticks },
            });
        }

        /// <summary>The account's sessions with ticks in (beginticks, endticks] (endticks 0 = no bound), oldest first, at most maxcount.</summary>
        public Reply HandleSynchSessions(Request req)
        {
            lock (Store.Sync)
            {
                Session s = Caller(req);
                Account acc = Store.FindAccount(ParseLong(req.PathArg));
                if (s == null || acc == null || s.accountid != acc.accountid) return SynchReply(null, "登录已失效");
                long begin = req.ParamLong("beginticks"), end = req.ParamLong("endticks");
                int max = (int)req.ParamLong("maxcount", 1000);
                List<CallSession> rows = acc.sessions.Where(x => x.ticks > begin && (end <= 0 || x.ticks <= end)).OrderBy(x => x.ticks).Take(max).ToList();
                return SynchReply(JArray.FromObject(rows, Newtonsoft.Json.JsonSerializer.Create(Wire.Settings)));
            }
        }

        /// <summary>The account's messages with ticks in (beginticks, endticks], oldest first, at most maxcount.</summary>
        public Reply HandleSynchMsgs(Request req)
        {
            lock (Store.Sync)
            {
                Session s = Caller(req);
                Account acc = Store.FindAccount(ParseLong(req.PathArg));
                if (s == null || acc == null || s.accountid != acc.accountid) return SynchReply(null, "登录已失效");
                long begin = req.ParamLong("beginticks"), end = req.ParamLong("endticks");
                int max = (int)req.ParamLong("maxcount", 1000);
                string me = s.operatorid.ToString();
                List<SessionMessage> rows = acc.msgs.Where(x => x.ticks > begin && (end <= 0 || x.ticks <= end) && (x.receiver == "" || x.receiver == me))
                    .OrderBy(x => x.ticks).Take(max).ToList();
                return SynchReply(JArray.FromObject(rows, Newtonsoft.Json.JsonSerializer.Create(Wire.Settings)));
            }
        }

        /// <summary>One session by sessionid.</summary>
        public Reply HandleGetSession(Request req)
        {
            lock (Store.Sync)
            {
                Session s = Caller(req);
                Account acc = Store.FindAccount(ParseLong(req.PathArg));
                if (s == null || acc == null || s.accountid != acc.accountid) return SynchReply(null, "登录已失效");
                CallSession row = acc.FindCallSession(req.Field("sessionid"));
                if (row == null) return SynchReply(null, "会话不存在");
                return SynchReply(JObject.FromObject(row, Newtonsoft.Json.JsonSerializer.Create(Wire.Settings)));
            }
        }

        /// <summary>Sets the caller's status and tells every client through a status-change message. Plain JSON {success (error flag), message}.</summary>
        public Reply HandleUpdateStatus(Request req)
        {
            lock (Store.Sync)
            {
                Session s = Caller(req);
                Account acc = s == null ? null : Store.FindAccount(s.accountid);
                Operator op = acc == null ? null : acc.FindOperator(s.operatorid);
                if (op == null) return Reply.Json(new { success = true, message = "登录已失效" });
                long status = req.Action == "operator_status" ? req.ParamLong("OperatorStatus", -1) : req.ParamLong("Status", -1);
                if (status < 0) return Reply.Json(new { success = true, message = "状态无效" });
                s.status = op.status = (int)status;
                acc.AddMsg(MsgOperatorStatusChange, op.operatorid.ToString(), status.ToString());
                return Reply.Json(new { success = false, message = "" });
            }
        }

        /// <summary>Sets an operator's general number (one of the account's generals) and tells every client. Plain JSON {iserror, message}.</summary>
        public Reply HandleSetGeneralNum(Request req)
        {
            lock (Store.Sync)
            {
                Session s = Caller(req);
                Account acc = s == null ? null : Store.FindAccount(s.accountid);
                if (acc == null) return Reply.Json(new { iserror = true, message = "登录已失效" });
                Operator op = acc.FindOperator(req.ParamLong("operatorid"));
                General general = acc.generals.FirstOrDefault(g => g.generalid == req.ParamLong("generalid") && g.isdel == 0);
                if (op == null || general == null || general.generalnum != req.Field("generalnum"))
                {
                    return Reply.Json(new { iserror = true, message = "外显号码无效" });
                }
                op.generalid = general.generalid;
                op.generalnum = general.generalnum;
                acc.AddMsg(MsgOperatorGeneralId, op.operatorid.ToString(),
                    new JObject { { "generalid", op.generalid }, { "generalids", op.generalids }, { "generalnum", op.generalnum } }.ToString(Newtonsoft.Json.Formatting.None))
                    .receiver = op.operatorid.ToString();
                return Reply.Json(new { iserror = false, message = "" });
            }
        }

        private static long ParseLong(string text)
        {
            long v;
            return long.TryParse(text, out v) ? v : 0;
        }
    }

    public partial class Account
    {
        /// <summary>Calls and chats (= the client's DummySessionItem).</summary>
        public List<CallSession> sessions = new List<CallSession>();
        /// <summary>Messages for the clients' sync (= the client's MessageItem); receiver "" = every operator.</summary>
        public List<SessionMessage> msgs = new List<SessionMessage>();

        private static long lastTicks;

        /// <summary>Strictly increasing ticks (the sync fetches everything after the last ticks it holds).</summary>
        public static long NextTicks()
        {
            lastTicks = Math.Max(lastTicks + 1, DateTime.Now.Ticks);
            return lastTicks;
        }

        public CallSession FindCallSession(string sessionid)
        {
            return sessions.FirstOrDefault(x => x.sessionid == sessionid);
        }

        /// <summary>Adds a session, or replaces the one with its sessionid; either way it is synced again.</summary>
        public CallSession PutSession(CallSession row)
        {
            sessions.RemoveAll(x => x.sessionid == row.sessionid);
            row.ticks = NextTicks();
            sessions.Add(row);
            return row;
        }

        /// <summary>A call's status changes (e.g. it starts waiting or is answered): the session is synced again and its wait time sent.</summary>
        public CallSession ChangeCallStatus(string sessionid, int callstatus)
        {
            CallSession row = FindCallSession(sessionid);
            if (row == null) return null;
            if (callstatus == 1 && row.callstatus != 1) row.waitstarttime = DateTime.Now.Ticks;
            if (row.callstatus == 1 && callstatus != 1 && row.waitstarttime > 0) row.totalwaittime += (int)((DateTime.Now.Ticks - row.waitstarttime) / TimeSpan.TicksPerSecond);
            row.callstatus = callstatus;
            PutSession(row);
            AddMsg(StubServer.MsgCallStatusChange, "0", new JObject { { "totalwaittime", row.totalwaittime }, { "waitstarttime", row.waitstarttime } }.ToString(Newtonsoft.Json.Formatting.None), sessionid);
            return row;
        }

        /// <summary>Sessions are closed and leave every client's list.</summary>
        public void ClearSessions(params string[] sessionids)
        {
            sessions.RemoveAll(x => sessionids.Contains(x.sessionid));
            AddMsg(StubServer.MsgClearSession, "0", string.Join(",", sessionids));
        }

        public SessionMessage AddMsg(int msgtype, string sender, string content, string sessionid = "")
        {
            SessionMessage m = new SessionMessage { msgtype = msgtype, sender = sender, content = content, sessionid = sessionid, ticks = NextTicks(), createtime = DateTime.Now };
            m.msgid = m.clientmsgid = m.ticks.ToString();
            msgs.Add(m);
            return m;
        }
    }

    /// <summary>= the client's DummySessionItem (a call or chat with a visitor).</summary>
    public class CallSession
    {
        public string sessionid = "";
        public string visitorid = "";
        public string visitorname = "";
        public string companyname = "";
        public string telphone = "";
        public string province = "";
        public string city = "";
        public int sex;
        public string email = "";
        public string remark = "";
        public int groupid;
        public string tags = "";
        /// <summary>The operator handling it (0 = waiting in the queue).</summary>
        public long operatorid;
        public long lastoperatorid;
        public string operatorids = "";
        public int category;
        public string notes = "";
        /// <summary>Seconds waited in the queue so far, and since when it waits (ticks; 0 = not waiting).</summary>
        public int totalwaittime;
        public long waitstarttime;
        /// <summary>1 = ringing/waiting, 2 = talking, 3 = ended.</summary>
        public int callstatus;
        /// <summary>1 = inbound, 2 = outbound.</summary>
        public int dir;
        public int startmode;
        public int endmode;
        public string seatnum = "";
        public string generalnum = "";
        public string recordefileurl = "";
        public int totaltime;
        public int ivrtime;
        public DateTime createtime;
        public DateTime starttime;
        public DateTime endtime;
        public long sessionticks;
        public long ticks;
    }

    /// <summary>= the client's MessageItem.</summary>
    public class SessionMessage
    {
        public string msgid = "";
        public string clientmsgid = "";
        public string sessionid = "";
        public int msgtype;
        public int contenttype = 1;
        public string content = "";
        public string sender = "";
        public string sendername = "";
        public string receiver = "";
        public string receivername = "";
        public string appdata = "";
        public string other = "";
        public int temp;
        public DateTime createtime;
        public long ticks;
    }
}
