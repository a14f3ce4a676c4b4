using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using SybeTec.Forms;
using SybeTecServer;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class HistoryTests
    {
        static readonly DateTime May = new DateTime(2024, 5, 1);

        /// <summary>Starts without the account's history database (it is made again from its template on first use).</summary>
        internal static void ClearHistory()
        {
            File.Delete(Config.GetAccountCacheDir(10000) + HistoryData.FileName);
        }

        /// <summary>Fills the local history through HistoryData's own save methods with the server's call records and operator log.</summary>
        internal static void FillHistory(TestServer server)
        {
            Account acc = server.Server.Store.FindAccount(10000);
            HistorySynMarkItem mark = new HistorySynMarkItem { datamonth = May };
            new HistoryData().SaveHistoryData(Text(acc.calls.Select(c => c.Line())), mark, false);
            new HistoryData().SaveOperatorLogData(Text(acc.operatorlog.Select(o => o.Line())), mark);
        }

        static Stream Text(IEnumerable<string> lines)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", lines)));
        }

        internal static DataTable Query(string sql)
        {
            using (SQLiteConnection cn = new SQLiteConnection(new HistoryData()._ConnectionString))
            using (SQLiteCommand cmd = new SQLiteCommand(cn))
            {
                cn.Open();
                return new SQLiteHelper(cmd).Select(sql);
            }
        }

        internal static T Open<T>(AppRunner app) where T : Form, new()
        {
            app.Main.CallFunction("JsMainTopObject.Show" + typeof(T).Name.Substring(3), "[]");
            return app.WaitForForm<T>();
        }

        /// <summary>Answers the next save dialog with the path (null: cancels it), from another thread.</summary>
        internal static void AnswerSaveDialog(string path)
        {
            new Thread(() =>
            {
                Form dialog = AppRunner.Wait(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().FullName.Contains("DialogForm")), "the save dialog");
                dialog.Invoke(new Action(() =>
                {
                    object owner = dialog.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    if (path != null) ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner)).Text = path;
                    dialog.Controls.OfType<Button>().First(b => b.Text == (path != null ? "Save" : "Cancel")).PerformClick();
                }));
            }) { IsBackground = true }.Start();
        }

        /// <summary>The first argument (JSON) of the count-th call of a page function.</summary>
        internal static JToken Argument(Net.HtmlUI.Formium form, string function, int count = 1)
        {
            string script = AppRunner.Wait(() => form.ScriptLog.Where(s => s.StartsWith(function + "(")).Skip(count - 1).FirstOrDefault(), function + " #" + count);
            string inner = script.Substring(function.Length + 1, script.LastIndexOf(')') - function.Length - 1);
            return JToken.Parse(inner.EndsWith(",500") ? inner.Substring(0, inner.Length - 4) : inner);
        }

        [Fact]
        public void SyncDownloadsTheMonthAndResumesFromItsMark()
        {
            ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                List<string> progress = new List<string>();
                int completed = 0;
                HistorySyncProgressHandler onProgress = (p, text) => { lock (progress) progress.Add(text); };
                HistorySyncCompletedHandler onCompleted = () => Interlocked.Increment(ref completed);
                AppGlobal.HistorySyncProgress += onProgress;
                AppGlobal.HistorySyncCompleted += onCompleted;
                try
                {
                    SynchHistoryData.Start(May, May.AddDays(20));
                    AppRunner.Wait(() => completed == 1 ? "" : null, "the sync of May");
                    Assert.Equal(7, Query("select * from T_Record").Rows.Count);
                    Assert.Equal("rec1004.wav", Query("select filename from T_Record where callid='c1004'").Rows[0][0]);
                    Assert.Equal(8, Query("select * from operatorstatuslog").Rows.Count);
                    Assert.Equal("已为您登记，稍后回电", Query("select InputMessage from 聊天记录 where MsgLocalID=2").Rows[0][0]);
                    Assert.Contains("2024年05月历史通讯文件\r\n4 /1", progress);

                    // a new call and an edit on the server: the next sync reads on from the saved marks
                    Account acc = server.Server.Store.FindAccount(10000);
                    lock (server.Server.Store.Sync)
                    {
                        acc.calls.Add(new CallRecord { callid = "c1008", calltype = 1, status = 1, operatorid = 2, handletime = 45, calltime = new DateTime(2024, 5, 8, 9, 0, 0) });
                        acc.editlog.Add(new HistoryEdit { id = 1, callid = "c1001", calltime = new DateTime(2024, 5, 6, 9, 5, 0), fields = "remark=x" });
                    }
                    SynchHistoryData.Start(May, May);
                    AppRunner.Wait(() => completed == 2 ? "" : null, "the second sync of May");
                    Assert.Equal(8, Query("select * from T_Record").Rows.Count);
                    Assert.Equal(8, Query("select * from operatorstatuslog").Rows.Count);
                    Assert.Equal("c1001", Query("select OL_RESULTDATA from C_HistoryOperationLog where OL_ID='1'").Rows[0][0]);
                    DataRow mark = Query("select * from HistorySynMarkItem").Rows[0];
                    Assert.Equal(new object[] { 1L, 8L, 2L, 8L, 2L }, new[] { "historynumber", "historyreadline", "editlogreadline", "operatorlogreadline", "replylogreadline" }.Select(c => mark[c]));
                }
                finally
                {
                    AppGlobal.HistorySyncProgress -= onProgress;
                    AppGlobal.HistorySyncCompleted -= onCompleted;
                }
            }
        }

        [Fact]
        public void HistoryWindowSearchesAndPages()
        {
            ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmHistory history = Open<frmHistory>(app);
                AppRunner.WaitForScript(history, "DataManager.init(");
                history.CallFunction("JsHistoryObject.HistoryData_BeginSearch", "[{\"begintime\":\"2024-05-06\",\"endtime\":\"2024-05-07\",\"pagesize\":4}]");
                JToken page1 = Argument(history, "setRecordList");
                Assert.Equal(new object[] { 7, 2, 4, "c1007" }, new object[] { (int)page1["total"], (int)page1["pages"], ((JArray)page1["rows"]).Count, (string)page1["rows"][0]["callid"] });
                history.CallFunction("JsHistoryObject.HistoryData_Search", "[\"2\"]");
                JToken page2 = Argument(history, "setRecordList", 2);
                Assert.Equal(new[] { "c1003", "c1002", "c1001" }, page2["rows"].Select(r => (string)r["callid"]));
                history.CallFunction("JsHistoryObject.HistoryData_BeginSearch", "[{\"begintime\":\"2024-05-06\",\"endtime\":\"2024-05-06\",\"tel\":\"0104\",\"calltype\":0}]");
                Assert.Equal("c1004", (string)Argument(history, "setRecordList", 3)["rows"].Single()["callid"]);
                history.CallFunction("JsHistoryObject.PageSizeChange", "[10]");
                Assert.Equal(new[] { 1, 10 }, new[] { "page", "pagesize" }.Select(k => (int)Argument(history, "setRecordList", 4)[k]));
            }
        }

        [Fact]
        public void HistoryExportWritesTheNamedColumns()
        {
            ClearHistory();
            string file = Path.Combine(Path.GetTempPath(), "history_export_test.xls");
            File.Delete(file);
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmHistory history = Open<frmHistory>(app);
                history.CallFunction("JsHistoryObject.HistoryData_BeginSearch", "[{\"begintime\":\"2024-05-06\",\"endtime\":\"2024-05-06\"}]");
                AnswerSaveDialog(file);
                history.CallFunction("JsHistoryObject.HistoryData_Export", "[]");
                AppRunner.WaitForScript(history, "setEnd('导出成功')");
                DataTable sheet = NPOIHelper.ReadToDataTable(file, 0);
                Assert.Equal(6, sheet.Rows.Count);
                DataRow c1004 = sheet.Select("主叫='139****0104'").Single();
                Assert.Equal(new object[] { "呼出", "02188886666", "已接通", "agent1", "60" }, new[] { "呼叫类型", "被叫", "状态", "坐席", "通话时长(秒)" }.Select(c => c1004[c]));
                Assert.Equal("留言", sheet.Select("被叫='139****0106'").Single()["状态"]);
            }
        }

        [Fact]
        public void EditedRecordGoesToTheServerAndTheLocalHistory()
        {
            ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmHistory history = Open<frmHistory>(app);
                history.CallFunction("JsHistoryObject.HistoryData_CallOperator", "[{\"callid\":\"c1001\",\"filename\":\"rec1001.wav\",\"userid\":\"u101\",\"remark\":\"已回访\",\"memo\":\"满意\",\"dictid\":3,\"total\":\"12.5\"}]");
                AppRunner.WaitForScript(history, "setEnd('修改成功')");
                CallRecord call = server.Server.Store.FindAccount(10000).calls.Single(c => c.callid == "c1001");
                Assert.Equal(new object[] { "已回访", "满意", 3L, 12.5 }, new object[] { call.remark, call.memo, call.dictid, call.total });
                DataRow row = Query("select remark, memo, dictid, total from T_Record where callid='c1001'").Rows[0];
                Assert.Equal(new object[] { "已回访", "满意", 3L, 12.5 }, row.ItemArray);

                // a record the server does not have is refused and left as it was
                history.CallFunction("JsHistoryObject.HistoryData_CallOperator", "[{\"callid\":\"c9999\",\"remark\":\"x\"}]");
                AppRunner.WaitForScript(history, "setCallResult('操作失败')");
            }
        }
    }
}
