using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Forms;
using SybeTecServer;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class OutboundTests
    {
        const string Call = "JsOutCallObject.";
        const string Task = "JsOutTaskObject.";

        /// <summary>The window opened as frmMain.ShowOutbound does.</summary>
        static frmOutbound OpenOutbound(AppRunner app)
        {
            app.Main.CallFunction("JsMainTopObject.ShowOutbound", "[]");
            return app.WaitForForm<frmOutbound>();
        }

        /// <summary>The task dialog opened by the page's selectDataResource (a modal dialog, so from the window's thread).</summary>
        static frmOutTask OpenTaskDialog(AppRunner app, frmOutbound form, long outcallid)
        {
            form.BeginInvoke(new Action(() => form.CallFunction(Call + "selectDataResource", "[{\"outcallid\":" + outcallid + "}]")));
            return app.WaitForForm<frmOutTask>();
        }

        static JObject Callback(Net.HtmlUI.Formium form, string start)
        {
            string script = AppRunner.WaitForScript(form, start);
            int open = script.IndexOf('(');
            return JObject.Parse(script.Substring(open + 1, script.LastIndexOf(')') - open - 1));
        }

        static Account Account(TestServer server)
        {
            return server.Server.Store.FindAccount(10000);
        }

        [Fact]
        public void OutboundWindowSendsAppInfo()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                JObject info = Callback(OpenOutbound(app), "InboundSetAppInfo(");
                Assert.Equal("admin", (string)info["OperatorName"]);
                Assert.NotEqual("", (string)info["OperatorPermission"]);
                Assert.Equal(2, ((JArray)info["groups"]).Count);
            }
        }

        [Fact]
        public void TasksAreListedPageByPage()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                form.CallFunction(Call + "LoadOutTaskListByPage", "[{\"currPage\":2,\"pageSize\":1,\"namePattern\":\"回访\",\"isCheckMy\":1,\"callback\":\"showTasks\"}]");
                JObject page = Callback(form, "[main] showTasks(");
                Assert.Equal(2, (int)page["fullCount"]);
                Assert.Equal(2, (int)page["fullPage"]);
                Assert.Equal("一月老客户回访", (string)page["rows"].Single()["name"]);
            }
        }

        [Fact]
        public void OneTaskIsFetched()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                form.CallFunction(Call + "GetOutTask", "[{\"outcallid\":2,\"callback\":\"showTask\"}]");
                Assert.Equal("一月新品推广", (string)Callback(form, "[main] showTask(")["rows"].Single()["name"]);
            }
        }

        [Fact]
        public void TaskStateIsSaved()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                form.CallFunction(Call + "SaveOutTask", "[{\"outcallid\":1,\"state\":1,\"callback\":\"taskSaved\"}]");
                AppRunner.WaitForScript(form, "[main] taskSaved()");
                Assert.Equal(1, Account(server).outtasks.Single(t => t.outcallid == 1).state);
            }
        }

        [Fact]
        public void TaskIsSubmitted()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                form.CallFunction(Call + "SubmitOutTask", "[{\"outcallid\":3}]");
                AppRunner.WaitForScript(form, "[main] submitOutTaskState()");
                Assert.True(Account(server).outtasks.Single(t => t.outcallid == 3).submitted);
            }
        }

        [Fact]
        public void FetchedTasksAreExportedToExcel()
        {
            string xls = Path.Combine(Path.GetTempPath(), "outtask-" + Guid.NewGuid().ToString("N") + ".xls");
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                form.CallFunction(Call + "GetOutTask", "[{\"name\":\"回访\",\"callback\":\"showTask\"}]");
                AppRunner.WaitForScript(form, "[main] showTask(");
                form.BeginInvoke(new Action(() => form.CallFunction(Call + "ExportExcels", "[]")));
                AppRunner.AnswerFileDialog(xls);
                AppRunner.WaitForScript(form, "showMessage('导出成功！')");
                using (IWorkbook book = WorkbookFactory.Create(xls))
                {
                    Assert.Equal("名称", book.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal("二月老客户回访", book.GetSheetAt(0).GetRow(1).GetCell(0).StringCellValue);
                    Assert.Equal(2, book.GetSheetAt(0).LastRowNum);
                }
            }
        }

        [Fact]
        public void TaskDialogOkTellsTheOutboundPage()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                frmOutTask dialog = OpenTaskDialog(app, form, 1);
                Assert.Equal(1, (long)Callback(dialog, "InitParams(")["outcallid"]);
                dialog.CallFunction(Task + "GetViewExamResult", "[{\"outcallid\":1,\"testingPlanExamInput\":\"两步均完成\",\"examResult\":\"满意\",\"examRemark\":\"客户满意\"}]");
                AppRunner.WaitForScript(form, "[main] submitOutTaskState()");
                AppRunner.WaitForScript(form, "showMessage('操作成功！')");
                OutTask task = Account(server).outtasks.Single(t => t.outcallid == 1);
                Assert.Equal("满意", task.result);
                Assert.Equal(2, task.state);
            }
        }

        [Fact]
        public void TaskDialogImportsPagesAndSavesResults()
        {
            string xls = Path.Combine(Path.GetTempPath(), "outlist-" + Guid.NewGuid().ToString("N") + ".xls");
            using (HSSFWorkbook book = new HSSFWorkbook())
            {
                ISheet sheet = book.CreateSheet("Sheet1");
                string[][] rows = { new[] { "progress", "orderNumber", "sys_dict_score" }, new[] { "待回访", "1001", "80" }, new[] { "已完成", "A02", "90" }, new[] { "待回访", "1003", "70" } };
                for (int i = 0; i < rows.Length; i++)
                {
                    IRow row = sheet.CreateRow(i);
                    for (int j = 0; j < 3; j++) row.CreateCell(j).SetCellValue(rows[i][j]);
                }
                using (FileStream fs = File.Create(xls)) book.Write(fs);
            }
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutTask dialog = OpenTaskDialog(app, OpenOutbound(app), 1);
                dialog.BeginInvoke(new Action(() => dialog.CallFunction(Task + "openExcelSelect", "[]")));
                AppRunner.AnswerFileDialog(xls);
                JArray list = (JArray)Callback(dialog, "G_importClick(")["list"];
                Assert.Equal(new[] { "1001", "1003" }, list.Select(r => (string)r["orderNumber"]));
                dialog.CallFunction(Task + "GetPageList", "[{\"callback\":\"showPages\",\"condition\":\"all\"}]");
                Assert.EndsWith(",'all');", AppRunner.WaitForScript(dialog, "showPages("));
                dialog.CallFunction(Task + "GetViewExamResultAgenda", "[]");
                Assert.Contains("确认客户身份", AppRunner.WaitForScript(dialog, "ExamResult.GetViewExamResultAgenda("));
                dialog.CallFunction(Task + "GetStudentList", "[{\"keyword\":\"\",\"progress\":\"待回访\",\"currPage\":1,\"pageSize\":1}]");
                JObject students = Callback(dialog, "ExamResult.GetStudentList(");
                Assert.Equal(2, (int)students["totalCount"]);
                Assert.Equal(2, (int)students["totalPage"]);
                dialog.CallFunction(Task + "SaveViewExamResult", "[{\"examstudentid\":2,\"totalscore\":\"95\",\"submitFlag\":\"1\",\"note\":\"已回访\",\"examPointArr\":[]}]");
                AppRunner.Wait(() => dialog.IsDisposed || !dialog.Visible ? "" : null, "the dialog closed");
                OutStudent student = Account(server).outstudents.Single(s => s.examstudentid == 2);
                Assert.Equal("95", student.totalscore);
                Assert.Equal("已完成", student.progress);
            }
        }

        [Fact]
        public void RefusedAndFailedRequestsReachThePage()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmOutbound form = OpenOutbound(app);
                frmOutTask dialog = OpenTaskDialog(app, form, 1);
                dialog.CallFunction(Task + "GetViewExamResult", "[{\"outcallid\":1,\"examResult\":\"\"}]");
                AppRunner.WaitForScript(dialog, "showError('保存失败');");
                dialog.Invoke(new Action(dialog.Close));
                form.CallFunction(Call + "SaveOutTask", "[{\"outcallid\":99,\"state\":1}]");
                AppRunner.WaitForScript(form, "alert('操作失败！')");
                server.Server.Stop();
                form.CallFunction(Call + "LoadOutTaskListByPage", "[{\"currPage\":1,\"pageSize\":10,\"callback\":\"showTasks\"}]");
                AppRunner.WaitForScript(form, "alert('查询失败！')");
            }
        }
    }
}
