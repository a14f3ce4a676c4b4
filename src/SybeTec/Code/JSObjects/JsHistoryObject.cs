/*
 * Connects JavaScript in the history window's embedded Chromium page to the frmHistory form. The
 * constructor registers named JS functions, and each one is wired to a handler here. Search,
 * paging, record listing and dev-tools calls are forwarded straight to the form. Item updates and
 * Excel export run on a background delegate and send their UI work back through the form's
 * BeginInvoke. They report to the page by calling its setEnd, setCallResult or exportDataEnd
 * functions. Each handler except ShowDevTools catches and logs exceptions, so errors are not
 * rethrown into the browser callback.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using Net.HtmlUI;
using SybeTec.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Holds one reference to the owning form, and every handler works through it, either calling
    /// its methods or reading its search state and browser control.
    /// </summary>
    public class JsHistoryObject : JSObject
    {
        /// <summary>
        /// Set once in the constructor. It is the only state this class shares with the handlers,
        /// including the background delegates started by UpdateHistoryItem and Export.
        /// </summary>
        private frmHistory viewer;

        /// <summary>
        /// Each AddFunction name is what the page calls from JavaScript, so renaming a string here
        /// breaks the matching call in the page without any compile-time error. HistoryData_Search
        /// is wired to RecordList and HistoryData_CallOperator to UpdateHistoryItem, so the JS
        /// names do not match the handler names.
        /// </summary>
        internal JsHistoryObject(frmHistory frm)
        {
            viewer = frm;
            AddFunction("ShowDevTools").Execute += ShowDevTools;
            AddFunction("HistoryData_BeginSearch").Execute += BeginSearch;
            AddFunction("PageSizeChange").Execute += PageChange;
            AddFunction("HistoryData_Export").Execute += Export;
            AddFunction("HistoryData_Search").Execute += RecordList;
            AddFunction("HistoryData_CallOperator").Execute += UpdateHistoryItem;
        }

        /// <summary>
        /// Passes the first JS argument, read as a string, to the form's RecordList. A call with no
        /// arguments does nothing, and any exception is logged with a HistoryData_ViewrError
        /// prefix.
        /// </summary>
        void RecordList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    viewer.RecordList(e.Arguments[0].StringValue);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("HistoryData_ViewrError" + ex.ToString());
            }
        }

        /// <summary>
        /// The only handler with no try/catch, so an exception thrown by the form's ShowDevTools is
        /// not logged here.
        /// </summary>
        void ShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            viewer.ShowDevTools();
        }

        /// <summary>
        /// Must run on the form's thread, so UpdateHistoryItem only queues it through
        /// viewer.BeginInvoke. It passes the localized failure text to the page's setCallResult
        /// function.
        /// </summary>
        private void ShowUpdateFail()
        {
            viewer.Chromium.ExecuteJavascript(string.Concat("setCallResult('", PageLanguages.PageLang.HistoryData_Fail, "')"));
        }
        /// <summary>
        /// Shows the same failure text as ShowUpdateFail. It is used when the HTTP response equals
        /// the fixed error marker, not when the server reports an error.
        /// </summary>
        private void ShowRequestFail()
        {
            viewer.Chromium.ExecuteJavascript(string.Concat("setCallResult('", PageLanguages.PageLang.HistoryData_Fail, "')"));
        }

        /// <summary>
        /// Saves edits to a call record. It posts the fields to the server first and, only if the
        /// server accepts them, updates the local store. The first JS argument must be a JSON
        /// object. A null deserialization result ends the call silently, while invalid JSON throws
        /// and is logged by the outer catch.
        /// </summary>
        void UpdateHistoryItem(object sender, CfrV8HandlerExecuteEventArgs e)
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
                    // Everything below runs on a thread-pool thread through the delegate's
                    // BeginInvoke, so the browser callback returns at once. Page updates must
                    // therefore go through viewer.BeginInvoke.
                    new Action(() =>
                    {
                        try
                        {
                            // Copies thirteen fields from the JSON object through Check_String
                            // into the request arguments. Whatever Check_String returns for a
                            // missing key is sent as that field's value.
                            Dictionary<string, string> pargs = new Dictionary<string, string>();
                            pargs["userid"] = SybeTec.Code.Common.CheckData.Check_String(data["userid"]);
                            pargs["fansid"] = SybeTec.Code.Common.CheckData.Check_String(data["fansid"]);
                            pargs["begintime"] = SybeTec.Code.Common.CheckData.Check_String(data["begintime"]);
                            pargs["endtime"] = SybeTec.Code.Common.CheckData.Check_String(data["endtime"]);
                            pargs["dictid"] = SybeTec.Code.Common.CheckData.Check_String(data["dictid"]);
                            pargs["userprice"] = SybeTec.Code.Common.CheckData.Check_String(data["userprice"]);
                            pargs["fansprice"] = SybeTec.Code.Common.CheckData.Check_String(data["fansprice"]);
                            pargs["total"] = SybeTec.Code.Common.CheckData.Check_String(data["total"]);
                            pargs["updatetime"] = SybeTec.Code.Common.CheckData.Check_String(data["updatetime"]);
                            pargs["filename"] = SybeTec.Code.Common.CheckData.Check_String(data["filename"]);
                            pargs["callid"] = SybeTec.Code.Common.CheckData.Check_String(data["callid"]);
                            pargs["remark"] = SybeTec.Code.Common.CheckData.Check_String(data["remark"]);
                            pargs["memo"] = SybeTec.Code.Common.CheckData.Check_String(data["memo"]);
                            // DateTime.Now.Ticks adds a value that changes on every call to the
                            // query string, so each request URL is different.
                            string url = Config.ServerURL + "/HistoryData.aspx?p=" + Config.AccountID + "&format=json&time=" + DateTime.Now.Ticks;
                            string content = RequestCommon.HttpGetData(url, "CommonData_Erro_RequestFail", pargs);
                            JObject result = null;
                            // A response exactly equal to this fixed marker string counts as a
                            // failed request. Any other text is parsed as JSON, so a non-JSON
                            // reply throws and is only logged, with no message shown on the page.
                            if (string.Compare("连接服务器发生异常", content) != 0)
                            {
                                result = JsonConvert.DeserializeObject(content) as JObject;
                                // A response with a true error field takes the else branch and
                                // shows the update failure. Any other value leads to the local
                                // update.
                                if (!SybeTec.Code.Common.CheckData.Check_Bool(result["error"]))
                                {
                                    // If the form has no handle or is already disposed, the result
                                    // is dropped and the page gets no message.
                                    if (viewer.IsHandleCreated && !viewer.IsDisposed)
                                    {
                                        // The local update runs on the form's thread, in the same
                                        // queued action that then writes to the page.
                                        viewer.BeginInvoke(new Action(() =>
                                        {
                                            Dictionary<string, object> columns = new Dictionary<string, object>();
                                            columns["userid"] = SybeTec.Code.Common.CheckData.Check_String(data["userid"]);
                                            columns["fansid"] = SybeTec.Code.Common.CheckData.Check_String(data["fansid"]);
                                            columns["begintime"] = SybeTec.Code.Common.CheckData.Check_String(data["begintime"]);
                                            columns["endtime"] = SybeTec.Code.Common.CheckData.Check_String(data["endtime"]);
                                            columns["remark"] = SybeTec.Code.Common.CheckData.Check_String(data["remark"]);
                                            columns["memo"] = SybeTec.Code.Common.CheckData.Check_String(data["memo"]);
                                            // First update: sets the six editable fields on the
                                            // rows matched by callid.
                                            Dictionary<string, object> where = new Dictionary<string, object>();
                                            where["callid"] = SybeTec.Code.Common.CheckData.Check_String(data["callid"]);
                                            // If this first update returns false, the method
                                            // returns without the second update and without any
                                            // success or failure message on the page.
                                            bool updated = new HistoryData().UpdateHistoryItemColumns(where, columns);
                                            if (!updated)
                                                return;
                                            // Second update: adds the price, total, dictid and
                                            // updatetime fields to the same columns dictionary. It
                                            // keeps the six fields from the first update and
                                            // applies all of them to the rows matched by filename
                                            // instead of callid.
                                            columns["dictid"] = SybeTec.Code.Common.CheckData.Check_String(data["dictid"]);
                                            columns["userprice"] = SybeTec.Code.Common.CheckData.Check_String(data["userprice"]);
                                            columns["fansprice"] = SybeTec.Code.Common.CheckData.Check_String(data["fansprice"]);
                                            columns["total"] = SybeTec.Code.Common.CheckData.Check_String(data["total"]);
                                            columns["updatetime"] = SybeTec.Code.Common.CheckData.Check_String(data["updatetime"]);
                                            where.Remove("callid");
                                            where["filename"] = SybeTec.Code.Common.CheckData.Check_String(data["filename"]);
                                            // The result of this second update is ignored, so the
                                            // success message appears whenever the first update
                                            // succeeded.
                                            new HistoryData().UpdateHistoryItemColumns(where, columns);
                                            viewer.Chromium.ExecuteJavascript(string.Concat("setEnd('", PageLanguages.PageLang.HistoryData_UpdateSuccess, "')"));
                                            // Shows the page's viewer button toolbar again after a
                                            // successful save.
                                            viewer.Chromium.ExecuteJavascript("$(\".viewer-button-toolbar\").show()");
                                        }));
                                    }
                                }
                                else
                                {
                                    if (viewer.IsHandleCreated && !viewer.IsDisposed)
                                        viewer.BeginInvoke(new Action(ShowUpdateFail));
                                }
                            }
                            else
                            {
                                if (viewer.IsHandleCreated && !viewer.IsDisposed)
                                    viewer.BeginInvoke(new Action(ShowRequestFail));
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("HistoryData_CallAndMailError" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("HistoryData_CallAndMailError" + ex.ToString());
            }
        }

        /// <summary>
        /// Deserializes the first argument as search criteria and hands them to the form. A null or
        /// empty object such as {} is ignored, so the form never receives an empty search from this
        /// path.
        /// </summary>
        void BeginSearch(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject pargs = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (pargs == null || pargs.Count == 0)
                        return;
                    viewer.BeginSearch(pargs);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("HistoryData_BeginSearchError" + ex.ToString());
            }
        }
        /// <summary>
        /// Reads the first argument as an integer and passes it to the form's PageChange. A call
        /// with no arguments does nothing.
        /// </summary>
        void PageChange(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    viewer.PageChange(e.Arguments[0].IntValue);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("HistoryData_ChangePageError" + ex.ToString());
            }
        }
        /// <summary>
        /// Exports the current search results to an .xls file that the user picks. The save dialog
        /// and the setBegin progress message run on the calling thread before any background work
        /// starts.
        /// </summary>
        void Export(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                SaveFileDialog filedialog = new SaveFileDialog();
                filedialog.Filter = PageLanguages.CommonLang.XlsFilter;
                filedialog.FileName = PageLanguages.PageLang.HistoryData_XLSFile + ".xls";
                // The dialog is shown through the browser control's ShowSaveFileDialog. Any result
                // other than OK cancels the export quietly.
                if (viewer.Chromium.ShowSaveFileDialog(filedialog) != DialogResult.OK)
                    return;
                viewer.Chromium.ExecuteJavascript(string.Concat("setBegin('", PageLanguages.PageLang.HistoryData_Exporting, "')"));
                string filename = filedialog.FileName;
                // Copies the form's current range, filter and sort into locals before the
                // background work starts. The export then uses the search as it was when the user
                // confirmed, even if the form's fields change later.
                DateTime begin = viewer.beginTime;
                DateTime end = viewer.endTime;
                string sql = viewer.sql;
                string order = viewer.order;
                new Action(() =>
                {
                    try
                    {
                        bool success = false;
                        DataTable data = null;
                        // Runs on a thread-pool thread and loads the rows for the copied range,
                        // filter and order.
                        data = new HistoryData().GetHistoryData(begin, end, sql, order, 60000, 0);
                        // Maps column names to localized header text and is passed with the table
                        // to PageSaveToXls. Six of these columns are not in the query result and
                        // are added below.
                        Dictionary<string, string> title = new Dictionary<string, string>();
                        title.Add("userid", PageLanguages.PageLang.HistoryData_ExportUser);
                        title.Add("usertel", PageLanguages.PageLang.HistoryData_ExportUserTel);
                        title.Add("fansexten", PageLanguages.PageLang.HistoryData_ExportFansExten);
                        title.Add("calltypename", PageLanguages.PageLang.HistoryData_ExportCallType);
                        title.Add("ActualTime", PageLanguages.PageLang.HistoryData_ExportCallTime);
                        title.Add("caller", PageLanguages.PageLang.HistoryData_ExportCaller);
                        title.Add("callee", PageLanguages.PageLang.HistoryData_ExportCallee);
                        title.Add("callresultname", PageLanguages.PageLang.HistoryData_ExportDict);
                        title.Add("operatorname", PageLanguages.PageLang.HistoryData_ExportOperator);
                        title.Add("HandleTime", PageLanguages.PageLang.HistoryData_ExportDuration);
                        title.Add("filesize", PageLanguages.PageLang.HistoryData_ExportFileSize);
                        title.Add("statusname", PageLanguages.PageLang.HistoryData_ExportStatus);
                        // A null or empty result skips all row processing but is still handed to
                        // PageSaveToXls.
                        if (data != null && data.Rows.Count > 0)
                        {
                            data.Columns.Add("calltypename");
                            data.Columns.Add("caller");
                            data.Columns.Add("callee");
                            data.Columns.Add("statusname");
                            data.Columns.Add("operatorname");
                            data.Columns.Add("callresultname");
                            List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                            List<DictionaryItem> items = SettingCacheManager.GetCacheList<DictionaryItem>("", "seq");
                            int calltype = 0;
                            int status = 0;
                            for (int n = 0; n < data.Rows.Count; n++)
                            {
                                DataRow row = data.Rows[n];
                                // The trimmed usertel value is passed through PartTelphone, and
                                // the result replaces usertel in the row before it is used as
                                // caller or callee.
                                string tel = SybeTec.Code.Common.StringHelper.PartTelphone(SybeTec.Code.Common.CheckData.Check_String(row["usertel"]).Trim());
                                calltype = SybeTec.Code.Common.CheckData.Check_Int(row["calltype"]);
                                status = SybeTec.Code.Common.CheckData.Check_Int(row["status"]);
                                row["usertel"] = tel;
                                // calltype 0 is labelled as an outgoing call and any other value
                                // as incoming. For example, with calltype 0 the caller is the
                                // user's number and the callee is fanstel, and with calltype 1 the
                                // two are swapped.
                                row["calltypename"] = calltype == 0 ? PageLanguages.PageLang.HistoryData_CallOut : PageLanguages.PageLang.HistoryData_CallIn;
                                if (calltype == 0)
                                {
                                    row["caller"] = tel;
                                    row["callee"] = SybeTec.Code.Common.CheckData.Check_String(row["fanstel"]);
                                }
                                else
                                {
                                    row["caller"] = SybeTec.Code.Common.CheckData.Check_String(row["fanstel"]);
                                    row["callee"] = tel;
                                }
                                string statusname;
                                // Status codes 0 to 4 each get their own localized label. Any
                                // other value, such as 7, gets the StatusOther label.
                                switch (status)
                                {
                                    case 0:
                                        statusname = PageLanguages.PageLang.HistoryData_Status0;
                                        break;
                                    case 1:
                                        statusname = PageLanguages.PageLang.HistoryData_Status1;
                                        break;
                                    case 2:
                                        statusname = PageLanguages.PageLang.HistoryData_Status2;
                                        break;
                                    case 3:
                                        statusname = PageLanguages.PageLang.HistoryData_Status3;
                                        break;
                                    case 4:
                                        statusname = PageLanguages.PageLang.HistoryData_Status4;
                                        break;
                                    default:
                                        statusname = PageLanguages.PageLang.HistoryData_StatusOther;
                                        break;
                                }
                                row["statusname"] = statusname;
                                // Linear search over the cached operators, where the first
                                // operatorid equal to InOperatorID wins. With no match,
                                // operatorname stays unset in the new column. The cost is the
                                // number of rows times the number of operators.
                                for (int r = 0; r < operators.Count; r++)
                                {
                                    if (SybeTec.Code.Common.CheckData.Check_Long(row["InOperatorID"]) == operators[r].operatorid)
                                    {
                                        row["operatorname"] = operators[r].operatorname;
                                        break;
                                    }
                                }
                                // Only dictionary items with kind 4 can name the call result. An
                                // item whose dictid matches but whose kind is different is
                                // skipped, and with no match callresultname stays unset.
                                for (int i = 0; i < items.Count; i++)
                                {
                                    if (SybeTec.Code.Common.CheckData.Check_Long(row["dictid"]) == items[i].dictid && items[i].kind == 4)
                                    {
                                        row["callresultname"] = items[i].name;
                                        break;
                                    }
                                }
                            }
                        }
                        // The save result is kept in success, which the queued UI action below
                        // reads.
                        success = SybeTec.Code.Common.NPOIHelper.PageSaveToXls(filename, data, title);
                        if (this.viewer.IsHandleCreated && !this.viewer.IsDisposed)
                        {
                            this.viewer.BeginInvoke(new Action(() =>
                            {
                                // A successful save with no rows shows the NoData message instead
                                // of the success text, but exportDataEnd is called in both cases.
                                if (success)
                                {
                                    if (data == null || data.Rows.Count == 0)
                                    {
                                        this.viewer.Chromium.ExecuteJavascript("exportDataEnd()");
                                        this.viewer.Chromium.ExecuteJavascript(string.Concat("setEnd('", PageLanguages.PageLang.Message_NoData, "')"));
                                    }
                                    else
                                    {
                                        this.viewer.Chromium.ExecuteJavascript("exportDataEnd()");
                                        this.viewer.Chromium.ExecuteJavascript(string.Concat("setEnd('", PageLanguages.PageLang.HistoryData_Success, "')"));
                                    }
                                    return;
                                }
                                // Reached only when PageSaveToXls returned false. An exception
                                // anywhere in the delegate skips this step and is only logged, so
                                // the page stays in its exporting state.
                                this.viewer.Chromium.ExecuteJavascript(string.Concat("setCallResult('", PageLanguages.PageLang.HistoryData_Fail, "')"));
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("HistoryData_ExportError" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("HistoryData_ExportError" + ex.ToString());
            }
        }
    }
}
