/*
 * Two background workers that call the server through frm.SybeTecHttpRequest: one fetches a
 * verification code and the other submits an answer. Each worker compares the reply with a fixed
 * error text, parses it as JSON, and counts it a success only when the parsed object's "Error"
 * value is false. Results go back to the UI thread through BeginInvoke, but only while the form's
 * handle exists and the form is not disposed; otherwise they are dropped. GetVerifyCodeWorker
 * reports through a callback, while VerifyCodeWorker drives the page directly by running script.
 */
using Chromium.Remote;
using System;
using System.Collections.Generic;
using SybeTec.Code.Common;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using System.Web;
using System.Management;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Tar;
using NPOI.SS.Formula.Functions;

namespace SybeTec.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// onCompleted runs on the UI thread with the success flag and parsed reply. jData can be
        /// non-null while success is false, for example when the server sets "Error" to true.
        /// </summary>
        private void GetVerifyCodeWorker(Action<bool, JObject> onCompleted)
        {
            try
            {
                bool success = false;
                JObject jData = null;
                string s = frm.SybeTecHttpRequest("{}", "CrmGetVerifyCode", null, "");
                // When the reply equals this fixed error text, parsing is skipped and success
                // stays false.
                if (string.Compare("连接服务器发生异常", s) != 0)
                {
                    // The as cast gives null for a JSON array or a primitive. Malformed JSON
                    // throws instead and reaches the catch block.
                    jData = JsonConvert.DeserializeObject(s) as JObject;
                    if (jData != null && !CheckData.Check_Bool(jData["Error"]))
                    {
                        success = true;
                    }
                }

                // Without a live handle, the callback is never invoked, so callers get no result
                // at all.
                if (frm.IsHandleCreated && !frm.IsDisposed)
                {
                    frm.BeginInvoke(new Action(() =>
                    {
                        if (onCompleted != null)
                        {
                            onCompleted(success, jData);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("【CrmGetVerifyCode】" + ex.ToString());
                // Failures report (false, null) under the same form-liveness check.
                if (frm.IsHandleCreated && !frm.IsDisposed && onCompleted != null)
                    frm.BeginInvoke(new Action(() => onCompleted(false, null)));
            }
        }

        private void VerifyCodeWorker(JObject data)
        {
            try
            {
                bool success = false;
                JObject jData = null;
                // Each field is read through Check_String before being copied into the post
                // dictionary. A null data object throws here and ends in the catch block.
                string codeB64 = CheckData.Check_String(data["code_b64"]);
                string codeKey = CheckData.Check_String(data["code_key"]);
                string type = CheckData.Check_String(data["type"]);
                string chromeObj = CheckData.Check_String(data["CHROME_OBJ"]);
                string param5 = CheckData.Check_String(data["param5"]);
                string param6 = CheckData.Check_String(data["param6"]);
                string param7 = CheckData.Check_String(data["param7"]);
                Dictionary<string, string> post = new Dictionary<string, string>();
                post["code_b64"] = codeB64;
                post["code_key"] = codeKey;
                post["type"] = type;
                post["CHROME_OBJ"] = chromeObj;
                post["param5"] = param5;
                post["param6"] = param6;
                post["param7"] = param7;
                string s = frm.SybeTecHttpRequest("{}", "CrmVerifyCode", post, "");
                if (string.Compare("连接服务器发生异常", s) != 0)
                {
                    jData = JsonConvert.DeserializeObject(s) as JObject;
                    if (jData != null && !CheckData.Check_Bool(jData["Error"]))
                    {
                        success = true;
                    }
                }

                if (frm.IsHandleCreated && !frm.IsDisposed)
                {
                    frm.BeginInvoke(new Action(() =>
                    {
                        // Three outcomes: success shows a message and calls crmLoginComplete in
                        // the "main" frame. A failed reply whose "Code" is "1" asks the page to
                        // retry. Anything else, including an unparsed reply, shows "failed".
                        if (success)
                        {
                            frm.Chromium.ExecuteJavascript("showCrmMessage('" + "success" + "');");
                            frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("crmLoginComplete();");
                        }
                        else if (jData != null && CheckData.Check_String(jData["Code"]) == "1")
                        {
                            frm.Chromium.ExecuteJavascript("showCrmError('" + "retry" + "');");
                        }
                        else
                        {
                            frm.Chromium.ExecuteJavascript("showCrmError('" + "failed" + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("【CrmVerifyCode】" + ex.ToString());
                // Exceptions always end as the "failed" page message, never "retry".
                if (frm.IsHandleCreated && !frm.IsDisposed)
                    frm.BeginInvoke(new Action(() => frm.Chromium.ExecuteJavascript("showCrmError('" + "failed" + "');")));
            }
        }
    }
}
