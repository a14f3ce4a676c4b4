// Part of the stand-in for the call-centre server (stubs/Server): outbound work orders (frmOutbound's JsOutCallObject)
// and the outbound task dialog (frmOutTask's JsOutTaskObject).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        private void RegisterOutboundRoutes()
        {
            // frmOutbound.SybeTecHttpRequest: POST {ServerURL}api.aspx?api=POST&accountid=&ticks=&operatorid=&sid=, action=<act>
            Route("/api.aspx", "LoadOutTaskList", HandleLoadOutTaskList);
            Route("/api.aspx", "GetOutTask", HandleGetOutTask);
            Route("/api.aspx", "SaveOutTask", HandleSaveOutTask);
            Route("/api.aspx", "SubmitOutTask", HandleSubmitOutTask);
            Route("/api.aspx", "GetOutRecordById", HandleGetOutRecordById);
            // frmOutTask.SybeTecHttpRequest: POST {ServerURL}?action=<api>&accid=&timestamp=&operatorID=&sid=, form field action=<act>
            Route("/", "GetViewExamResultAgendaData", HandleOutTaskAgenda);
            Route("/", "GetViewExamResult", HandleOutTaskResult);
            Route("/", "SaveViewExamResult", HandleSaveOutTaskStudentResult);
            Route("/", "GetStudentPageList", HandleOutTaskStudents);
            Route("/", "GetPageList", HandleOutTaskPages);
        }

        private static Reply OutError(string message)
        {
            return Reply.Json(new JObject { { "error", true }, { "message", message } });
        }

        /// <summary>Tasks by name part, state, class, mine only (isCheckMy) and waiting only (isWait), paged. Reply {error, data, totalCount}.</summary>
        public Reply HandleLoadOutTaskList(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                if (acc == null) return OutError("账号不存在");
                int currPage = Math.Max(1, (int)req.ParamLong("currPage", 1));
                int pageSize = Math.Max(1, (int)req.ParamLong("pageSize", 20));
                List<OutTask> rows = FilterOutTasks(acc, req).ToList();
                if (IsOn(req.Field("isCheckMy"))) rows = rows.Where(t => t.operatorid == req.ParamLong("operatorid")).ToList();
                if (IsOn(req.Field("isWait"))) rows = rows.Where(t => t.state == 0).ToList();
                if (req.ParamLong("auxClassId") > 0) rows = rows.Where(t => t.auxClassId == req.ParamLong("auxClassId")).ToList();
                return Reply.Json(new JObject
                {
                    { "error", false },
                    { "data", JArray.FromObject(rows.Skip((currPage - 1) * pageSize).Take(pageSize).Select(t => t.ToWire())) },
                    { "totalCount", rows.Count },
                });
            }
        }

        /// <summary>One task (outcallid), or the tasks by name part and state. Reply {error, data}.</summary>
        public Reply HandleGetOutTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                if (acc == null) return OutError("账号不存在");
                long id = req.ParamLong("outcallid");
                IEnumerable<OutTask> rows = id > 0 ? acc.outtasks.Where(t => t.outcallid == id) : FilterOutTasks(acc, req);
                return Reply.Json(new JObject { { "error", false }, { "data", JArray.FromObject(rows.Select(t => t.ToWire())) } });
            }
        }

        private static IEnumerable<OutTask> FilterOutTasks(Account acc, Request req)
        {
            string name = req.Field("name") ?? req.Field("namePattern") ?? "";
            string state = req.Field("state") ?? "";
            return acc.outtasks.Where(t => t.name.Contains(name) && (state == "" || t.state.ToString() == state)).OrderByDescending(t => t.createDate);
        }

        private static bool IsOn(string flag)
        {
            return flag == "1" || string.Equals(flag, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Set a task's state (0 waiting, 1 in hand, 2 done). Reply {error}.</summary>
        public Reply HandleSaveOutTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                OutTask task = acc == null ? null : acc.outtasks.FirstOrDefault(t => t.outcallid == req.ParamLong("outcallid"));
                if (task == null) return OutError("工单不存在");
                int state;
                if (!int.TryParse(req.Field("state"), out state) || state < 0 || state > 2) return OutError("状态不正确");
                task.state = state;
                return Reply.Json(new JObject { { "error", false } });
            }
        }

        /// <summary>Submit a task for approval (once). Reply {error}.</summary>
        public Reply HandleSubmitOutTask(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                OutTask task = acc == null ? null : acc.outtasks.FirstOrDefault(t => t.outcallid == req.ParamLong("outcallid"));
                if (task == null) return OutError("工单不存在");
                if (task.submitted) return OutError("工单已提交");
                task.submitted = true;
                return Reply.Json(new JObject { { "error", false } });
            }
        }

        /// <summary>The latest outbound call record of a type (callway), on a seat (branch), begun between start and end. Reply {error, data:record}.</summary>
        public Reply HandleGetOutRecordById(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                if (acc == null) return OutError("账号不存在");
                DateTime start, end;
                if (!DateTime.TryParse(req.Field("start"), out start)) start = DateTime.MinValue;
                if (!DateTime.TryParse(req.Field("end"), out end)) end = DateTime.MaxValue;
                string type = req.Field("type") ?? "";
                string branch = req.Field("branch") ?? "";
                JObject record = acc.outrecords
                    .Where(r => (type == "" || (string)r["callway"] == type) && (branch == "" || (string)r["seatnum"] == branch))
                    .Where(r => (DateTime)r["createtime"] >= start && (DateTime)r["createtime"] <= end)
                    .OrderByDescending(r => (DateTime)r["createtime"]).FirstOrDefault();
                if (record == null) return OutError("没有通话记录");
                return Reply.Json(new JObject { { "error", false }, { "data", record } });
            }
        }

        /// <summary>The agenda (steps and their links) of a task. Reply {success, rowsData}.</summary>
        public Reply HandleOutTaskAgenda(Request req)
        {
            lock (Store.Sync)
            {
                OutTask task = FindOutTask(req);
                if (task == null) return Reply.Json(new JObject { { "success", false } });
                return Reply.Json(new JObject { { "success", true }, { "rowsData", JArray.Parse(Expand(JArray.FromObject(task.agenda).ToString(), req)) } });
            }
        }

        /// <summary>The task's result and remark (the dialog's OK): the task is done. Reply {success}.</summary>
        public Reply HandleOutTaskResult(Request req)
        {
            lock (Store.Sync)
            {
                OutTask task = FindOutTask(req);
                string result = req.Field("examResult") ?? "";
                if (task == null || result == "") return Reply.Json(new JObject { { "success", false } });
                task.result = result;
                task.remark = req.Field("remark") ?? "";
                task.input = req.Field("testingPlanExamInput") ?? "";
                task.state = 2;
                return Reply.Json(new JObject { { "success", true } });
            }
        }

        /// <summary>The result of one person of the task's list (score, note, absent...). Reply {success}.</summary>
        public Reply HandleSaveOutTaskStudentResult(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accid"));
                OutStudent student = acc == null ? null : acc.outstudents.FirstOrDefault(s => s.examstudentid == req.ParamLong("examstudentid"));
                if (student == null) return Reply.Json(new JObject { { "success", false } });
                student.totalscore = req.Field("totalscore") ?? "";
                student.note = req.Field("note") ?? "";
                student.isabsent = req.Field("isabsent") ?? "";
                student.progress = req.Field("submitFlag") == "1" ? "已完成" : student.progress;
                if (req.ParamLong("outcallid") > 0) student.outcallid = req.ParamLong("outcallid");
                return Reply.Json(new JObject { { "success", true } });
            }
        }

        /// <summary>The task lists' people by keyword (name or tel) and progress, paged. Reply {success, rowsData, totalElements}.</summary>
        public Reply HandleOutTaskStudents(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accid"));
                if (acc == null) return Reply.Json(new JObject { { "success", false } });
                int currPage = Math.Max(1, (int)req.ParamLong("currPage", 1));
                int pageSize = Math.Max(1, (int)req.ParamLong("pageSize", 20));
                string keyword = req.Field("keyword") ?? "";
                string progress = req.Field("progress") ?? "";
                List<OutStudent> rows = acc.outstudents.Where(s => (s.name.Contains(keyword) || s.tel.Contains(keyword)) && (progress == "" || s.progress == progress)).ToList();
                return Reply.Json(new JObject
                {
                    { "success", true },
                    { "rowsData", JArray.FromObject(rows.Skip((currPage - 1) * pageSize).Take(pageSize)) },
                    { "totalElements", rows.Count },
                });
            }
        }

        /// <summary>The tasks (id and name) for the dialog's page list. Reply {success, rowsData}.</summary>
        public Reply HandleOutTaskPages(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accid"));
                if (acc == null) return Reply.Json(new JObject { { "success", false } });
                return Reply.Json(new JObject { { "success", true }, { "rowsData", new JArray(acc.outtasks.Select(t => new JObject { { "outcallid", t.outcallid }, { "name", t.name } })) } });
            }
        }

        private OutTask FindOutTask(Request req)
        {
            Account acc = Store.FindAccount(req.ParamLong("accid"));
            return acc == null ? null : acc.outtasks.FirstOrDefault(t => t.outcallid == req.ParamLong("outcallid"));
        }
    }

    public partial class Account
    {
        public List<OutTask> outtasks = new List<OutTask>();
        /// <summary>Outbound call records, each as the client's DummySessionItem.</summary>
        public List<JObject> outrecords = new List<JObject>();
        public List<OutStudent> outstudents = new List<OutStudent>();
    }

    /// <summary>An outbound work order (task).</summary>
    public class OutTask
    {
        public long outcallid;
        public string name = "";
        public string type = "";
        public DateTime createDate;
        /// <summary>0 waiting, 1 in hand, 2 done.</summary>
        public int state;
        public long auxClassId;
        public long operatorid;
        public bool submitted;
        public List<JObject> agenda = new List<JObject>();
        public string result = "";
        public string remark = "";
        public string input = "";

        /// <summary>The task as the page lists it.</summary>
        public JObject ToWire()
        {
            return new JObject
            {
                { "outcallid", outcallid }, { "name", name }, { "type", type }, { "createDate", createDate }, { "state", state },
                { "auxClassId", auxClassId }, { "operatorid", operatorid }, { "submitted", submitted }, { "result", result },
            };
        }
    }

    /// <summary>A person on a task's call list, with the result recorded for them.</summary>
    public class OutStudent
    {
        public long examstudentid;
        public string name = "";
        public string tel = "";
        public string progress = "";
        public long outcallid;
        public string totalscore = "";
        public string note = "";
        public string isabsent = "";
    }
}
