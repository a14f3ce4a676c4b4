// Part of the stand-in for the call-centre server (stubs/Server): customers (CRM) - frmCrm's requests, the CRM pieces of
// JsCrmObject, and the CRM sync (SynchCommonData.DownLoadCrmData).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        private void RegisterCrmRoutes()
        {
            // frmCrm.SybeTecHttpRequest: POST {ServerURL}/{api}.json?s={AccountID}&_=&operatorID=&SID=, multipart action=<act>
            Route("/v1/crm/post.json", "AddCustomer", HandleAddCustomer);
            Route("/v1/crm/post.json", "SetCustomerOwner", HandleSetCustomerOwner);
            Route("/v1/crm/post.json", "GetCustomerServicesInfoByID", HandleGetCustomerServices);
            Route("/v1/crm/post.json", "AddCustomerServices", HandleAddCustomerServices);
            Route("/v1/crm/post.json", "ChangeOrderStatus", HandleChangeOrderStatus);
            Route("/v1/crm/post.json", "executeselect", HandleCrmExecute);
            Route("/v1/crm/post.json", "executescalar", HandleCrmExecute);
            Route("/post.json", "/api/crm/request", HandleCrmRequest);
            Route("/post.json", "/api/crm/request_post", HandleCrmRequestPost);
            Route("/post.json", "GetExpendData", HandleGetExpendData);
            Route("/post.json", "Crm/SaveRecord", HandleSaveRecord);
            Route("/post.json", "Crm/LoadRecord", HandleLoadRecord);
            Route("/post.json", HandleDataRequestX); // action = {ServerURL}DataRequestX
            Route("/{}.json", "CrmGetVerifyCode", HandleGetVerifyCode);
            Route("/{}.json", "CrmVerifyCode", HandleVerifyCode);
            // SynchCommonData.DownLoadCrmData: POST WebApi/Client/DownLoadCrmData/{AccountID}?v=, action=searchkey, tagticks, ticks, maxcount
            Route("/WebApi/Client/DownLoadCrmData/*", HandleDownLoadCrmData);
        }

        private static Reply CrmError(string message)
        {
            return Reply.Json(new JObject { { "error", true }, { "message", message } });
        }

        /// <summary>Add a customer (no customid) or change one; with a tagid, its type. Reply {error, data:{custom, tags}}.</summary>
        public Reply HandleAddCustomer(Request req)
        {
            JObject custom = JObject.Parse(req.Field("custom") ?? "{}");
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                if (acc == null) return CrmError("账号不存在");
                string name = (string)custom["name"] ?? "";
                string tel = (string)custom["tel"] ?? "";
                if (name.Trim() == "" && tel.Trim() == "") return CrmError("客户姓名和电话不能都为空");
                string customid = (string)custom["customid"] ?? "";
                Customer c;
                if (customid == "")
                {
                    c = new Customer { customid = Guid.NewGuid().ToString("N"), createtime = DateTime.Now, owner = req.ParamLong("operatorID") };
                    acc.customers.Add(c);
                }
                else
                {
                    c = acc.customers.FirstOrDefault(x => x.customid == customid && x.isdel == 0);
                    if (c == null) return CrmError("客户不存在");
                }
                foreach (JProperty p in custom.Properties())
                {
                    if (p.Name == "customid" || p.Name == "createtime" || p.Name == "ticks" || p.Name == "tagid" || p.Name == "callback") continue;
                    var field = typeof(Customer).GetField(p.Name);
                    if (field != null) field.SetValue(c, p.Value.ToObject(field.FieldType));
                }
                c.modifier = req.ParamLong("operatorID");
                c.updatetime = DateTime.Now;
                c.ticks = acc.NextCrmTicks();
                long tagid = custom["tagid"] == null ? 0 : (long)custom["tagid"];
                if (tagid > 0)
                {
                    CustomerTag tag = acc.customertags.FirstOrDefault(t => t.customid == c.customid && t.isdel == 0);
                    if (tag == null)
                    {
                        tag = new CustomerTag { id = acc.customertags.Count == 0 ? 1 : acc.customertags.Max(t => t.id) + 1, customid = c.customid, createtime = DateTime.Now };
                        acc.customertags.Add(tag);
                    }
                    tag.tagid = tagid;
                    tag.operatorid = req.ParamLong("operatorID");
                    tag.ticks = acc.NextCrmTicks();
                }
                JObject data = new JObject
                {
                    { "custom", JObject.FromObject(c) },
                    { "tags", JArray.FromObject(acc.customertags.Where(t => t.customid == c.customid && t.isdel == 0)) },
                };
                return Reply.Json(new JObject { { "error", false }, { "data", data } });
            }
        }

        /// <summary>Set a customer's owner. Reply {error, data:custom}.</summary>
        public Reply HandleSetCustomerOwner(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                Customer c = acc == null ? null : acc.customers.FirstOrDefault(x => x.customid == req.Field("customid") && x.isdel == 0);
                if (c == null) return CrmError("客户不存在");
                long owner = req.ParamLong("owner");
                if (acc.FindOperator(owner) == null) return CrmError("负责人不存在");
                c.owner = owner;
                c.modifier = req.ParamLong("operatorID");
                c.updatetime = DateTime.Now;
                c.ticks = acc.NextCrmTicks();
                return Reply.Json(new JObject { { "error", false }, { "data", JObject.FromObject(c) } });
            }
        }

        /// <summary>A customer's follow-up records (work orders), newest first, paged. Reply {error, data, total}.</summary>
        public Reply HandleGetCustomerServices(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                if (acc == null) return CrmError("账号不存在");
                int currPage = Math.Max(1, (int)req.ParamLong("currPage", 1));
                int pageSize = Math.Max(1, (int)req.ParamLong("pageSize", 20));
                List<CustomerService> all = acc.customerservices.Where(x => x.customid == req.Field("customid")).OrderByDescending(x => x.createtime).ThenByDescending(x => x.id).ToList();
                return Reply.Json(new JObject
                {
                    { "error", false },
                    { "data", JArray.FromObject(all.Skip((currPage - 1) * pageSize).Take(pageSize)) },
                    { "total", all.Count },
                });
            }
        }

        /// <summary>Add a follow-up record to a customer. Reply {error, data:record}.</summary>
        public Reply HandleAddCustomerServices(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                Customer c = acc == null ? null : acc.customers.FirstOrDefault(x => x.customid == req.Field("customid") && x.isdel == 0);
                if (c == null) return CrmError("客户不存在");
                string content = (req.Field("content") ?? "").Trim();
                if (content == "") return CrmError("跟进内容不能为空");
                CustomerService s = new CustomerService
                {
                    id = acc.customerservices.Count == 0 ? 1 : acc.customerservices.Max(x => x.id) + 1,
                    customid = c.customid,
                    content = content,
                    status = (int)req.ParamLong("status"),
                    operatorid = req.ParamLong("operatorID"),
                    createtime = DateTime.Now,
                };
                acc.customerservices.Add(s);
                return Reply.Json(new JObject { { "error", false }, { "data", JObject.FromObject(s) } });
            }
        }

        /// <summary>Change a work order's (follow-up record's) status. Reply {error, data:record}.</summary>
        public Reply HandleChangeOrderStatus(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                CustomerService s = acc == null ? null : acc.customerservices.FirstOrDefault(x => x.id == req.ParamLong("id"));
                if (s == null) return CrmError("工单不存在");
                s.status = (int)req.ParamLong("status");
                return Reply.Json(new JObject { { "error", false }, { "data", JObject.FromObject(s) } });
            }
        }

        /// <summary>executeselect / executescalar: the customers whose name or tel holds the token (rows / their count). Reply {error, data}.</summary>
        public Reply HandleCrmExecute(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                if (acc == null) return CrmError("账号不存在");
                string token = req.Field("token") ?? "";
                List<Customer> rows = acc.customers.Where(c => c.isdel == 0 && (c.name.Contains(token) || c.tel.Contains(token))).ToList();
                JToken data = req.Action == "executescalar" ? (JToken)rows.Count : JArray.FromObject(rows);
                return Reply.Json(new JObject { { "error", false }, { "data", data } });
            }
        }

        /// <summary>/api/crm/request: add the customer in params (JSON); one with the same tel already there -> {hasSelect:true, content:"exists"}.</summary>
        public Reply HandleCrmRequest(Request req)
        {
            JObject p = JObject.Parse(req.Field("params") ?? "{}");
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                string tel = (string)p["tel"] ?? "";
                if (acc == null || tel == "") return Reply.Json(new JObject { { "hasSelect", true }, { "content", "" } });
                if (acc.customers.Any(c => c.isdel == 0 && c.tel == tel)) return Reply.Json(new JObject { { "hasSelect", true }, { "content", "exists" } });
                Customer added = new Customer { customid = Guid.NewGuid().ToString("N"), name = (string)p["name"] ?? "", tel = tel, createtime = DateTime.Now, updatetime = DateTime.Now, owner = req.ParamLong("operatorID"), modifier = req.ParamLong("operatorID") };
                added.ticks = acc.NextCrmTicks();
                acc.customers.Add(added);
                return Reply.Json(new JObject { { "hasSelect", false }, { "content", added.customid } });
            }
        }

        /// <summary>/api/crm/request_post: change the customer params (its customid) with the fields in data (JSON).</summary>
        public Reply HandleCrmRequestPost(Request req)
        {
            JObject data = JObject.Parse(req.Field("data") ?? "{}");
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                Customer c = acc == null ? null : acc.customers.FirstOrDefault(x => x.customid == req.Field("params") && x.isdel == 0);
                if (c == null) return Reply.Json(new JObject { { "hasSelect", true } });
                foreach (JProperty p in data.Properties())
                {
                    var field = typeof(Customer).GetField(p.Name);
                    if (field != null && p.Name != "customid") field.SetValue(c, p.Value.ToObject(field.FieldType));
                }
                c.updatetime = DateTime.Now;
                c.ticks = acc.NextCrmTicks();
                return Reply.Json(new JObject { { "hasSelect", false } });
            }
        }

        /// <summary>The extra data of a call: the work order (follow-up record) calledid and its customer. Unknown -> {Show:true}.</summary>
        public Reply HandleGetExpendData(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                CustomerService s = acc == null ? null : acc.customerservices.FirstOrDefault(x => x.id == req.ParamLong("calledid"));
                if (s == null) return Reply.Json(new JObject { { "Show", true } });
                Customer c = acc.customers.FirstOrDefault(x => x.customid == s.customid);
                JObject data = new JObject { { "calledid", s.id }, { "service", JObject.FromObject(s) }, { "custom", c == null ? null : JObject.FromObject(c) } };
                return Reply.Json(new JObject { { "Show", false }, { "data", data } });
            }
        }

        /// <summary>Keep a record (json) under its guid. Without a live session (SID) the request is refused with state 152.</summary>
        public Reply HandleSaveRecord(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                if (acc == null || Store.FindSession(req.ParamLong("SID"), acc.accountid) == null) return Reply.Json(new JObject { { "error", true }, { "state", "152" } });
                string guid = req.Field("guid") ?? "";
                if (guid == "") return Reply.Json(new JObject { { "error", true }, { "state", "0" } });
                acc.crmrecords[guid] = req.Field("json") ?? "{}";
                return Reply.Json(new JObject { { "error", false } });
            }
        }

        /// <summary>The record kept under a guid. Reply {error, data}.</summary>
        public Reply HandleLoadRecord(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                if (acc == null || Store.FindSession(req.ParamLong("SID"), acc.accountid) == null) return Reply.Json(new JObject { { "error", true }, { "state", "152" } });
                string json;
                if (!acc.crmrecords.TryGetValue(req.Field("guid") ?? "", out json)) return Reply.Json(new JObject { { "error", true }, { "state", "0" } });
                return Reply.Json(new JObject { { "error", false }, { "data", JToken.Parse(json) } });
            }
        }

        /// <summary>
        /// action {ServerURL}DataRequestX: a paged list named by url ("services" = follow-up records, else customers),
        /// filtered by the keyword in data. Reply {isError, message:rows, total}.
        /// </summary>
        public Reply HandleDataRequestX(Request req)
        {
            if (req.Action == null || !req.Action.EndsWith("/DataRequestX")) return Reply.Json(new JObject { { "isError", true }, { "message", "no handler for action " + req.Action } }, 404);
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("s"));
                if (acc == null) return Reply.Json(new JObject { { "isError", true } });
                int currPage = Math.Max(1, (int)req.ParamLong("currPage", 1));
                int pageSize = Math.Max(1, (int)req.ParamLong("pageSize", 20));
                string keyword = req.Field("data") ?? "";
                IEnumerable<object> rows = (req.Field("url") ?? "").Contains("services")
                    ? acc.customerservices.Where(s => s.content.Contains(keyword)).Cast<object>()
                    : acc.customers.Where(c => c.isdel == 0 && (c.name.Contains(keyword) || c.tel.Contains(keyword))).Cast<object>();
                List<object> all = rows.ToList();
                return Reply.Json(new JObject { { "isError", false }, { "message", JArray.FromObject(all.Skip((currPage - 1) * pageSize).Take(pageSize)) }, { "total", all.Count } });
            }
        }

        /// <summary>A new 4-digit verification code: {Error, data:{code_key, code_b64}} (code_b64 = the code's text in base64).</summary>
        public Reply HandleGetVerifyCode(Request req)
        {
            lock (Store.Sync)
            {
                string key = Guid.NewGuid().ToString("N");
                string code = new Random().Next(1000, 10000).ToString();
                Store.VerifyCodes[key] = code;
                return Reply.Json(new JObject { { "Error", false }, { "data", new JObject { { "code_key", key }, { "code_b64", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(code)) } } } });
            }
        }

        /// <summary>Check the code typed (code_b64) for code_key: right -> {Error:false}; wrong -> Code 1 (retry); unknown key -> Code 2.</summary>
        public Reply HandleVerifyCode(Request req)
        {
            lock (Store.Sync)
            {
                string code;
                string key = req.Field("code_key") ?? "";
                if (!Store.VerifyCodes.TryGetValue(key, out code)) return Reply.Json(new JObject { { "Error", true }, { "Code", "2" } });
                if (code != (req.Field("code_b64") ?? "").Trim()) return Reply.Json(new JObject { { "Error", true }, { "Code", "1" } });
                Store.VerifyCodes.Remove(key);
                return Reply.Json(new JObject { { "Error", false } });
            }
        }

        /// <summary>
        /// The CRM sync: customers changed after ticks and tag rows changed after tagticks, oldest first, at most maxcount each.
        /// Reply base64(gzip(JSON)) {success, message, custom:{CustomList, CustomTagList}}.
        /// </summary>
        public Reply HandleDownLoadCrmData(Request req)
        {
            long accountid;
            long.TryParse(req.PathArg, out accountid);
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(accountid);
                if (acc == null) return Reply.Packed(new JObject { { "success", false }, { "message", "账号不存在" } });
                long ticks = req.ParamLong("ticks");
                long tagticks = req.ParamLong("tagticks");
                int maxcount = (int)req.ParamLong("maxcount", 2000);
                JObject custom = new JObject
                {
                    { "CustomList", JArray.FromObject(acc.customers.Where(c => c.ticks > ticks).OrderBy(c => c.ticks).Take(maxcount), JsonSerializer.Create(Wire.Settings)) },
                    { "CustomTagList", JArray.FromObject(acc.customertags.Where(t => t.ticks > tagticks).OrderBy(t => t.ticks).Take(maxcount), JsonSerializer.Create(Wire.Settings)) },
                };
                return Reply.Packed(new JObject { { "success", true }, { "message", "" }, { "custom", custom } });
            }
        }
    }

    public partial class DataStore
    {
        /// <summary>Verification codes handed out (code_key -> code).</summary>
        [JsonIgnore]
        public Dictionary<string, string> VerifyCodes = new Dictionary<string, string>();
    }

    public partial class Account
    {
        public List<Customer> customers = new List<Customer>();
        public List<CustomerTag> customertags = new List<CustomerTag>();
        public List<CustomerService> customerservices = new List<CustomerService>();
        /// <summary>Records kept by Crm/SaveRecord (guid -> json).</summary>
        public Dictionary<string, string> crmrecords = new Dictionary<string, string>();

        /// <summary>The next change stamp of a customer or tag row (greater than every one so far).</summary>
        public long NextCrmTicks()
        {
            long max = 0;
            if (customers.Count > 0) max = Math.Max(max, customers.Max(c => c.ticks));
            if (customertags.Count > 0) max = Math.Max(max, customertags.Max(t => t.ticks));
            return max + 1;
        }
    }

    /// <summary>= the client's CustomItem.</summary>
    public class Customer
    {
        public string customid = "";
        public int channel;
        public string channelnote = "", webid = "", oaid = "", oamark = "", appid = "", appmark = "", wxid = "", wxuin = "";
        public string name = "";
        public int age;
        public int sex;
        public string tel = "", qq = "", weixin = "", weibo = "", address = "", email = "", remark = "", company = "";
        public string os = "", browser = "", pageurl = "", pagetitle = "", pagerefer = "", searchkey = "", country = "", province = "", city = "";
        public DateTime createtime;
        public DateTime updatetime;
        public long modifier;
        public long owner;
        public string shares = "";
        public int isdel;
        public long groupid;
        public string tags = "";
        public long ticks;
        public string contact = "";
    }

    /// <summary>= the client's CustomTagItem (a customer's type).</summary>
    public class CustomerTag
    {
        public long id;
        public long tagid;
        public string customid = "";
        public int isdel;
        public DateTime createtime;
        public long operatorid;
        public long ticks;
    }

    /// <summary>A customer's follow-up record (work order): status 0 open, 1 in hand, 2 closed.</summary>
    public class CustomerService
    {
        public long id;
        public string customid = "";
        public string content = "";
        public int status;
        public long operatorid;
        public DateTime createtime;
    }
}
