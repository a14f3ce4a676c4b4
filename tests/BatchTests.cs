using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SybeTec.Code.Common;
using SybeTec.Forms;
using SybeTecServer;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class BatchTests
    {
        const string Call = "JsBatchOutCallObject.jsBatchOutCall_";
        const string Task = "JsBatchOutTaskObject.";

        /// <summary>Opens the batch outbound window as frmMain.ShowBatchOutbound does.</summary>
        static frmBatchOutbound Open(AppRunner app)
        {
            app.Main.CallFunction("JsMainTopObject.ShowBatchOutbound", "[]");
            frmBatchOutbound form = app.WaitForForm<frmBatchOutbound>();
            AppRunner.WaitForScript(form, "CC_PC.init(");
            return form;
        }

        /// <summary>A page call that opens a modal window, made on the window's thread (the one a dialog runs on) without waiting for it.</summary>
        static void CallAside(Formium form, string path, string args)
        {
            form.BeginInvoke(new Action(() => form.CallFunction(path, args)));
        }

        /// <summary>Waits until the modal window has closed and its caller has gone on.</summary>
        static void WaitClosed(Form dialog)
        {
            AppRunner.Wait(() => dialog.Visible ? null : "", dialog.Name + " closed");
        }

        /// <summary>The task dialog for a task, opened from the batch window's page.</summary>
        static frmBatchOutTask OpenTask(AppRunner app, frmBatchOutbound form, long remindId)
        {
            CallAside(form, Call + "saveOutcallTask", "[{\"remind_id\":" + remindId + "}]");
            frmBatchOutTask dialog = app.WaitForForm<frmBatchOutTask>();
            Assert.Contains("\"OutcallID\":" + remindId, AppRunner.WaitForScript(dialog, "InitParams("));
            return dialog;
        }

        /// <summary>The page's Batch_BrowseFile; in the file dialog it opens the file is picked as a person would.</summary>
        static void Browse(frmBatchOutTask dialog, string file)
        {
            CallAside(dialog, Task + "Batch_BrowseFile", "[]");
            Form picker = AppRunner.Wait(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible), "the file dialog");
            picker.Invoke(new Action(() =>
            {
                Control[] all = Controls(picker).ToArray();
                all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                all.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            }));
            WaitClosed(picker);
        }

        static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Controls(c)) yield return child;
            }
        }

        /// <summary>Waits for a script holding part sent after the first skip scripts.</summary>
        static string WaitAfter(Formium form, int skip, string part)
        {
            return AppRunner.Wait(() => form.ScriptLog.Skip(skip).FirstOrDefault(s => s.Contains(part)), "a script holding " + part);
        }

        /// <summary>The first argument of a script "fn({...}...)".</summary>
        static JObject Argument(string script)
        {
            int open = script.IndexOf('(');
            using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(new StringReader(script.Substring(open + 1))))
            {
                return (JObject)JToken.ReadFrom(reader);
            }
        }

        static string WriteSheet(string name, string[] header, params object[][] rows)
        {
            string file = Path.Combine(Path.GetTempPath(), name);
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            IRow head = sheet.CreateRow(0);
            for (int i = 0; i < header.Length; i++) head.CreateCell(i).SetCellValue(header[i]);
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int i = 0; i < rows[r].Length; i++)
                {
                    if (rows[r][i] is double d) row.CreateCell(i).SetCellValue(d);
                    else row.CreateCell(i).SetCellValue((string)rows[r][i]);
                }
            }
            using (FileStream fs = File.Create(file)) book.Write(fs);
            return file;
        }

        [Fact]
        public void BatchWindowOpensAndListsTasksByPage()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmBatchOutbound form = Open(app);
                JObject init = Argument(AppRunner.WaitForScript(form, "CC_PC.init("));
                Assert.NotEqual("", (string)init["operator_permission"]);
                Assert.Equal(1, (long)init["operator_id"]);

                form.CallFunction(Call + "getTaskListData", "[{\"currPage\":2,\"pageSize\":1}]");
                JObject page = Argument(AppRunner.WaitForScript(form, "showTaskList("));
                Assert.Equal(2, (int)page["recordCount"]);
                Assert.Equal(2, (int)page["pageCount"]);
                Assert.Equal("三月回访提醒", (string)page["list"].Single()["remind_name"]);

                int n = form.ScriptLog.Count;
                form.CallFunction(Call + "getTaskListData", "[{\"currPage\":1,\"pageSize\":10,\"phone\":\"13600136005\"}]");
                page = Argument(WaitAfter(form, n, "showTaskList("));
                Assert.Equal("续费提醒", (string)page["list"].Single()["remind_name"]);
            }
        }

        [Fact]
        public void TaskDetailComesByPage()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmBatchOutbound form = Open(app);
                form.CallFunction(Call + "getOutcallTaskCountData", "[{\"remind_id\":1,\"company_id\":\"10000\",\"currPage\":2,\"pageSize\":2}]");
                JObject detail = Argument(AppRunner.WaitForScript(form, "showOutcallTaskDetail("));
                Assert.Equal(3, (int)detail["recordCount"]);
                Assert.Equal(2, (int)detail["pageCount"]);
                Assert.Equal("13900139003", (string)detail["list"].Single()["phone"]);
            }
        }

        [Fact]
        public void TaskIsSubmittedByNumberThenPausedAndNotSubmittedTwice()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmBatchOutbound form = Open(app);
                BatchTask task = server.Server.Store.FindAccount(10000).FindBatchTask(1);
                form.CallFunction(Call + "getOutcallTaskListData", "[{\"remind_id\":1}]");
                AppRunner.WaitForScript(form, "showSuccessMsg('" + Tips.OperationSucceeded() + "');");
                AppRunner.WaitForScript(form, "reloadTaskList();");
                Assert.Equal(StubServer.BatchRunning, task.remind_status);

                form.CallFunction(Call + "setAction", "[{\"remind_id\":1,\"company_id\":\"10000\"}]");
                AppRunner.WaitForScript(form, "showSuccessMsg('" + Tips.SaveSucceeded() + "');");
                Assert.Equal(StubServer.BatchPaused, task.remind_status);

                form.CallFunction(Call + "getOutcallTaskListData", "[{\"remind_id\":1}]");
                AppRunner.WaitForScript(form, "showErrorMsg('" + Tips.OperationFailed() + "');");
            }
        }

        [Fact]
        public void NewTaskFromImportedMobileNumbers()
        {
            string wrong = WriteSheet("batch_wrong.xls", new[] { "name", "mobile" }, new object[] { "张三", "13812345678" });
            string noRemark = WriteSheet("batch_noremark.xls", new[] { "name", "phone" }, new object[] { "王五", "13700001111" });
            string sheet = WriteSheet("batch_numbers.xls", new[] { "name", "phone", "remark" },
                new object[] { "张三", "13812345678", "老客户" },
                new object[] { "李四", 15900001111d, "" },
                new object[] { "总机", "02188886666", "" },
                new object[] { "短号", "1381234567", "" });
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmBatchOutbound form = Open(app);
                frmBatchOutTask dialog = OpenTask(app, form, 0);
                Browse(dialog, wrong);
                AppRunner.WaitForScript(dialog, "showTip('The selected file does not match the import template.');");

                Browse(dialog, noRemark);
                Assert.Equal("13700001111", (string)Argument(AppRunner.WaitForScript(dialog, "receiveBatchAssignOutTaskFile("))["list"].Single()["phone"]);

                int n = dialog.ScriptLog.Count;
                Browse(dialog, sheet);
                JObject imported = Argument(WaitAfter(dialog, n, "receiveBatchAssignOutTaskFile("));
                Assert.Equal(new[] { "13812345678", "15900001111" }, imported["list"].Select(r => (string)r["phone"]));

                dialog.CallFunction(Task + "BatchAssignOutTaskFile", "[{\"taskname\":\"四月提醒\",\"destuserids\":\"2,3\",\"outstatus\":0,\"rows\":" + imported["list"] + "}]");
                AppRunner.WaitForScript(form, "jQuery.getOutCallTaskList();");
                WaitClosed(dialog);
                Assert.Contains("showSuccessMsg('" + Tips.SaveSucceeded() + "');", form.ScriptLog);
                BatchTask task = server.Server.Store.FindAccount(10000).batchtasks.Single(t => t.remind_name == "四月提醒");
                Assert.Equal(1, task.locationid);
                Assert.Equal(new[] { "张三:2", "李四:3" }, task.rows.Select(r => r.name + ":" + r.operatorid));
            }
        }

        [Fact]
        public void TaskDialogListsFilesAndStatisticsAndDeletesTheTask()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmBatchOutTask dialog = OpenTask(app, Open(app), 2);
                dialog.CallFunction(Task + "DownloadBatchCallOutFile", "[{\"page\":1,\"pageSize\":5,\"locationid\":1}]");
                JObject files = Argument(AppRunner.WaitForScript(dialog, "refreshdownloadBatchCallOutFile("));
                Assert.Equal(1, (int)files["recordCount"]);
                Assert.Equal("三月回访提醒", (string)files["dialog"].Single()["taskname"]);

                dialog.CallFunction(Task + "BatchGetStatDetailData", "[{\"callback\":\"showStat\",\"type\":\"all\"}]");
                string stat = AppRunner.WaitForScript(dialog, "showStat(");
                Assert.EndsWith(",'all');", stat);
                Assert.Equal(new[] { 3, 2 }, Argument(stat)["dialog"].Select(t => (int)t["total"]));

                dialog.CallFunction(Task + "BatchDeleteOutTask", "[]");
                Assert.Contains("{\"dialog\":{\"outcallid\":2}}", AppRunner.WaitForScript(dialog, "_backstagemgr.batchMethod.callback('deleteout',"));
                Assert.Null(server.Server.Store.FindAccount(10000).FindBatchTask(2));
                dialog.CallFunction(Task + "Batch_CloseDialog", "[]");
                WaitClosed(dialog);
            }
        }

        [Fact]
        public void OperatorRefusesHisNumbersAndTheTaskIsReassigned()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn("agent1", "111111"))
            {
                frmBatchOutbound form = Open(app);
                frmBatchOutTask dialog = OpenTask(app, form, 1);
                BatchTask task = server.Server.Store.FindAccount(10000).FindBatchTask(1);
                dialog.CallFunction(Task + "BatchRefuseOutTask", "[]");
                Assert.Contains("'refuse',[1,2]", AppRunner.WaitForScript(dialog, "_backstagemgr.batchMethod.callback('refuse',"));
                Assert.Equal(new long[] { 0, 3, 0 }, task.rows.Select(r => r.operatorid));

                dialog.CallFunction(Task + "BatchAssignOutTask", "[{\"outcallid\":1,\"optype\":1,\"OutUserIDs\":\"\",\"DestUserIDs\":\"9\"}]");
                AppRunner.WaitForScript(dialog, "showTip('Assignment failed, please try again.');");
                dialog.CallFunction(Task + "BatchAssignOutTask", "[{\"outcallid\":1,\"optype\":1,\"OutUserIDs\":\"\",\"DestUserIDs\":\"3\"}]");
                AppRunner.WaitForScript(form, "jQuery.getOutCallTaskList();");
                WaitClosed(dialog);
                Assert.All(task.rows, r => Assert.Equal(3, r.operatorid));
            }
        }

        [Fact]
        public void ImportReadsEachValueUnderItsTitle()
        {
            string file = Path.Combine(Path.GetTempPath(), "batch_titles.xls");
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            IRow head = sheet.CreateRow(0), row = sheet.CreateRow(1);
            head.CreateCell(0).SetCellValue("name");
            head.CreateCell(1).SetCellValue("name");
            head.CreateCell(2).SetCellValue("phone");
            head.CreateCell(3).SetCellValue(2024);
            head.CreateCell(5).SetCellValue("remark");
            row.CreateCell(0).SetCellValue("张三");
            row.CreateCell(1).SetCellValue("张三丰");
            row.CreateCell(2).SetCellFormula("13812345677+1");
            row.CreateCell(5).SetCellValue("老客户");
            HSSFFormulaEvaluator.EvaluateAllFormulaCells(book);
            using (FileStream fs = File.Create(file)) book.Write(fs);
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmBatchOutTask dialog = OpenTask(app, Open(app), 0);
                Browse(dialog, file);
                JToken item = Argument(AppRunner.WaitForScript(dialog, "receiveBatchAssignOutTaskFile("))["list"].Single();
                Assert.Equal("张三|13812345678|老客户", item["name"] + "|" + item["phone"] + "|" + item["remark"]);
            }
        }
    }
}
