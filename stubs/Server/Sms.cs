// Part of the stand-in for the call-centre server (stubs/Server): the SMS host (access token, single texts and their log,
// mass texts) and the SMS triggers with their log (frmSms and its four JS objects).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        // SMS host error codes (the client's JsSMSSingleMsgObject: -1 not logged in, -2 no permission, -3 parameter error)
        public const int SmsNotLogin = -1;
        public const int SmsNoPermission = -2;
        public const int SmsParamError = -3;
        // mass-text (tangram) error codes: 1 balance too low, 2 the task's state forbids it, 3 parameter error
        public const int TangramNoBalance = 1;
        public const int TangramBadState = 2;
        public const int TangramParamError = 3;

        // = the client's EnumAccountPermission.sms and EnumOperatorPermission.sms
        private const long AccountSmsPermission = 8;
        private const long OperatorSmsPermission = 64;
        private const long TokenLifeMs = 2 * 60 * 60 * 1000;

        private void RegisterSmsRoutes()
        {
            // SettingCacheManager.GetSMSAccessToken: ServerURL authapi/getAccessToken?access_id=<AccountID>&_ukey=, fields OperatorID, SID
            Route("/authapi/getAccessToken", HandleSmsAccessToken);
            // frmSms.SybeTecSmsHttpRequest: SMSHost /api/v1/sms/<api>?aid=&_t=&token=, action = act
            Route("/api/v1/sms/sms", "SendMsg", req => SmsCall(req, HandleSmsSend));
            Route("/api/v1/sms/smsnew", "GetSMSData", req => SmsCall(req, HandleSmsList));
            Route("/api/v1/sms/smsnew", "DelSMSMsg", req => SmsCall(req, HandleSmsDelete));
            Route("/api/v1/sms/smsnew", "SingleSmsList", req => SmsCall(req, HandleSmsResend));
            Route("/api/v1/sms/tangram", "getTasks", req => SmsCall(req, HandleTangramTasks));
            Route("/api/v1/sms/tangram", "taskStart", req => SmsCall(req, HandleTangramStart));
            Route("/api/v1/sms/tangram", "taskPayBack", req => SmsCall(req, HandleTangramPayBack));
            Route("/api/v1/sms/tangram", "taskCancel", req => SmsCall(req, HandleTangramCancel));
            // frmSms.SybeTecHttpRequest: ServerURL ?a=POST&aid=&_t=&opid=&s=<SID>, action = act
            Route("/", "LoadTrigger", req => SmsServerCall(req, "success", HandleTriggerList));
            Route("/", "SaveTrigger", req => SmsServerCall(req, "success", HandleTriggerSave));
            Route("/", "EditTrigger", req => SmsServerCall(req, "success", HandleTriggerEdit));
            Route("/", "DeleteTrigger", req => SmsServerCall(req, "success", HandleTriggerDelete));
            Route("/", "extGetTriggerLogList", req => SmsServerCall(req, "error", HandleTriggerLogList));
            Route("/", "extAddTriggerLog", req => SmsServerCall(req, "error", HandleTriggerLogList));
        }

        /// <summary>A token for the SMS host, for a signed-in operator. Reply {code (0 = ok), data:{token, createtime, expires_in(ms)}}.</summary>
        public Reply HandleSmsAccessToken(Request req)
        {
            lock (Store.Sync)
            {
                Session s = Store.FindSession(req.ParamLong("SID"), req.ParamLong("access_id"), req.ParamLong("OperatorID"));
                if (s == null) return Reply.Json(new JObject { { "code", SmsNotLogin }, { "msg", "not logged in" } });
                Account acc = Store.FindAccount(s.accountid);
                acc.smstokens.RemoveAll(t => t.expires < DateTime.Now);
                SmsToken token = new SmsToken { token = Guid.NewGuid().ToString("N"), operatorid = s.operatorid, createtime = DateTime.Now };
                token.expires = token.createtime.AddMilliseconds(TokenLifeMs);
                acc.smstokens.Add(token);
                JObject data = new JObject { { "token", token.token }, { "createtime", token.createtime }, { "expires_in", TokenLifeMs } };
                return Reply.Json(new JObject { { "code", 0 }, { "data", data } });
            }
        }

        /// <summary>SMS host calls: the token must be live for the account (-1), the account and the operator's role need SMS (-2).</summary>
        private Reply SmsCall(Request req, Func<Request, Account, Operator, JObject> handler)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("aid"));
                SmsToken token = acc == null ? null : acc.smstokens.FirstOrDefault(t => t.token == req.Q("token") && t.expires > DateTime.Now);
                Operator op = token == null ? null : acc.FindOperator(token.operatorid);
                if (op == null) return SmsError(SmsNotLogin);
                Role role = acc.roles.FirstOrDefault(r => r.roleid == op.roleid);
                if ((acc.accountpermission & AccountSmsPermission) == 0 || role == null || (role.permission & OperatorSmsPermission) == 0)
                {
                    return SmsError(SmsNoPermission);
                }
                return Reply.Json(handler(req, acc, op));
            }
        }

        private static Reply SmsError(int code)
        {
            return Reply.Json(SmsResult(code));
        }

        private static JObject SmsResult(int code)
        {
            return new JObject { { "error", code != 0 }, { "code", code } };
        }

        /// <summary>Send a text: func_num = the numbers (comma separated), sim_id = the sending line, msg = the text. Delivery is not done: each text is recorded as sent.</summary>
        private JObject HandleSmsSend(Request req, Account acc, Operator op)
        {
            string msg = req.Field("msg") ?? "";
            List<string> numbers = Split(req.Field("func_num"));
            if (msg.Trim().Length == 0 || numbers.Count == 0) return SmsResult(SmsParamError);
            SmsMessage message = new SmsMessage { id = acc.smsmsgs.Select(m => m.id).DefaultIfEmpty().Max() + 1, msg = msg };
            acc.smsmsgs.Add(message);
            List<SmsRecord> sent = new List<SmsRecord>();
            foreach (string number in numbers)
            {
                SmsRecord r = new SmsRecord
                {
                    id = acc.sms.Select(x => x.id).DefaultIfEmpty().Max() + 1,
                    sim_id = req.Field("sim_id") ?? "",
                    rec_num = number,
                    content = msg,
                    msg_id = message.id,
                    send_state = 1,
                    operatorid = op.operatorid,
                    create_time = DateTime.Now,
                };
                acc.sms.Add(r);
                sent.Add(r);
            }
            JObject result = SmsResult(0);
            result["data"] = JArray.FromObject(sent, JsonSerializer.Create(Wire.Settings));
            result["count"] = sent.Count;
            return result;
        }

        /// <summary>The SMS log, newest first, filtered (sim_id, state = send_state, clid exact; rec_num part of the number) and paged; msgdata = the texts the page's rows point to.</summary>
        private JObject HandleSmsList(Request req, Account acc, Operator op)
        {
            IEnumerable<SmsRecord> rows = acc.sms;
            string sim = req.Field("sim_id"), state = req.Field("state"), num = req.Field("rec_num"), clid = req.Field("clid");
            if (!string.IsNullOrEmpty(sim)) rows = rows.Where(r => r.sim_id == sim);
            if (!string.IsNullOrEmpty(state)) rows = rows.Where(r => r.send_state.ToString() == state);
            if (!string.IsNullOrEmpty(num)) rows = rows.Where(r => r.rec_num.Contains(num));
            if (!string.IsNullOrEmpty(clid)) rows = rows.Where(r => r.clid == clid);
            List<SmsRecord> all = rows.OrderByDescending(r => r.create_time).ThenByDescending(r => r.id).ToList();
            List<SmsRecord> page = Page(all, req);
            JObject result = SmsResult(0);
            result["data"] = JArray.FromObject(page, JsonSerializer.Create(Wire.Settings));
            result["msgdata"] = JArray.FromObject(acc.smsmsgs.Where(m => page.Any(r => r.msg_id == m.id)));
            result["count"] = all.Count;
            return result;
        }

        /// <summary>Delete records: data = url-encoded JSON of the page's argument, holding ids (array or comma list) or id.</summary>
        private JObject HandleSmsDelete(Request req, Account acc, Operator op)
        {
            JObject arg = Decode(req.Field("data"));
            List<long> ids = Ids(arg == null ? null : arg["ids"] ?? arg["id"]);
            if (ids.Count == 0) return SmsResult(SmsParamError);
            int removed = acc.sms.RemoveAll(r => ids.Contains(r.id));
            JObject result = SmsResult(0);
            result["count"] = removed;
            return result;
        }

        /// <summary>One record of the log sent again (recorded as sent now).</summary>
        private JObject HandleSmsResend(Request req, Account acc, Operator op)
        {
            SmsRecord r = acc.sms.FirstOrDefault(x => x.id == req.ParamLong("id"));
            if (r == null) return SmsResult(SmsParamError);
            r.send_state = 1;
            r.create_time = DateTime.Now;
            r.operatorid = op.operatorid;
            JObject result = SmsResult(0);
            result["data"] = JObject.FromObject(r, JsonSerializer.Create(Wire.Settings));
            return result;
        }

        /// <summary>Mass-text tasks, newest first, filtered (id, sendType exact; title part) and paged.</summary>
        private JObject HandleTangramTasks(Request req, Account acc, Operator op)
        {
            IEnumerable<SmsTask> rows = acc.smstasks;
            string id = req.Field("id"), sendType = req.Field("sendType"), title = req.Field("title");
            if (!string.IsNullOrEmpty(id)) rows = rows.Where(t => t.id.ToString() == id);
            if (!string.IsNullOrEmpty(sendType)) rows = rows.Where(t => t.sendType.ToString() == sendType);
            if (!string.IsNullOrEmpty(title)) rows = rows.Where(t => t.title.Contains(title));
            List<SmsTask> all = rows.OrderByDescending(t => t.id).ToList();
            JObject result = SmsResult(0);
            result["data"] = JArray.FromObject(Page(all, req), JsonSerializer.Create(Wire.Settings));
            result["total"] = all.Count;
            return result;
        }

        /// <summary>
        /// Start a task (data = url-encoded JSON: id of a saved task, or title, content, phones of a new one; sendType 0 now, 1 at sendTime).
        /// Each number costs one text of the account's balance; a task sent now is recorded as sent, a timed one waits.
        /// </summary>
        private JObject HandleTangramStart(Request req, Account acc, Operator op)
        {
            JObject arg = Decode(req.Field("data"));
            if (arg == null) return SmsResult(TangramParamError);
            long id = Ids(arg["id"]).FirstOrDefault();
            SmsTask task = acc.smstasks.FirstOrDefault(t => t.id == id);
            if (id != 0 && task == null) return SmsResult(TangramParamError);
            if (task == null)
            {
                task = new SmsTask { id = acc.smstasks.Select(t => t.id).DefaultIfEmpty().Max() + 1, operatorid = op.operatorid, createtime = DateTime.Now };
            }
            else if (task.state != SmsTask.Saved)
            {
                return SmsResult(TangramBadState);
            }
            if (arg["title"] != null) task.title = (string)arg["title"];
            if (arg["content"] != null) task.content = (string)arg["content"];
            if (arg["phones"] != null) task.phones = arg["phones"] is JArray ? string.Join(",", arg["phones"].Select(p => (string)p)) : (string)arg["phones"];
            int count = Split(task.phones).Count;
            if (string.IsNullOrWhiteSpace(task.content) || count == 0) return SmsResult(TangramParamError);
            if (acc.smsbalance < count) return SmsResult(TangramNoBalance);
            task.sendType = arg["sendType"] == null ? 0 : (int)arg["sendType"];
            DateTime sendTime;
            task.sendTime = DateTime.TryParse((string)arg["sendTime"], out sendTime) ? sendTime : DateTime.Now;
            task.sendcount = count;
            task.state = task.sendType == 0 ? SmsTask.Sent : SmsTask.Waiting;
            acc.smsbalance -= count;
            if (!acc.smstasks.Contains(task)) acc.smstasks.Add(task);
            JObject result = SmsResult(0);
            result["data"] = JObject.FromObject(task, JsonSerializer.Create(Wire.Settings));
            return result;
        }

        /// <summary>Pay back a cancelled task: its texts return to the account's balance (once).</summary>
        private JObject HandleTangramPayBack(Request req, Account acc, Operator op)
        {
            SmsTask task = acc.smstasks.FirstOrDefault(t => t.id == req.ParamLong("id"));
            if (task == null) return SmsResult(TangramParamError);
            if (task.state != SmsTask.Cancelled) return SmsResult(TangramBadState);
            acc.smsbalance += task.sendcount;
            task.state = SmsTask.PaidBack;
            return SmsResult(0);
        }

        /// <summary>Cancel a task not sent yet (data = url-encoded JSON holding its id).</summary>
        private JObject HandleTangramCancel(Request req, Account acc, Operator op)
        {
            JObject arg = Decode(req.Field("data"));
            SmsTask task = arg == null ? null : acc.smstasks.FirstOrDefault(t => t.id == Ids(arg["id"]).FirstOrDefault());
            if (task == null) return SmsResult(TangramParamError);
            if (task.state != SmsTask.Saved && task.state != SmsTask.Waiting) return SmsResult(TangramBadState);
            task.state = SmsTask.Cancelled;
            return SmsResult(0);
        }

        /// <summary>Call-centre server calls of frmSms: the session (s, aid, opid) must be live; a refusal sets the reply's flag (success false / error true).</summary>
        private Reply SmsServerCall(Request req, string flag, Func<Request, Account, Operator, JObject> handler)
        {
            lock (Store.Sync)
            {
                Session s = Store.FindSession(req.ParamLong("s"), req.ParamLong("aid"), req.ParamLong("opid"));
                Account acc = s == null ? null : Store.FindAccount(s.accountid);
                JObject result = acc == null ? null : handler(req, acc, acc.FindOperator(s.operatorid));
                bool ok = result != null;
                if (result == null) result = new JObject();
                result[flag] = flag == "success" ? ok : !ok;
                return Reply.Json(result);
            }
        }

        /// <summary>Triggers, filtered by keyword (name or content) and paged: {result, total}.</summary>
        private JObject HandleTriggerList(Request req, Account acc, Operator op)
        {
            string keyword = req.Field("keyword");
            List<SmsTrigger> all = acc.smstriggers
                .Where(t => string.IsNullOrEmpty(keyword) || t.name.Contains(keyword) || t.content.Contains(keyword))
                .OrderBy(t => t.triggerId).ToList();
            return new JObject { { "result", JArray.FromObject(Page(all, req), JsonSerializer.Create(Wire.Settings)) }, { "total", all.Count } };
        }

        /// <summary>A new trigger from data (url-encoded JSON); it needs a name and a text.</summary>
        private JObject HandleTriggerSave(Request req, Account acc, Operator op)
        {
            JObject arg = Decode(req.Field("data"));
            SmsTrigger t = new SmsTrigger { triggerId = acc.smstriggers.Select(x => x.triggerId).DefaultIfEmpty().Max() + 1, operatorid = op.operatorid, createtime = DateTime.Now };
            if (arg == null || !t.Set(arg)) return null;
            acc.smstriggers.Add(t);
            return new JObject { { "result", t.triggerId } };
        }

        /// <summary>Change trigger triggerId with the fields given in data.</summary>
        private JObject HandleTriggerEdit(Request req, Account acc, Operator op)
        {
            JObject arg = Decode(req.Field("data"));
            SmsTrigger t = acc.smstriggers.FirstOrDefault(x => x.triggerId == req.ParamLong("triggerId"));
            if (t == null || arg == null) return null;
            SmsTrigger edited = (SmsTrigger)t.MemberwiseCopy();
            if (!edited.Set(arg)) return null;
            acc.smstriggers[acc.smstriggers.IndexOf(t)] = edited;
            return new JObject();
        }

        private JObject HandleTriggerDelete(Request req, Account acc, Operator op)
        {
            long id = req.ParamLong("triggerId");
            if (acc.smstriggers.RemoveAll(x => x.triggerId == id) == 0) return null;
            acc.smstriggerlogs.RemoveAll(l => l.triggerId == id);
            return new JObject();
        }

        /// <summary>The texts the triggers sent, newest first, filtered by keywords (number, trigger name or text) and paged: {data, total}.</summary>
        private JObject HandleTriggerLogList(Request req, Account acc, Operator op)
        {
            string keywords = req.Field("keywords");
            List<SmsTriggerLog> all = acc.smstriggerlogs
                .Where(l => string.IsNullOrEmpty(keywords) || l.phone.Contains(keywords) || l.triggername.Contains(keywords) || l.content.Contains(keywords))
                .OrderByDescending(l => l.createtime).ThenByDescending(l => l.id).ToList();
            return new JObject { { "data", JArray.FromObject(Page(all, req), JsonSerializer.Create(Wire.Settings)) }, { "total", all.Count } };
        }

        /// <summary>Page currPage (from 1) of pageSize rows (all rows when pageSize is 0).</summary>
        private static List<T> Page<T>(List<T> all, Request req)
        {
            int page = (int)Math.Max(1, req.ParamLong("currPage", 1));
            int size = (int)req.ParamLong("pageSize");
            return size <= 0 ? all : all.Skip((page - 1) * size).Take(size).ToList();
        }

        /// <summary>The client's HttpUtility.UrlEncode(JSON) field back to a JObject (null when absent or not an object).</summary>
        private static JObject Decode(string field)
        {
            if (string.IsNullOrEmpty(field)) return null;
            try
            {
                return JsonConvert.DeserializeObject(WebUtility.UrlDecode(field)) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Ids from a number, a comma list or an array.</summary>
        private static List<long> Ids(JToken token)
        {
            IEnumerable<string> parts = token == null ? new string[0] : token is JArray ? token.Select(x => (string)x) : Split((string)token);
            List<long> ids = new List<long>();
            foreach (string p in parts)
            {
                long id;
                if (long.TryParse(p, out id)) ids.Add(id);
            }
            return ids;
        }

        private static List<string> Split(string list)
        {
            return (list ?? "").Split(new[] { ',', ';', '，', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }

    public partial class Account
    {
        /// <summary>Texts the account may still send in mass texts.</summary>
        public int smsbalance;
        /// <summary>The SMS log: every text sent (delivery itself is not done).</summary>
        public List<SmsRecord> sms = new List<SmsRecord>();
        /// <summary>The texts the log's rows point to (msg_id).</summary>
        public List<SmsMessage> smsmsgs = new List<SmsMessage>();
        public List<SmsTask> smstasks = new List<SmsTask>();
        public List<SmsTrigger> smstriggers = new List<SmsTrigger>();
        public List<SmsTriggerLog> smstriggerlogs = new List<SmsTriggerLog>();
        [JsonIgnore]
        public List<SmsToken> smstokens = new List<SmsToken>();
    }

    public class SmsToken
    {
        public string token;
        public long operatorid;
        public DateTime createtime;
        public DateTime expires;
    }

    /// <summary>One text of the SMS log, with the fields the client's sheet and export read.</summary>
    public class SmsRecord
    {
        public long id;
        public string sim_id = "";
        public string rec_num = "";
        public string clid = "";
        public string contact_name = "";
        public string contact_company = "";
        public string content = "";
        public long msg_id;
        /// <summary>0 failed, 1 sent (received within seconds), 2 offline (sent after connection).</summary>
        public int send_state;
        public long operatorid;
        public DateTime create_time;
    }

    public class SmsMessage
    {
        public long id;
        public string msg = "";
    }

    /// <summary>A mass-text ("tangram") task.</summary>
    public class SmsTask
    {
        public const int Saved = 0, Waiting = 1, Sent = 2, Cancelled = 3, PaidBack = 4;

        public long id;
        public string title = "";
        public string content = "";
        public string phones = "";
        /// <summary>0 send now, 1 send at sendTime.</summary>
        public int sendType;
        public DateTime sendTime;
        public int sendcount;
        public int state;
        public long operatorid;
        public DateTime createtime;
    }

    /// <summary>A text sent on an event (e.g. after a call).</summary>
    public class SmsTrigger
    {
        public long triggerId;
        public string name = "";
        public string triggerevent = "";
        public string content = "";
        public int state = 1;
        public long operatorid;
        public DateTime createtime;

        /// <summary>Takes the fields present in arg; false when the result lacks a name or a text.</summary>
        public bool Set(JObject arg)
        {
            if (arg["name"] != null) name = (string)arg["name"] ?? "";
            if (arg["triggerevent"] != null) triggerevent = (string)arg["triggerevent"] ?? "";
            if (arg["content"] != null) content = (string)arg["content"] ?? "";
            if (arg["state"] != null) state = (int)arg["state"];
            return name.Trim().Length > 0 && content.Trim().Length > 0;
        }

        public object MemberwiseCopy()
        {
            return MemberwiseClone();
        }
    }

    public class SmsTriggerLog
    {
        public long id;
        public long triggerId;
        public string triggername = "";
        public string phone = "";
        public string content = "";
        public int send_state = 1;
        public DateTime createtime;
    }
}
