/*
 * Three operator actions each send an HTTP request on a background task, then update the embedded
 * Chromium view on the settings form's UI thread. Each action counts as a success only when the
 * reply differs from the request-failure marker and its error flag reads false. On success a
 * script runs in the "mainFrame" frame; failures show a message through
 * BasicInfoPageRef.control.Dialog. The UI step is skipped if the form has no window handle or is
 * disposed, and exceptions are only logged.
 */
namespace SybeTec.Code.JSObjects
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Chromium.WebBrowser;
    using SybeTec.Code.Common;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class JsOperatorObject : JSObject
    {
        /// <summary>
        /// Sends an empty parameter set to the menu endpoint and returns at once; the caller sees
        /// the outcome only through the dialogs shown later.
        /// </summary>
        public void getMenu()
        {
            // The request runs on a thread-pool task, so this method finishes before the response
            // arrives.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;
                    Dictionary<string, string> parmDic = new Dictionary<string, string>();
                    string json = settingForm.SybeTecHttpRequest(Resources.OperatorApi,
                        Resources.MenuGet, parmDic, "");
                    // A reply equal to RequestFail leaves o null. A reply that is JSON but not an
                    // object also gives null through the as cast, so success stays false.
                    JObject o = string.Compare(Resources.RequestFail, json) != 0 ? JsonConvert.DeserializeObject(json) as JObject : null;
                    if (o != null && !CheckData.Check_Bool(o[Resources.IsError]))
                    {
                        success = true;
                    }
                    // BeginInvoke needs a created window handle, so a form that was closed while
                    // the request ran gets no UI update.
                    if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                    {
                        // Queues the script calls onto the form's UI thread; success is captured
                        // by the closure, so its value is final before this runs.
                        settingForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                // The closing "')" ends the quoted argument that the SuccessDialog
                                // resource opens, with the tip text placed between them.
                                settingForm.Chromium.ExecuteJavascript(Resources.SuccessDialog + TipsText.GetMenuSuccessTip() + "')");
                                settingForm.Chromium.Browser
                                .GetFrame("mainFrame")
                                .ExecuteJavaScript(Resources.AfterSuccess);
                            }
                            else
                            {
                                settingForm.Chromium.ExecuteJavascript("BasicInfoPageRef.control.Dialog('" + TipsText.GetFailedTip() + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.RequestDataerr + ex.ToString());
                }
            });
        }
        /// <summary>
        /// Sends the account taken from the page's data object and reports the outcome the same way
        /// as getMenu, but can also pick a separate error tip.
        /// </summary>
        public void getChildMenu(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success;
                    string error;
                    Dictionary<string, string> parmDic = new Dictionary<string, string>();
                    parmDic[Resources.Account] = CheckData.Check_String(data[Resources.Account]);
                    string json = settingForm.SybeTecHttpRequest(Resources.OperatorApi,
                        Resources.ChildMenuGet, parmDic, "");
                    success = false;
                    JObject o = null;
                    error = string.Empty;
                    if (string.Compare(Resources.RequestFail, json) != 0)
                    {
                        o = JsonConvert.DeserializeObject(json) as JObject;
                        if (!CheckData.Check_Bool(o[Resources.IsError]))
                        {
                            success = true;
                        }
                        else
                        {
                            // The server's message is kept so the UI step can choose which tip to
                            // show.
                            error = CheckData.Check_String(o[Resources.ErrorMsg]);
                        }
                    }
                    if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                    {
                        settingForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                settingForm.Chromium.ExecuteJavascript(Resources.SuccessDialog + TipsText.GetChildMenuSuccessTip() + "')");
                                settingForm.Chromium.Browser
                                .GetFrame("mainFrame")
                                .ExecuteJavaScript(Resources.AfterSuccess);
                            }
                            else
                            {
                                string tip = TipsText.GetFailedTip();
                                // Only an exact, case-sensitive "error" selects the error tip.
                                // "Error", any other message, or the empty string left by a failed
                                // request all keep the generic failed tip.
                                if (string.Compare(error, "error") == 0)
                                {
                                    tip = TipsText.GetErrorTip();
                                }
                                settingForm.Chromium.ExecuteJavascript("BasicInfoPageRef.control.Dialog('" + tip + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.RequestDataerr + ex.ToString());
                }
            });
        }
        /// <summary>
        /// Sends the account and password from data to the login endpoint.
        /// </summary>
        public void UserLogin(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success;
                    Dictionary<string, string> parmDic = new Dictionary<string, string>();
                    parmDic[Resources.Account] = CheckData.Check_String(data[Resources.Account]);
                    parmDic[Resources.Password] = CheckData.Check_String(data[Resources.Password]);
                    string json = settingForm.SybeTecHttpRequest(Resources.OperatorApi,
                        Resources.UserLogin, parmDic, "");
                    success = false;
                    JObject o = null;
                    if (string.Compare(Resources.RequestFail, json) != 0)
                    {
                        o = JsonConvert.DeserializeObject(json) as JObject;
                        if (!CheckData.Check_Bool(o[Resources.IsError]))
                        {
                            success = true;
                        }
                    }
                    if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                    {
                        settingForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                // The user value is serialized as a JSON string literal, so quotes
                                // inside it are escaped. For example, ab"c becomes "ab\"c" inside
                                // AfterLogin(...).
                                settingForm.Chromium.Browser
                                .GetFrame("mainFrame").
                                ExecuteJavaScript("AfterLogin(" + JsonConvert.SerializeObject(CheckData.Check_String(data[Resources.user])) + ")");
                            }
                            else
                            {
                                // The text comes from the resource lookup keyed Tips /
                                // AccountOrPasswordIsWrong. It is shown both for a rejected login
                                // and for a request that failed outright.
                                settingForm.Chromium.ExecuteJavascript(string.Format("BasicInfoPageRef.control.Dialog('{0}')", CommonHelper.GetResourceString(new String[] { "Tips", "AccountOrPasswordIsWrong" })));
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Uses the LoginDataerr prefix, so login failures can be told apart from menu
                    // failures in the log.
                    LogHelper.Log(Resources.LoginDataerr + ex.ToString());
                }
            });
        }
    }
}
