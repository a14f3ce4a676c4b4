/*
 * Exposes named JavaScript functions to the embedded browser page of an outbound-call form, each
 * registered in the constructor as a V8 handler. Most handlers parse a JSON argument, run the HTTP
 * request in a background delegate, then marshal back to the form's UI thread with BeginInvoke to
 * run page scripts with the outcome. GetOutTask keeps its last successful result in the shared
 * outtask field, which ExportExcels later reads to write an .xls file, so an export only works
 * after a successful fetch. QueryCallBack caches a fetched record, and selectDataResource opens a
 * modal dialog instead of calling the server.
 */
using System;
using Chromium.WebBrowser;
using SybeTec.Forms;
using SybeTec.Code.Common;
using Net.HtmlUI;
using Chromium.Remote.Event;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data;
using Chromium;
using SybeTec.Code.Models;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 与客户端持久对象的回调代理
    /// </summary>
    public class JsOutCallObject : JSObject
    {
        /// <summary>
        /// Last successful GetOutTask result, shaped as { rows: ... }. It is written on the UI
        /// thread inside GetOutTask's BeginInvoke callback and read by ExportExcels, which treats
        /// null as having nothing to export.
        /// </summary>
        JObject outtask = null;
        /// <summary>
        /// Owning form that supplies the HTTP request helper, the browser control and the UI thread
        /// that results are marshalled back to.
        /// </summary>
        frmOutbound frmOutbound;
        /// <summary>
        /// Every page-callable function is attached here, so all of them exist once the object is
        /// constructed. The lambdas capture the frmOutbound and outtask fields themselves, so later
        /// changes to outtask are seen by ExportExcels.
        /// </summary>
        internal JsOutCallObject(frmOutbound frm)
        {
            frmOutbound = frm;

            #region  保存工单
            // SaveOutTask expects one JSON string argument with outcallid, state and callback. On
            // success it shows a message and calls the page function named by callback with no
            // arguments.
            this.AddFunction("SaveOutTask").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    // A call with no arguments does nothing at all, not even an error message to
                    // the page.
                    if (arg.Arguments != null && arg.Arguments.Length > 0)
                    {
                        // The first argument is read as text and parsed as a JSON object.
                        // Malformed JSON throws here and is only logged by the outer catch.
                        JObject data = JsonConvert.DeserializeObject<JObject>(arg.Arguments[0].ToString());
                        if (data != null)
                        {
                            // The request runs on a thread-pool thread through the delegate's
                            // BeginInvoke, so the V8 handler returns at once. The outer try does
                            // not cover this deferred work, hence its own try/catch.
                            new Action(() =>
                            {
                                try
                                {
                                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                                    postdata["outcallid"] = CheckData.Check_String(data["outcallid"]);
                                    postdata["state"] = CheckData.Check_String(data["state"]);
                                    // This is a blocking call to the form's request helper. Its
                                    // reply is either the server's JSON text or the fixed
                                    // connection-failure string compared below.
                                    string resMsg = frmOutbound.SybeTecHttpRequest("POST", "SaveOutTask", postdata, "");
                                    bool flag = false;
                                    // The exact connection-failure reply is not JSON, so it is
                                    // ruled out before parsing. Any other reply is parsed and
                                    // counts as a success only when its error field reads false.
                                    if (String.Compare("连接服务器发生异常", resMsg) != 0)
                                    {
                                        JObject resMsgObj = JsonConvert.DeserializeObject(resMsg) as JObject;
                                        if (!CheckData.Check_Bool(resMsgObj["error"]))
                                        {
                                            flag = true;
                                        }
                                    }
                                    // BeginInvoke on a form whose handle is not created, or that
                                    // is disposed, would throw. In that case the UI update is
                                    // skipped and the result is dropped silently.
                                    if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                    {
                                        frmOutbound.BeginInvoke(new Action(() =>
                                        {
                                            if (flag)
                                            {
                                                // The message goes through the browser control,
                                                // while the callback runs inside the frame named
                                                // "main", so the callback must be defined in that
                                                // frame.
                                                frmOutbound.Chromium.ExecuteJavascript("showMessage('" + "操作成功！" + "')");
                                                // The callback name comes from the request JSON and
                                                // is called with no arguments; for example, "reload"
                                                // runs reload().
                                                frmOutbound.Chromium.Browser.GetFrame("main").ExecuteJavaScript(CheckData.Check_String(data["callback"]) + "()");
                                            }
                                            else
                                            {
                                                frmOutbound.Chromium.ExecuteJavascript("alert('" + "操作失败！" + "')");
                                            }
                                        }));
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Exceptions from the background work end up here and are only
                                    // logged, so the page gets no failure alert from this path.
                                    LogHelper.Log("保存工单" + e.ToString());
                                }
                            }).BeginInvoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("保存工单" + e.ToString());
                }
            });
            #endregion
            #region  获取工单
            // GetOutTask posts outcallid, name and state. On success it passes { rows: data } to
            // the named callback and also keeps the same shape in outtask for exporting.
            this.AddFunction("GetOutTask").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    if (arg.Arguments != null && arg.Arguments.Length > 0)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(arg.Arguments[0].ToString());
                        if (data != null)
                        {
                            new Action(() =>
                            {
                                try
                                {
                                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                                    postdata["outcallid"] = CheckData.Check_String(data["outcallid"]);
                                    postdata["name"] = CheckData.Check_String(data["name"]);
                                    postdata["state"] = CheckData.Check_String(data["state"]);
                                    string resMsg = frmOutbound.SybeTecHttpRequest("POST", "GetOutTask", postdata, "");
                                    bool success = false;
                                    JObject jData = null;
                                    if (String.Compare("连接服务器发生异常", resMsg) != 0)
                                    {
                                        jData = JsonConvert.DeserializeObject(resMsg) as JObject;
                                        // jData is null when the reply is valid JSON but not an
                                        // object, such as an array. The null check turns that case
                                        // into a failure instead of an exception.
                                        if (jData != null && !CheckData.Check_Bool(jData["error"]))
                                        {
                                            success = true;
                                        }
                                    }
                                    if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                    {
                                        frmOutbound.BeginInvoke(new Action(() =>
                                        {
                                            if (success)
                                            {
                                                JObject jsObj = new JObject();
                                                // A missing or null data field yields rows: null
                                                // rather than an exception, so the callback must
                                                // accept a null rows value.
                                                jsObj.Add("rows", jData["data"] == null ? null : JToken.FromObject(jData["data"]));
                                                // This is replaced on every successful fetch, so an
                                                // export uses the most recent GetOutTask result and
                                                // never the list results from LoadOutTaskListByPage.
                                                outtask = new JObject();
                                                outtask.Add("rows", jData["data"] == null ? null : JToken.FromObject(jData["data"]));
                                                // The payload is spliced into the script as a JSON
                                                // literal, with dates formatted by
                                                // Consts.DateTimeConverter. For example, callback
                                                // "render" gives render({"rows":[...]}).
                                                frmOutbound.Chromium.Browser.GetFrame("main").ExecuteJavaScript(CheckData.Check_String(data["callback"]) + "("
                                                    + JsonConvert.SerializeObject(jsObj, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                                            }
                                            else
                                            {
                                                frmOutbound.Chromium.ExecuteJavascript("alert('" + "查询失败！" + "')");
                                            }
                                        }));
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Log("获取工单" + e.ToString());
                                }
                            }).BeginInvoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取工单" + e.ToString());
                }
            });
            #endregion
            #region   提交工单表单
            // SubmitOutTask posts only outcallid. On success it calls the page's fixed
            // submitOutTaskState function instead of a caller-supplied callback.
            this.AddFunction("SubmitOutTask").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    if (arg.Arguments != null && arg.Arguments.Length > 0)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(arg.Arguments[0].ToString());
                        if (data != null)
                        {
                            new Action(() =>
                            {
                                try
                                {
                                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                                    postdata["outcallid"] = CheckData.Check_String(data["outcallid"]);
                                    string resMsg = frmOutbound.SybeTecHttpRequest("POST", "SubmitOutTask", postdata, "");
                                    bool success = false;
                                    if (String.Compare("连接服务器发生异常", resMsg) != 0)
                                    {
                                        JObject resMsgObj = JsonConvert.DeserializeObject(resMsg) as JObject;
                                        if (!CheckData.Check_Bool(resMsgObj["error"]))
                                        {
                                            success = true;
                                        }
                                    }
                                    if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                    {
                                        frmOutbound.BeginInvoke(new Action(() =>
                                        {
                                            if (success)
                                            {
                                                frmOutbound.Chromium.ExecuteJavascript("showMessage('" + "提交成功！" + "')");
                                                frmOutbound.Chromium.Browser.GetFrame("main").ExecuteJavaScript("submitOutTaskState()");
                                            }
                                            else
                                            {
                                                frmOutbound.Chromium.ExecuteJavascript("alert('" + "操作失败！" + "')");
                                            }
                                        }));
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Log("外呼工单子流程审批" + e.ToString());
                                }
                            }).BeginInvoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("外呼工单子流程审批" + e.ToString());
                }
            });
            #endregion
            #region  分页获取工单列表
            // LoadOutTaskListByPage posts paging and filter fields and returns rows plus page
            // counts to the named callback. Its results are not stored in outtask.
            this.AddFunction("LoadOutTaskListByPage").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    if (arg.Arguments != null && arg.Arguments.Length > 0)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(arg.Arguments[0].ToString());
                        if (data != null)
                        {
                            new Action(() =>
                            {
                                try
                                {
                                    // The paging values are converted to ints first and then sent
                                    // as strings, so the server request and the callback payload
                                    // carry the same numbers.
                                    int currPage = CheckData.Check_Int(data["currPage"]);
                                    int pageSize = CheckData.Check_Int(data["pageSize"]);
                                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                                    postdata["currPage"] = CheckData.Check_String(currPage);
                                    postdata["pageSize"] = CheckData.Check_String(pageSize);
                                    postdata["namePattern"] = CheckData.Check_String(data["namePattern"]);
                                    postdata["state"] = CheckData.Check_String(data["state"]);
                                    postdata["auxClassId"] = CheckData.Check_String(data["auxClassId"]);
                                    postdata["isCheckMy"] = CheckData.Check_String(data["isCheckMy"]);
                                    postdata["isWait"] = CheckData.Check_String(data["isWait"]);
                                    // The endpoint name differs from the function name: the page
                                    // calls LoadOutTaskListByPage, but the request goes to
                                    // LoadOutTaskList.
                                    var resMsg = frmOutbound.SybeTecHttpRequest("POST", "LoadOutTaskList", postdata, "");
                                    bool success = false;
                                    JObject jData = null;
                                    if (String.Compare("连接服务器发生异常", resMsg) != 0)
                                    {
                                        jData = JsonConvert.DeserializeObject(resMsg) as JObject;
                                        if (jData != null && !CheckData.Check_Bool(jData["error"]))
                                        {
                                            success = true;
                                        }
                                    }
                                    if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                    {
                                        frmOutbound.BeginInvoke(new Action(() =>
                                        {
                                            if (success)
                                            {
                                                JObject jsObj = new JObject();
                                                jsObj.Add("rows", jData["data"] == null ? null : JToken.FromObject(jData["data"]));
                                                jsObj.Add("currPage", currPage);
                                                jsObj.Add("pageSize", pageSize);
                                                // Total pages is the ceiling of totalCount divided
                                                // by pageSize as a double. For example, totalCount
                                                // 23 and pageSize 10 give 2.3, which rounds up to 3
                                                // pages.
                                                jsObj.Add("fullPage", (int)Math.Ceiling(CheckData.Check_Double(jData["totalCount"]) / pageSize));
                                                // fullCount echoes the server's total row count,
                                                // while currPage and pageSize echo the request
                                                // values rather than anything the server returned.
                                                jsObj.Add("fullCount", CheckData.Check_Int(jData["totalCount"]));
                                                frmOutbound.Chromium.Browser.GetFrame("main").ExecuteJavaScript(CheckData.Check_String(data["callback"]) + "("
                                                    + JsonConvert.SerializeObject(jsObj, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                                            }
                                            else
                                            {
                                                frmOutbound.Chromium.ExecuteJavascript("alert('" + "查询失败！" + "')");
                                            }
                                        }));
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Log("外呼工单id获取：" + e.ToString());
                                }
                            }).BeginInvoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("外呼工单id获取：" + e.ToString());
                }
            });
            #endregion
            #region  执行导出
            // ExportExcels takes no argument and works on the cached outtask from the last
            // successful GetOutTask.
            this.AddFunction("ExportExcels").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    if (outtask != null)
                    {
                        // The save dialog is shown modally from inside the handler, so the handler
                        // blocks until the user picks a file or cancels. Cancelling does nothing
                        // further.
                        SaveFileDialog dialog = new SaveFileDialog();
                        dialog.Filter = "Excel文件(*.xls)|*.xls";
                        dialog.FileName = "外呼工单.xls";
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // Progress text is shown before the background write starts.
                            // hideExportInfo removes it after the write finishes, whether or not
                            // it succeeded.
                            frmOutbound.Chromium.ExecuteJavascript("showExportInfo('" + "正在导出，请稍候..." + "')");
                            string filename = dialog.FileName;
                            new Action(() =>
                            {
                                bool success = false;
                                try
                                {
                                    // rows is turned back into JSON text and parsed into a
                                    // DataTable whose columns follow the keys of the row objects.
                                    DataTable dt = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(outtask["rows"]));
                                    // Maps row keys to the display headings passed to
                                    // NPOIHelper.PageSaveToXls along with the table.
                                    Dictionary<string, string> header = new Dictionary<string, string>();
                                    header.Add("name", "名称");
                                    header.Add("type", "类型");
                                    header.Add("createDate", "创建时间");
                                    header.Add("state", "状态");
                                    // A null or empty table is reported as a failed export,
                                    // because success stays false.
                                    if (dt != null && dt.Rows.Count > 0)
                                    {
                                        success = NPOIHelper.PageSaveToXls(filename, dt, header);
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Log("ExportExcels" + e.ToString());
                                }
                                // Write exceptions are caught before this point, so the progress
                                // text is still hidden and the failure alert still shown after a
                                // failed write.
                                if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                {
                                    frmOutbound.BeginInvoke(new Action(() =>
                                    {
                                        frmOutbound.Chromium.ExecuteJavascript("hideExportInfo();");
                                        if (success)
                                        {
                                            frmOutbound.Chromium.ExecuteJavascript("showMessage('" + "导出成功！" + "')");
                                        }
                                        else
                                        {
                                            frmOutbound.Chromium.ExecuteJavascript("alert('" + "导出失败！" + "')");
                                        }
                                    }));
                                }
                            }).BeginInvoke(null, null);
                        }
                    }
                    else
                    {
                        // When nothing is cached, the user gets an alert. It is routed through a
                        // background delegate and then back to the UI thread.
                        new Action(() =>
                        {
                            frmOutbound.BeginInvoke(new Action(() =>
                            {
                                if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                {
                                    frmOutbound.Chromium.ExecuteJavascript("alert('" + "服务端数据为空！" + "')");
                                }
                            }));
                        }).BeginInvoke(null, null);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("ExportExcels" + e.ToString());
                }
            });
            #endregion
            #region 缓存通话记录
            // QueryCallBack posts type, start, end and branch to GetOutRecordById and, when data
            // comes back, stores it in the session cache. Nothing is reported to the page in
            // either case.
            this.AddFunction("QueryCallBack").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    if (arg.Arguments != null && arg.Arguments.Length > 0)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(arg.Arguments[0].ToString());
                        if (data != null)
                        {
                            new Action(() =>
                            {
                                string type = CheckData.Check_String(data["type"]);
                                string start = CheckData.Check_String(data["start"]);
                                string end = CheckData.Check_String(data["end"]);
                                string branch = CheckData.Check_String(data["branch"]);
                                Dictionary<string, string> postdata = new Dictionary<string, string>();
                                postdata["type"] = type;
                                postdata["start"] = start;
                                postdata["end"] = end;
                                postdata["branch"] = branch;
                                var resMsg = frmOutbound.SybeTecHttpRequest("POST", "GetOutRecordById", postdata, "");
                                bool success = false;
                                JObject jData = null;
                                if (String.Compare("连接服务器发生异常", resMsg) != 0)
                                {
                                    jData = JsonConvert.DeserializeObject(resMsg) as JObject;
                                    // Unlike the other handlers, success here also requires a
                                    // non-null data field, because that field is deserialized
                                    // directly below.
                                    if (jData != null && !CheckData.Check_Bool(jData["error"]) && jData["data"] != null)
                                    {
                                        success = true;
                                    }
                                }
                                if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                {
                                    frmOutbound.BeginInvoke(new Action(() =>
                                    {
                                        if (success)
                                        {
                                            // The record is deserialized and added to
                                            // SessionCacheManager inside the UI-thread callback,
                                            // so cache writes from this handler happen on that
                                            // thread.
                                            DummySessionItem item = JsonConvert.DeserializeObject<DummySessionItem>(jData["data"].ToString());
                                            SessionCacheManager.AddCacheModel<DummySessionItem>(item);
                                        }
                                    }));
                                }
                            }).BeginInvoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("QueryCallBack：" + e.ToString());
                }
            });
            #endregion
            #region  数据源弹窗
            // selectDataResource opens a frmOutTask dialog for the given outcallid instead of
            // calling the server itself. Only an OK result updates the page.
            this.AddFunction("selectDataResource").Execute += new CfrV8HandlerExecuteEventHandler((obj, arg) =>
            {
                try
                {
                    if (arg.Arguments != null && arg.Arguments.Length > 0)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(arg.Arguments[0].ToString());
                        if (data != null)
                        {
                            SybeTec.Forms.frmOutTask task = new SybeTec.Forms.frmOutTask();
                            // Unlike the other handlers, the id is read as a long and handed to
                            // the dialog rather than posted as a string.
                            task.outcallid = CheckData.Check_Long(data["outcallid"]);
                            // ShowDialog blocks the handler until the dialog closes. Any result
                            // other than OK leaves the page untouched.
                            if (task.ShowDialog() == DialogResult.OK)
                            {
                                if (frmOutbound.IsHandleCreated && !frmOutbound.IsDisposed)
                                {
                                    frmOutbound.BeginInvoke(new Action(() =>
                                    {
                                        frmOutbound.Chromium.ExecuteJavascript("showMessage('" + "操作成功！" + "')");
                                        // This is the same follow-up as a successful
                                        // SubmitOutTask: a message plus a call to the page's
                                        // submitOutTaskState function.
                                        frmOutbound.Chromium.Browser.GetFrame("main").ExecuteJavaScript("submitOutTaskState()");
                                    }));
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("selectDataResource" + e.ToString());
                }
            });
            #endregion
        }
    }
}
