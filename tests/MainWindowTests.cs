using System;
using System.Collections.Generic;
using SybeTec.Code;
using SybeTec.Code.Models;
using SybeTecServer;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class MainWindowTests
    {
        [Fact]
        public void SessionCacheKeepsOneRowPerSessionAndReplacesOwnMessageEcho()
        {
            SessionCacheManager.Clear();
            SessionCacheManager.AddCacheModel(new DummySessionItem { sessionid = "9001", telphone = "13800000001", callstatus = 1, ticks = 5 });
            SessionCacheManager.AddCacheModel(new DummySessionItem { sessionid = "9001", telphone = "13800000001", callstatus = 2, ticks = 7 });
            List<SessionItem> sessions = SessionCacheManager.GetCacheList<SessionItem>("sessionid='9001'", "ticks DESC");
            Assert.Single(sessions);
            Assert.Equal(2, sessions[0].callstatus);
            Assert.Equal(7, SessionCacheManager.GetMaxTicks<DummySessionItem>());

            MessageItem sent = new MessageItem { sessionid = "9001", sender = Config.OperatorID.ToString(), content = "你好", ticks = 10 };
            SessionCacheManager.AddCacheModel(sent);
            SessionCacheManager.AddCacheModel(new MessageItem { sessionid = "9001", sender = sent.sender, clientmsgid = sent.clientmsgid, content = "你好", ticks = 11 });
            List<MessageItem> messages = SessionCacheManager.GetCacheList<MessageItem>("sessionid='9001'", "ticks ASC");
            Assert.Single(messages);
            Assert.Equal(11, messages[0].ticks);

            Assert.True(SessionCacheManager.RemoveCacheModel<DummySessionItem>("sessionid='9001'"));
            Assert.Null(SessionCacheManager.GetCacheModel<SessionItem>("sessionid='9001'"));
        }

        [Fact]
        public void StatusChangeReachesServerAndPage()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                app.Main.Invoke(new Action(() => app.Main.ChangeStatus(EnumOperatorStatus.busy)));
                AppRunner.WaitForScript(app.Main, "cetstatus(2,10000);");
                AppRunner.WaitForScript(app.Main, "ChangeRadio(2,1);");
                Assert.Equal(2, server.Server.Store.FindAccount(10000).FindOperator(1).status);
                Assert.Equal(2, Config.LoginStatus);
            }
        }

        [Fact]
        public void SyncBringsSessionsFromServer()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                AppRunner.WaitForScript(app.Main, "\"sessionid\":\"20240001\"");
                lock (server.Server.Store.Sync)
                {
                    server.Server.Store.FindAccount(10000).PutSession(new CallSession { sessionid = "20240003", telphone = "13900000003", callstatus = 1, dir = 1 });
                }
                AppRunner.WaitForScript(app.Main, "\"sessionid\":\"20240003\"");
            }
        }
    }
}
