/*
 * Exposes user-profile and password changes as JavaScript-callable functions for the embedded
 * Chromium page. Each handler copies selected fields from the page's JSON object into a dictionary
 * and sends them with settingForm.SybeTecHttpRequest. It then reads the JSON reply for an error
 * flag and uses BeginInvoke to switch to the form's UI thread, where it runs script that reports
 * the result back in the browser. VisitRemoteObject routes the two public function names. Any
 * exception in a handler is logged and never reaches the page.
 */
using Chromium.WebBrowser;
using SybeTec.Code.Models;
using Chromium.Remote;
using Chromium;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Net.HtmlUI;

namespace SybeTec.Code.JSObjects
{
    public partial class JsOperatorObject : JSObject
    {
        /// <summary>
        /// Names matched in the switch are bound through VisitObject, and every other name goes to
        /// the base class, so a new JSFunction only reaches the page once a case for it is added
        /// here.
        /// </summary>
        protected override void VisitRemoteObject(int objectId, string name, bool isFunction)
        {
            bool isValidFunction = false;

            switch(name)
            {
                case "modifyUserInfo"://修改用户信息
                    isValidFunction = true;
                    break;
                case "modifyPasswordInfo"://修改用户密码 
                    isValidFunction = true;
                    break;
               
            }

            if (isValidFunction)
                VisitObject(objectId, name, isFunction);
            else
                base.VisitRemoteObject(objectId, name, isFunction);
        }

        /// <summary>
        /// Runs the request on the calling thread and blocks until it returns, then schedules the
        /// UI update.
        /// </summary>
        [JSFunction("modifyUserInfo")]//修改用户信息
        public void modifyUserInfo(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                string postData = string.Empty;
                // Each key both reads the incoming field and names the posted parameter, so the
                // page must send every value under the same name the server expects.
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                paramDict[StringTable.Get(10484)] = CheckData.Check_String(data[StringTable.Get(10484)]);
                paramDict[StringTable.Get(124548)] = CheckData.Check_String(data[StringTable.Get(124548)]);
                paramDict[StringTable.Get(122296)] = CheckData.Check_String(data[StringTable.Get(122296)]);
                paramDict[StringTable.Get(8880)] = CheckData.Check_String(data[StringTable.Get(8880)]);
                paramDict[StringTable.Get(8902)] = CheckData.Check_String(data[StringTable.Get(8902)]);
                paramDict[StringTable.Get(8926)] = CheckData.Check_String(data[StringTable.Get(8926)]);
                paramDict[StringTable.Get(13842)] = CheckData.Check_String(data[StringTable.Get(13842)]);
                paramDict[StringTable.Get(116682)] = CheckData.Check_String(data[StringTable.Get(116682)]);
                paramDict[StringTable.Get(124440)] = CheckData.Check_String(data[StringTable.Get(124440)]);

                // The returned text is either a JSON body or a failure marker that is checked just
                // below.
                postData = settingForm.SybeTecHttpRequest(StringTable.Get(29952), StringTable.Get(124568), paramDict, "");

                bool success = false;
                JObject checkResult = null;
                string error = string.Empty;

                // When the response equals the failure marker, success stays false and error stays
                // empty, so the page gets alertDlg with an empty message.
                bool checkFlag = string.Compare(StringTable.Get(16326), postData) != 0;
                if (checkFlag)
                {
                    // If the reply is valid JSON but not an object, the cast yields null and the
                    // next line's indexer throws. Invalid JSON throws during parsing. Both
                    // exceptions end in the catch block, which only logs them.
                    checkResult = JsonConvert.DeserializeObject(postData) as JObject;
                    // A true flag means the server rejected the change, and the message is then
                    // read from a separate key.
                    bool hasError = CheckData.Check_Bool(checkResult[StringTable.Get(18720)]);
                    if (hasError)
                    {
                        error = CheckData.Check_String(checkResult[StringTable.Get(18840)]);
                    }
                    else
                    {
                        success = true;
                    }
                }

                // BeginInvoke throws on a form without a handle, so this returns instead, and the
                // page receives no callback at all.
                if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                    return;

                // BeginInvoke returns at once, and the lambda captures success and error for use
                // on the UI thread.
                settingForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        settingForm.Chromium.ExecuteJavascript(string.Concat("JScallback(", StringTable.Get(118624), ",\"", StringTable.Get(5332), "\"  )"));
                    }
                    else
                    {
                        // Wrapping the server's error in single quotes with escaping keeps any
                        // quotes inside it from breaking the generated script call.
                        settingForm.Chromium.Browser.MainFrame.ExecuteJavaScript("alertDlg(" + StringTable.Get(13426) + "," + JsonConvert.ToString(error, '\'') + ")");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat(StringTable.Get(29890), ex.ToString()));
            }
        }


        /// <summary>
        /// Posts the old and new password under the JS_Parameter keys to Api_In_SaveUserPwd,
        /// following the same request-then-BeginInvoke pattern.
        /// </summary>
        [JSFunction("modifyPasswordInfo")]  //修改用户密码
        public void modifyPasswordInfo(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                paramDict[JS_Parameter.User_Old_Password] = CheckData.Check_String(data[JS_Parameter.User_Old_Password]);
                paramDict[JS_Parameter.User_Password] = CheckData.Check_String(data[JS_Parameter.User_Password]);

                string callback_json = settingForm.SybeTecHttpRequest(HttpConstant.POST, ApiURLModel.Api_In_SaveUserPwd, paramDict, "");
                // A failed request or a reply that is not a JSON object gives a null object, which
                // makes success false and error empty.
                JObject success_obj = string.Compare(Resources.RequestFail, callback_json) != 0 ? JsonConvert.DeserializeObject(callback_json) as JObject : null;
                bool success = success_obj != null && !CheckData.Check_Bool(success_obj[JS_Parameter.Success]);
                string error = success_obj == null ? string.Empty : CheckData.Check_String(success_obj[JS_Parameter.Error]);
                if (success)
                {
                    error = string.Empty;
                }

                if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                    return;

                settingForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        settingForm.Chromium.ExecuteJavascript(string.Concat(StringTable.Get(118624), Messages.ChangeSucceeded(), StringTable.Get(5332)));
                        // On success, a second script also runs in the frame named by that
                        // StringTable entry, as well as the main callback.
                        settingForm.Chromium.Browser.GetFrame(StringTable.Get(13426)).ExecuteJavaScript(StringTable.Get(124112));
                    }
                    else
                    {
                        string message = Messages.OperationFailed();
                        // Only this one exact error value selects the detailed message. Every
                        // other case shows OperationFailed, including the empty error that follows
                        // a failed request.
                        if (string.Compare(error, StringTable.Get(124456)) == 0)
                        {
                            message = Messages.ErrorDetail();
                        }
                        settingForm.Chromium.ExecuteJavascript(string.Concat(StringTable.Get(34650), message, StringTable.Get(5332)));
                    }
                }));
            }
            catch (Exception ex)
            {
                // The log entry starts with the endpoint URL, so the log shows which call failed.
                LogHelper.Log(ApiURLModel.Api_In_SaveUserPwd + ex.ToString());
            }
        }


        /// <summary>
        /// Saves a single field using the same request and reply check as modifyUserInfo. Because
        /// it is private and has no JSFunction attribute, the page cannot call it directly.
        /// </summary>
        private void SaveUserField(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                paramDict[StringTable.Get(124492)] = CheckData.Check_String(data[StringTable.Get(124492)]);

                string postData = settingForm.SybeTecHttpRequest(StringTable.Get(29952), StringTable.Get(124522), paramDict, "");

                bool success = false;
                JObject checkResult = null;

                // If the response equals the failure marker, no parsing happens and the failure
                // branch below shows OperationFailed.
                bool checkFlag = string.Compare(StringTable.Get(16326), postData) != 0;
                if (checkFlag)
                {
                    checkResult = JsonConvert.DeserializeObject(postData) as JObject;
                    bool hasError = CheckData.Check_Bool(checkResult[StringTable.Get(18720)]);
                    // The server's error text is never read here, so every failure shows the same
                    // generic message.
                    if (!hasError)
                    {
                        success = true;
                    }
                }

                if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                    return;

                settingForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        settingForm.Chromium.ExecuteJavascript(string.Concat(StringTable.Get(118624), Messages.SaveSucceeded(), StringTable.Get(5332)));
                        settingForm.Chromium.Browser.GetFrame(StringTable.Get(13426)).ExecuteJavaScript(StringTable.Get(124112));
                    }
                    else
                    {
                        settingForm.Chromium.ExecuteJavascript(string.Concat(StringTable.Get(34650), Messages.OperationFailed(), StringTable.Get(5332)));
                    }
                }));
            }
            catch (Exception ex)
            {
                // Exceptions, including JSON parse errors, are only logged, and the page is left
                // without any success or failure script.
                LogHelper.Log(string.Concat(StringTable.Get(29828), ex.ToString()));
            }
        }

    }
}
