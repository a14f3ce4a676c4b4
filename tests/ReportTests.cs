using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using SybeTec.Forms;
using Xunit;
using static SybeTec.Tests.HistoryTests;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class ReportTests
    {
        const string Day = "[{\"datatype\":\"2024-05-06;2024-05-06\",\"num\":0,\"name\":\"\"}]";

        static JToken Row(JToken rows, string key, object value)
        {
            return rows.Single(r => r[key].ToString() == value.ToString());
        }

        [Fact]
        public void ReportWindowOpensWithTheOperatorsConfiguration()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmReport report = Open<frmReport>(app);
                JToken init = Argument(report, "DataManager.init");
                Assert.Equal(10000, (int)init["AccountID"]);
                Assert.NotEqual("", (string)init["DataPermissions"]);
                Assert.Equal(new[] { "admin", "agent1", "agent2", "agent3" }, init["Operators"].Select(o => (string)o["operatorname"]));
                Assert.Equal(2, init["OperatorGroups"].Count());
            }
        }

        [Fact]
        public void HourlyInboundAndOutboundReports()
        {
            ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmReport report = Open<frmReport>(app);
                report.CallFunction("JsReportObject.OnSearch", Day);
                JToken nine = Argument(report, "ShowReport")[9];
                Assert.Equal("2024-05-06 09:00:00--2024-05-06 09:59:59", (string)nine["calltimes"]);
                Assert.Equal(new object[] { 3L, 1L, 2L, "0.33", "0.67", "15", "210" }, new[] { "inboundnum", "missnum", "throughnum", "missrate", "throughrate", "responsetime", "duration" }.Select(k => ((JValue)nine[k]).Value));
                report.CallFunction("JsReportObject.GetCallOut", Day);
                JToken ten = Argument(report, "funcationback")[10];
                Assert.Equal(new object[] { 2L, 1L, "0.50", "60" }, new[] { "calloutsum", "callnum", "callrate", "duration" }.Select(k => ((JValue)ten[k]).Value));
            }
        }

        [Fact]
        public void CallSummaryAndPerAgentWorkReports()
        {
            ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmReport report = Open<frmReport>(app);
                report.CallFunction("JsReportObject.GetReport", Day);
                JToken summary = Argument(report, "funcationback");
                Assert.Equal("{\"inboundnum\":6,\"outboundnum\":2,\"followupnum\":1}", summary["ReportGroup"].ToString(Newtonsoft.Json.Formatting.None));
                Assert.Equal("{\"inboundnum\":\"0.67\",\"outboundnum\":\"0.00\",\"followupnum\":\"0.25\"}", summary["Total"].ToString(Newtonsoft.Json.Formatting.None));
                report.CallFunction("JsReportObject.GetInbound", Day);
                JToken inbound = Argument(report, "HandleReportCallBack");
                Assert.Equal("{\"operatorid\":1,\"inboundnum\":2,\"throughnum\":2,\"throughrate\":\"1.00\",\"transfernum\":1,\"responsetime\":\"7\",\"duration\":\"75\"}",
                    Row(inbound, "operatorid", 1).ToString(Newtonsoft.Json.Formatting.None));
                report.CallFunction("JsReportObject.GetOperators", Day.Replace("\"num\":0", "\"num\":2"));
                JToken outbound = Argument(report, "HandleReportCallBack", 2);
                Assert.Equal("{\"operatorid\":2,\"calloutnum\":2,\"callingnum\":1,\"callingrate\":\"0.50\",\"transfernum\":0,\"duration\":\"60\"}",
                    outbound.Single().ToString(Newtonsoft.Json.Formatting.None));
            }
        }

        [Fact]
        public void AgentWorkAndAttendanceReports()
        {
            ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmReport report = Open<frmReport>(app);
                report.CallFunction("JsReportObject.GetContactors", Day);
                JToken work = JToken.Parse((string)Argument(report, "GetCustomerWorkList"));
                Assert.Equal(new[] { 32400.0, 150 }, new[] { (double)Row(work, "operatorname", "admin")["onlinetime"], (double)Row(work, "operatorname", "admin")["duration"] });
                report.CallFunction("JsReportObject.GetIdle", Day.Replace("\"name\":\"\"", "\"name\":\"agent1\""));
                JToken agent1 = JToken.Parse((string)Argument(report, "GetCustomerAttendanceList")).Single();
                Assert.Equal(new[] { 29700.0, 0, 2700 }, new[] { "onlinetime", "leavetime", "busytime" }.Select(k => (double)agent1[k]));
                report.CallFunction("JsReportObject.getData", Day.Replace("\"num\":0,\"name\":\"\"", "\"num\":1,\"name\":\"admin\""));
                string detail = AppRunner.WaitForScript(report, "ShowAttendanceDetail(");
                Assert.EndsWith(", 1);", detail);
                Assert.Equal(new[] { 1, 2, 1, 0 }, JToken.Parse(detail.Substring(21, detail.Length - 26)).Select(d => (int)d["status"]));
            }
        }

        [Fact]
        public void CreatedAndExportedReports()
        {
            ClearHistory();
            string dir = Path.Combine(Path.GetTempPath(), "report_export_test");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                FillHistory(server);
                frmReport report = Open<frmReport>(app);
                report.dlgFilePath = dir;
                report.CallFunction("JsReportObject.OnCreateReport", "[{\"times\":\"2024-05-06;2024-05-06\",\"operatorid\":0}]");
                Assert.Equal("坐席一", (string)Row(Argument(report, "HandleReportCallBack"), "operatorid", 2)["friendlyname"]);

                report.CallFunction("JsReportObject.OnExportReport", "[{\"times\":\"2024-05-06;2024-05-06\",\"operatorid\":0}]");
                AppRunner.WaitForScript(report, "AddDataToXlsSuccess('导出成功');");
                DataTable sheet = NPOIHelper.ReadToDataTable(Directory.GetFiles(dir).Single(), 0);
                Assert.Equal(new object[] { "2", "00:01:15" }, new[] { "来电数", "平均通话时长" }.Select(c => sheet.Select("坐席名称='管理员'").Single()[c]));

                // the save dialog cancelled exports nothing; answered, the page's report type and operator are exported
                AnswerSaveDialog(null);
                report.CallFunction("JsReportObject.OnSaveExcel", "[{\"datatype\":\"2024-05-06;2024-05-06\",\"num\":0,\"page\":3,\"name\":\"agent1\"}]");
                Assert.DoesNotContain(report.ScriptLog, s => s.StartsWith("showLoading("));
                string file = Path.Combine(dir, "attendance.xlsx");
                AnswerSaveDialog(file);
                report.CallFunction("JsReportObject.OnSaveExcel", "[{\"datatype\":\"2024-05-06;2024-05-06\",\"num\":0,\"page\":3,\"name\":\"agent1\"}]");
                AppRunner.Wait(() => report.ScriptLog.Count(s => s.StartsWith("AddDataToXlsSuccess(")) == 2 ? "" : null, "the second export");
                DataRow agent1 = NPOIHelper.ReadToDataTable(file, 0).Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "agent1", "08:15:00", "00:45:00", "00:00:00" }, new[] { "坐席名称", "在线时长", "忙碌时长", "离开时长" }.Select(c => agent1[c]));

                // the hourly inbound report straight to the report folder
                report.CallFunction("JsReportObject.GetTeams", Day);
                string teams = AppRunner.Wait(() => Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileName(f).StartsWith("2024-05-06;2024-05-06_")), "the hourly report file");
                AppRunner.Wait(() => NPOIHelper.ReadToDataTable(teams, 0), "the hourly report");
                Assert.Equal("3", NPOIHelper.ReadToDataTable(teams, 0).Rows[9]["来电数"]);
            }
        }
    }
}
