/*
 * Reports the outcome of a bridge call back to the page by running script in the Chromium browser.
 * Each message is built as a success(...) or error(...) call string and escaped for a
 * single-quoted decodeURIComponent argument. It is then passed through FENSALIXExecCode to
 * FENSALIXDataBackPost. Object results go only to the "bridge-iframe" frame, and errors go to the
 * main frame.
 */
using System.Windows.Forms;

using Chromium;
using Chromium.Event;
using Chromium.WebBrowser.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Base;
using SybeTec.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Data.SQLite;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Management;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 自定义JS方法
    /// </summary>
    public partial class JsOperatorObject : JSObject
    {

        /// <summary>
        /// 执行bridge方法的JS
        /// </summary>
        private void SendJSBridgeMsgCode(bool success, string error)
        {
            string temp = string.Empty;
            if(success)
            {
                // Success is sent twice: with the message text to the main frame, and as a bare
                // success() to the "bridge-iframe" frame.
                settingForm.Chromium.ExecuteJavascript("FENSALIXExecCode='('+CleanCSharpVar(decodeURIComponent('" + ToBridgeLiteral("success('" + HttpUtility.JavaScriptStringEncode(BridgeMessages.SuccessMessage()) + "')") + "')||'null')+')';FENSALIXDataBackPost();");

                temp = "success()";
                // "success()" holds no quote or percent sign, so it can skip ToBridgeLiteral.
                settingForm.Chromium.Browser.GetFrame("bridge-iframe").ExecuteJavaScript("FENSALIXExecCode='('+CleanCSharpVar(decodeURIComponent('" + temp + "')||'null')+')';FENSALIXDataBackPost();");
            }
            else
            {
                temp = BridgeMessages.ErrorMessage() + error;

                // An empty error gets its own message instead of the bare prefix; a null error
                // concatenates to just the prefix.
                bool isEmpty = error == "";

                if (isEmpty)
                {
                    temp = BridgeMessages.EmptyErrorMessage();
                }

                settingForm.Chromium.ExecuteJavascript("FENSALIXExecCode='('+CleanCSharpVar(decodeURIComponent('" + ToBridgeLiteral("error('" + HttpUtility.JavaScriptStringEncode(temp) + "')") + "')||'null')+')';FENSALIXDataBackPost();");
            }
        }

        /// <summary>
        /// 执行bridge方法的JS
        /// </summary>
        private void SendJSBridgeMsgCode(bool success, JObject data)
        {
            string temp = string.Empty;
            if (success)
            {
                // The JSON is escaped once here as the argument of success, then again by
                // ToBridgeLiteral for the outer literal.
                temp = "success('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(data, Formatting.None)) + "')";

                settingForm.Chromium.Browser.GetFrame("bridge-iframe").ExecuteJavaScript("FENSALIXExecCode='('+CleanCSharpVar(decodeURIComponent('" + ToBridgeLiteral(temp) + "')||'null')+')';FENSALIXDataBackPost();");
            }
            else
            {
                settingForm.Chromium.ExecuteJavascript("FENSALIXExecCode='('+CleanCSharpVar(decodeURIComponent('" + ToBridgeLiteral("error('" + HttpUtility.JavaScriptStringEncode(BridgeMessages.FailMessage()) + "')") + "')||'null')+')';FENSALIXDataBackPost();");
            }
        }

        /// <summary>
        /// 将代码编码为可放入decodeURIComponent单引号参数中的JS字符串内容
        /// </summary>
        private static string ToBridgeLiteral(string code)
        {
            // Percent signs become %25 first so decodeURIComponent restores them: "50%" becomes
            // "50%25" and decodes to "50%".
            return HttpUtility.JavaScriptStringEncode(code.Replace("%", "%25"));
        }

    }
}
