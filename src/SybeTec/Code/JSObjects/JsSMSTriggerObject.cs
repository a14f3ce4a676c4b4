/*
 * Exposes SaveTrigger, DeleteTrigger, UpdateTrigger and LoadTrigger to JavaScript in an embedded
 * Chromium page. Each call takes values from a JSON argument, sends a server request through the
 * owning frmSms form, and reports the outcome back to the page. Each handler parses its first
 * argument on the calling V8 thread, then runs the HTTP request on a thread-pool delegate, so the
 * V8 callback returns without waiting on the network. Results are passed back to the form's UI
 * thread with Control.BeginInvoke before any script runs, and only while the form still has a
 * handle and is not disposed. On success a callback runs in the "sonFrame" frame, and save, delete
 * and update also show a toast in the main page. On failure the page shows an error toast;
 * exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Bridge object whose registered functions become callable from the page's script. All server
    /// calls and script execution go through the single frmSms form passed in.
    /// </summary>
    public class JsSMSTriggerObject : JSObject
    {
        /// <summary>
        /// The form must be non-null: every handler reads it from a background thread without
        /// checking. Note that the JavaScript name DeleteTrigger is wired to the method DelTrigger.
        /// </summary>
        internal JsSMSTriggerObject(frmSms frm)
        {
            // Stored before the handlers are registered, so any call from the page already sees
            // the form.
            frmSms = frm;
            AddFunction("SaveTrigger").Execute += new CfrV8HandlerExecuteEventHandler(SaveTrigger);
            AddFunction("DeleteTrigger").Execute += new CfrV8HandlerExecuteEventHandler(DelTrigger);
            AddFunction("UpdateTrigger").Execute += new CfrV8HandlerExecuteEventHandler(UpdateTrigger);
            AddFunction("LoadTrigger").Execute += new CfrV8HandlerExecuteEventHandler(LoadTrigger);
        }

        #region 加载触发器列表
        /// <summary>
        /// 加载触发器列表
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void LoadTrigger(object obj, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument must be a JSON object string. Anything else makes this parse
                    // throw, which the outer catch logs, and the page receives no reply at all.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        #region 查询列表

                        // Action.BeginInvoke runs the lambda on a thread-pool thread. No callback
                        // or EndInvoke is supplied, so the inner try/catch is the only place an
                        // exception from the request or parsing gets recorded.
                        new Action(() =>
                        {
                            try
                            {
                                bool success = false;
                                JObject jData = null;
                                int currPage = CheckData.Check_Int(data["currPage"]);
                                int pageSize = CheckData.Check_Int(data["pageSize"]);
                                string keyword = CheckData.Check_String(data["keyword"]);
                                Dictionary<string, string> reqData = new Dictionary<string, string>();
                                // The request dictionary holds strings only, so the paging numbers
                                // are turned back into text after being read as ints.
                                reqData["currPage"] = CheckData.Check_String(currPage);
                                reqData["pageSize"] = CheckData.Check_String(pageSize);
                                reqData["keyword"] = keyword;
                                string requestStr = frmSms.SybeTecHttpRequest("POST", "LoadTrigger", reqData, "");
                                // An empty reply leaves success false, so the page shows the
                                // load-failed message rather than an empty grid.
                                if (string.Compare("", requestStr) != 0)
                                {
                                    jData = JsonConvert.DeserializeObject(requestStr) as JObject;
                                    // Only a truthy "success" field in the reply counts as
                                    // success. Any other reply content is treated as a failure.
                                    if (CheckData.Check_Bool(jData["success"]))
                                    {
                                        success = true;
                                    }
                                }
                                // BeginInvoke on a form without a handle, or on a disposed form,
                                // would throw. When either holds, the result is dropped and the
                                // page is never told.
                                if (frmSms.IsHandleCreated && !frmSms.IsDisposed)
                                {
                                    // Marshals the script calls onto the form's UI thread. The
                                    // captured success, jData, currPage and pageSize are read
                                    // there after the worker has finished writing them.
                                    frmSms.BeginInvoke(new Action(() =>
                                    {
                                        if (success)
                                        {
                                            JObject sendToJS = new JObject();
                                            // A missing "result" sends list as null to
                                            // LoadGridSuccess rather than an empty array.
                                            sendToJS.Add("list", jData["result"] == null ? null : JToken.FromObject(jData["result"]));
                                            sendToJS.Add("currPage", currPage);
                                            sendToJS.Add("pageSize", pageSize);
                                            // The page count rounds up. For example, total 45 with
                                            // pageSize 20 gives 45 / 20 = 2.25, and the ceiling
                                            // makes it 3 pages.
                                            sendToJS.Add("totalPage", (int)Math.Ceiling(CheckData.Check_Double(jData["total"]) / pageSize));
                                            sendToJS.Add("totalCount", CheckData.Check_Int(jData["total"]));
                                            // The payload is serialized without indentation and
                                            // injected as the literal argument of LoadGridSuccess
                                            // in the child frame. Consts.DateTimeConverter decides
                                            // how any dates in the list are written.
                                            frmSms.Chromium.Browser.GetFrame("sonFrame").ExecuteJavaScript("LoadGridSuccess(" + JsonConvert.SerializeObject(sendToJS, Formatting.None, Consts.DateTimeConverter) + ")");
                                        }
                                        else
                                        {
                                            // The error goes to the main page's ShowError, not to
                                            // the child frame that asked for the list.
                                            frmSms.Chromium.ExecuteJavascript("ShowError('" + TipMessages.LoadFailed() + "')");
                                        }
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("frmSms LoadTrigger：" + ex.ToString());
                            }
                        }).BeginInvoke(null, null);

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures on the calling thread, such as a bad argument. Errors
                // in the background request are logged by the inner catch instead.
                LogHelper.Log("frmSms LoadTrigger：" + ex.ToString());
            }
        }

        #endregion

        #region 保存

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void SaveTrigger(object obj, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Same argument rule as LoadTrigger: a non-object string throws here and is
                    // only logged.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                Dictionary<string, string> req = new Dictionary<string, string>();
                                // The whole object from the page is sent, compact and URL-encoded,
                                // as one "data" field. The server receives every property the page
                                // supplied.
                                req.Add("data", HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None)));
                                string requestStr = frmSms.SybeTecHttpRequest("POST", "SaveTrigger", req, "");
                                bool success = false;
                                JObject jResult = null;
                                // An empty reply, or one without a truthy "success", ends in the
                                // generic operation-failed message.
                                if (string.Compare("", requestStr) != 0)
                                {
                                    jResult = JsonConvert.DeserializeObject(requestStr) as JObject;
                                    if (CheckData.Check_Bool(jResult["success"]))
                                    {
                                        success = true;
                                    }
                                }
                                // If the form has closed while the request ran, the outcome is
                                // discarded without notifying the page.
                                if (frmSms.IsHandleCreated && !frmSms.IsDisposed)
                                {
                                    frmSms.BeginInvoke(new Action(() =>
                                    {
                                        if (success)
                                        {
                                            frmSms.Chromium.ExecuteJavascript("ShowSuccess('" + TipMessages.SaveSucceeded() + "')");
                                            // The toast in the main page comes first, then the
                                            // child frame's SaveTriggerSuccess callback, which
                                            // runs only on success.
                                            frmSms.Chromium.Browser.GetFrame("sonFrame").ExecuteJavaScript("SaveTriggerSuccess()");
                                        }
                                        else
                                        {
                                            frmSms.Chromium.ExecuteJavascript("ShowError('" + TipMessages.OperationFailed() + "')");
                                        }
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("frmSms SaveTrigger：" + ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmSms SaveTrigger：" + ex.ToString());
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void DelTrigger(object obj, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                Dictionary<string, string> req = new Dictionary<string, string>();
                                // Only triggerId is forwarded; any other properties in the
                                // argument are ignored by this handler.
                                req["triggerId"] = CheckData.Check_String(data["triggerId"]);
                                string requestStr = frmSms.SybeTecHttpRequest("POST", "DeleteTrigger", req, "");
                                bool success = false;
                                JObject jResult = null;
                                if (string.Compare("", requestStr) != 0)
                                {
                                    jResult = JsonConvert.DeserializeObject(requestStr) as JObject;
                                    // Success is decided solely by the reply's "success" field,
                                    // the same rule used by the other handlers.
                                    if (CheckData.Check_Bool(jResult["success"]))
                                    {
                                        success = true;
                                    }
                                }
                                if (frmSms.IsHandleCreated && !frmSms.IsDisposed)
                                {
                                    frmSms.BeginInvoke(new Action(() =>
                                    {
                                        if (success)
                                        {
                                            frmSms.Chromium.ExecuteJavascript("ShowSuccess('" + TipMessages.DeleteSucceeded() + "')");
                                            // The child frame's DeleteTriggerSuccess callback runs
                                            // only after a confirmed deletion.
                                            frmSms.Chromium.Browser.GetFrame("sonFrame").ExecuteJavaScript("DeleteTriggerSuccess()");
                                        }
                                        else
                                        {
                                            frmSms.Chromium.ExecuteJavascript("ShowError('" + TipMessages.OperationFailed() + "')");
                                        }
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged under the name DeleteTrigger, which matches the
                                // JavaScript function rather than this method's name.
                                LogHelper.Log("frmSms DeleteTrigger：" + ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmSms DeleteTrigger：" + ex.ToString());
            }
        }
        #endregion

        #region 修改
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void UpdateTrigger(object obj, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // This handler reads e.Arguments[0] directly. A call with no argument throws here
                // and the outer catch logs it, with no reply to the page.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data != null)
                {
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> req = new Dictionary<string, string>();
                            // As in SaveTrigger, the full object is URL-encoded into "data". The
                            // request goes to the EditTrigger operation even though the page calls
                            // UpdateTrigger.
                            req.Add("data", HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None)));
                            // triggerId is sent twice, once inside the encoded "data" and once as
                            // its own field.
                            req.Add("triggerId", CheckData.Check_String(data["triggerId"]));
                            string requestStr = frmSms.SybeTecHttpRequest("POST", "EditTrigger", req, "");
                            bool success = false;
                            JObject jResult = null;
                            if (string.Compare("", requestStr) != 0)
                            {
                                jResult = JsonConvert.DeserializeObject(requestStr) as JObject;
                                if (CheckData.Check_Bool(jResult["success"]))
                                {
                                    success = true;
                                }
                            }
                            // Same guard as the other handlers: a closed form means the result is
                            // silently dropped.
                            if (frmSms.IsHandleCreated && !frmSms.IsDisposed)
                            {
                                frmSms.BeginInvoke(new Action(() =>
                                {
                                    if (success)
                                    {
                                        // An update reuses the save-succeeded message; only the
                                        // child-frame callback differs from SaveTrigger.
                                        frmSms.Chromium.ExecuteJavascript("ShowSuccess('" + TipMessages.SaveSucceeded() + "')");
                                        frmSms.Chromium.Browser.GetFrame("sonFrame").ExecuteJavaScript("UpdateTriggerSuccess()");
                                    }
                                    else
                                    {
                                        frmSms.Chromium.ExecuteJavascript("ShowError('" + TipMessages.OperationFailed() + "')");
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches failures from the request, the reply parse, or a null reply
                            // object.
                            LogHelper.Log("frmSms UpdateTrigger：" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmSms UpdateTrigger：" + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// The owning form. It supplies the HTTP request method, the Chromium control and the UI
        /// thread used for every reply.
        /// </summary>
        private frmSms frmSms;
    }
}
