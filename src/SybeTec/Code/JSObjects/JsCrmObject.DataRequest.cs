/*
 * Relays a paged data request from browser script to the server's DataRequestX endpoint and
 * reports the outcome back to the page. SendDataRequestX reads the paging and request fields from
 * the incoming JSON and posts them as form values through frm. It then parses the reply and
 * switches to the form's UI thread, where it calls either dataRequestXCallback with the message
 * and paging totals or dataRequestXFailed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using SybeTec.Code.Common;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 对象
    /// </summary>
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="data"></param>
        public void SendDataRequestX(JObject data)
        {
            try
            {
                // success and jData are captured by the UI-thread lambda below, so both must be
                // set before BeginInvoke queues it.
                bool success = false;
                JObject jData = null;
                int currPage = 0;
                int pageSize = 0;

                currPage = CheckData.Check_Int(data["currPage"]);
                pageSize = CheckData.Check_Int(data["pageSize"]);
                string url = CheckData.Check_String(data["url"]);
                string method = CheckData.Check_String(data["type"]);
                string retData = CheckData.Check_String(data["data"]);

                // currPage and pageSize are normalised with Check_Int first, then sent as strings
                // alongside the other values.
                Dictionary<string, string> sendData = new Dictionary<string, string>()
                {
                    {"currPage", CheckData.Check_String(currPage)},
                    {"pageSize", CheckData.Check_String(pageSize)},
                    {"url", url},
                    {"type", method},
                    {"data", retData},
                };

                string response = frm.SybeTecHttpRequest("POST", Config.ServerURL + "DataRequestX", sendData, "");

                // Only a reply that differs from this fixed error text is parsed and checked for
                // isError.
                if (string.Compare("连接服务器发生异常", response) != 0)
                {
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject(response) as JObject;

                    if (!CheckData.Check_Bool(jData["isError"]))
                    {
                        success = true;
                    }
                }

                // BeginInvoke needs a live window handle, so when the form is disposed or its
                // handle is not yet created, no script callback runs at all.
                if (frm.IsHandleCreated && !frm.IsDisposed)
                {
                    frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            JObject ret = new JObject();

                            ret.Add("message", jData["message"] == null ? null : JToken.FromObject(jData["message"]));
                            ret.Add("currPage", currPage);
                            ret.Add("pageSize", pageSize);
                            // The double division rounds partial pages up: for example, a total of
                            // 45 with pageSize 10 gives 4.5, so totalPage is 5.
                            ret.Add("totalPage", (int)Math.Ceiling(CheckData.Check_Double(jData["total"]) / pageSize));
                            ret.Add("total", CheckData.Check_Int(jData["total"]));

                            // The result is serialized compactly with the shared date converter
                            // and runs in the frame named "SybeTec". The script-side try/catch
                            // swallows errors such as an undefined callback.
                            frm.Chromium.Browser.GetFrame("SybeTec").ExecuteJavaScript("try{dataRequestXCallback(" + Newtonsoft.Json.JsonConvert.SerializeObject(ret, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")}catch(ex){}");
                        }
                        else
                        {
                            frm.Chromium.ExecuteJavascript("try{dataRequestXFailed();}catch(ex){}");
                        }
                    }));
                }
            }
            catch(Exception ex)
            {
                // Exceptions thrown on this thread before the callback is queued are logged but
                // not rethrown, so the page receives neither callback.
                LogHelper.Log("SendDataRequestX 请求处理服务器返回的数据时发生错误：" + ex.ToString());
            }
        }
    }
}
