using System.Collections.Generic;
using System.IO;
using SybeTec.Code;
using SybeTec.Code.Data;
using SybeTec.Forms;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void StartShowsLoginWindowWithCachedAccounts()
        {
            if (Directory.Exists(Config.CacheDir)) Directory.Delete(Config.CacheDir, true);
            new SettingData(10000, 1).UpdateSettings(new Dictionary<string, object> { { "OperatorID", 1 }, { "OperatorName", "admin" }, { "LoginStatus", 1 } });
            using (AppRunner app = AppRunner.Start())
            {
                frmLogin login = app.WaitForForm<frmLogin>();
                string script = AppRunner.WaitForScript(login, "\"MessageType\":\"cache\"");
                Assert.Contains("\"AccountID\":10000", script);
            }
        }
    }
}
