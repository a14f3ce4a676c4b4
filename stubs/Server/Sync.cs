// Part of the stand-in for the call-centre server (stubs/Server): the data syncs the client polls
// (SynchCommonData: dictionaries, work orders, the state check, the cloud tasks) and the access token
// (SettingCacheManager.GetSMSAccessToken).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        /// <summary>Sync payloads: dates as the client reads them; absent dates left out (the client's DateTime fields cannot take null).</summary>
        private static readonly JsonSerializer SyncJson = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateFormatString = Wire.Settings.DateFormatString,
            NullValueHandling = NullValueHandling.Ignore,
        });

        private void RegisterSyncRoutes()
        {
            // POST {ServerURL}/WebApi/Client/<name>/{AccountID}?v=ticks, multipart OperatorID, SID, action=searchkey (+ fields)
            Route("/WebApi/Client/DownLoadDictionaryData/*", "searchkey", HandleDownLoadDictionaryData);
            Route("/WebApi/Client/DownLoadWorkOrders/*", "searchkey", HandleDownLoadWorkOrders);
            Route("/WebApi/Client/ChecHandleState/*", "searchkey", HandleCheckHandleState);
            // POST http://{Config.MPHost}/WebApi/Mobile/GetCloudTask/{AccountID}?v=ticks, token, appid, openid, apptype, kind
            Route("/WebApi/Mobile/GetCloudTask/*", "searchkey", HandleGetCloudTask);
        }

        /// <summary>{success, message, custom}: success true when done; on failure false with the reason.</summary>
        private static JObject SyncResult(bool success, string message, object custom)
        {
            return new JObject
            {
                { "success", success },
                { "message", message ?? "" },
                { "custom", custom == null ? JValue.CreateNull() : JToken.FromObject(custom, SyncJson) },
            };
        }

        /// <summary>The account of the path ({AccountID}) when the caller's session (the SID and OperatorID fields) is live in it; else null and why.</summary>
        private Account SyncAccount(Request req, out Session session, out string error)
        {
            long accountid;
            long.TryParse(req.PathArg, out accountid);
            Account acc = Store.FindAccount(accountid);
            session = acc == null ? null : Store.FindSession(req.ParamLong("SID"), accountid, req.ParamLong("OperatorID"));
            error = acc == null ? "账号不存在" : session == null ? "登录已失效，请重新登录" : null;
            return error == null ? acc : null;
        }

        /// <summary>The items changed after the client's ticks, oldest first, at most maxcount (the client asks again when it gets maxcount).</summary>
        private static List<T> ChangedSince<T>(IEnumerable<T> items, Func<T, long> ticks, Request req)
        {
            long since = req.ParamLong("ticks");
            int maxcount = (int)req.ParamLong("maxcount");
            IEnumerable<T> changed = items.Where(i => ticks(i) > since).OrderBy(ticks);
            return (maxcount > 0 ? changed.Take(maxcount) : changed).ToList();
        }

        /// <summary>Dictionary items changed since ticks. Plain JSON {success, message, custom:[DictionaryItem]}.</summary>
        public Reply HandleDownLoadDictionaryData(Request req)
        {
            lock (Store.Sync)
            {
                Session session;
                string error;
                Account acc = SyncAccount(req, out session, out error);
                if (acc == null) return Reply.Json(SyncResult(false, error, null));
                return Reply.Json(SyncResult(true, "", ChangedSince(acc.dictitems, d => d.ticks, req)));
            }
        }

        /// <summary>
        /// The account's work orders changed since ticks (all of them, deleted ones too: the client keeps the whole set and counts
        /// per operator itself). base64(gzip(JSON)) {success, message, custom:[WorkOrderItem]}.
        /// </summary>
        public Reply HandleDownLoadWorkOrders(Request req)
        {
            lock (Store.Sync)
            {
                Session session;
                string error;
                Account acc = SyncAccount(req, out session, out error);
                if (acc == null) return Reply.Packed(SyncResult(false, error, null));
                return Reply.Packed(SyncResult(true, "", ChangedSince(acc.workorderitems, w => w.ticks, req)));
            }
        }

        /// <summary>
        /// Untreated counts: leave messages, the caller's work orders and all work orders (an untreated work order is being
        /// handled, state 1, and has no handle time yet, as the client's WorkOrderData.GetUntreatedCount counts them).
        /// Plain JSON {success, message, custom:{untreatedlm, untreatedwo, untreatedawo}}.
        /// </summary>
        public Reply HandleCheckHandleState(Request req)
        {
            lock (Store.Sync)
            {
                Session session;
                string error;
                Account acc = SyncAccount(req, out session, out error);
                if (acc == null) return Reply.Json(SyncResult(false, error, null));
                List<WorkOrderRecord> untreated = acc.workorderitems.Where(w => w.state == 1 && w.handletime == null).ToList();
                return Reply.Json(SyncResult(true, "", new JObject
                {
                    { "untreatedlm", acc.leavemsgs.Count(m => m.state == 0) },
                    { "untreatedwo", untreated.Count(w => w.handler == session.operatorid) },
                    { "untreatedawo", untreated.Count },
                }));
            }
        }

        /// <summary>
        /// The mobile platform's cloud tasks of the account's app: those of the app type and kind asked for (and of the
        /// fan, when an openid is given). Plain JSON {success, message, custom:[DummyCloudTaskItem]}.
        /// </summary>
        public Reply HandleGetCloudTask(Request req)
        {
            lock (Store.Sync)
            {
                long accountid;
                long.TryParse(req.PathArg, out accountid);
                Account acc = Store.FindAccount(accountid);
                string appid = req.Field("appid") ?? "";
                if (acc == null) return Reply.Json(SyncResult(false, "账号不存在", null));
                if (appid != acc.appid) return Reply.Json(SyncResult(false, "公众号应用不存在", null));
                long apptype = req.ParamLong("apptype");
                long kind = req.ParamLong("kind");
                string openid = req.Field("openid") ?? "";
                List<CloudTaskRecord> tasks = acc.cloudtasks
                    .Where(t => t.appid == appid && t.apptype == apptype && t.kind == kind && (openid == "" || t.openid == openid))
                    .OrderBy(t => t.createtime).ToList();
                return Reply.Json(SyncResult(true, "", tasks));
            }
        }
    }

    public partial class Account
    {
        /// <summary>Dictionary items (the client's DictionaryItem): kind 1 customer types, 2 customer groups, 4 call results.</summary>
        public List<DictionaryRecord> dictitems = new List<DictionaryRecord>();
        public List<WorkOrderRecord> workorderitems = new List<WorkOrderRecord>();
        /// <summary>Visitors' leave messages; only their count of untreated ones (state 0) goes out.</summary>
        public List<LeaveMessageRecord> leavemsgs = new List<LeaveMessageRecord>();
        public List<CloudTaskRecord> cloudtasks = new List<CloudTaskRecord>();
    }

    /// <summary>= the client's DictionaryItem.</summary>
    public class DictionaryRecord
    {
        public long dictid;
        public string name = "";
        public string content = "";
        public int kind;
        public int seq;
        public int isdel;
        public long ticks;
        public long pid;
        public int num;
    }

    /// <summary>= the client's WorkOrderItem (deadline and handletime null while unset).</summary>
    public class WorkOrderRecord
    {
        public long id;
        public DateTime createtime;
        /// <summary>0 new, 1 being handled, 2/3 in progress, 5 ended.</summary>
        public int state;
        public int typeid;
        public int creator;
        public int allotoperatorid;
        public int groupid;
        public string cc = "";
        public int channel;
        public DateTime? deadline;
        public DateTime? handletime;
        public int handler;
        public string replys = "";
        public int level;
        public string content = "";
        public int contenttype;
        public int isdel;
        public long ticks;
        public string visitorid = "";
        public long sessionid;
    }

    public class LeaveMessageRecord
    {
        public long id;
        public string visitorid = "";
        public string content = "";
        public DateTime createtime;
        /// <summary>0 untreated, 1 treated.</summary>
        public int state;
    }

    /// <summary>= the client's DummyCloudTaskItem.</summary>
    public class CloudTaskRecord
    {
        public string id = "";
        public int kind;
        public long accountid;
        public string appid = "";
        public int apptype;
        public DateTime createtime;
        public int status;
        public string weekdays = "";
        public string daytime = "";
        public string runtime = "";
        public string lastrundate = "";
        public int state;
        public string taskname = "";
        public int operatorid;
        public string openid = "";
        public int msgtype;
        public string content = "";
        public string appname = "";
        public string other = "";
        public int sendcount;
        public int send_true_count;
        public int send_false_count;
        public string openname = "";
        public string operatorname = "";
        public string mediaid = "";
        public string meida_id = "";
    }
}
