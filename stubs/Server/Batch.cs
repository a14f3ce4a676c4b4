// Part of the stand-in for the call-centre server (stubs/Server): batch outbound (remind) tasks, served to
// frmBatchOutbound (JsBatchOutCallObject: ServerURL/api/?aid=&_t=&oid=&sid=, multipart action=...) and to
// frmBatchOutTask (JsBatchOutTaskObject: ServerURL/Api/BatchOutTaskHandle/?AccountID=&t=&OperatorID=&SID=).
// Replies are plain JSON {error, data, totalCount | total, message}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        // remind_status of a batch task
        public const int BatchNew = 0;      // 待提交
        public const int BatchRunning = 1;  // 进行中
        public const int BatchPaused = 2;   // 已暂停

        private void RegisterBatchRoutes()
        {
            Route("/api", "remind/taskList", BatchTaskList);
            Route("/api", "jsBatchOutCall_getOutcallTaskCountData", BatchTaskDetail);
            Route("/api", "jsBatchOutCall_getOutcallTaskListData", BatchSubmitTask);
            Route("/api", "jsBatchOutCall_setAction", BatchSetAction);
            Route("/Api/BatchOutTaskHandle", "BatchAssignOutTaskFile", BatchAssignOutTaskFile);
            Route("/Api/BatchOutTaskHandle", "BatchAssignOutTask", BatchAssignOutTask);
            Route("/Api/BatchOutTaskHandle", "BatchDeleteOutTask", BatchDeleteOutTask);
            Route("/Api/BatchOutTaskHandle", "BatchRefuseOutTask", BatchRefuseOutTask);
            Route("/Api/BatchOutTaskHandle", "DownloadBatchCallOutFile", BatchCallOutFiles);
            Route("/Api/BatchOutTaskHandle", "BatchGetStatDetailData", BatchStatDetail);
        }

        /// <summary>The signed-in caller (aid/oid/sid from frmBatchOutbound, AccountID/OperatorID/SID from frmBatchOutTask), or null.</summary>
        private Session BatchCaller(Request req, out Account acc)
        {
            long accountid = req.ParamLong("aid", req.ParamLong("AccountID"));
            long operatorid = req.ParamLong("oid", req.ParamLong("OperatorID"));
            Session s = Store.FindSession(req.ParamLong("sid"), accountid, operatorid);
            acc = s == null ? null : Store.FindAccount(accountid);
            return acc == null ? null : s;
        }

        private static Reply BatchError(string message)
        {
            return Reply.Json(new JObject { { "error", true }, { "message", message } });
        }

        private static Reply BatchOk(JToken data, string totalKey = null, int total = 0)
        {
            JObject o = new JObject { { "error", false }, { "data", data } };
            if (totalKey != null) o[totalKey] = total;
            return Reply.Json(o);
        }

        private static int PageNumber(Request req, string name)
        {
            return (int)Math.Max(1, req.ParamLong(name, 1));
        }

        private static int PageSize(Request req)
        {
            return (int)Math.Max(1, req.ParamLong("pageSize", 10));
        }

        private static List<long> IdList(string ids)
        {
            return (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => { long v; return long.TryParse(x.Trim(), out v) ? v : 0; }).Where(v => v > 0).ToList();
        }

        private static bool Has(string value, string part)
        {
            return string.IsNullOrEmpty(part) || (value ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Hands the rows to the operators in turn.</summary>
        private static void Distribute(IEnumerable<BatchTaskRow> rows, List<long> operatorids)
        {
            int i = 0;
            foreach (BatchTaskRow row in rows)
            {
                row.operatorid = operatorids.Count == 0 ? 0 : operatorids[i++ % operatorids.Count];
            }
        }

        /// <summary>remind/taskList: the account's tasks filtered by name, company, status, a callee's phone or name; paged.</summary>
        public Reply BatchTaskList(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                string status = req.Field("remindStatus");
                List<BatchTask> found = acc.batchtasks
                    .Where(t => Has(t.remind_name, req.Field("remindName")))
                    .Where(t => string.IsNullOrEmpty(req.Field("company_id")) || t.company_id == req.Field("company_id"))
                    .Where(t => string.IsNullOrEmpty(status) || t.remind_status.ToString() == status)
                    .Where(t => string.IsNullOrEmpty(req.Field("phone")) || t.rows.Any(r => Has(r.phone, req.Field("phone"))))
                    .Where(t => string.IsNullOrEmpty(req.Field("user_lastname")) || t.rows.Any(r => Has(r.name, req.Field("user_lastname"))))
                    .OrderByDescending(t => t.createtime).ToList();
                int page = PageNumber(req, "currPage"), size = PageSize(req);
                return BatchOk(new JArray(found.Skip((page - 1) * size).Take(size).Select(t => t.ToWire())), "totalCount", found.Count);
            }
        }

        /// <summary>jsBatchOutCall_getOutcallTaskCountData: one task's callees (optionally one user_id), paged.</summary>
        public Reply BatchTaskDetail(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                BatchTask task = acc.FindBatchTask(req.ParamLong("remind_id"));
                if (task == null || !string.IsNullOrEmpty(req.Field("company_id")) && task.company_id != req.Field("company_id")) return BatchError("任务不存在");
                long userid = req.ParamLong("user_id");
                List<BatchTaskRow> rows = task.rows.Where(r => userid == 0 || r.user_id == userid).ToList();
                int page = PageNumber(req, "currPage"), size = PageSize(req);
                return BatchOk(JArray.FromObject(rows.Skip((page - 1) * size).Take(size)), "totalCount", rows.Count);
            }
        }

        /// <summary>jsBatchOutCall_getOutcallTaskListData: submits a new task by its number; it starts running.</summary>
        public Reply BatchSubmitTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                BatchTask task = acc.FindBatchTask(req.ParamLong("remind_id"));
                if (task == null) return BatchError("任务不存在");
                if (task.remind_status != BatchNew) return BatchError("任务已提交");
                task.remind_status = BatchRunning;
                return BatchOk(task.ToWire());
            }
        }

        /// <summary>jsBatchOutCall_setAction: pauses a running task, resumes a paused one.</summary>
        public Reply BatchSetAction(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                BatchTask task = acc.FindBatchTask(req.ParamLong("remind_id"));
                if (task == null || !string.IsNullOrEmpty(req.Field("company_id")) && task.company_id != req.Field("company_id")) return BatchError("任务不存在");
                if (task.remind_status == BatchNew) return BatchError("任务未提交");
                task.remind_status = task.remind_status == BatchRunning ? BatchPaused : BatchRunning;
                return BatchOk(task.ToWire());
            }
        }

        /// <summary>BatchAssignOutTaskFile: a new task from the imported rows (or, with outcallid, that task remade), the rows handed to destuserids.</summary>
        public Reply BatchAssignOutTaskFile(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                List<BatchTaskRow> rows = JsonConvert.DeserializeObject<List<BatchTaskRow>>(req.Field("rows") ?? "null") ?? new List<BatchTaskRow>();
                rows.RemoveAll(r => string.IsNullOrEmpty(r.phone));
                if (rows.Count == 0) return BatchError("没有号码");
                long outcallid = req.ParamLong("outcallid");
                BatchTask task = outcallid == 0 ? null : acc.FindBatchTask(outcallid);
                if (outcallid != 0 && task == null) return BatchError("任务不存在");
                if (task == null)
                {
                    task = new BatchTask
                    {
                        remind_id = acc.batchtasks.Count == 0 ? 1 : acc.batchtasks.Max(t => t.remind_id) + 1,
                        company_id = acc.accountid.ToString(),
                        createtime = DateTime.Now,
                    };
                    acc.batchtasks.Add(task);
                }
                task.remind_name = req.Field("taskname") ?? "";
                task.externalid = req.Field("externalid") ?? "";
                task.optype = (int)req.ParamLong("optype");
                task.remind_status = (int)req.ParamLong("outstatus");
                task.destuserids = req.Field("destuserids") ?? "";
                task.outuserids = req.Field("outuserids") ?? "";
                task.destphone = req.Field("destphone") ?? "";
                task.destemails = req.Field("destemails") ?? "";
                task.outemails = req.Field("outemails") ?? "";
                task.remark = req.Field("remark") ?? "";
                task.locationid = req.ParamLong("locationid");
                for (int i = 0; i < rows.Count; i++) rows[i].user_id = i + 1;
                Distribute(rows, IdList(task.destuserids));
                task.rows = rows;
                return BatchOk(task.ToWire());
            }
        }

        /// <summary>BatchAssignOutTask: the callees of outuserids (all, when none given) handed to destuserids.</summary>
        public Reply BatchAssignOutTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                BatchTask task = acc.FindBatchTask(req.ParamLong("outcallid"));
                if (task == null) return BatchError("任务不存在");
                List<long> dest = IdList(req.Field("destuserids"));
                if (dest.Count == 0 || dest.Any(id => acc.FindOperator(id) == null)) return BatchError("请选择客服");
                List<long> from = IdList(req.Field("outuserids"));
                List<BatchTaskRow> moved = task.rows.Where(r => from.Count == 0 || from.Contains(r.operatorid)).ToList();
                Distribute(moved, dest);
                task.optype = (int)req.ParamLong("optype");
                task.outuserids = req.Field("outuserids") ?? "";
                task.destuserids = req.Field("destuserids") ?? "";
                return BatchOk(moved.Count);
            }
        }

        /// <summary>BatchDeleteOutTask: removes the task.</summary>
        public Reply BatchDeleteOutTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                BatchTask task = acc.FindBatchTask(req.ParamLong("outcallid"));
                if (task == null) return BatchError("任务不存在");
                acc.batchtasks.Remove(task);
                return BatchOk(new JObject { { "outcallid", task.remind_id } });
            }
        }

        /// <summary>BatchRefuseOutTask (no fields): the calling operator gives back the callees handed to him; data = the tasks concerned.</summary>
        public Reply BatchRefuseOutTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                Session caller = BatchCaller(req, out acc);
                if (caller == null) return BatchError("未登录");
                List<BatchTask> tasks = acc.batchtasks.Where(t => t.rows.Any(r => r.operatorid == caller.operatorid)).ToList();
                if (tasks.Count == 0) return BatchError("没有分配给您的任务");
                foreach (BatchTask t in tasks)
                {
                    foreach (BatchTaskRow r in t.rows.Where(r => r.operatorid == caller.operatorid)) r.operatorid = 0;
                }
                return BatchOk(new JArray(tasks.Select(t => t.remind_id)));
            }
        }

        /// <summary>DownloadBatchCallOutFile: the call-out lists uploaded (by locationid = the operator who made them), by name and type; paged.</summary>
        public Reply BatchCallOutFiles(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                long locationid = req.ParamLong("locationid");
                string type = req.Field("type");
                List<BatchTask> found = acc.batchtasks
                    .Where(t => locationid == 0 || t.locationid == locationid)
                    .Where(t => Has(t.remind_name, req.Field("name")))
                    .Where(t => string.IsNullOrEmpty(type) || t.optype.ToString() == type)
                    .OrderByDescending(t => t.createtime).ToList();
                int page = PageNumber(req, "page"), size = PageSize(req);
                JArray data = new JArray(found.Skip((page - 1) * size).Take(size).Select(t => new JObject
                {
                    { "outcallid", t.remind_id }, { "taskname", t.remind_name }, { "type", t.optype },
                    { "locationid", t.locationid }, { "createtime", t.createtime }, { "count", t.rows.Count },
                }));
                return BatchOk(data, "total", found.Count);
            }
        }

        /// <summary>BatchGetStatDetailData (no fields): for each task, its callees counted by status of assignment.</summary>
        public Reply BatchStatDetail(Request req)
        {
            lock (Store.Sync)
            {
                Account acc;
                if (BatchCaller(req, out acc) == null) return BatchError("未登录");
                return BatchOk(new JArray(acc.batchtasks.OrderBy(t => t.remind_id).Select(t => new JObject
                {
                    { "outcallid", t.remind_id }, { "taskname", t.remind_name }, { "status", t.remind_status },
                    { "total", t.rows.Count },
                    { "assigned", t.rows.Count(r => r.operatorid != 0) },
                    { "unassigned", t.rows.Count(r => r.operatorid == 0) },
                })));
            }
        }
    }

    public partial class Account
    {
        /// <summary>Batch outbound (remind) tasks.</summary>
        public List<BatchTask> batchtasks = new List<BatchTask>();

        public BatchTask FindBatchTask(long remindId)
        {
            return batchtasks.FirstOrDefault(t => t.remind_id == remindId);
        }
    }

    /// <summary>A batch outbound task: a list of numbers to call, handed to operators.</summary>
    public class BatchTask
    {
        /// <summary>The task number (the dialog's outcallid).</summary>
        public long remind_id;
        public string remind_name = "";
        public string company_id = "";
        /// <summary>0 new, 1 running, 2 paused.</summary>
        public int remind_status;
        public int optype;
        public string externalid = "";
        public string remark = "";
        public string destuserids = "";
        public string outuserids = "";
        public string destphone = "";
        public string destemails = "";
        public string outemails = "";
        /// <summary>The operator who uploaded the list.</summary>
        public long locationid;
        public DateTime createtime;
        public List<BatchTaskRow> rows = new List<BatchTaskRow>();

        /// <summary>The task as a list row: its fields less the callees, plus their count.</summary>
        public JObject ToWire()
        {
            JObject o = JObject.FromObject(this, JsonSerializer.Create(Wire.Settings));
            o.Remove("rows");
            o["count"] = rows.Count;
            return o;
        }
    }

    /// <summary>One number of a batch task (a row of the imported sheet: name, phone, remark).</summary>
    public class BatchTaskRow
    {
        public long user_id;
        public string name = "";
        public string phone = "";
        public string remark = "";
        /// <summary>The operator it is handed to (0 = nobody).</summary>
        public long operatorid;
    }
}
