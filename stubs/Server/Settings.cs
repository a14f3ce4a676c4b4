// Part of the stand-in for the call-centre server (stubs/Server): the settings window (frmSetting) - operator management,
// my profile, group settings, on-duty schedule, voice and cost settings, uploaded sound files and avatars.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        // frmSetting.SybeTecHttpRequest(api, act, ...) posts to /FENSALIX_Server/Handle/{api}.ashx?accountId=&timeStamp=&opId=&sessionId=, action=act.
        // Its readers: "success" is an error flag (false = done) with "msg"/"error"/"value"; clientApi's readers use "error".
        private const string Handle = "/FENSALIX_Server/Handle/";

        private void RegisterSettingsRoutes()
        {
            // operator management (JsOperatorObject): api "nWinFormium", data = the operator's JSON
            Route(Handle + "nWinFormium.ashx", "operator/list", req => WithCaller(req, OperatorList));
            foreach (string act in new[] { "operator/add", "operator/save", "operator/update", "operator/delete" })
            {
                string verb = act.Substring("operator/".Length);
                Route(Handle + "nWinFormium.ashx", act, req => WithCaller(req, (acc, op) => OperatorWrite(acc, verb, req.Field("data"))));
            }
            // the operator list page (JsCustomObject): api "clientApi"
            Route(Handle + "clientApi.ashx", "SybeTecHttpRequest", req => WithCaller(req, (acc, op) => ClientApiRequest(acc, req)));
            Route(Handle + "clientApi.ashx", "insertOperator", req => WithCaller(req, (acc, op) => OperatorPage(acc, req)));
            Route(Handle + "clientApi.ashx", "UploadOperator", req => WithCaller(req, (acc, op) => ErrorFlag(OperatorWrite(acc, "save", req.Field("operator")))));
            Route(Handle + "clientApi.ashx", "selectOperatorPage", req => WithCaller(req, (acc, op) => ClientSetting(acc, "operatorpage_" + op.operatorid, req.Field("id"))));
            Route(Handle + "clientApi.ashx", "SetSkipUpdate", req => WithCaller(req, (acc, op) => ClientSetting(acc, "skipupdate_" + req.Field("type"), req.Field("params"))));
            Route(Handle + "clientApi.ashx", "uploadSoundFile", req => WithCaller(req, (acc, op) => UploadSound(acc, req)));
            // my profile (JsUserInfoObject, JsOperatorObject.modifyUserInfo/modifyPasswordInfo): api "POST"
            Route(Handle + "POST.ashx", "/user/getUserInfo", req => WithCaller(req, (acc, op) => Reply.Json(new JObject { { "success", false }, { "data", op.ToWire() } })));
            Route(Handle + "POST.ashx", "/user/updateName", req => WithCaller(req, (acc, op) => UpdateName(acc, op, req)));
            Route(Handle + "POST.ashx", "/user/updateInfo", req => WithCaller(req, (acc, op) => UpdateProfile(op, req)));
            Route(Handle + "POST.ashx", "/user/updatePassword", req => WithCaller(req, (acc, op) => UpdatePassword(op, req)));
            Route("/upload/avatar", req => WithCaller(req, (acc, op) => UploadAvatar(acc, op, req)));
            // group settings (frmSetting.GetSettings/UpdateSettings) and the on-duty schedule (JsOnDutyObject)
            Route(Handle + "API_Setting.ashx", "gets", req => WithCaller(req, (acc, op) => GetSettings(acc, req)));
            Route(Handle + "API_Setting.ashx", "update", req => WithCaller(req, (acc, op) => UpdateSettings(acc, req)));
            Route(Handle + "POST.ashx", "finger_api.php", req => WithCaller(req, (acc, op) => OnDuty(acc, req)));
            Route("/finger_api.php", req => WithCaller(req, (acc, op) => OnDuty(acc, req)));
            // voice settings (JsVoiceSettings: api "GET") and cost ratio (JsCostSettings: api "POST")
            Route(Handle + "GET.ashx", "GetVoice", req => WithCaller(req, (acc, op) => SaveVoice(acc, req)));
            Route(Handle + "GET.ashx", "配置讲话声音", req => WithCaller(req, (acc, op) => LoadVoice(acc, "speak")));
            Route(Handle + "GET.ashx", "配置回复声音", req => WithCaller(req, (acc, op) => LoadVoice(acc, "reply")));
            Route(Handle + "POST.ashx", "UpdateWebsiteCostApi", req => WithCaller(req, (acc, op) => SaveCostRatio(acc, req)));
        }

        /// <summary>Runs the handler for the signed-in caller (account + operator + live session), under the store lock.</summary>
        private Reply WithCaller(Request req, Func<Account, Operator, Reply> handler)
        {
            long accountid = req.ParamLong("accountId");
            long operatorid = req.ParamLong("opId", req.ParamLong("OperatorID"));
            long sid = req.ParamLong("sessionId", req.ParamLong("SID"));
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(accountid);
                Operator op = acc == null ? null : acc.FindOperator(operatorid);
                if (op == null || Store.FindSession(sid, accountid, operatorid) == null)
                {
                    return Reply.Json(new JObject { { "success", true }, { "error", true }, { "msg", "not_login" } });
                }
                return handler(acc, op);
            }
        }

        private static Reply Done(JObject extra = null)
        {
            JObject o = new JObject { { "success", false }, { "error", false }, { "msg", "" } };
            if (extra != null) o.Merge(extra);
            return Reply.Json(o);
        }

        private static Reply Failed(string code)
        {
            return Reply.Json(new JObject { { "success", true }, { "error", code }, { "msg", code } });
        }

        /// <summary>clientApi's readers take "error" as a bool flag.</summary>
        private static Reply ErrorFlag(Reply reply)
        {
            JObject o = JObject.Parse(System.Text.Encoding.UTF8.GetString(reply.Body));
            o["error"] = o.Value<bool>("success");
            return Reply.Json(o);
        }

        private static JObject ParseObject(string json)
        {
            try
            {
                return string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // ---- operators --------------------------------------------------------------------------------------

        private Reply OperatorList(Account acc, Operator op)
        {
            JObject data = new JObject
            {
                { "dbMap", new JArray(acc.operators.Select(o => o.ToWire())) },
                { "roleMap", JArray.FromObject(acc.groups) },
                { "roleLevelMap", JArray.FromObject(acc.roles) },
                { "pageMap", JArray.FromObject(acc.generals, JsonSerializer.Create(Wire.Settings)) },
            };
            return Done(new JObject { { "data", data } });
        }

        /// <summary>add / save (add when operatorid is 0) / update / delete one operator given as JSON.</summary>
        private Reply OperatorWrite(Account acc, string verb, string json)
        {
            JObject data = ParseObject(json);
            if (data == null) return Failed("data_error");
            long id = data.Value<long?>("operatorid") ?? 0;
            if (verb == "save") verb = id == 0 ? "add" : "update";
            Operator target = acc.FindOperator(id);
            switch (verb)
            {
                case "add":
                    string name = data.Value<string>("operatorname");
                    if (string.IsNullOrWhiteSpace(name)) return Failed("name_empty");
                    if (acc.FindOperatorByName(name) != null) return Failed("name_exists");
                    target = new Operator { operatorid = acc.operators.Count == 0 ? 1 : acc.operators.Max(o => o.operatorid) + 1, password = data.Value<string>("password") ?? "" };
                    ApplyFields(target, data, "operatorid", "password");
                    acc.operators.Add(target);
                    return Done(new JObject { { "data", target.ToWire() } });
                case "update":
                    if (target == null) return Failed("not_found");
                    string newName = data.Value<string>("operatorname");
                    if (newName != null && acc.operators.Any(o => o != target && string.Equals(o.operatorname, newName, StringComparison.OrdinalIgnoreCase))) return Failed("name_exists");
                    ApplyFields(target, data, "operatorid", "password");
                    return Done(new JObject { { "data", target.ToWire() } });
                case "delete":
                    List<long> ids = (data.Value<string>("operatorids") ?? id.ToString()).Split(',').Select(s => long.TryParse(s, out long v) ? v : 0).ToList();
                    int removed = acc.operators.RemoveAll(o => ids.Contains(o.operatorid));
                    return removed == 0 ? Failed("not_found") : Done();
            }
            return Failed("unknown_action");
        }

        /// <summary>Copies the JSON's values onto the operator's wire fields (not the listed ones).</summary>
        private static void ApplyFields(Operator op, JObject data, params string[] except)
        {
            JObject current = op.ToWire();
            foreach (JProperty p in data.Properties())
            {
                if (current[p.Name] == null || except.Contains(p.Name)) continue;
                // an empty text leaves a number or date as it is
                if (current[p.Name].Type != JTokenType.String && p.Value.Type == JTokenType.String && (string)p.Value == "") continue;
                current[p.Name] = p.Value;
            }
            JsonConvert.PopulateObject(current.ToString(), op, Wire.Settings);
        }

        /// <summary>The operator page's generic request: url = the operator action, params = its data.</summary>
        private Reply ClientApiRequest(Account acc, Request req)
        {
            string url = (req.Field("url") ?? "").Trim('/');
            if (!url.StartsWith("operator/")) return Reply.Json(new JObject { { "error", true }, { "msg", "unknown_url" } });
            return ErrorFlag(OperatorWrite(acc, url.Substring("operator/".Length), req.Field("params")));
        }

        /// <summary>A page of operators: currPage (1-based), pageSize, type = group id (empty/0/"all" = every group).</summary>
        private Reply OperatorPage(Account acc, Request req)
        {
            long page = Math.Max(1, req.ParamLong("currPage", 1));
            long size = Math.Max(1, req.ParamLong("pageSize", 10));
            long groupid = req.ParamLong("type");
            List<Operator> all = acc.operators.Where(o => groupid <= 0 || o.groupid == groupid).OrderBy(o => o.operatorid).ToList();
            JArray list = new JArray(all.Skip((int)((page - 1) * size)).Take((int)size).Select(o => o.ToWire()));
            return Reply.Json(new JObject { { "error", false }, { "list", list }, { "total", all.Count } });
        }

        /// <summary>Records a client setting of the account and answers done.</summary>
        private Reply ClientSetting(Account acc, string key, string value)
        {
            acc.clientsettings[key] = value ?? "";
            return Reply.Json(new JObject { { "error", false } });
        }

        private Reply UploadSound(Account acc, Request req)
        {
            PostedFile file = req.File();
            if (file == null || file.Data.Length == 0) return Reply.Json(new JObject { { "error", true }, { "message", "no_file" } });
            string name = "sound_" + (acc.sounds.Count + 1) + (req.Field("fileExt") ?? "");
            acc.sounds.Add(new SoundFile { name = name, filename = file.FileName, size = file.Data.Length, data = file.Data });
            return Reply.Json(new JObject { { "error", false }, { "message", name } });
        }

        // ---- my profile ---------------------------------------------------------------------------------------

        private static readonly string[] NotProfile = { "operatorid", "operatorname", "groupid", "roleid", "status", "password", "ticks", "sessionid" };

        /// <summary>Renames the signed-in operator (OperatorName, unique in the account) and saves the other fields sent.</summary>
        private Reply UpdateName(Account acc, Operator op, Request req)
        {
            string name = req.Field("OperatorName");
            if (string.IsNullOrWhiteSpace(name)) return Failed("name_empty");
            if (acc.operators.Any(o => o != op && string.Equals(o.operatorname, name, StringComparison.OrdinalIgnoreCase))) return Failed("name_exists");
            op.operatorname = name;
            return UpdateProfile(op, req);
        }

        private Reply UpdateProfile(Operator op, Request req)
        {
            JObject data = new JObject();
            foreach (KeyValuePair<string, string> f in req.Fields) data[f.Key] = f.Value;
            ApplyFields(op, data, NotProfile);
            return Done(new JObject { { "data", op.ToWire() } });
        }

        private Reply UpdatePassword(Operator op, Request req)
        {
            if (req.Field("oldpwd") != op.password) return Failed("oldpwd_error");
            string newpwd = req.Field("newpwd");
            if (string.IsNullOrEmpty(newpwd)) return Failed("newpwd_empty");
            op.password = newpwd;
            return Done();
        }

        /// <summary>Stores the picture as the operator's avatar; the reply's data is its file name (under upload/avatar/{account}/).</summary>
        private Reply UploadAvatar(Account acc, Operator op, Request req)
        {
            PostedFile file = req.File();
            if (file == null || file.Data.Length == 0) return Failed("no_file");
            op.avatar = op.operatorid + Path.GetExtension(file.FileName ?? "");
            acc.avatars[op.avatar] = file.Data;
            return Done(new JObject { { "data", op.avatar } });
        }

        // ---- group settings, on duty ---------------------------------------------------------------------------

        private Dictionary<string, JToken> SettingGroup(Account acc, long groupid)
        {
            string key = Math.Max(1, groupid).ToString();
            Dictionary<string, JToken> group;
            if (!acc.settings.TryGetValue(key, out group)) acc.settings[key] = group = new Dictionary<string, JToken>();
            return group;
        }

        private static string UrlDecode(string s)
        {
            return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>parms = [{paramname, ...}]: the stored value of each (paramvalue; null when unset).</summary>
        private Reply GetSettings(Account acc, Request req)
        {
            Dictionary<string, JToken> group = SettingGroup(acc, req.ParamLong("groupID", 1));
            JArray names = JArray.Parse(req.Field("parms") ?? "[]");
            return Done(new JObject { { "data", SettingValues(group, names) } });
        }

        private static JArray SettingValues(Dictionary<string, JToken> group, JArray names)
        {
            JArray result = new JArray();
            foreach (JToken n in names)
            {
                string name = n.Type == JTokenType.Object ? n.Value<string>("paramname") : n.ToString();
                JToken value;
                result.Add(new JObject { { "paramname", name }, { "paramvalue", group.TryGetValue(name, out value) ? value : JValue.CreateNull() } });
            }
            return result;
        }

        /// <summary>parms = url-encoded [{paramname, paramvalue}] (an object without paramname: each property is a parameter).</summary>
        private Reply UpdateSettings(Account acc, Request req)
        {
            Dictionary<string, JToken> group = SettingGroup(acc, req.ParamLong("groupID", 1));
            JArray parms = JArray.Parse(UrlDecode(req.Field("parms")) ?? "[]");
            foreach (JObject p in parms.OfType<JObject>())
            {
                if (p["paramname"] != null) group[p.Value<string>("paramname")] = p["paramvalue"];
                else foreach (JProperty prop in p.Properties()) group[prop.Name] = prop.Value;
            }
            return Done(new JObject { { "value", "" } });
        }

        /// <summary>finger_api.php: method=setting saves the schedule (settings = url-encoded JSON); method=getsetting reads the params asked for and the schedule.</summary>
        private Reply OnDuty(Account acc, Request req)
        {
            Dictionary<string, JToken> group = SettingGroup(acc, 1);
            string method = req.Param("method");
            if (method == "setting")
            {
                group["onduty"] = JToken.Parse(UrlDecode(req.Field("settings")) ?? "null");
                return Done();
            }
            if (method == "getsetting")
            {
                JToken onduty;
                group.TryGetValue("onduty", out onduty);
                return Done(new JObject { { "settings", SettingValues(group, JArray.Parse(req.Field("settings") ?? "[]")) }, { "calendar", onduty ?? JValue.CreateNull() } });
            }
            return Failed("unknown_method");
        }

        // ---- voice and cost settings ------------------------------------------------------------------------

        /// <summary>VOICE_PARAM = {kind: "speak"|"reply", ...}: stored as that kind's voice settings.</summary>
        private Reply SaveVoice(Account acc, Request req)
        {
            JObject param = ParseObject(req.Field("VOICE_PARAM"));
            if (param == null || param.Count == 0) return Failed("data_error");
            acc.voice[param.Value<string>("kind") ?? "speak"] = param;
            return Done();
        }

        private Reply LoadVoice(Account acc, string kind)
        {
            JToken voice;
            acc.voice.TryGetValue(kind, out voice);
            return Done(new JObject { { "VOICE_DATA", voice ?? new JObject { { "kind", kind } } } });
        }

        private Reply SaveCostRatio(Account acc, Request req)
        {
            JObject data = ParseObject(req.Field("data"));
            if (data == null || data.Count == 0) return Failed("data_error");
            acc.costratio = data;
            return Done(new JObject { { "data", data } });
        }
    }

    /// <summary>The settings window's data of an account.</summary>
    public partial class Account
    {
        /// <summary>Group settings by group id: parameter name -> value (group 1 also holds the on-duty schedule "onduty").</summary>
        public Dictionary<string, Dictionary<string, JToken>> settings = new Dictionary<string, Dictionary<string, JToken>>();
        /// <summary>Voice settings by kind ("speak", "reply").</summary>
        public Dictionary<string, JToken> voice = new Dictionary<string, JToken>();
        /// <summary>Cost ratio and site data (消费倍率).</summary>
        public JObject costratio = new JObject();
        /// <summary>What the operator page records: selected page per operator, skip-update flags.</summary>
        public Dictionary<string, string> clientsettings = new Dictionary<string, string>();
        /// <summary>Sound files uploaded from the settings window.</summary>
        public List<SoundFile> sounds = new List<SoundFile>();
        /// <summary>Avatar pictures by file name.</summary>
        [JsonIgnore]
        public Dictionary<string, byte[]> avatars = new Dictionary<string, byte[]>();
    }

    public class SoundFile
    {
        public string name = "";
        public string filename = "";
        public long size;
        [JsonIgnore]
        public byte[] data;
    }
}
