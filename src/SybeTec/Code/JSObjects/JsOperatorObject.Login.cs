/*
 * Sends operator credentials from the embedded browser page to the login endpoint and reports the
 * outcome back to the page by running script. Each method builds a string dictionary from the
 * page's JSON and converts OperatorSJ to a number through PermissionHelper. It posts the
 * dictionary with settingForm's request helper, reads the reply's success field, then marshals a
 * script call onto the form's UI thread. Both methods catch and log any exception, and in that
 * case the page gets no callback.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;

namespace SybeTec.Code.JSObjects
{
    public partial class JsOperatorObject : JSObject
    {
        /// <summary>
        /// 获取操作员密级权限
        /// </summary>
        /// <param name="data"></param>
        public void getOperatorDjqx(JObject data)
        {
            try
            {
                // The page value is converted to a long and sent as decimal text, so the server
                // receives the helper's result rather than the raw input.
                long myOPSJ = PermissionHelper.GetOperatorPermission(CheckData.Check_String(data["OperatorSJ"]));
                Dictionary<string, string> parm = new Dictionary<string, string>();
                // Unlike login, this request also carries ID, though it posts to the same
                // endpoint.
                parm["ID"] = CheckData.Check_String(data["ID"]);
                parm["Name"] = CheckData.Check_String(data["Name"]);
                parm["Password"] = CheckData.Check_String(data["Password"]);
                parm["OperatorSJ"] = myOPSJ.ToString();
                string result = settingForm.SybeTecHttpRequest("post", "api/operator/login.ashx", parm, "");
                // success stays false when the reply is empty, is JSON but not an object (for
                // example an array, which the as-cast turns into null), or Check_Bool reads its
                // success field as false; a reply that is not valid JSON throws and ends in the
                // catch block.
                bool success = false;
                if (!string.IsNullOrEmpty(result))
                {
                    JObject remoteData = JsonConvert.DeserializeObject(result) as JObject;
                    if (remoteData != null)
                    {
                        success = CheckData.Check_Bool(remoteData["success"]);
                    }
                }

                // BeginInvoke needs a created, undisposed window handle; if the form has closed,
                // the result is dropped without any message.
                if (this.settingForm.IsHandleCreated && !this.settingForm.IsDisposed)
                {
                    this.settingForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            settingForm.Chromium.ExecuteJavascript("innerCtrl.showSuccess('" + MessageText.OperationSucceeded() + "');");
                            // The page's completion callback runs only on success, after the
                            // success message is shown.
                            settingForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("djqxfinished();");
                        }
                        else
                        {
                            settingForm.Chromium.ExecuteJavascript("innerCtrl.showError('" + MessageText.OperationFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("login error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="data"></param>
        public void login(JObject data)
        {
            try
            {
                Dictionary<string, string> parm = new Dictionary<string, string>();
                parm["Name"] = CheckData.Check_String(data["Name"]);
                parm["Password"] = CheckData.Check_String(data["Password"]);
                long sj = PermissionHelper.GetOperatorPermission(CheckData.Check_String(data["OperatorSJ"]));
                parm["OperatorSJ"] = sj.ToString();
                string result = settingForm.SybeTecHttpRequest("post", "api/operator/login.ashx", parm, "");
                bool success = false;
                if (!string.IsNullOrEmpty(result))
                {
                    JObject d = JsonConvert.DeserializeObject(result) as JObject;
                    if (d != null)
                    {
                        success = CheckData.Check_Bool(d["success"]);
                    }
                }
                // The same guard applies here; the lambda captures success, which is computed on
                // the calling thread before marshalling.
                if (this.settingForm.IsHandleCreated && !this.settingForm.IsDisposed)
                {
                    this.settingForm.BeginInvoke(new Action(()=>
                    {
                        string js = "";
                        if (success)
                        {
                            js = "innerCtrl.loginFinished();";
                        }
                        else
                        {
                            js = "innerCtrl.loginFailed();";
                        }
                        // Exactly one of the two page callbacks runs for each request that
                        // completes without an exception.
                        settingForm.Chromium.Browser.GetFrame("").ExecuteJavaScript(js);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("login error:" + ex.ToString());
            }
        }
    }
}
