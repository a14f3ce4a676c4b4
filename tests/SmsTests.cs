using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Forms;
using SybeTecServer;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class SmsTests
    {
        /// <summary>Opens the SMS window as frmMain.ShowSms does.</summary>
        static frmSms OpenSms(AppRunner app)
        {
            app.Main.CallFunction("JsMainTopObject.ShowSms", "[]");
            return app.WaitForForm<frmSms>();
        }

        static Account Account(TestServer server)
        {
            return server.Server.Store.FindAccount(10000);
        }

        [Fact]
        public void SmsWindowGetsTheOperatorOnLoad()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                string script = AppRunner.WaitForScript(sms, "NetEidBase.Restore('Operator','PassDataDesktop',");
                Assert.Contains("\"OperatorName\":\"admin\"", script);
                Assert.Contains("\"PermissionString\":\"chat,history,", script);
                Assert.Contains("\"SMSHost\":\"" + Config.SMSHost + "\"", script);
            }
        }

        [Fact]
        public void SentTextReachesTheSheet()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSSingleMsgObject.Send_SMSMsg", "[{\"func_num\":\"13811112222\",\"sim_id\":\"1\",\"msg\":\"您的验证码是1234\"}]");
                string script = AppRunner.WaitForScript(sms, "[sheet] GetSMS(");
                Assert.Contains("\"rec_num\":\"13811112222\"", script);
                SmsRecord sent = Account(server).sms.Single(r => r.rec_num == "13811112222");
                Assert.Equal("您的验证码是1234", sent.content);
                Assert.Equal(1, sent.operatorid);
            }
        }

        [Fact]
        public void RefusedOrUnsentTextShowsItsText()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSSingleMsgObject.Send_SMSMsg", "[{\"func_num\":\"13811112222\",\"sim_id\":\"1\",\"msg\":\"\"}]");
                AppRunner.WaitForScript(sms, "Messenger.prototype.Show('" + LangResource.Common_ParamError + "'");
                // signed out on the server: the kept SMS token is refused
                lock (server.Server.Store.Sync) { server.Server.Store.Sessions.Clear(); Account(server).smstokens.Clear(); }
                sms.CallFunction("JsSMSSingleMsgObject.Send_SMSMsg", "[{\"func_num\":\"13811112222\",\"sim_id\":\"1\",\"msg\":\"你好\"}]");
                AppRunner.WaitForScript(sms, "Messenger.prototype.Show('" + LangResource.Common_NotLogin + "'");
                Assert.Equal(3, Account(server).sms.Count);
            }
        }

        [Fact]
        public void SmsLogComesPageByPage()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSSingleMsgObject.GetSMSData", "[{\"currPage\":2,\"pageSize\":2,\"sim_id\":\"\",\"state\":\"\",\"rec_num\":\"\",\"clid\":\"\"}]");
                string script = AppRunner.WaitForScript(sms, "[sheet] ExSheet.LoadSMS(");
                Assert.Contains("\"rec_num\":\"13912345678\"", script);
                Assert.DoesNotContain("13600001111", script);
                Assert.Contains("\"currPage\":2,\"pageSize\":2,\"totalPage\":2,\"records\":3", script);
            }
        }

        [Fact]
        public void DeletedSmsRecordsLeaveTheLog()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSSingleMsgObject.DelSMSMsg", "[{\"ids\":[1,3]}]");
                AppRunner.WaitForScript(sms, "[sheet] ExSheet.DelSMS();");
                AppRunner.WaitForScript(sms, "Messenger.prototype.ShowSuccess('" + LangResource.Common_DeleteSucceeded + "'");
                Assert.Equal(new long[] { 2 }, Account(server).sms.Select(r => r.id));
            }
        }

        [Fact]
        public void SingleSmsOperationResendsTheRecord()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSSingleMsgObject.GetSingleSMSList", "[{\"id\":2}]");
                AppRunner.WaitForScript(sms, "[sheet] ExSheet.Reload();");
                Assert.Equal(1, Account(server).sms.Single(r => r.id == 2).send_state);
            }
        }

        [Fact]
        public void SmsLogIsExportedToExcel()
        {
            string file = Path.Combine(Path.GetTempPath(), "sms-export-" + Guid.NewGuid().ToString("N") + ".xls");
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                // the page's call, on the window's thread (one UI thread: X11 under Mono does not take dialogs from another)
                sms.BeginInvoke(new Action(() => sms.CallFunction("JsSMSSingleMsgObject.ExportExcel", "[{\"currPage\":1,\"pageSize\":10}]")));
                SaveAs(file);
                AppRunner.WaitForScript(sms, "Messenger.prototype.ShowSuccess('" + ExportLangResource.ExportSucceeded + "'");
            }
            using (FileStream fs = File.OpenRead(file))
            {
                ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                string all = string.Join("|", Enumerable.Range(0, sheet.LastRowNum + 1).SelectMany(i => sheet.GetRow(i).Cells.Select(c => c.ToString())));
                Assert.Contains("139****5678", all);
                Assert.Contains("agent1", all);
                Assert.Contains(LangResource.SMS_Sending_failure, all);
                Assert.Contains("张三 / 星辰科技", all);
            }
            File.Delete(file);
        }

        /// <summary>Answers the save-file dialog with the given file.</summary>
        static void SaveAs(string file)
        {
            Form dialog = AppRunner.Wait(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name.Contains("Dialog") && f.Visible), "the save dialog");
            dialog.Invoke(new Action(() =>
            {
                Control name = All(dialog).First(c => c is ComboBox && c.Text.EndsWith(".xls"));
                name.Text = file;
                All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
            }));
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        [Fact]
        public void MassTextIsListedStartedCancelledAndPaidBack()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSMassMsgObject.TangramGetTasks", "[{\"currPage\":1,\"pageSize\":10,\"id\":\"\",\"sendType\":\"\",\"title\":\"新品\"}]");
                string list = AppRunner.WaitForScript(sms, "[main] loadTaskList(");
                Assert.Contains("\"totalCount\":1", list);
                sms.CallFunction("JsSMSMassMsgObject.TangramTaskStart", "[{\"id\":2,\"sendType\":1,\"sendTime\":\"2030-01-01 09:00:00\"}]");
                AppRunner.WaitForScript(sms, "[main] taskStarted('2');");
                Assert.Equal(97, Account(server).smsbalance);
                sms.CallFunction("JsSMSMassMsgObject.TangramTaskCancel", "[{\"id\":2}]");
                AppRunner.WaitForScript(sms, "[main] taskCancelled();");
                sms.CallFunction("JsSMSMassMsgObject.TangramTaskPayBack", "[{\"id\":2}]");
                AppRunner.WaitForScript(sms, "[main] taskPaidBack();");
                Assert.Equal(100, Account(server).smsbalance);
                Assert.Equal(SmsTask.PaidBack, Account(server).smstasks.Single(t => t.id == 2).state);
                sms.CallFunction("JsSMSMassMsgObject.TangramTaskPayBack", "[{\"id\":2}]");
                AppRunner.WaitForScript(sms, "showErrorMsg('任务当前状态不能进行此操作！');");
            }
        }

        [Fact]
        public void TriggersAreListedCreatedEditedAndDeleted()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSTriggerObject.LoadTrigger", "[{\"currPage\":1,\"pageSize\":10,\"keyword\":\"\"}]");
                Assert.Contains("\"totalCount\":2", AppRunner.WaitForScript(sms, "[sonFrame] LoadGridSuccess("));
                sms.CallFunction("JsSMSTriggerObject.SaveTrigger", "[{\"name\":\"下单提醒\",\"content\":\"您的订单已提交。\"}]");
                AppRunner.WaitForScript(sms, "[sonFrame] SaveTriggerSuccess()");
                sms.CallFunction("JsSMSTriggerObject.UpdateTrigger", "[{\"triggerId\":1,\"name\":\"挂机短信\"}]");
                AppRunner.WaitForScript(sms, "[sonFrame] UpdateTriggerSuccess()");
                sms.CallFunction("JsSMSTriggerObject.DeleteTrigger", "[{\"triggerId\":2}]");
                AppRunner.WaitForScript(sms, "[sonFrame] DeleteTriggerSuccess()");
                Assert.Equal(new[] { "挂机短信", "下单提醒" }, Account(server).smstriggers.Select(t => t.name));
                sms.CallFunction("JsSMSTriggerObject.SaveTrigger", "[{\"name\":\"\",\"content\":\"\"}]");
                AppRunner.WaitForScript(sms, "ShowError('" + SybeTec.Code.JSObjects.TipMessages.OperationFailed() + "')");
            }
        }

        [Fact]
        public void TriggerLogComesPageByPage()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSms sms = OpenSms(app);
                sms.CallFunction("JsSMSTriggerLogObject.extGetTriggerLogList", "[{\"currPage\":1,\"pageSize\":1,\"accountId\":\"10000\",\"keywords\":\"来电挂机\"}]");
                string found = AppRunner.WaitForScript(sms, "[sonFrame] LoadTriggerLogSuccess(");
                Assert.Contains("\"phone\":\"13600001111\"", found);
                Assert.Contains("\"totalPage\":2,\"totalCount\":2", found);
                sms.CallFunction("JsSMSTriggerLogObject.extAddTriggerLog", "[{\"currPage\":2,\"pageSize\":2,\"accountId\":\"10000\"}]");
                string page = AppRunner.WaitForScript(sms, "[sonFrame] AddTriggerLogSuccess(");
                Assert.Contains("\"phone\":\"13912345678\"", page);
                Assert.Contains("\"currPage\":2,\"pageSize\":2,\"totalPage\":2,\"totalCount\":3", page);
            }
        }
    }
}
