/*
 * Exposes a set of named functions to the page's JavaScript in the settings form's embedded
 * Chromium browser, and carries out each call against the server. The operator handlers and the
 * generic request handler follow one pattern. Each reads a JSON object from the first script
 * argument, then builds form fields and posts them on a background thread through the form's
 * SybeTecHttpRequest. Each then returns to the UI thread with the form's BeginInvoke, where it
 * shows a success or error tip and reloads or repaints the operator list. The sound handler
 * instead opens a file dialog on the calling thread, checks the file size, then uploads the file
 * in the background. The only shared state is the form reference, which each handler uses for both
 * the request and the browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.WebBrowser;
using SybeTec.Code.Models;
using Newtonsoft.Json;
using SybeTec.Code.Common;
using Newtonsoft.Json.Linq;
using SybeTec.Forms;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Functions are registered only in the constructor, so a page sees them once an instance is
    /// attached to the browser.
    /// </summary>
    public class JsCustomObject : JSObject
    {
        /// <summary>
        /// Owning settings form. It supplies the HTTP helper, the browser used for tips and
        /// reloads, and the handle state checked before any UI callback.
        /// </summary>
        private frmSetting settingForm;
        /// <summary>
        /// Each AddFunction name is what page script calls. Each handler receives the script's
        /// arguments through CfrV8HandlerExecuteEventArgs.
        /// </summary>
        internal JsCustomObject(frmSetting frm)
        {
            settingForm = frm;
            AddFunction("SybeTecHttpRequest").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SybeTecHttpRequest);
            AddFunction("InsertOperator").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(InsertOperator);
            AddFunction("UploadOperator").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(UploadOperator);
            AddFunction("SelectOperatorPage").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SelectOperatorPage);
            AddFunction("SetSkipUpdate").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SetSkipUpdate);
            AddFunction("LoadSoundFileAndCacheToServer").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(LoadSoundFileAndCacheToServer);
        }
        /// <summary>
        /// Forwards a url/type/params/account request from the page to the server's generic proxy
        /// action. On success it shows a tip and reloads the operator list.
        /// </summary>
        private void SybeTecHttpRequest(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing: no request and no tip.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // A literal JSON null argument deserializes to null and is dropped by the next
                    // check.
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // The request blocks, so it runs asynchronously through the delegate's
                    // BeginInvoke. This keeps the calling thread free, and any failure is caught
                    // inside and only logged.
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> postdata = new Dictionary<string, string>();
                            postdata["url"] = CheckData.Check_String(data["url"]);
                            postdata["type"] = CheckData.Check_String(data["type"]);
                            postdata["params"] = CheckData.Check_String(data["params"]);
                            postdata["account"] = CheckData.Check_String(data["account"]);
                            // Fixed values, sent as they stand rather than taken from the page.
                            postdata["token"] = "1";
                            postdata["fromClient"] = "1";
                            string response = settingForm.SybeTecHttpRequest("clientApi", "SybeTecHttpRequest", postdata, "");
                            bool success = false;
                            // An empty response counts as failure. A non-empty one succeeds only
                            // when its "error" flag reads false. A non-object response leaves
                            // jdata null, so indexing it throws, the error is logged, and no tip
                            // appears.
                            if (string.Compare("", response) != 0)
                            {
                                JObject jdata = JsonConvert.DeserializeObject(response) as JObject;
                                if (!CheckData.Check_Bool(jdata["error"]))
                                {
                                    success = true;
                                }
                            }
                            // Control.BeginInvoke throws if the form has no handle or is disposed.
                            // A form closed while the request ran is therefore skipped silently.
                            if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            {
                                return;
                            }
                            // Browser script calls are made on the form's UI thread, so the
                            // outcome is queued there.
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    settingForm.Chromium.ExecuteJavascript("showSuccessTip('" + MessageResource.OperationSucceeded + "');");
                                    // Reloads the list in the main frame with page size 10. It
                                    // uses the page's current page number when the page defines
                                    // GetCurrPage, and page 1 otherwise.
                                    settingForm.Chromium.Browser.GetFrame(Consts.FRAMENAMEMAIN).ExecuteJavaScript("if(typeof GetCurrPage === \"function\"){var _p=GetCurrPage();LoadOperator(_p,10);}else{LoadOperator(1,10);}");
                                }
                                else
                                {
                                    settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.OperationFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("JsCustomObject.SybeTecHttpRequest.Exception:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("JsCustomObject.SybeTecHttpRequest.Exception:" + ex.ToString());
            }

        }
        /// <summary>
        /// Fetches one page of operator data and passes it to the page's changePage function. It
        /// does not show a success tip.
        /// </summary>
        private void InsertOperator(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            // Paging values are parsed once here and reused in both the request
                            // and the result, so the page gets back the values it asked for.
                            int currPage = CheckData.Check_Int(data["currPage"]);
                            int pageSize = CheckData.Check_Int(data["pageSize"]);
                            string type = CheckData.Check_String(data["type"]);
                            string account = CheckData.Check_String(data["account"]);
                            string token = CheckData.Check_String(data["token"]);
                            Dictionary<string, string> postdata = new Dictionary<string, string>();
                            postdata["currPage"] = CheckData.Check_String(currPage);
                            postdata["pageSize"] = CheckData.Check_String(pageSize);
                            postdata["type"] = CheckData.Check_String(type);
                            postdata["account"] = CheckData.Check_String(account);
                            postdata["token"] = CheckData.Check_String(token);
                            string response = settingForm.SybeTecHttpRequest("clientApi", "insertOperator", postdata, "");
                            bool success = false;
                            // Declared outside the branch because the UI callback reads it. It is
                            // only dereferenced after success, which requires a non-null object.
                            JObject jdata = null;
                            if (string.Compare("", response) != 0)
                            {
                                jdata = JsonConvert.DeserializeObject(response) as JObject;
                                if (!CheckData.Check_Bool(jdata["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            {
                                return;
                            }
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                // On failure the page keeps its current content and only shows the
                                // load-failed tip.
                                if (!success)
                                {
                                    settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.LoadFailed + "');");
                                    return;
                                }
                                JObject result = new JObject();
                                // A missing "list" sends null, so the page must handle an empty
                                // data set.
                                result.Add("datas", jdata["list"] == null ? null : JToken.FromObject(jdata["list"]));
                                // Base URL for operator images: server URL, download path, account
                                // ID and a trailing slash, in that order.
                                result.Add("targetUrl", string.Concat(new object[] { Config.ServerURL, Consts.ServiceOperatorImgDownloadUri, Config.AccountID, "/" }));
                                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                                // Adds the locally cached operator list, or null when the cache
                                // returns none.
                                result.Add("operators", operators == null ? null : JToken.FromObject(operators));
                                result.Add("operatorId", Config.OperatorID);
                                result.Add("currPage", currPage);
                                result.Add("pageSize", pageSize);
                                // Rounds the page count up. For example, total 25 with pageSize 10
                                // gives 2.5, which becomes 3 pages. Total 20 gives exactly 2.
                                result.Add("totalPages", (int)Math.Ceiling(CheckData.Check_Double(jdata["total"]) / pageSize));
                                // The raw total is also sent, so the page can show a record count
                                // separate from the page count.
                                result.Add("totalCount", CheckData.Check_Int(jdata["total"]));
                                // Serialized with the shared date converter so dates match the
                                // format the page script expects.
                                settingForm.Chromium.Browser.GetFrame(Consts.FRAMENAMEMAIN).ExecuteJavaScript("changePage(" + JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter) + ");");
                            }));
                        }
                        catch (Exception ex)
                        {
                            SybeTec.Code.Common.LogHelper.Log("JsCustomObject.SybeTecUploadOperator.Exception:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("JsCustomObject.SybeTecUploadOperator.Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// Sends the page's "operator" field to the server's UploadOperator action. On success it
        /// shows the upload-succeeded tip and reloads the list.
        /// </summary>
        private void UploadOperator(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {

            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> postdata = new Dictionary<string, string>();
                            // Only this field is posted, with no account or token.
                            postdata["operator"] = CheckData.Check_String(data["operator"]);
                            string response = settingForm.SybeTecHttpRequest("clientApi", "UploadOperator", postdata, "");
                            bool success = false;
                            if (string.Compare("", response) != 0)
                            {
                                JObject jdata = JsonConvert.DeserializeObject(response) as JObject;
                                if (!CheckData.Check_Bool(jdata["error"]))
                                {
                                    success = true;
                                }
                            }
                            // Same closed-form guard as the other handlers, so no BeginInvoke runs
                            // on a dead form.
                            if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            {
                                return;
                            }
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    settingForm.Chromium.ExecuteJavascript("showSuccessTip('" + MessageResource.UploadSucceeded + "');");
                                    // Uses the same reload rule as the generic request: current
                                    // page if known, else page 1, size 10.
                                    settingForm.Chromium.Browser.GetFrame(Consts.FRAMENAMEMAIN).ExecuteJavaScript("if(typeof GetCurrPage === \"function\"){var _p=GetCurrPage();LoadOperator(_p,10);}else{LoadOperator(1,10);}");
                                }
                                else
                                {
                                    settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.OperationFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("JsCustomObject.SybeTecUploadOperator.Exception:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomObject.SybeTecUploadOperator.Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// Posts the page's id and token to the server's selectOperatorPage action. Success is
        /// handled like the generic request: a tip, then a list reload.
        /// </summary>
        private void SelectOperatorPage(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> postdata = new Dictionary<string, string>();
                            postdata["id"] = CheckData.Check_String(data["id"]);
                            postdata["token"] = CheckData.Check_String(data["token"]);
                            string response = settingForm.SybeTecHttpRequest("clientApi", "selectOperatorPage", postdata, "");
                            bool success = false;
                            // Success follows the same rule: a non-empty response whose "error"
                            // flag is false.
                            if (string.Compare("", response) != 0)
                            {
                                JObject jdata = JsonConvert.DeserializeObject(response) as JObject;
                                if (!CheckData.Check_Bool(jdata["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            {
                                return;
                            }
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    settingForm.Chromium.ExecuteJavascript("showSuccessTip('" + MessageResource.OperationSucceeded + "');");
                                    settingForm.Chromium.Browser.GetFrame(Consts.FRAMENAMEMAIN).ExecuteJavaScript("if(typeof GetCurrPage === \"function\"){var _p=GetCurrPage();LoadOperator(_p,10);}else{LoadOperator(1,10);}");
                                }
                                else
                                {
                                    settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.OperationFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("JsCustomObject.SybeTecSelectOperatorPage.Exception:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomObject.SybeTecSelectOperatorPage.Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// Like SybeTecHttpRequest but without a url field, posting to the SetSkipUpdate action.
        /// The success and failure handling is the same.
        /// </summary>
        private void SetSkipUpdate(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> postdata = new Dictionary<string, string>();
                            postdata["type"] = CheckData.Check_String(data["type"]);
                            postdata["params"] = CheckData.Check_String(data["params"]);
                            postdata["account"] = CheckData.Check_String(data["account"]);
                            // Fixed values, the same as in the generic request.
                            postdata["token"] = "1";
                            postdata["fromClient"] = "1";
                            string response = settingForm.SybeTecHttpRequest("clientApi", "SetSkipUpdate", postdata, "");
                            bool success = false;
                            if (string.Compare("", response) != 0)
                            {
                                JObject jdata = JsonConvert.DeserializeObject(response) as JObject;
                                if (!CheckData.Check_Bool(jdata["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            {
                                return;
                            }
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    settingForm.Chromium.ExecuteJavascript("showSuccessTip('" + MessageResource.OperationSucceeded + "');");
                                    // Reloads the operator list after a successful change, using
                                    // the same page rule.
                                    settingForm.Chromium.Browser.GetFrame(Consts.FRAMENAMEMAIN).ExecuteJavaScript("if(typeof GetCurrPage === \"function\"){var _p=GetCurrPage();LoadOperator(_p,10);}else{LoadOperator(1,10);}");
                                }
                                else
                                {
                                    settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.OperationFailed + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("JsCustomObject.SetSkipUpdate.Exception:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomObject.SetSkipUpdate.Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// Lets the user pick a sound file and uploads it to the server. It reports the server's
        /// message through the page's showUploadTip. The dialog and size check run on the calling
        /// thread, and only the upload runs in the background.
        /// </summary>
        private void LoadSoundFileAndCacheToServer(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = SoundResource.OpenFileFilter;
                // Cancelling the dialog ends the call with no tip.
                if (ofd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string filename = ofd.FileName;
                FileInfo file = new FileInfo(filename);
                // Files over the configured maximum are refused before any upload. The error tip
                // is shown directly, on the calling thread.
                if (file.Length > Config.Voice_Size_Max)
                {
                    settingForm.Chromium.ExecuteJavascript("showErrorTip('" + SoundResource.FileTooLarge + "');");
                    return;
                }
                // The upload runs asynchronously. The dialog object is captured only to read its
                // file name.
                new Action(() =>
                {
                    try
                    {
                        string extname = string.Empty;
                        // The extension starts at the last dot. For example, "a.b.wav" gives
                        // ".wav", and a name with no dot sends an empty extension.
                        if (ofd.SafeFileName.LastIndexOf('.') > -1)
                        {
                            extname = ofd.SafeFileName.Substring(ofd.SafeFileName.LastIndexOf('.'));
                        }
                        Dictionary<string, string> postdata = new Dictionary<string, string>();
                        postdata["fileExt"] = extname;
                        // The full path goes as the file argument, so the helper sends the file
                        // content along with the extension field.
                        string response = settingForm.SybeTecHttpRequest("clientApi", "uploadSoundFile", postdata, filename);
                        // An empty response ends the upload silently, with no tip.
                        if (string.Compare("", response) == 0)
                        {
                            return;
                        }
                        JObject jdata = JsonConvert.DeserializeObject(response) as JObject;
                        if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                        {
                            return;
                        }
                        // A response that is not a JSON object is reported as invalid instead of
                        // throwing.
                        if (jdata == null)
                        {
                            settingForm.BeginInvoke(new Action(ShowUploadResponseInvalid));
                            return;
                        }
                        // A missing "error" key yields null, which Convert.ToBoolean treats as
                        // false, so the upload counts as succeeded.
                        if (Convert.ToBoolean(jdata["error"]))
                        {
                            settingForm.BeginInvoke(new Action(ShowUploadFailed));
                            return;
                        }
                        // A missing message becomes an empty string, so showUploadTip always
                        // receives a string.
                        string message = jdata["message"] == null ? string.Empty : jdata["message"].ToString();
                        // SerializeObject turns the message into a quoted, escaped JavaScript
                        // string literal before it is placed in the script.
                        settingForm.BeginInvoke(new Action(() => settingForm.Chromium.Browser.GetFrame(Consts.FRAMENAMEMAIN).ExecuteJavaScript(string.Concat("showUploadTip(", JsonConvert.SerializeObject(message), ");"))));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsCustomObject.LoadSoundFileAndCacheToServer.Exception:" + ex.ToString());
                        // Unlike the other handlers, an exception here also shows a failure tip,
                        // but only while the form can still take BeginInvoke.
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(ShowUploadFailed));
                        }
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomObject.LoadSoundFileAndCacheToServer.Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// UI-thread target used when the upload response could not be read as a JSON object. It
        /// shows the same failure text as ShowUploadFailed.
        /// </summary>
        private void ShowUploadResponseInvalid()
        {
            settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.OperationFailed + "');");
        }
        /// <summary>
        /// UI-thread target for a failed upload or an exception during upload.
        /// </summary>
        private void ShowUploadFailed()
        {
            settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.OperationFailed + "');");
        }
    }
}
