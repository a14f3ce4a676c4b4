using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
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
    public class CrmTests
    {
        /// <summary>A fresh local CRM file, then the window opened as frmMain.ShowCrm does.</summary>
        static frmCrm OpenCrm(AppRunner app)
        {
            File.Delete(Config.GetAccountCacheDir(10000) + "crm.db");
            app.Main.CallFunction("JsMainTopObject.ShowCrm", "[]");
            return app.WaitForForm<frmCrm>();
        }

        /// <summary>What SynchCommonData.SynchCRMThread does: the CRM data downloaded into CRMData.</summary>
        static CRMContent SyncCrm()
        {
            CRMContent content = SynchCommonData.DownLoadCrmData(2000);
            Assert.True(new CRMData().UpdateLocalData(content.CustomTagList, content.CustomList));
            return content;
        }

        static JObject Callback(frmCrm crm, string name)
        {
            string script = AppRunner.WaitForScript(crm, name + "(");
            return JObject.Parse(script.Substring(name.Length + 1, script.Length - name.Length - 2));
        }

        [Fact]
        public void CrmWindowSendsLoginSet()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                JObject config = JObject.Parse(AppRunner.WaitForScript(crm, "loginSet(").Substring(9).TrimEnd(')'));
                Assert.Equal("admin", (string)config["OperatorName"]);
                Assert.NotEqual("", (string)config["OperatorPermission"]);
                Assert.Equal(2, ((JArray)config["Group"]).Count);
                Assert.Equal(1L, (long)config["Operators"][0]["operatorid"]);
            }
        }

        [Fact]
        public void CrmSyncFillsTheLocalFileOnce()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                OpenCrm(app);
                CRMContent first = SyncCrm();
                Assert.Equal(3, first.CustomList.Count);
                Assert.Equal("张三", new CRMData().GetCustomItemByID("c0001").name);
                Assert.Equal(11, new CRMData().GetCustomTagList("c0003").Single().tagid);
                CRMContent second = SyncCrm();
                Assert.Empty(second.CustomList);
                Assert.Empty(second.CustomTagList);
            }
        }

        [Fact]
        public void SearchPagesCustomersWithTagAndGroupCounts()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                SyncCrm();
                SettingCacheManager.AddCacheModel(new DictionaryItem { dictid = 11, name = "意向客户", kind = 1 });
                SettingCacheManager.AddCacheModel(new DictionaryItem { dictid = 21, name = "VIP客户组", kind = 2 });
                crm.CallFunction("JsCrmObject.GetCustomerByWhere", "[{\"keyword\":\"上海\",\"currPage\":1,\"pageSize\":1,\"callback\":\"showCustomers\"}]");
                JObject page = Callback(crm, "showCustomers");
                Assert.Equal(2, (int)page["totalCount"]);
                Assert.Equal(2, (int)page["totalPage"]);
                Assert.Equal("王五", (string)page["rows"][0]["name"]);
                Assert.Equal(2, (int)page["tags"].Single(t => (long)t["dictid"] == 11)["num"]);
                Assert.Equal(2, (int)page["groups"].Single(t => (long)t["dictid"] == 21)["num"]);
                crm.CallFunction("JsCrmObject.GetCustomerByWhere", "[{\"currPage\":1,\"pageSize\":4,\"callback\":\"showAll\"}]");
                Assert.Equal(new[] { "王五", "李四", "张三" }, Callback(crm, "showAll")["rows"].Select(r => (string)r["name"]));
            }
        }

        [Fact]
        public void AddCustomerStoresItOnTheServerAndLocally()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                crm.CallFunction("JsCrmObject.AddCustomer", "[{\"name\":\"赵六\",\"tel\":\"13900000009\",\"sex\":2,\"tagid\":22,\"callback\":\"customerSaved\"}]");
                string customid = (string)Callback(crm, "customerSaved")["customid"];
                Assert.Equal("赵六", server.Server.Store.FindAccount(10000).customers.Single(c => c.customid == customid).name);
                Assert.Equal("13900000009", new CRMData().GetCustomItemByID(customid).tel);
                Assert.Equal(22, new CRMData().GetCustomTagList(customid).Single().tagid);
                AppRunner.WaitForScript(crm, "showSuccess('保存成功')");
            }
        }

        [Fact]
        public void EditingACustomerChangesItsTypeLocally()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                SyncCrm();
                crm.CallFunction("JsCrmObject.AddCustomer", "[{\"customid\":\"c0002\",\"name\":\"李四\",\"tel\":\"13900000002\",\"company\":\"北京新公司\",\"tagid\":11,\"callback\":\"customerSaved\"}]");
                Callback(crm, "customerSaved");
                Assert.Equal("北京新公司", new CRMData().GetCustomItemByID("c0002").company);
                Assert.Equal(11, new CRMData().GetCustomTagList("c0002").Single().tagid);
                Assert.Equal(11, server.Server.Store.FindAccount(10000).customertags.Single(t => t.customid == "c0002").tagid);
                List<CustomerTag> tags = server.Server.Store.FindAccount(10000).customertags;
                tags.Single(t => t.id == 1).isdel = 1;
                tags.Add(new CustomerTag { id = 4, tagid = 12, customid = "c0001", operatorid = 2, ticks = 7 });
                crm.CallFunction("JsCrmObject.AddCustomer", "[{\"customid\":\"c0001\",\"name\":\"张三\",\"tel\":\"13900000001\",\"callback\":\"otherSaved\"}]");
                Callback(crm, "otherSaved");
                Assert.Equal(new[] { "4:12" }, new CRMData().GetCustomTagList("c0001").Select(t => t.id + ":" + t.tagid));
            }
        }

        [Fact]
        public void CustomerDetailsCarryItsTypes()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                SyncCrm();
                crm.CallFunction("JsCrmObject.GetCustomerInfoByID", "[{\"customid\":\"c0001\",\"callback\":\"showCustomer\"}]");
                JObject info = Callback(crm, "showCustomer");
                Assert.Equal("上海一号贸易", (string)info["custom"]["company"]);
                Assert.Equal(11, (int)info["tags"][0]["tagid"]);
            }
        }

        [Fact]
        public void FollowUpRecordsAreAddedReadAndTheirStatusChanged()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                crm.CallFunction("JsCrmObject.AddCustomerServices", "[{\"customid\":\"c0001\",\"content\":\"已寄送报价单\",\"callback\":\"serviceAdded\"}]");
                long id = (long)Callback(crm, "serviceAdded")["id"];
                crm.CallFunction("JsCrmObject.GetCustomerServicesInfoByID", "[{\"customid\":\"c0001\",\"currPage\":1,\"pageSize\":10,\"callback\":\"showServices\"}]");
                JObject page = Callback(crm, "showServices");
                Assert.Equal(2, (int)page["totalCount"]);
                Assert.Equal("已寄送报价单", (string)page["rows"][0]["content"]);
                crm.CallFunction("JsCrmObject.ChangeOrderStatus", "[{\"id\":" + id + ",\"status\":2,\"callback\":\"statusChanged\"}]");
                Callback(crm, "statusChanged");
                Assert.Equal(2, server.Server.Store.FindAccount(10000).customerservices.Single(s => s.id == id).status);
            }
        }

        [Fact]
        public void OwnerIsPickedFromTheUsersAndSet()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                SyncCrm();
                crm.CallFunction("JsCrmObject.GetUserByWhere", "[{\"groupid\":2,\"keyword\":\"agent\",\"callback\":\"showUsers\"}]");
                JArray users = (JArray)Callback(crm, "showUsers")["rows"];
                Assert.Equal(new[] { "agent1", "agent2", "agent3" }, users.Select(u => (string)u["operatorname"]));
                crm.CallFunction("JsCrmObject.SetCustomerOwner", "[{\"customid\":\"c0001\",\"owner\":3,\"callback\":\"ownerSet\"}]");
                Callback(crm, "ownerSet");
                Assert.Equal(3, new CRMData().GetCustomItemByID("c0001").owner);
                Assert.Equal(3, server.Server.Store.FindAccount(10000).customers.Single(c => c.customid == "c0001").owner);
            }
        }

        [Fact]
        public void CustomersAreExportedToExcel()
        {
            string xls = Path.Combine(Path.GetTempPath(), "crm-out-" + Guid.NewGuid().ToString("N") + ".xls");
            string xlsx = Path.Combine(Path.GetTempPath(), "crm-case-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                SyncCrm();
                crm.BeginInvoke(new Action(() => crm.CallFunction("JsCrmObject.OutResult", "[{\"keyword\":\"上海\"}]")));
                AppRunner.AnswerFileDialog(xls);
                AppRunner.WaitForScript(crm, "showSuccess('导出成功')");
                using (IWorkbook book = WorkbookFactory.Create(xls))
                {
                    Assert.Equal("姓名", book.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal(2, book.GetSheetAt(0).LastRowNum);
                }
                string rows = "[{\"CaseNum\":\"A1\",\"Phone\":\"13900000001\",\"StudentName\":\"张三\",\"Channel\":\"官网\",\"Status\":1,\"Consultant\":\"陈\",\"SRConsultant\":\"老师\",\"StudentContent\":\"已回访\",\"OperatorID\":1,\"VisitDate\":\"2024-02-01\",\"DealTime\":\"\",\"CreateTime\":\"2024-01-01\",\"UpdateTime\":\"2024-01-02\"},"
                    + "{\"CaseNum\":\"A2\",\"Phone\":\"13900000002\",\"StudentName\":\"李四\",\"Status\":0,\"OperatorID\":null}]";
                crm.CallFunction("JsCrmObject.saveExcelFile", JsonConvert.SerializeObject(new[] { new { excelString = rows } }));
                AppRunner.AnswerFileDialog(xlsx);
                AppRunner.WaitForScript(crm, "alert('文件保存成功')");
                using (IWorkbook book = WorkbookFactory.Create(xlsx))
                {
                    IRow row = book.GetSheetAt(0).GetRow(1);
                    Assert.Equal("139****0001", row.GetCell(1).StringCellValue);
                    Assert.Equal("成功", row.GetCell(4).StringCellValue);
                    Assert.Equal("admin", row.GetCell(7).StringCellValue);
                    Assert.Equal("李四", book.GetSheetAt(0).GetRow(2).GetCell(2).StringCellValue);
                }
            }
        }

        [Fact]
        public void CrmServerRequestsAnswerThePage()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                crm.CallFunction("JsCrmObject.SaveRecord", "[{\"guid\":\"g1\",\"note\":\"来电记录\"}]");
                AppRunner.WaitForScript(crm, "showSuccess('" + SybeTec.Code.JSObjects.Prompts.SucceededText() + "');");
                crm.CallFunction("JsCrmObject.LoadRecord", "[{\"guid\":\"g1\"}]");
                Assert.Contains("来电记录", AppRunner.WaitForScript(crm, "[master] loadRecord("));
                crm.CallFunction("JsCrmObject.UseCRMServerRequest", "[{\"params\":\"{\\\"name\\\":\\\"重复\\\",\\\"tel\\\":\\\"13900000001\\\"}\"}]");
                AppRunner.WaitForScript(crm, "showError('" + SybeTec.Code.JSObjects.CrmMessages.GetContentMatchedMessage() + "')");
                crm.CallFunction("JsCrmObject.SendDataRequestX", "[{\"currPage\":1,\"pageSize\":2,\"url\":\"customers\",\"type\":\"POST\",\"data\":\"\"}]");
                Assert.Contains("\"totalPage\":2,\"total\":3", AppRunner.WaitForScript(crm, "[SybeTec] try{dataRequestXCallback("));
                crm.CallFunction("JsCrmObject.CrmExecuteSQL", "[{\"token\":\"t1\",\"keyWhere\":\"name='张三'\"}]");
                string sql = AppRunner.WaitForScript(crm, "[main] crm_ExecuteSQL_CallBack(");
                JArray args = JArray.Parse("[" + sql.Substring(31, sql.Length - 32) + "]");
                Assert.Equal("name='张三'", (string)JObject.Parse((string)args[1])["keyWhere"]);
                crm.CallFunction("JsCrmObject.CrmExecuteScalar", "[{\"token\":\"张\"}]");
                AppRunner.WaitForScript(crm, "crm_ExecuteScalar_CallBack('");
                crm.CallFunction("JsCrmObject.GetExpendData", "[{\"calledid\":1}]");
                Assert.Contains("首次电话回访", AppRunner.WaitForScript(crm, "GetExpendDataCallBack("));
            }
        }

        [Fact]
        public void VerificationCodeLogin()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                crm.CallFunction("JsCrmObject.GetVerifyCodeWorker", "[]");
                JObject code = JObject.Parse(AppRunner.WaitForScript(crm, "showCrmVerifyCode(").Substring(18).TrimEnd(';', ')'));
                string typed = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)code["code_b64"]));
                crm.CallFunction("JsCrmObject.VerifyCodeWorker", "[{\"code_key\":\"" + code["code_key"] + "\",\"code_b64\":\"0000\"}]");
                AppRunner.WaitForScript(crm, "showCrmError('retry');");
                crm.CallFunction("JsCrmObject.VerifyCodeWorker", "[{\"code_key\":\"" + code["code_key"] + "\",\"code_b64\":\"" + typed + "\"}]");
                AppRunner.WaitForScript(crm, "[main] crmLoginComplete();");
            }
        }

        [Fact]
        public void EmptyCustomerAndDeadServerShowErrors()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmCrm crm = OpenCrm(app);
                crm.CallFunction("JsCrmObject.AddCustomer", "[{\"name\":\" \",\"tel\":\"\"}]");
                AppRunner.WaitForScript(crm, "showError('客户姓名和电话不能都为空')");
                server.Server.Stop();
                crm.CallFunction("JsCrmObject.AddCustomerServices", "[{\"customid\":\"c0001\",\"content\":\"x\"}]");
                AppRunner.WaitForScript(crm, "showError('操作失败')");
                crm.CallFunction("JsCrmObject.LoadRecord", "[{\"guid\":\"g1\"}]");
                AppRunner.WaitForScript(crm, "showError('" + SybeTec.Code.JSObjects.Prompts.FailedText() + "');");
            }
        }
    }
}
