using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
        /// Logs in and waits for the main window's page to be loaded (it gets its configuration), as the page's calls come after that.
        /// </summary>
        static AppRunner StartMain()
        {
            AppRunner app = AppRunner.StartLoggedIn();
            AppRunner.WaitForScript(app.Main, "str_8314{");
            return app;
        }

        [Fact]
        public void MainWindowGetsConfigOnLoad()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
                Assert.Contains("\"str_2080\":10000", app.Main.ScriptLog.First(l => l.StartsWith("str_8314{")));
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

                app.Main.CallFunction("JsMainObject.baseSetting", "[{\"generalid\":2,\"generalnum\":\"110\"}]");
                AppRunner.WaitForScript(app.Main, "LibraryCommon.callBack.onBaseSettingFail(");
            }
        }

        [Fact]
        public void PageGetsServiceCacheAndRobotDataAndAutoCall()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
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
                    string config = AppRunner.Wait(() => main.ScriptLog.Skip(sent).FirstOrDefault(l => l.StartsWith("str_8314{")), "agent1's configuration #" + round);
                    Assert.Contains("\"str_2130\":2,\"str_2102\":\"agent1\"", config);
                }
            }
        }

        [Fact]
        public void SelectingASessionNotInTheCacheStillSendsTheOperator()
        {
            using (new TestServer())
            using (AppRunner app = StartMain())
            {
                app.Main.CallFunction("JsMainLeftObject.jschat", "[{\"SessionId\":\"424242\"}]");
                string sent = AppRunner.WaitForScript(app.Main, "[callback] getFENSALIXJson(");
                Assert.Contains("\"operatorname\":\"admin\"", sent);
                Assert.Contains("\"sid\":null,\"history\":null", sent);
            }
        }

        [Fact]
        public void ServerMessagesReachTheOperatorPanel()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = StartMain())
            {
                Account acc = server.Server.Store.FindAccount(10000);
                lock (server.Server.Store.Sync)
                {
                    acc.AddMsg(StubServer.MsgOperatorStatusChange, "2", "2");
                }
                Assert.Contains("\"operatorname\":\"agent1\"", AppRunner.WaitForScript(app.Main, "\"operators\":[{"));
                Assert.Equal(2, OperatorCacheManager.GetCacheModel<OperatorItem>("operatorid=2").status);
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
