using System.Linq;
using Newtonsoft.Json.Linq;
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
        public void AgentWorkReport()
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
            }
        }
    }
}
