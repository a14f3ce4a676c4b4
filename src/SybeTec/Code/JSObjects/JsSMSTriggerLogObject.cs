/*
 * Exposes two functions to the page shown in the Chromium browser on frmSms. One sends a
 * trigger-log request, and the other fetches one page of trigger logs filtered by account and
 * keywords. Each handler parses the first JavaScript argument as JSON, then calls
 * frm.SybeTecHttpRequest on a background delegate so the V8 callback returns at once. The reply is
 * sent back to the form's UI thread with BeginInvoke. There, either an error script runs, or a
 * paging result is serialized and handed to a JavaScript callback in the named frame. Both
 * handlers share the form reference, and any exception is logged rather than rethrown.
 */
using SybeTec.Code.Common;
using SybeTec.Forms;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// SMS微信
    /// </summary>
    public partial class JsSMSTriggerLogObject : JSObject
    {
        /// <summary>
        /// The owning form. It supplies the HTTP request, the UI-thread marshalling and the
        /// Chromium browser that receives callbacks, and is set once in the constructor.
        /// </summary>
        private frmSms frm;

        internal JsSMSTriggerLogObject(frmSms frm)
                : base()
        {
            this.frm = frm;
            // AddFunction publishes each name on the JavaScript object; the Execute event fires
            // when the page calls that name, with the page's arguments in e.Arguments.
            this.AddFunction("extAddTriggerLog").Execute += extAddTriggerLog;
            this.AddFunction("extGetTriggerLogList").Execute += extGetTriggerLogList;
        }
        /// <summary>
        /// 增加触发日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void extAddTriggerLog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Only the first argument is read, and it is expected to be a JSON object string;
                // a call with no arguments does nothing and the page gets no reply.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Malformed JSON throws here and is caught by the outer handler; a literal
                    // null deserializes to null and returns quietly.
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // The delegate's BeginInvoke runs the body on a thread-pool thread, so the
                    // blocking HTTP call does not hold up the browser's V8 handler; the captured
                    // data object is only read there.
                    new Action(() =>
                    {
                        try
                        {
                            // The page's paging values are echoed back unchanged in the reply, so
                            // the callback can tell which page it received.
                            int currPage = CheckData.Check_Int(data[Consts.JS_INTER_CURR_LIST]);
                            int pageSize = CheckData.Check_Int(data[Consts.JS_INTER_PAGE_SIZE]);
                            string accountId = CheckData.Check_String(data["accountId"]);
                            Dictionary<string, string> dictParameter = new Dictionary<string, string>();
                            dictParameter[Consts.JS_INTER_CURR_LIST] = currPage.ToString();
                            dictParameter[Consts.JS_INTER_PAGE_SIZE] = pageSize.ToString();
                            dictParameter["accountId"] = accountId;
                            string res = frm.SybeTecHttpRequest(ConstsApi.DEFAULT_API, "extAddTriggerLog", dictParameter, "");
                            bool success = false;
                            JObject responseJsonData = null;
                            // success is set only when the raw reply differs from
                            // Consts.API_STATUS_OK and its status field does not check true. A
                            // reply that is not a JSON object leaves responseJsonData null, so the
                            // next line throws and the exception is only logged.
                            if (string.Compare(Consts.API_STATUS_OK, res) != 0)
                            {
                                responseJsonData = JsonConvert.DeserializeObject(res) as JObject;
                                if (!CheckData.Check_Bool(responseJsonData[Consts.API_KEY_STATUS]))
                                {
                                    success = true;
                                }
                            }
                            // Control.BeginInvoke throws when the form has no handle, so a form
                            // closed during the request drops the reply instead.
                            if (!frm.IsHandleCreated || frm.IsDisposed)
                            {
                                return;
                            }
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (!success)
                                {
                                    // The error script goes to the browser's main frame, while
                                    // results go to the frame named by Consts.JS_FRAME_NAME.
                                    frm.Chromium.ExecuteJavascript(Consts.JS_SHOW_ERROR_START + MessageHelper.GetErrorMessage() + Consts.JS_SHOW_ERROR_END);
                                    return;
                                }
                                JObject res_data = new JObject();
                                JToken listData = responseJsonData[Consts.API_KEY_DATA];
                                res_data.Add(Consts.JS_INTER_DATA, listData == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(listData));
                                res_data.Add(Consts.JS_INTER_CURR_LIST, currPage);
                                res_data.Add(Consts.JS_INTER_PAGE_SIZE, pageSize);
                                // Total pages is the ceiling of total over page size. For example,
                                // a total of 45 with pageSize 10 gives 4.5 and so 5; a page size
                                // of zero or less yields 0 instead of dividing by zero.
                                res_data.Add(Consts.JS_INTER_TOTAL_SIZE, pageSize > 0 ? (int)Math.Ceiling(CheckData.Check_Double(responseJsonData[Consts.API_KEY_TOTAL]) / pageSize) : 0);
                                res_data.Add(Consts.JS_INTER_TOTAL_COUNT, CheckData.Check_Int(responseJsonData[Consts.API_KEY_TOTAL]));
                                // The JSON is placed between the callback prefix and
                                // Consts.JS_FUNC_END to form one script call, with dates written
                                // through Consts.DateTimeConverter.
                                frm.Chromium.Browser.GetFrame(Consts.JS_FRAME_NAME).ExecuteJavaScript(Consts.JS_ADD_TRIGGER_LOG_CALLBACK + JsonConvert.SerializeObject(res_data, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + Consts.JS_FUNC_END);
                            }));
                        }
                        catch (Exception ex)
                        {
                            // Failures inside the background work reach only the log; the page
                            // gets no callback.
                            LogHelper.Log("extGetClientGroupList" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("extGetClientGroupList" + ex.ToString());
            }
        }
        /// <summary>
        /// 分页获取日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void extGetTriggerLogList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Same flow as extAddTriggerLog, except that it also sends the search keywords and
                // uses Consts.EXT_GET_TRIGER_LIST as the request name.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {

                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            int currPage = CheckData.Check_Int(data[Consts.JS_INTER_CURR_LIST]);
                            int pageSize = CheckData.Check_Int(data[Consts.JS_INTER_PAGE_SIZE]);
                            string accountId = CheckData.Check_String(data["accountId"]);
                            string keywords = CheckData.Check_String(data["keywords"]);
                            Dictionary<string, string> dictParameter = new Dictionary<string, string>();
                            dictParameter[Consts.JS_INTER_CURR_LIST] = currPage.ToString();
                            dictParameter[Consts.JS_INTER_PAGE_SIZE] = pageSize.ToString();
                            dictParameter["accountId"] = accountId;
                            dictParameter["keywords"] = keywords;

                            string res = frm.SybeTecHttpRequest(ConstsApi.DEFAULT_API, Consts.EXT_GET_TRIGER_LIST, dictParameter, "");
                            bool success = false;
                            JObject responseJsonData = null;
                            if (string.Compare(Consts.API_STATUS_OK, res) != 0)
                            {
                                responseJsonData = JsonConvert.DeserializeObject(res) as JObject;
                                if (!CheckData.Check_Bool(responseJsonData[Consts.API_KEY_STATUS]))
                                {
                                    success = true;
                                }
                            }
                            // As above, a form whose handle is gone or that is disposed gets no
                            // reply, since BeginInvoke on it would throw.
                            if (!frm.IsHandleCreated || frm.IsDisposed)
                            {
                                return;
                            }
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (!success)
                                {
                                    //查询失败 或者用户登录态失效
                                    frm.Chromium.ExecuteJavascript(Consts.JS_SHOW_ERROR_START + MessageHelper.GetErrorMessage() + Consts.JS_SHOW_ERROR_END);
                                    return;
                                }
                                JObject res_data = new JObject();
                                JToken listData = responseJsonData[Consts.API_KEY_DATA];
                                res_data.Add(Consts.JS_INTER_DATA, listData == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(listData));
                                res_data.Add(Consts.JS_INTER_CURR_LIST, currPage);
                                res_data.Add(Consts.JS_INTER_PAGE_SIZE, pageSize);
                                // Same rounding as in extAddTriggerLog: 21 records at 20 per page
                                // gives 1.05 and so 2 pages.
                                res_data.Add(Consts.JS_INTER_TOTAL_SIZE, pageSize > 0 ? (int)Math.Ceiling(CheckData.Check_Double(responseJsonData[Consts.API_KEY_TOTAL]) / pageSize) : 0);
                                res_data.Add(Consts.JS_INTER_TOTAL_COUNT, CheckData.Check_Int(responseJsonData[Consts.API_KEY_TOTAL]));
                                // Results go to JS_GET_TRIGGER_LOG_LIST_CALLBACK rather than the
                                // add callback, so the page tells the two replies apart by
                                // callback name.
                                frm.Chromium.Browser.GetFrame(Consts.JS_FRAME_NAME).ExecuteJavaScript(Consts.JS_GET_TRIGGER_LOG_LIST_CALLBACK + JsonConvert.SerializeObject(res_data, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + Consts.JS_FUNC_END);
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("extGetClientGroupList" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Catches parse errors raised on the calling thread; nothing is sent back to the
                // page.
                LogHelper.Log("extGetClientGroupList" + ex.ToString());
            }
        }
    }
}
