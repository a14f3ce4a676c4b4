/*
 * Saves and loads CRM records by guid through the form's HTTP helper, then reports the result to
 * the embedded Chromium page. Each method makes the request on the calling thread and sorts the
 * response into success, state "152" or failure. It then posts the page update to the form's UI
 * thread with BeginInvoke. Exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SybeTec.Code.Common;

using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        void SaveRecord(JObject data)
        {
            try
            {
                // The guid is sent as its own field, and the whole incoming object, serialized
                // again, goes in the json field.
                string guid = CheckData.Check_String(data["guid"]);

                Dictionary<string, string> ps = new Dictionary<string, string>();
                ps["guid"] = guid;
                ps["json"] = JsonConvert.SerializeObject(data);

                string result = this.frm.SybeTecHttpRequest("Post", "Crm/SaveRecord", ps, "");

                bool success = false;
                JObject jData = null;

                // A response equal to this fixed text is never parsed. Any other response is
                // parsed, and if it is not a JSON object jData stays null, so the failure prompt
                // is shown.
                if (String.Compare("连接服务器发生异常", result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (jData != null && !CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }

                // Without this check BeginInvoke would throw when the form has no handle or is
                // disposed. In that case the outcome is dropped and nothing is shown.
                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        // The lambda captures success and jData, which are fully assigned before
                        // BeginInvoke is called.
                        if (success)
                        {
                            this.frm.Chromium.ExecuteJavascript("showSuccess('" + Prompts.SucceededText() + "');");
                            // Refreshing the "master" frame reloads its content after a save.
                            this.frm.Chromium.Browser.GetFrame("master").ExecuteJavaScript("refresh();");
                        }
                        else if (jData != null && CheckData.Check_String(jData["state"]) == "152")
                        {
                            this.frm.Chromium.ExecuteJavascript("showError('" + Prompts.RejectedText() + "');");
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("showError('" + Prompts.FailedText() + "');");
                        }
                    }));
                }

            }
            catch (Exception ex)
            {
                // Unparsable JSON or a failing request ends up here, and the page gets no prompt.
                LogHelper.Log("保存失败!" + ex.ToString());
            }
        }

        /// <summary>
        /// Works like SaveRecord but sends only the guid, and on success passes the returned data
        /// to the page.
        /// </summary>
        void LoadRecord(JObject data)
        {
            try
            {
                string guid = CheckData.Check_String(data["guid"]);

                Dictionary<string, string> ps = new Dictionary<string, string>();
                ps["guid"] = guid;

                string result = this.frm.SybeTecHttpRequest("Post", "Crm/LoadRecord", ps, "");

                bool success = false;
                JObject jData = null;

                if (String.Compare("连接服务器发生异常", result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (jData != null && !CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // Concatenation turns the token into its JSON text, so an object such
                            // as {"a":1} arrives as a literal argument to loadRecord.
                            this.frm.Chromium.Browser.GetFrame("master").ExecuteJavaScript("loadRecord(" + jData["data"] + ");");
                        }
                        else if (jData != null && CheckData.Check_String(jData["state"]) == "152")
                        {
                            this.frm.Chromium.ExecuteJavascript("showError('" + Prompts.RejectedText() + "');");
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("showError('" + Prompts.FailedText() + "');");
                        }
                    }));
                }

            }
            catch (Exception ex)
            {
                // As in SaveRecord, a failure here is only logged.
                LogHelper.Log("获取失败!" + ex.ToString());
            }
        }

    }
}
