using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Net.HtmlUI;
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
    public class SettingsTests
    {
        /// <summary>Opens the settings window as frmMain.ShowSetting does.</summary>
        static frmSetting OpenSetting(AppRunner app)
        {
            app.Main.CallFunction("JsMainTopObject.ShowSetting", "[]");
            frmSetting form = app.WaitForForm<frmSetting>();
            AppRunner.WaitForScript(form, "ExecuteParms(");
            return form;
        }

        /// <summary>Calls a page function that opens a file dialog, and picks the file in it.</summary>
        static void CallChoosingFile(Formium form, string function, string args, string file)
        {
            Thread call = new Thread(() => form.CallFunction(function, args));
            call.Start();
            Form dialog = AppRunner.Wait(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible), "the file dialog");
            dialog.Invoke(new Action(() =>
            {
                dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = file;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            }));
            call.Join(10000);
        }

        static string TempFile(string name, int size)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        /// <summary>The program's user settings (Properties.Settings.Default).</summary>
        static System.Configuration.ApplicationSettingsBase UserSettings
        {
            get { return (System.Configuration.ApplicationSettingsBase)typeof(Config).Assembly.GetType("SybeTec.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        static Account Account(TestServer server)
        {
            return server.Server.Store.FindAccount(10000);
        }

        [Fact]
        public void SettingWindowGetsItsParamsAndDevToolsOnlyForTestAccounts()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn("agent1", "111111"))
            {
                frmSetting form = OpenSetting(app);
                string parms = AppRunner.WaitForScript(form, "ExecuteParms(");
                Assert.Contains("\"perView\":\"chat,history,report,\"", parms);
                Assert.Contains("\"operatorName\":\"agent1\"", parms);
                Assert.Contains("\"operators\":[{\"operatorid\":2", parms);
                Assert.Contains("[devtools]", form.ScriptLog);

                form.Invoke(new Action(form.Close));
                Config.AccountID = 10002;
                try
                {
                    form = OpenSetting(app);
                    Assert.DoesNotContain("[devtools]", form.ScriptLog);
                }
                finally
                {
                    Config.AccountID = 10000;
                }
            }
        }

        [Fact]
        public void OperatorListLoadsFiltersAndChangesOperators()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSetting form = OpenSetting(app);
                form.CallFunction("JsOperatorObject.executeGetOperatorList", "[{\"category\":\"2\",\"operatorname\":\"agent\"}]");
                string data = AppRunner.WaitForScript(form, "[operatorManager] OperatorCfg.loadOperatorData(");
                Assert.Contains("\"rolename\":\"坐席\",\"permission\":7,\"remark\":\"\",\"isdel\":0,\"seq\":2,\"plist\":\"chat,history,report,\"", data);
                string shown = AppRunner.WaitForScript(form, "OperatorCfg.showOperators(");
                Assert.Contains("\"agent2\"", shown);
                Assert.DoesNotContain("\"admin\"", shown);

                form.CallFunction("JsOperatorObject.executeAddOperator", "[{\"data\":{\"operatorname\":\"agent9\",\"password\":\"999999\",\"groupid\":2,\"roleid\":2}}]");
                AppRunner.WaitForScript(form, "OperatorCfg.showResult({\"success\":true");
                long id = AppRunner.Wait(() => Account(server).FindOperatorByName("agent9"), "agent9 added").operatorid;

                form.CallFunction("JsOperatorObject.executeCommChange", "[{\"data\":{\"operatorid\":" + id + ",\"friendlyname\":\"坐席九\"}}]");
                AppRunner.Wait(() => Account(server).FindOperator(id).friendlyname == "坐席九" ? "" : null, "agent9 changed");
                form.CallFunction("JsOperatorObject.executeCommSave", "[{\"data\":{\"operatorid\":0,\"operatorname\":\"agent9\"}}]");
                AppRunner.WaitForScript(form, "OperatorCfg.showResult({\"success\":false,\"error\":\"name_exists\"})");

                form.CallFunction("JsOperatorObject.executeCommGetDataEdit", "[{\"operatorid\":" + id + "}]");
                AppRunner.WaitForScript(form, "OperatorCfg.showEditData({\"operatorid\":" + id + ",\"operatorname\":\"agent9\",");
                form.CallFunction("JsOperatorObject.executeDeleteOperator", "[{\"data\":{\"operatorid\":" + id + "}}]");
                AppRunner.Wait(() => Account(server).FindOperator(id) == null ? "" : null, "agent9 deleted");
            }
        }

        [Fact]
        public void OperatorPageListsUploadsAndRecords()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSetting form = OpenSetting(app);
                form.CallFunction("JsCustomObject.InsertOperator", "[{\"currPage\":2,\"pageSize\":3,\"type\":\"\",\"account\":\"10000\",\"token\":\"1\"}]");
                string page = AppRunner.WaitForScript(form, "[mainFrame] changePage(");
                Assert.Contains("\"datas\":[{\"operatorid\":4,", page);
                Assert.Contains("\"currPage\":2,\"pageSize\":3,\"totalPages\":2,\"totalCount\":4", page);

                form.CallFunction("JsCustomObject.UploadOperator", "[{\"operator\":{\"operatorid\":0,\"operatorname\":\"agent8\",\"groupid\":2}}]");
                AppRunner.WaitForScript(form, "showSuccessTip('上传成功！');");
                AppRunner.Wait(() => Account(server).FindOperatorByName("agent8"), "agent8 uploaded");
                form.CallFunction("JsCustomObject.SybeTecHttpRequest", "[{\"url\":\"operator/update\",\"type\":\"POST\",\"params\":{\"operatorid\":3,\"mobile\":\"13900000003\"},\"account\":\"10000\"}]");
                AppRunner.Wait(() => Account(server).FindOperator(3).mobile == "13900000003" ? "" : null, "agent2 updated");
                form.CallFunction("JsCustomObject.SelectOperatorPage", "[{\"id\":\"7\",\"token\":\"1\"}]");
                form.CallFunction("JsCustomObject.SetSkipUpdate", "[{\"type\":\"client\",\"params\":\"1\",\"account\":\"10000\"}]");
                AppRunner.Wait(() => Account(server).clientsettings.Count == 2 ? "" : null, "the page settings recorded");
                Assert.Equal("7", Account(server).clientsettings["operatorpage_1"]);
                Assert.Equal("1", Account(server).clientsettings["skipupdate_client"]);
            }
        }

        [Fact]
        public void ProfileAndPasswordChangesKeepThePasswordRules()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSetting form = OpenSetting(app);
                Operator admin = Account(server).FindOperator(1);
                form.CallFunction("JsUserInfoObject.UpdatePhoneMail", "[{\"OperatorName\":\"boss\",\"mobile\":\"13911111111\"}]");
                AppRunner.Wait(() => Config.OperatorName == "boss" ? "" : null, "the new name");
                Assert.Equal("boss", admin.operatorname);
                Assert.Equal("13911111111", admin.mobile);
                form.CallFunction("JsUserInfoObject.UpdateUserInfo", "[{\"email\":\"boss@example.com\",\"operatorname\":\"x\"}]");
                AppRunner.Wait(() => admin.email == "boss@example.com" ? "" : null, "the new email");
                Assert.Equal("boss", admin.operatorname);

                form.CallFunction("JsUserInfoObject.UpdatePassword", "[{\"oldpwd\":\"123456\",\"newpwd\":\"abcdef\"}]");
                AppRunner.WaitForScript(form, "showErrorMessage('" + LangResource.PasswordFormatError + "');");
                form.CallFunction("JsUserInfoObject.UpdatePassword", "[{\"oldpwd\":\"654321\",\"newpwd\":\"abc123\"}]");
                AppRunner.WaitForScript(form, "showErrorMessage('" + LangResource.OldPasswordError + "');");
                Assert.Equal("123456", admin.password);
                form.CallFunction("JsUserInfoObject.UpdatePassword", "[{\"oldpwd\":\"123456\",\"newpwd\":\"abc123\"}]");
                AppRunner.WaitForScript(form, "[popuiframe] resetPasswordForm();");
                Assert.Equal("abc123", admin.password);
                form.CallFunction("JsOperatorObject.modifyPasswordInfo", "[{\"oldpwd\":\"abc123\",\"newpwd\":\"xyz789\"}]");
                Assert.Equal("xyz789", admin.password);
            }
        }

        [Fact]
        public void AvatarUploadAndUserInfo()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSetting form = OpenSetting(app);
                CallChoosingFile(form, "JsUserInfoObject.OpenPicture", "[]", TempFile("avatar.png", 100));
                AppRunner.WaitForScript(form, "[popuiframe] setPicture('1.png');");
                Assert.Equal("1.png", Config.Avatar);
                Assert.Equal(100, Account(server).avatars["1.png"].Length);

                form.CallFunction("JsUserInfoObject.ReGetUserInfo", "[]");
                string info = AppRunner.WaitForScript(form, "[popuiframe] setUserInfo(");
                Assert.Contains("\"rolename\":\"管理员\",\"groupname\":\"管理组\"", info);
                Assert.Contains("\"avatar\":\"1.png\"", info);
            }
        }

        [Fact]
        public void GroupSettingsAndOnDutyScheduleAreSavedAndRead()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSetting form = OpenSetting(app);
                form.UpdateSettings(new List<object> { new { paramname = "lng", paramvalue = "en" } });
                string got = form.GetSettings(new List<SettingParam> { new SettingParam { paramname = "lng" } });
                Assert.Equal("en", (string)JObject.Parse(got)["data"][0]["paramvalue"]);

                form.CallFunction("JsOnDutyObject.GetOnDutyAllInfo", "[{\"paramname\":\"autoduty\",\"paramvalue\":\"1\"}]");
                AppRunner.WaitForScript(form, "showSuccess('操作成功！')");
                Assert.Equal("1", (string)Account(server).settings["1"]["autoduty"]);

                form.CallFunction("JsOnDutyObject.SaveOnDutyInfo", "[{\"onduty\":[{\"date\":\"2024-02-01\",\"operators\":[2,3]}]}]");
                AppRunner.WaitForScript(form, "[frame1] $('#choose-people').data('calendarPeople', [{\"date\":\"2024-02-01\"");
                form.CallFunction("JsOnDutyObject.GetOnDutyInfo", "[]");
                string read = AppRunner.WaitForScript(form, "[frame1] setOnDutyData(");
                Assert.Contains("{\"paramname\":\"lng\",\"paramvalue\":\"en\"}", read);
                Assert.Contains(", [{\"date\":\"2024-02-01\",\"operators\":[2,3]}])", read);
            }
        }

        [Fact]
        public void SoundFileVoiceAndCostSettingsGoToTheServer()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmSetting form = OpenSetting(app);
                CallChoosingFile(form, "JsCustomObject.LoadSoundFileAndCacheToServer", "[]", TempFile("welcome.wav", 2048));
                AppRunner.WaitForScript(form, "[mainFrame] showUploadTip(\"sound_1.wav\");");
                Assert.Equal(2048, Account(server).sounds.Single().size);

                form.CallFunction("JsVoiceSettings.GetVoice", "[{\"VOICE_PARAM\":{\"kind\":\"reply\",\"voice\":\"童声\"}}]");
                AppRunner.WaitForScript(form, "showSuccessTip('语音设置保存成功！');");
                form.CallFunction("JsVoiceSettings.DeleteVoice", "[]");
                AppRunner.WaitForScript(form, "[ContentPanel] showVoice({\"kind\":\"reply\",\"voice\":\"童声\"});");
                form.CallFunction("JsVoiceSettings.UpdateVoice", "[]");
                AppRunner.WaitForScript(form, "[ContentPanel] showVoice({\"kind\":\"speak\",\"voice\":\"女声\"");

                form.CallFunction("JsCostSettings.SaveCostRatio", "[{\"ratio\":1.5,\"site\":\"华东站\"}]");
                AppRunner.WaitForScript(form, "[ContentPanel] saveCostRatioCallBack({\"ratio\":1.5,\"site\":\"华东站\"});");
                Assert.Equal(1.5, (double)Account(server).costratio["ratio"]);
            }
        }

        [Fact]
        public void PersonalSettingsAreSaved()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                app.Main.CallFunction("JsMainObject.showPersonalSetting", "[]");
                frmPersonalSetting form = app.WaitForForm<frmPersonalSetting>();
                AppRunner.WaitForScript(form, "InitializeItems(");
                form.CallFunction("SetSetting", "[{\"paramname\":\"NewWaitTip\",\"paramvalue\":\"0\"}]");
                form.CallFunction("SetSettings", "[[{\"paramname\":\"NewChatPop\",\"paramvalue\":\"0\"},{\"paramname\":\"NewWaitRemind\",\"paramvalue\":\"0\"}]]");
                form.CallFunction("SetSetting_Int", "[{\"paramname\":\"AutoSynchHistory\",\"paramvalue\":0}]");
                form.CallFunction("SetChatListAutoClear", "[{\"paramname\":\"ChatListTimeout\",\"paramvalue\":3000}]");
                form.CallFunction("SetChatListKeep", "[{\"paramname\":\"ChatListKeep\",\"paramvalue\":1}]");
                form.CallFunction("SetChatListStyle", "[{\"ChatListStyle\":2}]");
                form.CallFunction("SetProxy", "[{\"usetype\":0,\"address\":\"10.0.0.8\",\"port\":8080,\"username\":\"u\",\"password\":\"p\"}]");
                AppRunner.Wait(() => form.ScriptLog.Count(s => s == "SetValueOK('保存成功！')") == 7 ? "" : null, "seven saves");
                Assert.Equal(new object[] { 1, 2, 8080, "10.0.0.8" }, new[] { "ChatListKeep", "ChatListStyle", "ProxyPort", "ProxyAddress" }.Select(n => UserSettings[n]));

                CallChoosingFile(form, "SetSetting_String", "[{\"cmd\":3}]", TempFile("big.wav", (int)Config.Sound_Size_Max + 1));
                AppRunner.WaitForScript(form, "SetValueFail('声音文件不能超过1M！')");
                CallChoosingFile(form, "SetSetting_String", "[{\"cmd\":3}]", TempFile("ding.wav", 64));
                string sound = Config.CustomSoundDir + "NewWait.wav";
                AppRunner.WaitForScript(form, "SetValue_StringOK({\"cmd\":3,\"path\":" + Newtonsoft.Json.JsonConvert.SerializeObject(sound) + "})");
                form.CallFunction("CopySoundFile", "[{\"cmd\":3}]");
                form.CallFunction("OpenDevTools", "[]");
                Assert.Contains("[devtools]", form.ScriptLog);
            }
        }
    }
}
