/*
 * Exposes five functions to JavaScript running in the Chromium browser hosted by an frmSms form:
 * send, list, delete, single-message lookup and Excel export of SMS records. Each handler parses
 * its first argument as a JSON object and starts the HTTP call through form.SybeTecSmsHttpRequest
 * on a background delegate via BeginInvoke. ParseResult turns the reply into a success flag. The
 * outcome is then marshalled back to the form's UI thread with form.BeginInvoke, which either
 * calls a script in the "sheet" frame or shows a Messenger toast, with ShowErrorMessage mapping
 * server error codes to localized text. Export also asks for a target file first and builds the
 * spreadsheet in SaveExcel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SybeTec.Code.JSObjects
{
    public class JsSMSSingleMsgObject : JSObject
    {
        /// <summary>
        /// Owning form, used for the HTTP helper, for UI-thread marshalling through BeginInvoke and
        /// for running scripts in its Chromium control.
        /// </summary>
        private frmSms form;

        /// <summary>
        /// Registers each handler under the name the page calls, so renaming a string here breaks
        /// the matching JavaScript call.
        /// </summary>
        internal JsSMSSingleMsgObject(frmSms frm)
        {
            form = frm;

            this.AddFunction("Send_SMSMsg").Execute += new CfrV8HandlerExecuteEventHandler(SendSmsMsg);
            this.AddFunction("GetSMSData").Execute += new CfrV8HandlerExecuteEventHandler(GetSmsData);
            this.AddFunction("DelSMSMsg").Execute += new CfrV8HandlerExecuteEventHandler(DelSmsMsg);
            this.AddFunction("GetSingleSMSList").Execute += new CfrV8HandlerExecuteEventHandler(GetSingleSmsList);
            this.AddFunction("ExportExcel").Execute += new CfrV8HandlerExecuteEventHandler(ExportExcel);
        }
        /// <summary>
        /// Texts for send_state values 0, 1 and 2 in that order; SaveExcel looks a state up by
        /// index, and any other value is shown as its raw text.
        /// </summary>
        string[] sendStates = new string[] { LangResource.SMS_Sending_failure, LangResource.SMS_Sending_Send_ItWillBeReceivedwithinAfewseconds, LangResource.SMS_Sending_OfflineWillbeSentAfterConnection };

        /// <summary>
        /// Succeeds only when ret is non-empty and its "error" field reads false through
        /// Check_Bool. jData is filled whenever ret is non-empty, so on failure callers can still
        /// read the server's "code". An empty reply returns false with jData null. Parse errors
        /// throw out of here and reach the caller's inner catch, which logs them and shows nothing.
        /// </summary>
        private static bool ParseResult(string ret, out JObject jData)
        {
            jData = null;
            if (string.Compare("", ret) != 0)
            {
                jData = JsonConvert.DeserializeObject(ret) as JObject;
                if (!CheckData.Check_Bool(jData["error"]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Codes "-1", "-2" and "-3" select not-logged-in, no-permission and parameter-error texts.
        /// Any other code, a missing code or a null jData falls back to the generic
        /// operation-failed text.
        /// </summary>
        private void ShowErrorMessage(JObject jData)
        {
            string code = CheckData.Check_String(jData == null ? null : jData["code"]);
            string msg = LangResource.Common_OperationFailed;
            if (string.Compare(code, "-1") == 0)
            {
                msg = LangResource.Common_NotLogin;
            }
            if (string.Compare(code, "-2") == 0)
            {
                msg = LangResource.Common_NoPermission;
            }
            if (string.Compare(code, "-3") == 0)
            {
                msg = LangResource.Common_ParamError;
            }
            // The message is placed between single quotes inside the script text, so the resource
            // strings have to stay free of unescaped quotes.
            form.Chromium.ExecuteJavascript("Messenger.prototype.Show('" + msg + "','true',500);");
        }

        private void ShowSuccessMessage(string msg)
        {
            form.Chromium.ExecuteJavascript("Messenger.prototype.ShowSuccess('" + msg + "','true',500);");
        }

        /// <summary>
        /// The save dialog runs first, on the calling thread, so that a cancelled dialog returns
        /// before any request is sent. The chosen dialog is captured and later handed to SaveExcel
        /// for its file name.
        /// </summary>
        private void ExportExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Calls without arguments are ignored. A first argument that is not a JSON object
                // makes the deserialize call throw, and the outer catch logs it.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Excel（*.xls）|*.xls";
                    sfd.FileName = LangResource.SMS_ExportFileName + ".xls";
                    if (sfd.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            // The filters are read the same way as in GetSmsData. currPage and
                            // pageSize go through Check_Int and back to string, so non-numeric
                            // input is sent in Check_Int's normalized form.
                            int currPage = CheckData.Check_Int(data["currPage"]);
                            int pageSize = CheckData.Check_Int(data["pageSize"]);
                            string sim_id = CheckData.Check_String(data["sim_id"]);
                            string state = CheckData.Check_String(data["state"]);
                            string rec_num = CheckData.Check_String(data["rec_num"]);
                            string clid = CheckData.Check_String(data["clid"]);
                            Dictionary<string, string> expData = new Dictionary<string, string>();
                            expData["currPage"] = CheckData.Check_String(currPage);
                            expData["pageSize"] = CheckData.Check_String(pageSize);
                            expData["sim_id"] = sim_id;
                            expData["state"] = state;
                            expData["rec_num"] = rec_num;
                            expData["clid"] = clid;
                            // Uses the same endpoint and paging fields as GetSmsData, so the
                            // export holds only the page described by currPage and pageSize, not
                            // every record.
                            string expstr = this.form.SybeTecSmsHttpRequest("smsnew", "GetSMSData", expData, "");
                            JObject retdata;
                            bool success = ParseResult(expstr, out retdata);
                            // Stops if the form has no window handle or is disposed, because
                            // BeginInvoke on such a form cannot reach the UI thread.
                            if (!form.IsHandleCreated || form.IsDisposed)
                            {
                                return;
                            }
                            // SaveExcel runs on the UI thread because it drives the browser's
                            // toasts as well as writing the file.
                            this.form.BeginInvoke(new Action(() => SaveExcel(success, retdata, sfd)));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("ExportExcel异常." + ex);
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ee)
            {
                LogHelper.Log("ExportExcel异常." + ee);
            }
        }

        /// <summary>
        /// Builds the sheet from the reply's "data" rows and joins in message text from "msgdata".
        /// A failed request only shows the mapped error. An empty result hides the loading toast
        /// and reports no data as a success message.
        /// </summary>
        private void SaveExcel(bool success, JObject retdata, SaveFileDialog sfd)
        {
            if (!success)
            {
                ShowErrorMessage(retdata);
                return;
            }
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(retdata["data"]));
            DataTable msgTable = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(retdata["msgdata"]));
            form.Chromium.ExecuteJavascript("Messenger.prototype.Loading('" + ExportLangResource.Exporting + "','true',500);");
            string filename = sfd.FileName;
            // The loading toast shown above must be hidden on this early return as well as after
            // saving, or it would stay on screen.
            if (dt == null || dt.Rows.Count == 0)
            {
                form.Chromium.ExecuteJavascript("Messenger.prototype.Hide();");
                ShowSuccessMessage(ExportLangResource.NoData);
                return;
            }
            // Adds the display columns, which start empty. Server rows must already carry rec_num,
            // content, contact_name, contact_company, create_time, send_state, operatorid and
            // msg_id, or the row loop throws.
            dt.Columns.Add("state_text");
            dt.Columns.Add("operatorname");
            dt.Columns.Add("send_time");
            dt.Columns.Add("msg_text");
            dt.Columns.Add("contact");
            // Maps column names to header captions for NPOIHelper. "content" and "rec_num" come
            // from the server table, while the rest are the columns added above.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("rec_num", "Phone");
            headers.Add("operatorname", "Operator");
            headers.Add("send_time", "Send Time");
            headers.Add("state_text", "State");
            headers.Add("contact", "Contact");
            headers.Add("msg_text", "Message");
            headers.Add("content", "Content");
            for (int m = 0; m < dt.Rows.Count; m++)
            {
                DataRow row = dt.Rows[m];
                // The phone number is passed through StringHelper.PartTelphone before export
                // instead of being written as received.
                row["rec_num"] = StringHelper.PartTelphone(CheckData.Check_String(row["rec_num"]));
                row["contact"] = CheckData.Check_String(row["contact_name"]) + " / " + CheckData.Check_String(row["contact_company"]);
                row["content"] = CheckData.Check_String(row["content"]);
                row["send_time"] = CheckData.Check_String(row["create_time"]);
                // Casting to uint turns negative states into very large values, so one comparison
                // rejects both ends. For example, -1 becomes 4294967295, which is not below 3, so
                // the raw "-1" is kept. A state of 2 picks the third text.
                row["state_text"] = (uint)CheckData.Check_Int(row["send_state"]) < sendStates.Length ? sendStates[CheckData.Check_Int(row["send_state"])] : CheckData.Check_String(row["send_state"]);
                // A create_time that Check_DateTime reads as DateTime.MinValue, such as a missing
                // or unparseable one, is exported as an empty send time.
                if (CheckData.Check_DateTime(row["create_time"]) == DateTime.MinValue)
                {
                    row["send_time"] = "";
                }
                // Linear search of the cached operators for each row. The first id match wins, and
                // with no match operatorname stays empty.
                foreach (SimpleOperatorItem item in OperatorCacheManager.GetOperators())
                {
                    if (CheckData.Check_Long(row["operatorid"]) == item.operatorid)
                    {
                        row["operatorname"] = item.operatorname;
                        break;
                    }
                }
                // Joins each row to its message text by comparing msgdata "id" with the row's
                // "msg_id". The first match is used, and rows without a match keep an empty
                // msg_text.
                if (msgTable != null && msgTable.Rows.Count > 0)
                {
                    foreach (DataRow msgRow in msgTable.Rows)
                    {
                        if (CheckData.Check_Long(msgRow["id"]) == CheckData.Check_Long(row["msg_id"]))
                        {
                            row["msg_text"] = CheckData.Check_String(msgRow["msg"]);
                            break;
                        }
                    }
                }
            }
            // The file is written only after every row has been filled. The Excel writing itself
            // is done by NPOIHelper.PageSaveToXls.
            NPOIHelper.PageSaveToXls(filename, dt, headers);
            form.Chromium.ExecuteJavascript("Messenger.prototype.Hide();");
            ShowSuccessMessage(ExportLangResource.ExportSucceeded);
        }

        /// <summary>
        /// Sends one message through the "sms" module's SendMsg, not "smsnew". On success the
        /// reply's "data" and "count" are passed to the sheet frame's GetSMS as rows and total.
        /// </summary>
        private void SendSmsMsg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            // Each field is read through Check_String, so missing keys are still
                            // sent with whatever Check_String returns for null.
                            string sim_id = CheckData.Check_String(obj["sim_id"]);
                            string msg = CheckData.Check_String(obj["msg"]);
                            string func_num = CheckData.Check_String(obj["func_num"]);
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data["func_num"] = func_num;
                            data["sim_id"] = sim_id;
                            data["msg"] = msg;
                            string ret = this.form.SybeTecSmsHttpRequest("sms", "SendMsg", data, "");
                            JObject retdata;
                            bool success = ParseResult(ret, out retdata);
                            if (!form.IsHandleCreated || form.IsDisposed)
                            {
                                return;
                            }
                            this.form.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    JObject result = new JObject();
                                    // A missing "data" or "count" is passed to the page as JSON
                                    // null rather than left out.
                                    result.Add("rows", retdata["data"] == null ? null : JToken.FromObject(retdata["data"]));
                                    result.Add("total", retdata["count"] == null ? null : JToken.FromObject(retdata["count"]));
                                    // Consts.DateTimeConverter controls how dates in the rows are
                                    // written into the script argument.
                                    form.Chromium.Browser.GetFrame("sheet").ExecuteJavaScript("GetSMS(" + JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                                }
                                else
                                {
                                    ShowErrorMessage(retdata);
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("SEND MSG ERROR." + ex);
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ee)
            {
                LogHelper.Log("SEND MSG ERROR." + ee);

            }
        }
        /// <summary>
        /// Loads one page of SMS records with the same filters the export uses. The reply is
        /// reshaped into rows, currPage, pageSize, totalPage and records for ExSheet.LoadSMS in the
        /// "sheet" frame.
        /// </summary>
        private void GetSmsData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {

                    JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            int currPage = CheckData.Check_Int(obj["currPage"]);
                            int pageSize = CheckData.Check_Int(obj["pageSize"]);
                            string sim_id = CheckData.Check_String(obj["sim_id"]);
                            string state = CheckData.Check_String(obj["state"]);
                            string rec_num = CheckData.Check_String(obj["rec_num"]);
                            string clid = CheckData.Check_String(obj["clid"]);
                            Dictionary<string, string> httpData = new Dictionary<string, string>();
                            httpData["currPage"] = CheckData.Check_String(currPage);
                            httpData["pageSize"] = CheckData.Check_String(pageSize);
                            httpData["sim_id"] = sim_id;
                            httpData["state"] = state;
                            httpData["rec_num"] = rec_num;
                            httpData["clid"] = clid;
                            string sdata = this.form.SybeTecSmsHttpRequest("smsnew", "GetSMSData", httpData, "");
                            JObject retdata;
                            bool success = ParseResult(sdata, out retdata);
                            if (!form.IsHandleCreated || form.IsDisposed)
                            {
                                return;
                            }
                            this.form.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    JObject result = new JObject();
                                    result.Add("rows", retdata["data"] == null ? null : JToken.FromObject(retdata["data"]));
                                    // currPage and pageSize are echoed from the request, not read
                                    // from the server reply.
                                    result.Add("currPage", currPage);
                                    result.Add("pageSize", pageSize);
                                    // Rounds the page count up. For example, count 45 with
                                    // pageSize 20 gives 2.25, which becomes 3 pages.
                                    result.Add("totalPage", (int)Math.Ceiling(CheckData.Check_Double(retdata["count"]) / pageSize));
                                    result.Add("records", CheckData.Check_Int(retdata["count"]));
                                    form.Chromium.Browser.GetFrame("sheet").ExecuteJavaScript("ExSheet.LoadSMS(" + JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                                }
                                else
                                {
                                    ShowErrorMessage(retdata);
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GETSMSDATA ERROR." + ex);
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ee)
            {
                LogHelper.Log("GETSMSDATA ERROR." + ee);

            }

        }

        /// <summary>
        /// Sends only the "id" field to SingleSmsList. Apart from the success flag the reply is not
        /// read: on success the page gets a success toast and ExSheet.Reload is called.
        /// </summary>
        private void GetSingleSmsList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> httpData = new Dictionary<string, string>();
                            httpData["id"] = CheckData.Check_String(obj["id"]);
                            string sdata = this.form.SybeTecSmsHttpRequest("smsnew", "SingleSmsList", httpData, "");
                            JObject retdata;
                            bool success = ParseResult(sdata, out retdata);
                            if (!form.IsHandleCreated || form.IsDisposed)
                            {
                                return;
                            }
                            this.form.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    ShowSuccessMessage(LangResource.Common_OperationSucceeded);
                                    form.Chromium.Browser.GetFrame("sheet").ExecuteJavaScript("ExSheet.Reload();");
                                }
                                else
                                {
                                    ShowErrorMessage(retdata);
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetSingleList ERROR." + ex);
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ee)
            {
                LogHelper.Log("GetSingleList ERROR." + ee);
            }

        }
        /// <summary>
        /// Deletes the messages the page describes, then tells the sheet frame to drop them through
        /// ExSheet.DelSMS.
        /// </summary>
        private void DelSmsMsg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            // The whole argument object is re-serialized and URL-encoded into one
                            // "data" field, so the server receives the page's JSON unchanged in
                            // structure.
                            data.Add("data", HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None)));
                            string returnString = this.form.SybeTecSmsHttpRequest("smsnew", "DelSMSMsg", data, "");
                            JObject retdata;
                            bool success = ParseResult(returnString, out retdata);
                            if (!form.IsHandleCreated || form.IsDisposed)
                            {
                                return;
                            }
                            this.form.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    ShowSuccessMessage(LangResource.Common_DeleteSucceeded);
                                    this.form.Chromium.Browser.GetFrame("sheet").ExecuteJavaScript("ExSheet.DelSMS();");
                                }
                                else
                                {
                                    ShowErrorMessage(retdata);
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("DelSMSMsg ERROR." + ex);
                        }
                    }).BeginInvoke(null, null);
                }

            }
            catch (Exception ee)
            {
                LogHelper.Log("DelSMSMsg ERROR." + ee);
            }
        }
    }


}
