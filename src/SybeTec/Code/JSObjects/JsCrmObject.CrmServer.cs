/*
 * Forwards CRM requests from page script to the server on a background task, then reports the
 * outcome back to the browser on the form's thread. Each method copies fields of the incoming
 * JObject into a header dictionary and posts it through the form's SybeTecHttpRequest. A reply
 * counts as success only when it parses and its hasSelect flag is false. Results go to the form
 * through BeginInvoke, and only while its handle exists and it is not disposed. Exceptions on the
 * background task are logged, not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// CRM系统的JS类
    /// </summary>
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// 使用CRM服务器请求
        /// </summary>
        /// <param name="data"></param>
        public void UseCRMServerRequest(JObject data)
        {
            // Runs on a worker task so the caller returns at once; the outcome shows only through
            // the script calls below or the log.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string param = CheckData.Check_String(data["params"]);
                    Dictionary<string, string> header = new Dictionary<string, string>();
                    // The params value travels as a header field, and the request body is an empty
                    // string.
                    header["params"] = param;

                    string result = this.frm.SybeTecHttpRequest("post", "/api/crm/request", header, "");
                    bool success = false;
                    JObject reqData = null;
                    // A reply equal to this fixed string skips parsing, which leaves success false
                    // and reqData null, so the final else branch shows the failure message.
                    if (string.Compare("连接服务器发生异常", result) != 0)
                    {
                        reqData = JsonConvert.DeserializeObject(result) as JObject;
                        // Example: a reply of {"hasSelect":true,"content":"exists"} keeps success
                        // false and selects the content-matched message below.
                        if (!CheckData.Check_Bool(reqData["hasSelect"]))
                        {
                            success = true;
                        }
                    }

                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        // Script calls are marshalled to the form's thread, and the handle check
                        // avoids calling BeginInvoke on a form that has no handle or was disposed.
                        this.frm.BeginInvoke(new Action(delegate ()
                        {
                            if (success)
                            {
                                this.frm.Chromium.ExecuteJavascript("showSuccess('" + CrmMessages.GetSuccessMessage() + "')");
                                // On success, the refresh function of the child frame named
                                // mainFrame is also called.
                                this.frm.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("refresh();");
                            }
                            else if (reqData != null && CheckData.Check_String(reqData["content"]) == "exists")
                            {
                                this.frm.Chromium.ExecuteJavascript("showError('" + CrmMessages.GetContentMatchedMessage() + "')");
                            }
                            else
                            {
                                this.frm.Chromium.ExecuteJavascript("showError('" + CrmMessages.GetFailMessage() + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("CCClient JS => UseCRMServerRequest Error=> " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 使用CRM服务器请求（请求和返回数据都是Post类型的接口）
        /// </summary>
        /// <param name="data"></param>
        public void UseCRMServerRequest_Post_Post(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string param = CheckData.Check_String(data["params"]);
                    string paramData = CheckData.Check_String(data["data"]);
                    Dictionary<string, string> header = new Dictionary<string, string>();
                    header["params"] = param;
                    // Both params and data are sent as header fields, and the body stays empty.
                    header["data"] = paramData;

                    string result = this.frm.SybeTecHttpRequest("post", "/api/crm/request_post", header, "");
                    bool success = false;
                    JObject reqData = null;
                    if (string.Compare("连接服务器发生异常", result) != 0)
                    {
                        reqData = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(reqData["hasSelect"]))
                        {
                            success = true;
                        }
                    }

                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        // Outcome handling goes to CallBackResult_Fail, which receives the
                        // page-supplied callBackFail value and the success flag.
                        this.frm.BeginInvoke(new Action(delegate () { CallBackResult_Fail((string)data["callBackFail"], success); }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("CCClient JS => UseCRMServerRequest_Post_Post Error=> " + ex.ToString());
                }
            });
        }
        
    }
}
