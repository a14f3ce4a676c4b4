/*
 * Connects a web page in the embedded Chromium browser of an frmSms form to the form's "tangram"
 * HTTP requests. The constructor registers four script functions, and each handler follows the
 * same path. It parses the page's first argument as a JSON object and runs the HTTP call on a
 * thread-pool thread. It then hands the outcome back to the form's UI thread, which calls a page
 * function with the result or shows an error message. The only shared state is the form reference,
 * and no handler waits for another, so calls from the page may overlap.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using SybeTec.Code.Common;
using SybeTec.Forms;
using Chromium;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Script object whose registered functions become callable from page script in frmSms's
    /// browser; the handlers below do the work for each function.
    /// </summary>
    public class JsSMSMassMsgObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Form that supplies the HTTP helper, the Chromium control used to answer the page, and
        /// the UI thread the callbacks are marshalled onto.
        /// </summary>
        private frmSms frm;

        /// <summary>
        /// Registers the page functions when the object is built, so the handlers are bound before
        /// any page script can call them.
        /// </summary>
        internal JsSMSMassMsgObject(frmSms frm)
        {
            this.frm = frm;

            // The string is the function name the page script calls; its Execute event fires the
            // handler below, with the script arguments in e.Arguments.
            this.AddFunction("TangramGetTasks").Execute += new CfrV8HandlerExecuteEventHandler(TangramGetTasks_Execute);
            this.AddFunction("TangramTaskStart").Execute += new CfrV8HandlerExecuteEventHandler(TangramTaskStart_Execute);
            this.AddFunction("TangramTaskPayBack").Execute += new CfrV8HandlerExecuteEventHandler(TangramTaskPayBack_Execute);
            this.AddFunction("TangramTaskCancel").Execute += new CfrV8HandlerExecuteEventHandler(TangramTaskCancel_Execute);
        }

        /// <summary>
        /// Fetches one page of tasks, filtered by the fields the page sends, and passes rows plus
        /// paging totals to the page's loadTaskList function.
        /// </summary>
        private void TangramGetTasks_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Only the first argument is read and any others are ignored; a call with no
                // arguments does nothing and gets no reply.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument's string form must be a JSON object; a parse failure jumps to
                    // the outer catch, so it is only logged.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    // Holds the slow HTTP round trip so it can run off the calling thread and the
                    // script call returns at once.
                    Action act = delegate
                    {
                        try
                        {
                            var success = false;
                            JObject jData = null;
                            // The Check_Int and Check_String helpers convert the raw tokens;
                            // currPage and pageSize are reused later to build the paging reply.
                            var currPage = CheckData.Check_Int(data["currPage"]);
                            var pageSize = CheckData.Check_Int(data["pageSize"]);
                            var id = CheckData.Check_String(data["id"]);
                            var sendType = CheckData.Check_String(data["sendType"]);
                            var title = CheckData.Check_String(data["title"]);
                            // All values go as strings in a form dictionary under the "tangram"
                            // and "getTasks" names; paging numbers are turned back into strings
                            // first.
                            var result = frm.SybeTecSmsHttpRequest("tangram", "getTasks",
                                new Dictionary<string, string>()
                            {
                                {"currPage",CheckData.Check_String(currPage)},
                                {"pageSize",CheckData.Check_String(pageSize)},
                                {"id",id},
                                {"sendType",sendType},
                                {"title",title}
                            }, "");

                            // success is set only for a non-empty reply whose "error" flag reads
                            // false; every other case takes the error branch of the callback.
                            if (string.Compare("", result) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(result) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            // Touches the browser and page, so it is built here but run later on
                            // the form's thread through BeginInvoke.
                            Action callback = delegate
                            {
                                if (success)
                                {
                                    JObject pageData = new JObject();
                                    // The reply's "data" token becomes the rows list; when the
                                    // reply has no "data", rows is sent as null.
                                    pageData.Add("rows", jData["data"] == null ? null : JToken.FromObject(jData["data"]));
                                    pageData.Add("currPage", currPage);
                                    pageData.Add("pageSize", pageSize);
                                    // Rounds up so a partial last page counts, e.g. total 45 with
                                    // pageSize 10 gives 4.5, which becomes 5 pages; a total of 40
                                    // gives exactly 4.
                                    pageData.Add("totalPage", (int)Math.Ceiling(CheckData.Check_Double(jData["total"]) / pageSize));
                                    pageData.Add("totalCount", CheckData.Check_Int(jData["total"]));
                                    // Serialized without indentation and with the project's date
                                    // converter, then passed as a literal argument to loadTaskList
                                    // in the main frame.
                                    frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("loadTaskList(" + JsonConvert.SerializeObject(pageData, Formatting.None, Consts.DateTimeConverter) + ");");
                                }
                                else
                                {
                                    // jData is null when the reply was empty. Codes "1", "2" and
                                    // "3" each pick their own resource text, and any other value
                                    // keeps the generic failure message.
                                    var code = CheckData.Check_String(jData == null ? null : jData["code"]);
                                    string strMsg = Properties.Resources.Tangram_RequestFailed;
                                    if (string.Compare(code, "1") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode1;
                                    if (string.Compare(code, "2") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode2;
                                    if (string.Compare(code, "3") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode3;

                                    // The chosen resource text is placed inside single quotes in
                                    // the script, and showErrorMsg displays it on the page.
                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + strMsg + "');");
                                }
                            };

                            //判断Winform控件是否释放
                            if (frm.IsHandleCreated && !frm.IsDisposed)
                            {
                                //调用Winform控件线程安全回调函数
                                frm.BeginInvoke(callback);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches failures on the worker thread, such as an unparsable reply;
                            // the page then gets no callback at all.
                            LogHelper.Log("TangramGetTasks异常：" + ex.ToString());
                        }
                    };

                    // A JSON argument of null gives a null data, and in that case no request is
                    // made.
                    if (data != null)
                    {
                        // Queues the delegate on a thread-pool thread and returns at once; no
                        // EndInvoke is ever called, so the result is seen only through the
                        // callback.
                        act.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures on the calling thread, mainly parsing of the argument, and only
                // logs them.
                LogHelper.Log("TangramGetTasks异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Starts a task: sends the page's whole task object and, on success, shows a success
        /// message and calls taskStarted with the task id.
        /// </summary>
        private void TangramTaskStart_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    Action act = delegate
                    {
                        try
                        {
                            var success = false;
                            JObject jData = null;
                            // sendType 0 stamps the current local time into sendTime; any other
                            // sendType leaves the sendTime the page supplied.
                            if (CheckData.Check_Int(data["sendType"]) == 0)
                            {
                                data["sendTime"] = DateTime.Now;
                            }
                            else
                            {
                                data["sendTime"] = data["sendTime"];
                            }
                            // The whole object, including the stamped time, is serialized
                            // compactly, URL-encoded, and sent as a single "data" field.
                            var result = frm.SybeTecSmsHttpRequest("tangram", "taskStart",
                                new Dictionary<string, string>()
                            {
                                {"data",HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None))}
                            }, "");

                            // Same success rule as the list handler: the reply must be non-empty
                            // and its error flag false.
                            if (string.Compare("", result) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(result) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            Action callback = delegate
                            {
                                if (success)
                                {
                                    // The success message is shown first, then the page is told
                                    // which task started.
                                    frm.Chromium.ExecuteJavascript("showSuccessMsg('" + Properties.Resources.Tangram_SaveSuccess + "');");
                                    // The id comes from the request data the page sent, not from
                                    // the server reply.
                                    frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("taskStarted('" + data["id"] + "');");
                                }
                                else
                                {
                                    var code = CheckData.Check_String(jData == null ? null : jData["code"]);
                                    string strMsg = Properties.Resources.Tangram_RequestFailed;
                                    if (string.Compare(code, "1") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode1;
                                    if (string.Compare(code, "2") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode2;
                                    if (string.Compare(code, "3") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode3;

                                    // Same code-to-message mapping as the other handlers, so page
                                    // users see identical texts for codes 1 to 3.
                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + strMsg + "');");
                                }
                            };

                            //判断Winform控件是否释放
                            if (frm.IsHandleCreated && !frm.IsDisposed)
                            {
                                //调用Winform控件线程安全回调函数
                                frm.BeginInvoke(callback);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Uses the same log prefix as the cancel handler, so their log lines
                            // look the same.
                            LogHelper.Log("TangramTask异常：" + ex.ToString());
                        }
                    };

                    if (data != null)
                    {
                        // The page gets its answer only through the queued callback; the script
                        // call itself returns nothing.
                        act.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("TangramTask异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends only the task id under the "taskPayBack" name and, on success, shows the
        /// operate-success message and calls taskPaidBack.
        /// </summary>
        private void TangramTaskPayBack_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The id field is the only part of this object that gets used.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    Action act = delegate
                    {
                        try
                        {
                            var success = false;
                            JObject jData = null;
                            var result = frm.SybeTecSmsHttpRequest("tangram", "taskPayBack",
                                new Dictionary<string, string>()
                            {
                                {"id",CheckData.Check_String(data["id"])}
                            }, "");

                            if (string.Compare("", result) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(result) as JObject;
                                // A reply that is not a JSON object gives a null jData here, and
                                // the catch below logs the error.
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            Action callback = delegate
                            {
                                if (success)
                                {
                                    frm.Chromium.ExecuteJavascript("showSuccessMsg('" + Properties.Resources.Tangram_OperateSuccess + "');");
                                    // taskPaidBack takes no arguments, so the page must know for
                                    // itself which task was paid back.
                                    frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("taskPaidBack();");
                                }
                                else
                                {
                                    var code = CheckData.Check_String(jData == null ? null : jData["code"]);
                                    string strMsg = Properties.Resources.Tangram_RequestFailed;
                                    if (string.Compare(code, "1") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode1;
                                    if (string.Compare(code, "2") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode2;
                                    if (string.Compare(code, "3") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode3;

                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + strMsg + "');");
                                }
                            };

                            //判断Winform控件是否释放
                            if (frm.IsHandleCreated && !frm.IsDisposed)
                            {
                                //调用Winform控件线程安全回调函数
                                frm.BeginInvoke(callback);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logged failures here leave the page without any message.
                            LogHelper.Log("TangramTaskPayBack异常：" + ex.ToString());
                        }
                    };

                    if (data != null)
                    {
                        act.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("TangramTaskPayBack异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Cancels a task: sends the page's object unchanged, URL-encoded under "data", and on
        /// success shows the save-success message and calls taskCancelled.
        /// </summary>
        private void TangramTaskCancel_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Unlike the start handler, sendTime is never touched, so the object goes out
                    // just as the page built it.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    Action act = delegate
                    {
                        try
                        {
                            var success = false;
                            JObject jData = null;
                            // Same encoding as the start request, so the server receives a single
                            // form field with the JSON text.
                            var result = frm.SybeTecSmsHttpRequest("tangram", "taskCancel",
                                new Dictionary<string, string>()
                            {
                                {"data",HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None))}
                            }, "");

                            if (string.Compare("", result) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(result) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }

                            Action callback = delegate
                            {
                                if (success)
                                {
                                    // This uses the same save-success resource as the start
                                    // handler, not the operate-success text used for pay-back.
                                    frm.Chromium.ExecuteJavascript("showSuccessMsg('" + Properties.Resources.Tangram_SaveSuccess + "');");
                                    // taskCancelled takes no arguments, just like taskPaidBack.
                                    frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("taskCancelled();");
                                }
                                else
                                {
                                    var code = CheckData.Check_String(jData == null ? null : jData["code"]);
                                    string strMsg = Properties.Resources.Tangram_RequestFailed;
                                    if (string.Compare(code, "1") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode1;
                                    if (string.Compare(code, "2") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode2;
                                    if (string.Compare(code, "3") == 0)
                                        strMsg = Properties.Resources.Tangram_ErrorCode3;

                                    frm.Chromium.ExecuteJavascript("showErrorMsg('" + strMsg + "');");
                                }
                            };

                            //判断Winform控件是否释放
                            if (frm.IsHandleCreated && !frm.IsDisposed)
                            {
                                //调用Winform控件线程安全回调函数
                                frm.BeginInvoke(callback);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logged with the same text as the start handler's catch.
                            LogHelper.Log("TangramTask异常：" + ex.ToString());
                        }
                    };

                    if (data != null)
                    {
                        // As in the other handlers, scheduling depends only on data being
                        // non-null, not on which fields it holds.
                        act.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("TangramTask异常：" + ex.ToString());
            }
        }
    }
}
