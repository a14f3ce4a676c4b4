using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeTec.Forms;
using SybeTecServer;
using Xunit;
using static SybeTec.Tests.HistoryTests;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class ReportTests
    {
        const string Day = "[{\"datatype\":\"2024-05-06;2024-05-06\",\"num\":0,\"name\":\"\"}]";
        const string TwoDays = "[{\"datatype\":\"2024-05-06;2024-05-07\",\"num\":0,\"name\":\"\"}]";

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
                // a call on the second day, and an outbound call with no operator (an automatic one) that was answered
                server.Server.Store.FindAccount(10000).calls.AddRange(new[] {
                    new CallRecord { callid = "c1010", calltype = 1, status = 1, accepttime = 6, handletime = 40, operatorid = 2, calltime = new DateTime(2024, 5, 7, 9, 10, 0) },
                    new CallRecord { callid = "c1011", calltype = 0, status = 1, handletime = 30, calltime = new DateTime(2024, 5, 6, 11, 15, 0) } });
                FillHistory(server);
                frmReport report = Open<frmReport>(app);
                report.CallFunction("JsReportObject.OnSearch", Day);
                JToken nine = Argument(report, "ShowReport")[9];
                Assert.Equal("2024-05-06 09:00:00--2024-05-06 09:59:59", (string)nine["calltimes"]);
                Assert.Equal(new object[] { 3L, 1L, 2L, "0.33", "0.67", "15", "210" }, new[] { "inboundnum", "missnum", "throughnum", "missrate", "throughrate", "responsetime", "duration" }.Select(k => ((JValue)nine[k]).Value));
                report.CallFunction("JsReportObject.GetCallOut", Day);
                JToken ten = Argument(report, "funcationback")[10];
                Assert.Equal(new object[] { 2L, 1L, "0.50", "60" }, new[] { "calloutsum", "callnum", "callrate", "duration" }.Select(k => ((JValue)ten[k]).Value));
                Assert.Equal("30", (string)Argument(report, "funcationback")[11]["duration"]);

                // a range of two days: the hours of both days
                report.CallFunction("JsReportObject.OnSearch", TwoDays);
                JToken nextNine = Argument(report, "ShowReport", 2)[33];
                Assert.Equal(new object[] { "2024-05-07 09:00:00--2024-05-07 09:59:59", 1L, "40" }, new[] { "calltimes", "throughnum", "duration" }.Select(k => ((JValue)nextNine[k]).Value));
                report.CallFunction("JsReportObject.GetCallOut", TwoDays);
                Assert.Equal(new object[] { 1L, "90" }, new[] { "callnum", "duration" }.Select(k => ((JValue)Argument(report, "funcationback", 2)[35][k]).Value));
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
                // agent2 online, offline, then online again to the end of the day
                server.Server.Store.FindAccount(10000).operatorlog.AddRange(new[] { 1, 0, 1 }.Select((status, i) =>
                    new OperatorLogEntry { operatorid = 3, operatorname = "agent2", status = status, time = new DateTime(2024, 5, 6, 9 + 3 * i, 0, 0), ip = "192.168.1.12", location = "上海" }));
                FillHistory(server);
                frmReport report = Open<frmReport>(app);
                report.CallFunction("JsReportObject.GetContactors", Day);
                JToken work = JToken.Parse((string)Argument(report, "GetCustomerWorkList"));
                Assert.Equal(new[] { 32400.0, 150 }, new[] { (double)Row(work, "operatorname", "admin")["onlinetime"], (double)Row(work, "operatorname", "admin")["duration"] });
                Assert.Equal(3 * 3600 + 9 * 3600 - 1, (double)Row(work, "operatorname", "agent2")["onlinetime"]);
            }
        }
    }
}
