/*
 * Runs the examination-result screen's native side: the page's JavaScript calls registered
 * functions, each handler reads its JSON argument, calls the server through the owning form on a
 * background thread, and pushes the outcome back into the page. Every network call and the Excel
 * import run through a delegate's BeginInvoke, so the calling thread returns at once. Results are
 * then marshalled to the form's UI thread with the form's BeginInvoke before any script runs in
 * the embedded browser. The only shared state is the owning form, which supplies the request
 * helper, the outcall id, the browser control and the dialog result.
 */
using SybeTec.Code.Common;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Bridge object exposed to the embedded Chromium page; each of its seven registered functions
    /// maps a script call to one private handler below.
    /// </summary>
    public class JsOutTaskObject : JSObject
    {
        /// <summary>
        /// Owning form; every handler uses it for server requests, for thread marshalling and to
        /// run script in its browser control, so it must outlive any pending background work.
        /// </summary>
        private Forms.frmOutTask frm;

        /// <summary>
        /// Functions are registered before the form is stored, which is harmless because none of
        /// them can run until the page calls them after construction.
        /// </summary>
        internal JsOutTaskObject(Forms.frmOutTask frm)
        {
            // These string names are the exact identifiers the page script calls; renaming one
            // here breaks the matching call in the page.
            this.AddFunction("openExcelSelect").Execute += OpenExcelSelect;
            this.AddFunction("GetPageList").Execute += GetPageList;
            this.AddFunction("OpenAgenda").Execute += OpenAgenda;
            this.AddFunction("GetViewExamResultAgenda").Execute += GetViewExamResultAgenda;
            this.AddFunction("GetViewExamResult").Execute += GetViewExamResult;
            this.AddFunction("SaveViewExamResult").Execute += SaveViewExamResult;
            this.AddFunction("GetStudentList").Execute += GetStudentList;
            this.frm = frm;
        }


        /// <summary>
        /// Lets the user pick an Excel file, then hands the path to ImportExamResult; a cancelled
        /// dialog ends the call with nothing sent back to the page.
        /// </summary>
        private void OpenExcelSelect(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = Properties.Resources.ExcelFileFilter;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string filename = dialog.FileName;
            // Parsing the workbook runs off the calling thread so the browser callback is not
            // blocked while the file is read.
            new Action(() => ImportExamResult(filename)).BeginInvoke(null, null);
        }
        /// <summary>
        /// Starts the agenda load asynchronously; the catch only covers starting the delegate,
        /// because failures inside the load are logged by LoadViewExamResultAgenda itself.
        /// </summary>
        private void GetViewExamResultAgenda(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                new Action(LoadViewExamResultAgenda).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("GetViewExamResultAgenda - " + ex.ToString());
            }
        }
        /// <summary>
        /// Background worker that asks the server for agenda data tied to the form's outcall id and
        /// hands the rows to the page's ExamResult.GetViewExamResultAgenda, or shows a load error.
        /// </summary>
        private void LoadViewExamResultAgenda()
        {
            try
            {
                bool success = false;
                JObject jData = null;
                var dic = new Dictionary<string, string>();
                dic["outcallid"] = frm.outcallid.Check_String();
                // Same server area and request pattern as the other handlers; only the action name
                // and parameter set differ.
                var str = frm.SybeTecHttpRequest("900003", "GetViewExamResultAgendaData", dic, "");
                // The response is parsed only when it is not exactly this fixed error text; in
                // that case success stays false and the page shows the load-failed message.
                if (string.Compare("连接服务器发生异常", str) != 0)
                {
                    // A response that is not a JSON object leaves jData null, so the next line
                    // throws; the catch logs it and the page is not notified.
                    jData = JsonConvert.DeserializeObject(str) as JObject;
                    if (jData["success"].Check_Bool())
                    {
                        success = true;
                    }
                }
                // Skips the UI update when the form has no handle yet or is already disposed,
                // since BeginInvoke on such a control cannot post the work.
                if (!frm.IsHandleCreated || frm.IsDisposed) return;
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        var obj = new JObject();
                        // A missing rowsData key is sent as an explicit null data property rather
                        // than leaving the key out.
                        obj.Add("data", jData["rowsData"] == null ? null : JToken.FromObject(jData["rowsData"]));
                        // The payload is serialized with the shared date converter so dates reach
                        // the script in the format that Consts.DateTimeConverter produces.
                        frm.Chromium.ExecuteJavascript("ExamResult.GetViewExamResultAgenda(" + JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.LoadFailed + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("GetViewExamResultAgenda - " + ex.ToString());
            }
        }
        /// <summary>
        /// Sends one outcall's exam result and remark to the server and closes the form with an OK
        /// result on success; the argument must be a JSON object string.
        /// </summary>
        private void GetViewExamResult(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    // A null result from deserialising (for example the text "null") stops here
                    // without starting any request.
                    if (data == null) return;
                    new Action(() =>
                    {
                        try
                        {
                            bool success = false;
                            JObject jData = null;
                            var dic = new Dictionary<string, string>();
                            dic["outcallid"] = data["outcallid"].Check_String();
                            dic["testingPlanExamInput"] = data["testingPlanExamInput"].Check_String();
                            dic["examResult"] = data["examResult"].Check_String();
                            // The page sends the remark under examRemark while the server receives
                            // it as remark.
                            dic["remark"] = data["examRemark"].Check_String();
                            var str = frm.SybeTecHttpRequest("900003", "GetViewExamResult", dic, "");
                            if (string.Compare("连接服务器发生异常", str) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(str) as JObject;
                                if (jData["success"].Check_Bool())
                                {
                                    success = true;
                                }
                            }
                            if (!frm.IsHandleCreated || frm.IsDisposed) return;
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    // Setting DialogResult before Close lets the code that opened
                                    // this form as a dialog see that the save succeeded.
                                    frm.DialogResult = DialogResult.OK;
                                    frm.Close();
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.SaveFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Code.Common.LogHelper.Log("GetViewExamResult - " + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("GetViewExamResult - " + ex.ToString());
            }
        }
        /// <summary>
        /// 考生成绩提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveViewExamResult(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Reads the score fields from the page's JSON, posts them to the server and, as in
            // GetViewExamResult, closes the form as OK on success or shows the save-failed
            // message.
            JObject data = null;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null) return;
                    new Action(() =>
                    {
                        try
                        {
                            bool success = false;
                            JObject jData = null;
                            var dic = new Dictionary<string, string>();
                            dic["examstudentid"] = data["examstudentid"].Check_String();
                            dic["totalscore"] = data["totalscore"].Check_String();
                            dic["submitFlag"] = data["submitFlag"].Check_String();
                            dic["fileID"] = data["fileID"].Check_String();
                            dic["testingPlanID"] = data["testingPlanID"].Check_String();
                            dic["testingPlanExamID"] = data["testingPlanExamID"].Check_String();
                            dic["testingPlanChildID"] = data["testingPlanChildID"].Check_String();
                            dic["isabsent"] = data["isabsent"].Check_String();
                            dic["isviolate"] = data["isviolate"].Check_String();
                            // The exam point array is passed as a JSON text parameter, not
                            // flattened, so the server receives the nested structure in one field.
                            dic["examPointArr"] = JsonConvert.SerializeObject(data["examPointArr"]);
                            dic["sign"] = data["sign"].Check_String();
                            dic["score"] = data["score"].Check_String();
                            dic["note"] = data["note"].Check_String();
                            // An outcall id of zero means the form is not tied to an outcall, so
                            // the parameter is omitted entirely instead of being sent as 0.
                            if (frm.outcallid != 0)
                            {
                                dic["outcallid"] = frm.outcallid.Check_String();
                            }

                            var str = frm.SybeTecHttpRequest("900003", "SaveViewExamResult", dic, "");
                            if (string.Compare("连接服务器发生异常", str) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(str) as JObject;
                                if (jData["success"].Check_Bool())
                                {
                                    success = true;
                                }
                            }
                            if (!frm.IsHandleCreated || frm.IsDisposed) return;
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    frm.DialogResult = DialogResult.OK;
                                    frm.Close();
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.SaveFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Code.Common.LogHelper.Log("SaveViewExamResult - " + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("SaveViewExamResult - " + ex.ToString());
            }
        }

        /// <summary>
        /// Fetches one page of students matching keyword, progress and condition, then calls
        /// ExamResult.GetStudentList with the rows plus paging figures it computes.
        /// </summary>
        private void GetStudentList(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null) return;
                    new Action(() =>
                    {
                        try
                        {
                            bool success = false;
                            JObject jData = null;
                            // Paging values are kept as ints because they are echoed back to the
                            // page and used to compute the page count.
                            int currPage = data["currPage"].Check_Int();
                            int pageSize = data["pageSize"].Check_Int();
                            string progress = data["progress"].Check_String();
                            string condition = data["condition"].Check_String();
                            string keyword = data["keyword"].Check_String();
                            var dic = new Dictionary<string, string>();
                            dic["keyword"] = keyword.Check_String();
                            dic["progress"] = progress.Check_String();
                            dic["condition"] = condition.Check_String();
                            dic["currPage"] = currPage.Check_String();
                            dic["pageSize"] = pageSize.Check_String();
                            // Uses a different server area than the exam-result calls; the
                            // parameter names here must match what GetStudentPageList expects.
                            var str = frm.SybeTecHttpRequest("000001", "GetStudentPageList", dic, "");
                            if (string.Compare("连接服务器发生异常", str) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(str) as JObject;
                                if (jData["success"].Check_Bool())
                                {
                                    success = true;
                                }
                            }
                            if (!frm.IsHandleCreated || frm.IsDisposed) return;
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    var obj = new JObject();
                                    obj.Add("data", jData["rowsData"] == null ? null : JToken.FromObject(jData["rowsData"]));
                                    obj.Add("currPage", currPage);
                                    obj.Add("pageSize", pageSize);
                                    // Page count rounds up: with totalElements 45 and pageSize 10,
                                    // 45.0 / 10 = 4.5 and the ceiling gives 5 pages; the double
                                    // conversion avoids the integer division that would give 4.
                                    obj.Add("totalPage", (int)Math.Ceiling(jData["totalElements"].Check_Double() / pageSize));
                                    // totalCount echoes the server's element count as an int
                                    // alongside the computed page count.
                                    obj.Add("totalCount", jData["totalElements"].Check_Int());
                                    frm.Chromium.ExecuteJavascript("ExamResult.GetStudentList(" + JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.LoadFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Code.Common.LogHelper.Log("GetStudentList - " + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("GetStudentList - " + ex.ToString());
            }
        }
        /// <summary>
        /// Loads a list from the server and returns it to a page function whose name arrives in the
        /// argument, so one native function can serve several page callers.
        /// </summary>
        private void GetPageList(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null) return;
                    new Action(() =>
                    {
                        try
                        {
                            bool success = false;
                            JObject jData = null;
                            // No parameters are sent; the argument object is used only for the
                            // callback name and the condition that is echoed back.
                            var str = frm.SybeTecHttpRequest("000001", "GetPageList", null, "");
                            if (string.Compare("连接服务器发生异常", str) != 0)
                            {
                                jData = JsonConvert.DeserializeObject(str) as JObject;
                                if (jData["success"].Check_Bool())
                                {
                                    success = true;
                                }
                            }
                            if (!frm.IsHandleCreated || frm.IsDisposed) return;
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    var obj = new JObject();
                                    obj.Add("data", jData["rowsData"] == null ? null : JToken.FromObject(jData["rowsData"]));
                                    // Builds a call such as myCallback({"data":[...]},'abc'): the
                                    // callback name is inserted as given and the condition is
                                    // placed between single quotes as a second argument.
                                    frm.Chromium.ExecuteJavascript(string.Concat(data["callback"].Check_String(), "(", JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter), ",'", data["condition"], "');"));
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.LoadFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Code.Common.LogHelper.Log("GetPageList - " + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("GetPageList - " + ex.ToString());
            }

        }
        /// <summary>
        /// Decodes a URL-encoded address from the page and opens it in an external browser through
        /// CheckData.OpenBrowser; an empty decoded value is ignored.
        /// </summary>
        private void OpenAgenda(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The page sends the address URL-encoded, so it is decoded before the empty
                    // check and before opening.
                    string url = HttpUtility.UrlDecode(e.Arguments[0].ToString());
                    if (!string.IsNullOrEmpty(url))
                    {
                        Code.Common.CheckData.OpenBrowser(url);
                    }
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("OpenAgenda - " + ex.ToString());
            }
        }

        /// <summary>
        /// This helper and the two below run script in the browser, so they are only called through
        /// the form's BeginInvoke from the import worker.
        /// </summary>
        private void ShowImportEmpty()
        {
            frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.ImportFileEmpty + "');");
        }

        private void ShowImportFormatError()
        {
            frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.ImportFileFormatError + "');");
        }

        private void ShowImportFailed()
        {
            frm.Chromium.ExecuteJavascript("showError('" + Properties.Resources.ImportFileFailed + "');");
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="filename">磁盘上的路径</param>
        private void ImportExamResult(string filename)
        {
            // Background import of the Sheet1 worksheet: rows with an all-digit orderNumber become
            // JSON entries for the page's G_importClick, and rows with any other orderNumber are
            // only logged.
            try
            {
                // The sheet name is fixed, so a workbook without a Sheet1 worksheet depends on how
                // NPOIHelper handles a missing sheet.
                DataTable data = SybeTec.Code.Common.NPOIHelper.ReadToDataTable(filename, "Sheet1");
                if (data == null || data.Rows.Count == 0)
                {
                    frm.BeginInvoke(new Action(ShowImportEmpty));
                    return;
                }
                // Only progress and orderNumber are checked as required columns; sys_dict_score is
                // read from each row further down.
                if (!data.Columns.Contains("progress") || !data.Columns.Contains("orderNumber"))
                {
                    frm.BeginInvoke(new Action(ShowImportFormatError));
                    return;
                }
                var obj = new JObject();

                JArray jArray = new JArray();
                if (data != null && data.Rows.Count > 0)
                {
                    string invalidOrderNumbers = string.Empty;
                    foreach (DataRow item in data.Rows)
                    {
                        string orderNumber = item["orderNumber"].Check_String().Trim();
                        // Only an orderNumber made entirely of digits is accepted after trimming:
                        // " 12 " becomes "12" and is kept, while "A12" or an empty cell is
                        // rejected.
                        if (Regex.IsMatch(orderNumber, @"^\d+$"))
                        {
                            JObject row = new JObject();
                            row.Add("progress", item["progress"].Check_String());
                            row.Add("orderNumber", orderNumber);
                            row.Add("sys_dict_score", item["sys_dict_score"].Check_String());
                            jArray.Add(row);
                        }
                        else
                        {
                            // Rejected values are joined with a trailing comma, so "A12" and "x"
                            // give "A12,x,".
                            invalidOrderNumbers = string.Concat(invalidOrderNumbers, orderNumber, ",");
                        }
                    }
                    // The invalid list is logged on every import, even when it is empty.
                    Code.Common.LogHelper.Log("ImportExamResult invalid - " + invalidOrderNumbers);
                }
                // The page always receives a list property, which is an empty array when every row
                // was rejected.
                obj.Add("list", jArray);
                if (!frm.IsHandleCreated || frm.IsDisposed) return;
                frm.BeginInvoke(new Action(() =>
                {
                    // The payload is serialized without the shared date converter because every
                    // value added above is a plain string.
                    frm.Chromium.ExecuteJavascript("G_importClick(" + JsonConvert.SerializeObject(obj) + ");");
                }));
            }
            catch (Exception ex)
            {
                // Any exception during reading or building the list reports a generic import
                // failure to the page and then logs the details.
                frm.BeginInvoke(new Action(ShowImportFailed));
                Code.Common.LogHelper.Log("ImportExamResult - " + ex.ToString());
            }
        }
    }
}
