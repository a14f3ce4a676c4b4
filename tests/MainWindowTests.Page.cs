using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Models;
using SybeTec.Forms;
using SybeTecServer;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    /// <summary>
    /// The main window's page jobs (comes into the build with frmMain's pieces D..J and its JS objects).
    /// </summary>
    public class MainWindowPageTests
    {
        /// <summary>
        /// Logs in and waits for the main window's page to be loaded (it gets its configuration) and its session list, as the page's calls come after that.
        /// </summary>
        static AppRunner StartMain()
        {
            AppRunner app = AppRunner.StartLoggedIn();
            AppRunner.WaitForScript(app.Main, "InitConfig(");
            AppRunner.WaitForScript(app.Main, "[chatsession] OnLoadGetUserlistJSON(");
            return app;
        }

        [Fact]
        public void MainWindowGetsConfigAndSessionListOnLoad()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
                Assert.Contains("\"AccountID\":10000", app.Main.ScriptLog.First(l => l.StartsWith("InitConfig(")));
                string list = AppRunner.WaitForScript(app.Main, "[chatsession] OnLoadGetUserlistJSON(");
                Assert.Contains("\"sessionid\":\"20240001\"", list);
                Assert.Contains("\"sessionid\":\"20240002\"", list);
            }
        }

        [Fact]
        public void StatusChangeReachesServerTrayAndPage()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                app.Main.CallFunction("JsMainObject.changeStatus", "[2]");
                AppRunner.WaitForScript(app.Main, "cetstatus(2,10000);");
                AppRunner.WaitForScript(app.Main, "ChangeRadio(2,1);");
                Assert.Equal(2, server.Server.Store.FindAccount(10000).FindOperator(1).status);

                ContextMenuStrip menu = (ContextMenuStrip)typeof(frmMain).GetField("contextMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Main);
                app.Main.Invoke(new Action(() => menu.Items.Cast<ToolStripItem>().First(i => i.Text == "离开").PerformClick()));
                AppRunner.WaitForScript(app.Main, "ChangeRadio(4,1);");
                Assert.Equal(4, Config.LoginStatus);
            }
        }

        [Fact]
        public void BaseSettingSavesTheGeneralNumberOrSaysWhyNot()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                app.Main.CallFunction("JsMainObject.baseSetting", "[{\"generalid\":2,\"generalnum\":\"02188886666\"}]");
                AppRunner.WaitForScript(app.Main, "LibraryCommon.callBack.onBaseSetting(");
                Assert.Equal("02188886666", server.Server.Store.FindAccount(10000).FindOperator(1).generalnum);
                Assert.Equal("02188886666", Config.Generalnum);
                AppRunner.WaitForScript(app.Main, "UpdateOperatorInfo({\"generalid\":2");

                app.Main.CallFunction("JsMainObject.baseSetting", "[{\"generalid\":2,\"generalnum\":\"110\"}]");
                AppRunner.WaitForScript(app.Main, "LibraryCommon.callBack.onBaseSettingFail(");
            }
        }

        [Fact]
        public void PageGetsUserCacheAndRobotDataAndAutoCall()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
                app.Main.CallFunction("JsMainObject.getUserInfo", "[\"2|3\"]");
                string users = AppRunner.WaitForScript(app.Main, "LibraryCommon.assembleData.onCallBack(");
                Assert.Contains("\"operatorname\":\"agent1\"", users);
                Assert.Contains("\"sessionid\":\"20240001\"", users);
                Assert.Equal("2|3", Config.UserSetting.FriendlyObjects);

                app.Main.CallFunction("JsMainObject.getCacheData", "[]");
                Assert.Contains("\"robotname\":\"小赛\"", AppRunner.WaitForScript(app.Main, "LibraryService.callBack.onClientCacheData("));
                app.Main.CallFunction("JsMainObject.getRobotData", "[]");
                AppRunner.WaitForScript(app.Main, "LibraryService.callBack.onRobotData(");
                app.Main.CallFunction("JsMainObject.setAutoCall", "[1]");
                AppRunner.WaitForScript(app.Main, "SetAutoCall(1);");
            }
        }

        [Fact]
        public void LogoutShowsLoginAndExitEndsTheProgram()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
                frmMain main = app.Main;
                main.CallFunction("JsMainObject.logout", "[]");
                frmLogin login = app.WaitForForm<frmLogin>();
                Assert.False(main.Visible);
                login.CallFunction("fo.Login", "[{\"AccountID\":10000,\"OperatorID\":0,\"OperatorName\":\"agent1\",\"Password\":\"111111\",\"LoginStatus\":1,\"RemeberPassword\":false,\"AutoLogin\":false}]");
                AppRunner.Wait(() => main.Visible && main.Text.EndsWith("|agent1") ? main : null, "the main window again");

                main.CallFunction("JsMainObject.exit", "[]");
                AppRunner.Wait(() => Application.OpenForms.Cast<Form>().ToList().OfType<frmMain>().Any() ? null : main, "the program to end");
            }
        }

        /// <summary>The values at the top of the object a script carries (none if it carries none).</summary>
        static List<string> TopValues(string script)
        {
            try
            {
                return JObject.Parse(script.Substring(script.IndexOf('{'), script.LastIndexOf('}') - script.IndexOf('{') + 1)).Properties().Select(p => p.Value).OfType<JValue>().Select(v => v.ToString()).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        [Fact]
        public void LoggingInAgainGivesThePageTheNewOperatorAndLetsThemLogInAgain()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
                frmMain main = app.Main;
                foreach (int round in new[] { 1, 2 })
                {
                    int sent = main.ScriptLog.Count;
                    main.CallFunction("JsMainObject.logout", "[]");
                    frmLogin login = AppRunner.Wait(() => Application.OpenForms.Cast<Form>().ToList().OfType<frmLogin>().FirstOrDefault(f => f.Visible), "the login window #" + round);
                    login.CallFunction("fo.Login", "[{\"AccountID\":10000,\"OperatorID\":0,\"OperatorName\":\"agent1\",\"Password\":\"111111\",\"LoginStatus\":1,\"RemeberPassword\":false,\"AutoLogin\":false}]");
                    AppRunner.Wait(() => main.Visible && main.Text.EndsWith("|agent1") ? main : null, "the main window for agent1 #" + round);
                    // the page's configuration (found by what it carries, not by its function's or keys' names) is agent1's, not admin's
                    List<string> config = AppRunner.Wait(() => main.ScriptLog.Skip(sent).Select(TopValues).FirstOrDefault(v => v.Contains("agent1")), "agent1's configuration #" + round);
                    Assert.Contains("2", config);
                    Assert.DoesNotContain("admin", config);
                }
            }
        }

        [Fact]
        public void SelectingASessionSendsItsHistoryAndTheListRefreshes()
        {
            HistoryTests.ClearHistory();
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                // the session's number called yesterday and ten days ago, another number yesterday: only the first is of its last 7 days
                List<CallRecord> calls = server.Server.Store.FindAccount(10000).calls;
                calls.Add(new CallRecord { callid = "c2001", usertel = "13900000002", calltype = 1, status = 1, calltime = DateTime.Now.AddDays(-1) });
                calls.Add(new CallRecord { callid = "c2002", usertel = "13900000002", calltype = 1, status = 1, calltime = DateTime.Now.AddDays(-10) });
                calls.Add(new CallRecord { callid = "c2003", usertel = "13900000001", calltype = 1, status = 1, calltime = DateTime.Now.AddDays(-1) });
                HistoryTests.FillHistory(server);
                app.Main.CallFunction("JsMainLeftObject.jschat", "[{\"SessionId\":\"20240002\"}]");
                string script = AppRunner.WaitForScript(app.Main, "[callback] getFENSALIXJson(");
                Assert.Equal("20240002", AppGlobal.SelectedSessionid);
                Assert.Contains("\"telphone\":\"13900000002\"", script.Replace("\\\"", "\""));
                JObject data = JObject.Parse((string)JToken.Parse(script.Substring(script.IndexOf('(') + 1, script.LastIndexOf(')') - script.IndexOf('(') - 1)));
                Assert.Equal(new[] { "c2001" }, data["history"].Select(r => (string)r["callid"]));

                int before = app.Main.ScriptLog.Count(s => s.StartsWith("[chatmain] OnLoadGetCurrentUserJSON("));
                app.Main.CallFunction("JsMainLeftObject.jsconnector", "[]");
                AppRunner.Wait(() => app.Main.ScriptLog.Count(s => s.StartsWith("[chatmain] OnLoadGetCurrentUserJSON(")) > before ? "" : null, "the chat list again");
            }
        }

        [Fact]
        public void ServerMessagesReachTheSessionListAndOperatorPanel()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                Account acc = server.Server.Store.FindAccount(10000);
                lock (server.Server.Store.Sync)
                {
                    acc.PutSession(new CallSession { sessionid = "20240003", telphone = "13900000003", callstatus = 1, dir = 1 });
                }
                string sysmsg = AppRunner.WaitForScript(app.Main, "\"waitremind\":[\"20240003\"]");
                Assert.StartsWith("[main] parent.sysmsg(", sysmsg);

                lock (server.Server.Store.Sync)
                {
                    acc.ChangeCallStatus("20240002", 1);
                    acc.ClearSessions("20240001");
                    acc.AddMsg(StubServer.MsgOperatorStatusChange, "2", "2");
                }
                AppRunner.WaitForScript(app.Main, "GXSRemoveSessions([\"20240001\"],'removesessions');");
                Assert.Contains("\"operatorname\":\"agent1\"", AppRunner.WaitForScript(app.Main, "\"operators\":[{"));
                AppRunner.WaitForScript(app.Main, "\"chatremind\":[\"20240002\"]");
                Assert.Null(SessionCacheManager.GetCacheModel<SessionItem>("sessionid='20240001'"));
                Assert.Equal(2, OperatorCacheManager.GetCacheModel<OperatorItem>("operatorid=2").status);
            }
        }

        [Fact]
        public void ContentRequestsReachTheServerAndAnswerThePage()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                Account acc = server.Server.Store.FindAccount(10000);
                app.Main.CallFunction("JsMainContentObject.processcall", "[{\"sessionid\":\"20240001\"}]");
                AppRunner.WaitForScript(app.Main, "[main] LibraryCommon.refreshSession();");
                Assert.Equal(1, acc.FindCallSession("20240001").operatorid);

                app.Main.CallFunction("JsMainContentObject.session", "[{\"visitorname\":\"王先生\",\"groupid\":\"2\",\"telphone\":\"13700000007\"}]");
                Assert.Contains("13700000007", AppRunner.WaitForScript(app.Main, "[main] LibraryCommon.newSession("));
                Assert.NotNull(SessionCacheManager.GetCacheModel<SessionItem>("telphone='13700000007'"));

                app.Main.CallFunction("JsMainContentObject.savenote", "[{\"sessionid\":\"20240002\",\"content\":\"回访客户\"}]");
                app.Main.CallFunction("JsMainContentObject.savesession", "[{\"sessionid\":\"20240002\",\"remark\":\"老客户\",\"notes\":\"\",\"categoryid\":\"3\"}]");
                app.Main.CallFunction("JsMainContentObject.readnotify", "[{\"sessionid\":\"20240002\"}]");
                app.Main.CallFunction("JsMainContentObject.querycall", "[{\"sessionid\":\"20240002\"}]");
                AppRunner.WaitForScript(app.Main, "[chatmain] LibraryCommon.refreshCall();");
                AppRunner.Wait(() => acc.reads.ContainsKey("20240002") ? "" : null, "the read notice");
                Assert.Equal("老客户", acc.FindCallSession("20240002").remark);
                Assert.Equal(3, acc.FindCallSession("20240002").category);

                app.Main.CallFunction("JsMainContentObject.smssubmit", "[{\"mobiles\":\"13900000001\",\"content\":\"您的工单已受理\"}]");
                AppRunner.WaitForScript(app.Main, "LibraryCommon.success('短信发送成功');");
                app.Main.CallFunction("JsMainContentObject.smslist", "[{\"page\":1,\"limit\":10,\"status\":\"\",\"callback\":\"SmsGrid.load\",\"tag\":\"t1\"}]");
                Assert.Contains("\"total\":1", AppRunner.WaitForScript(app.Main, "[main] SmsGrid.load("));

                app.Main.CallFunction("JsMainContentObject.getDict", "[]");
                AppRunner.WaitForScript(app.Main, "[main] LibraryCommon.dictionary([");
                app.Main.CallFunction("JsMainContentObject.querycall", "[{\"sessionid\":\"99999999\"}]");
                AppRunner.WaitForScript(app.Main, "LibraryCommon.alert('操作失败，请稍后再试');");
            }
        }

        [Fact]
        public void LostServerShutsTheSyncDownAndTellsThePage()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                server.Server.Stop();
                string script = AppRunner.WaitForScript(app.Main, "window.onClientMessage({\"command\":\"syncerror\"");
                Assert.Contains("同步数据失败", script);
            }
        }
    }
}
