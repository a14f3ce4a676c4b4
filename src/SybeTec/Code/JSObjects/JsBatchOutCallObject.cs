/*
 * Connects a Chromium-hosted page to the batch-outbound form: the constructor registers five
 * page-callable functions, each bound to one handler here. Four of the handlers follow one
 * pattern. They parse the first argument as a JSON object, build a string dictionary of fields,
 * and call frm.SybeTecHttpRequest on a thread-pool thread through delegate BeginInvoke. They then
 * hop back to the form's UI thread with frm.BeginInvoke to run a page function such as
 * showTaskList or showErrorMsg. The save handler instead opens a modal task form and, on OK,
 * queues afterTaskSaved. The shared state is the form reference, set once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Each function the page can call through this object is added in the constructor below.
    /// </summary>
    public class JsBatchOutCallObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Form that supplies the browser, the HTTP helper and the UI thread to every handler; it
        /// is assigned once in the constructor and not reassigned in this class.
        /// </summary>
        private SybeTec.Forms.frmBatchOutbound frm;

        /// <summary>
        /// Each AddFunction string is the name page scripts call, so renaming one means a script
        /// calling the old name no longer reaches its handler; the C# handler names can change
        /// without affecting the page.
        /// </summary>
        internal JsBatchOutCallObject(SybeTec.Forms.frmBatchOutbound frm)
        {
            this.frm = frm;

            //取外呼队列列表
            AddFunction("jsBatchOutCall_getTaskListData").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(getTaskListData);
            
            //做给批量的保存
            AddFunction("jsBatchOutCall_saveOutcallTask").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(saveOutcallTask);

            //取任务明细分页数据
            AddFunction("jsBatchOutCall_getOutcallTaskCountData").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(getOutcallTaskCount);

            //按任务编号提交
            AddFunction("jsBatchOutCall_getOutcallTaskListData").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(getOutcallTaskList);

            //操作
            AddFunction("jsBatchOutCall_setAction").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(setAction);
        }

        #region 暴露给js的接口
        /// <summary>
        /// 取外呼队列列表
        /// </summary>
        private void getTaskListData(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Without a first argument the call does nothing and the page gets no reply; the
                // argument is read as JSON text of an object.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // A JSON literal null deserializes to null, so this guard stops before any
                    // background work is started.
                    if (data == null)
                    {
                        return;
                    }

                    // The HTTP request runs inside this delegate on a thread-pool thread, started
                    // by act.BeginInvoke below, so the handler returns to the browser at once; the
                    // delegate captures data and frm.
                    Action act = () =>
                    {
                        try
                        {
                            // currPage and pageSize are kept as ints because they are echoed back
                            // to the page and used in the page count below.
                            int currPage = Common.CheckData.Check_Int(data["currPage"]);
                            int pageSize = Common.CheckData.Check_Int(data["pageSize"]);
                            string remindName = Common.CheckData.Check_String(data["remindName"]);
                            string companyId = Common.CheckData.Check_String(data["company_id"]);
                            string remindStatus = Common.CheckData.Check_String(data["remindStatus"]);
                            string phone = Common.CheckData.Check_String(data["phone"]);
                            string userLastName = Common.CheckData.Check_String(data["user_lastname"]);

                            // Request fields keep the page's key names, including company_id and
                            // user_lastname, and are sent to the remind/taskList path.
                            var dic = new Dictionary<string, string>();
                            dic["currPage"] = Common.CheckData.Check_String(currPage);
                            dic["pageSize"] = Common.CheckData.Check_String(pageSize);
                            dic["remindName"] = Common.CheckData.Check_String(remindName);
                            dic["company_id"] = Common.CheckData.Check_String(companyId);
                            dic["remindStatus"] = Common.CheckData.Check_String(remindStatus);
                            dic["phone"] = Common.CheckData.Check_String(phone);
                            dic["user_lastname"] = userLastName;

                            string s = frm.SybeTecHttpRequest("", "remind/taskList", dic, "");

                            bool success = false;
                            JObject jData = null;
                            // An empty reply counts as failure; otherwise success requires the
                            // error field to read false through Check_Bool.
                            if (string.Compare(string.Empty, s) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(s) as JObject;
                                if (!Common.CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            // Control.BeginInvoke throws when the form has no window handle or has
                            // been disposed, so a form closed while the request was in flight just
                            // drops the result.
                            if (!frm.IsHandleCreated || frm.IsDisposed)
                            {
                                return;
                            }

                            // Page scripts are run on the form's UI thread; success, jData,
                            // currPage and pageSize are captured from the background step.
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    JObject result = new JObject();
                                    // The server's data field is copied into list as it is, or set
                                    // to null when the reply has no data.
                                    result.Add("list", jData["data"] == null ? null : JToken.FromObject(jData["data"]));
                                    result.Add("currPage", currPage);
                                    result.Add("pageSize", pageSize);
                                    // Rounds up so a partial last page counts: totalCount 45 with
                                    // pageSize 10 gives 45 / 10 = 4.5 in non-integer division, so
                                    // pageCount is 5.
                                    result.Add("pageCount", (int)Math.Ceiling(Common.CheckData.Check_Double(jData["totalCount"]) / pageSize));
                                    result.Add("recordCount", Common.CheckData.Check_Int(jData["totalCount"]));
                                    // The payload is serialized with Consts.DateTimeConverter and
                                    // spliced straight into the script text as the argument of
                                    // showTaskList.
                                    frm.Chromium.ExecuteJavascript("showTaskList(" + JsonConvert.SerializeObject(result, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + ");");
                                }
                                else
                                {
                                    // The failure text is placed between single quotes in the
                                    // script, so it must not contain a single quote itself.
                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + Common.ListTips.QueryFailed() + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            // Errors on the background thread are only logged; the page is not
                            // told, so its call gets no answer.
                            Common.LogHelper.Log("JsObj_JsBatchOutCall.getTaskListData异常：" + ex.ToString());
                        }
                    };
                    // Delegate BeginInvoke queues act on the thread pool and no EndInvoke is
                    // called, so act has to catch its own exceptions, which its try block does.
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the synchronous part, such as argument text that is not
                // valid JSON.
                Common.LogHelper.Log("JsObj_JsBatchOutCall.getTaskListData异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 做给批量的保存
        /// </summary>
        private void saveOutcallTask(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // Unlike the other handlers, this one stays on the calling thread and opens a
                    // modal dialog that blocks here until it closes; remind_id is passed to the
                    // dialog as outcallid.
                    var batchOutCallTaskForm = new Forms.frmBatchOutTask();
                    batchOutCallTaskForm.outcallid = Common.CheckData.Check_Long(data["remind_id"]);

                    // Any result other than OK, such as a cancel, ends here with no message to the
                    // page.
                    if (batchOutCallTaskForm.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    if (!frm.IsHandleCreated || frm.IsDisposed)
                    {
                        return;
                    }

                    // The page refresh is queued to the form's UI thread rather than run inline;
                    // afterTaskSaved shows the success message and reloads the page's task list.
                    frm.BeginInvoke(new Action(afterTaskSaved));
                }
            }
            catch (Exception ex)
            {
                Common.LogHelper.Log("JsObj_JsBatchOutCall.saveOutcallTask异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 取任务明细分页数据
        /// </summary>
        private void getOutcallTaskCount(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // Same background pattern as getTaskListData, but the request carries
                    // remind_id, user_id and company_id, and the result goes to
                    // showOutcallTaskDetail.
                    Action act = () =>
                    {
                        try
                        {
                            int currPage = Common.CheckData.Check_Int(data["currPage"]);
                            int pageSize = Common.CheckData.Check_Int(data["pageSize"]);
                            string remindId = Common.CheckData.Check_String(data["remind_id"]);
                            string userId = Common.CheckData.Check_String(data["user_id"]);
                            string companyId = Common.CheckData.Check_String(data["company_id"]);

                            var dic = new Dictionary<string, string>();
                            dic["remind_id"] = Common.CheckData.Check_String(remindId);
                            dic["user_id"] = Common.CheckData.Check_String(userId);
                            dic["company_id"] = Common.CheckData.Check_String(companyId);
                            dic["currPage"] = Common.CheckData.Check_String(currPage);
                            dic["pageSize"] = Common.CheckData.Check_String(pageSize);

                            // The request path passed here is the same string as the page function
                            // name registered in the constructor.
                            string s = frm.SybeTecHttpRequest("", "jsBatchOutCall_getOutcallTaskCountData", dic, "");

                            bool success = false;
                            JObject jData = null;
                            if (string.Compare(string.Empty, s) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(s) as JObject;
                                if (!Common.CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            if (!frm.IsHandleCreated || frm.IsDisposed)
                            {
                                return;
                            }

                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    JObject result = new JObject();
                                    result.Add("list", jData["data"] == null ? null : JToken.FromObject(jData["data"]));
                                    result.Add("currPage", currPage);
                                    result.Add("pageSize", pageSize);
                                    // Same rounding as the task list: totalCount 21 with pageSize
                                    // 20 gives 1.05, so pageCount is 2.
                                    result.Add("pageCount", (int)Math.Ceiling(Common.CheckData.Check_Double(jData["totalCount"]) / pageSize));
                                    result.Add("recordCount", Common.CheckData.Check_Int(jData["totalCount"]));
                                    frm.Chromium.ExecuteJavascript("showOutcallTaskDetail(" + JsonConvert.SerializeObject(result, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + ");");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + Common.ListTips.QueryFailed() + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Common.LogHelper.Log("JsObj_JsBatchOutCall.getOutcallTaskCount异常：" + ex.ToString());
                        }
                    };
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Common.LogHelper.Log("JsObj_JsBatchOutCall.getOutcallTaskCount异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 按任务编号提交
        /// </summary>
        private void getOutcallTaskList(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // Only remind_id is sent, and only the reply's error flag is read; the page
                    // learns nothing but success or failure.
                    Action act = () =>
                    {
                        try
                        {
                            var dic = new Dictionary<string, string>();
                            dic["remind_id"] = Common.CheckData.Check_String(data["remind_id"]);

                            string s = frm.SybeTecHttpRequest("", "jsBatchOutCall_getOutcallTaskListData", dic, "");

                            bool success = false;
                            if (string.Compare(string.Empty, s) != 0)
                            {
                                JObject jData = JsonConvert.DeserializeObject(s) as JObject;
                                if (!Common.CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            if (!frm.IsHandleCreated || frm.IsDisposed)
                            {
                                return;
                            }

                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    // After the success message, the page's reloadTaskList is
                                    // called so the list shows the new state.
                                    frm.Chromium.ExecuteJavascript("showSuccessMsg('" + Common.Tips.OperationSucceeded() + "');");
                                    frm.Chromium.ExecuteJavascript("reloadTaskList();");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + Common.Tips.OperationFailed() + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Common.LogHelper.Log("JsObj_JsBatchOutCall.getOutcallTaskList异常：" + ex.ToString());
                        }
                    };
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Common.LogHelper.Log("JsObj_JsBatchOutCall.getOutcallTaskList异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 操作
        /// </summary>
        private void setAction(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // Sends remind_id and company_id. It follows the same flow as
                    // getOutcallTaskList except that success shows the save-succeeded text.
                    Action act = () =>
                    {
                        try
                        {
                            var dic = new Dictionary<string, string>();
                            dic["remind_id"] = Common.CheckData.Check_String(data["remind_id"]);
                            dic["company_id"] = Common.CheckData.Check_String(data["company_id"]);

                            string s = frm.SybeTecHttpRequest("", "jsBatchOutCall_setAction", dic, "");

                            bool success = false;
                            if (string.Compare(string.Empty, s) != 0)
                            {
                                JObject jData = JsonConvert.DeserializeObject(s) as JObject;
                                if (!Common.CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            if (!frm.IsHandleCreated || frm.IsDisposed)
                            {
                                return;
                            }

                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    frm.Chromium.ExecuteJavascript("showSuccessMsg('" + Common.Tips.SaveSucceeded() + "');");
                                    frm.Chromium.ExecuteJavascript("reloadTaskList();");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + Common.Tips.OperationFailed() + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Common.LogHelper.Log("JsObj_JsBatchOutCall.setAction异常：" + ex.ToString());
                        }
                    };
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Common.LogHelper.Log("JsObj_JsBatchOutCall.setAction异常：" + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread, queued by saveOutcallTask through frm.BeginInvoke. It reloads the
        /// page through jQuery.getOutCallTaskList, not through reloadTaskList as the other handlers
        /// do.
        /// </summary>
        private void afterTaskSaved()
        {
            frm.Chromium.ExecuteJavascript("showSuccessMsg('" + Common.Tips.SaveSucceeded() + "');");
            frm.Chromium.ExecuteJavascript("jQuery.getOutCallTaskList();");
        }

    }
}
