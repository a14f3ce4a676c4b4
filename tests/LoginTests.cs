using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.Data;
using SybeTec.Forms;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class LoginTests
    {
        const string Admin = "{\"AccountID\":10000,\"OperatorID\":0,\"OperatorName\":\"admin\",\"Password\":\"123456\",\"LoginStatus\":1,\"RemeberPassword\":true,\"AutoLogin\":false}";

        static void ClearCache()
        {
            if (Directory.Exists(Config.CacheDir)) Directory.Delete(Config.CacheDir, true);
        }

        [Fact]
        public void LoginOpensMainWindowAndCachesTheOperator()
        {
            ClearCache();
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                Assert.Equal("FENSALIX|10000|admin", app.Main.Text);
                Assert.Equal(1, Config.OperatorID);
                Assert.Equal(2147483647, Config.Permission);
                Assert.Equal(new List<long> { 1 }, Config.GetCacheOperators(10000));
            }
        }

        [Fact]
        public void WrongPasswordAndDeadServerGiveTheirTips()
        {
            using (TestServer server = new TestServer())
            using (AppRunner app = AppRunner.Start())
            {
                frmLogin login = app.WaitForForm<frmLogin>();
                login.CallFunction("fo.Login", "[" + Admin.Replace("123456", "654321") + "]");
                AppRunner.WaitForScript(login, LoginTip.ErrorTip1());
                server.Server.Stop();
                login.CallFunction("fo.Login", "[" + Admin + "]");
                AppRunner.WaitForScript(login, LoginTip.ConnectFailed());
            }
        }

        [Fact]
        public void SecondLoginOfAnOpenOperatorIsRefused()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                frmLogin second = (frmLogin)app.Main.Invoke(new System.Func<frmLogin>(() => { frmLogin f = new frmLogin(); f.Show(); return f; }));
                second.CallFunction("fo.Login", "[" + Admin + "]");
                AppRunner.WaitForScript(second, string.Format(TitleResource.AlreadyLoggedIn(), "admin"));
            }
        }

        [Fact]
        public void CancelledLoginOpensNoMainWindow()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.Start())
            {
                frmLogin login = app.WaitForForm<frmLogin>();
                login.CallFunction("fo.Login", "[" + Admin + "]");
                login.CallFunction("fo.CancelLogin", "[]");
                System.Threading.Thread.Sleep(2000);
                Assert.True(login.Visible);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>().ToList(), f => f is frmMain && f.Visible);
            }
        }

        [Fact]
        public void DeletedAccountLeavesTheCacheList()
        {
            ClearCache();
            new SettingData(10000, 1).UpdateSettings(new Dictionary<string, object> { { "OperatorName", "admin" } });
            new SettingData(10000, 2).UpdateSettings(new Dictionary<string, object> { { "OperatorName", "agent1" } });
            using (AppRunner app = AppRunner.Start())
            {
                frmLogin login = app.WaitForForm<frmLogin>();
                login.CallFunction("fo.DeleteAccount", "[10000, 1]");
                AppRunner.Wait(() => Config.GetCacheOperators(10000).SequenceEqual(new long[] { 2 }) ? "" : null, "operator 1 deleted");
                login.CallFunction("JsLoginObject.DeleteAccount", "[10000, 2]");
                AppRunner.Wait(() => Config.GetCacheAccounts().Count == 0 ? "" : null, "account 10000 deleted");
            }
        }

        [Fact]
        public void JsLoginObjectLogsInAndCancels()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.Start())
            {
                frmLogin login = app.WaitForForm<frmLogin>();
                Assert.Equal(true, ((Chromium.Remote.CfrV8Value)login.CallFunction("JsLoginObject.BackCancel", "[]")).BoolValue);
                login.CallFunction("JsLoginObject.IsLogin", "[" + Admin.Replace("admin", "agent1").Replace("123456", "111111") + "]");
                frmMain main = AppRunner.WaitForMain();
                Assert.Equal("FENSALIX|10000|agent1", main.Text);
            }
        }

        [Fact]
        public void OAuthArgumentsSignInOrShowTheRefusal()
        {
            using (new TestServer())
            {
                using (AppRunner app = AppRunner.Start("did-10000-4", "code-agent3", "10000"))
                {
                    frmOAuth oauth = app.WaitForForm<frmOAuth>();
                    AppRunner.Wait(() => oauth.Controls[0].Text == LoginTip.ErrorTip3() ? "" : null, "the refusal tip");
                }
                using (AppRunner app = AppRunner.Start("did-10000-2", "code-agent1", "10000"))
                {
                    frmMain main = AppRunner.WaitForMain();
                    Assert.Equal("FENSALIX|10000|agent1", main.Text);
                }
            }
        }
    }
}
