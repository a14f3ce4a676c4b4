using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class SyncTests
    {
        static void DeleteLocal(string file)
        {
            if (File.Exists(Config.GetAccountCacheDir(10000) + file)) File.Delete(Config.GetAccountCacheDir(10000) + file);
        }

        [Fact]
        public void DictionarySyncStartedWithTheMainWindowReachesTheSettingCache()
        {
            DeleteLocal("dictionary.db");
            bool done = false;
            SynchCompletedHandler completed = () => done = true;
            AppGlobal.OnDictionarySynchCompleted += completed;
            try
            {
                using (new TestServer())
                using (AppRunner.StartLoggedIn())
                {
                    AppRunner.Wait(() => done ? "" : null, "the dictionary sync");
                    Assert.Equal(new[] { "已接通", "无人接听", "空号" }, SettingCacheManager.GetCacheList<DictionaryItem>("kind=4", "seq").Select(d => d.name));
                    Assert.Equal("VIP客户组", SettingCacheManager.GetCacheModel<DictionaryItem>("dictid=21").name);
                }
            }
            finally
            {
                AppGlobal.OnDictionarySynchCompleted -= completed;
            }
        }

        [Fact]
        public void WorkOrderSyncRaisesTheUntreatedCounts()
        {
            int[] counts = null;
            UntreatedNotifyHandler notify = (mine, all) => counts = new[] { mine, all };
            AppGlobal.OnUntreatedWONotify += notify;
            try
            {
                using (new TestServer())
                using (AppRunner app = AppRunner.StartLoggedIn())
                {
                    DeleteLocal("workorder.db");
                    // on the main window's thread, as its poll does: once its load has started the syncs (an earlier test's exit stopped them)
                    app.Main.Invoke(new Action(SynchCommonData.SynchWorkOrder));
                    // admin handles 101 (untreated) and 103 (handled); agent1 handles 102 (untreated)
                    Assert.Equal(new[] { 1, 2 }, AppRunner.Wait(() => counts, "the untreated counts"));
                    Assert.Empty(SynchCommonData.DownLoadWorkOrders());
                }
            }
            finally
            {
                AppGlobal.OnUntreatedWONotify -= notify;
            }
        }

        [Fact]
        public void StateCheckAndCloudTasks()
        {
            using (new TestServer())
            using (AppRunner.StartLoggedIn())
            {
                StateSynchItem state = SynchCommonData.CheckAllState();
                Assert.Equal(new[] { 2, 1, 2 }, new[] { state.untreatedlm, state.untreatedwo, state.untreatedawo });

                bool success = false;
                List<DummyCloudTaskItem> tasks = SynchCommonData.GetCloudTask("", "app10000", "o-fans-1", 1, 2, ref success);
                Assert.True(success);
                Assert.Equal(new[] { "ct-2" }, tasks.Select(t => t.id));
                Assert.Null(SynchCommonData.GetCloudTask("", "app-other", "o-fans-1", 1, 2, ref success));
                Assert.False(success);
            }
        }

        [Fact]
        public void KnowledgeSyncIsSearched()
        {
            Config.AccountID = 10000;
            DeleteLocal("knowledge.db");
            KnowledgeData data = new KnowledgeData();
            List<KnowledgeTypeItem> types = new List<KnowledgeTypeItem> { new KnowledgeTypeItem { id = 1, name = "售后", ticks = 1 } };
            KnowledgeQuestionItem refund = new KnowledgeQuestionItem { id = 7, typeid = 1, question = "怎么退款", question1 = "如何退款", answer = "七天内可申请退款", ticks = 5 };
            KnowledgeQuestionItem gone = new KnowledgeQuestionItem { id = 8, typeid = 1, question = "旧问题", answer = "旧答案", isdel = 1, ticks = 3 };
            Assert.True(data.UpdateLocalData(types, new List<KnowledgeQuestionItem> { refund, gone }));
            refund.answer = "十五天内可申请退款";
            refund.ticks = 9;
            Assert.True(data.UpdateLocalData(types, new List<KnowledgeQuestionItem> { refund }));

            Assert.Equal(new[] { "十五天内可申请退款" }, data.GetAnswers("<p>如何退款</p>").Select(a => a.answer));
            Assert.Empty(data.GetAnswers("旧问题"));
            Assert.Null(data.GetAnswers(""));
            Assert.Null(data.GetAnswers(new string('问', 101)));
            Assert.Equal(9, data.GetQuestionMaxTicks());
        }

        [Fact]
        public void WorkOrdersCreatedLocallyAreListedAndCounted()
        {
            Config.AccountID = 10000;
            DeleteLocal("workorder.db");
            WorkOrderData data = new WorkOrderData();
            // two not yet on the server (id 0), one already there; admin (1) of group 1
            Assert.True(data.AddWorkOrderItem(new WorkOrderItem { state = 0, allotoperatorid = 1, groupid = 1, visitorid = "v-9", content = "新建一" }));
            Assert.True(data.AddWorkOrderItem(new WorkOrderItem { state = 0, allotoperatorid = 1, groupid = 1, visitorid = "v-8", content = "新建二", createtime = DateTime.Now.AddMinutes(1) }));
            Assert.True(data.AddWorkOrderItem(new WorkOrderItem { id = 301, state = 1, visitorid = "v-9", content = "处理中" }));

            int count = 0;
            Assert.Equal(new[] { "新建二" }, data.GetWorkOrderList(1, 1, ref count, "state=0", " order by createtime desc").Select(w => w.content));
            Assert.Equal(2, count);
            Assert.Equal(new[] { "处理中", "新建一" }, data.GetWorkOrderListByVisitorID("v-9").Select(w => w.content).OrderBy(c => c, StringComparer.Ordinal));
            Assert.Equal(new[] { 0, 2, 2, 0, 1 }, data.GetCount(1));
            WorkOrderCount wc = data.GetWorkOrderCount(1, 1);
            Assert.Equal(new[] { 2, 2, 2, 0, 1 }, new[] { wc.waitme, wc.ccme, wc.waitallot, wc.waitreply, wc.processing });
            Assert.Equal(0, data.GetMaxTicks());
        }

        [Fact]
        public void SmsAccessTokenIsKeptUntilReset()
        {
            using (TestServer server = new TestServer())
            using (AppRunner.StartLoggedIn())
            {
                List<SybeTecServer.SmsToken> issued = server.Server.Store.FindAccount(10000).smstokens;
                SettingCacheManager.ResetSMSAccessToken();
                TokenItem first = SettingCacheManager.GetSMSAccessToken(true);
                Assert.Equal(first.token, SettingCacheManager.GetSMSAccessToken(true).token);
                Assert.Equal(new[] { first.token }, issued.Select(t => t.token));

                Assert.True(SettingCacheManager.ResetSMSAccessToken());
                TokenItem second = SettingCacheManager.GetSMSAccessToken(true);
                Assert.NotEqual(first.token, second.token);
                Assert.Equal(2, issued.Count);

                // a failed request leaves no token
                SettingCacheManager.ResetSMSAccessToken();
                server.Server.Stop();
                Assert.Null(SettingCacheManager.GetSMSAccessToken(true));
            }
        }
    }
}
