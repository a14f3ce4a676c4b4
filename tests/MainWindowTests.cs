using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.Models;
using Xunit;

namespace SybeTec.Tests
{
    [Collection("app")]
    public class MainWindowTests
    {
        [Fact]
        public void MessageCacheReplacesOwnMessageEcho()
        {
            SessionCacheManager.Clear();
            MessageItem sent = new MessageItem { sessionid = "9001", sender = Config.OperatorID.ToString(), content = "你好", ticks = 10 };
            SessionCacheManager.AddCacheModel(sent);
            SessionCacheManager.AddCacheModel(new MessageItem { sessionid = "9001", sender = sent.sender, clientmsgid = sent.clientmsgid, content = "你好", ticks = 11 });
            List<MessageItem> messages = SessionCacheManager.GetCacheList<MessageItem>("sessionid='9001'", "ticks ASC");
            Assert.Single(messages);
            Assert.Equal(11, messages[0].ticks);
        }

        [Fact]
        public void TopBarOpensEachWindowOnce()
        {
            using (new TestServer())
            using (AppRunner app = AppRunner.StartLoggedIn())
            {
                string[] names = { "Outbound", "BatchOutbound", "Crm", "Sms", "Report", "History", "Setting" };
                foreach (string name in names.Concat(names))
                {
                    app.Main.CallFunction("JsMainTopObject.Show" + name, "[]");
                }
                List<Form> open = Application.OpenForms.Cast<Form>().ToList();
                Assert.All(names, name => Assert.Single(open, f => f.Name == "frm" + name));
            }
        }
    }
}
