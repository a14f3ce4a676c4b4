/*
 * Exposes three on-duty scheduling functions to pages in the embedded Chromium browser and
 * connects them to the settings form and the server. Each handler parses any page argument on the
 * browser callback thread, then runs the settings or HTTP call on a background delegate so the
 * callback returns at once. The result is queued onto the UI thread through the form's
 * BeginInvoke, which then runs script in the page to show a tip or push data. The form reference
 * is the only shared state, used for requests, thread marshalling and script execution.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using System.Web;
using SybeTec.Code.Models;

namespace SybeTec.Code.JSObjects
{
    #region 排班设置

    /// <summary>
    /// JavaScript-callable object; the names registered in the constructor are the function names
    /// the page calls.
    /// </summary>
    public class JsOnDutyObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Owning form, used after the background work finishes, which is why each callback checks
        /// its handle state before marshalling back.
        /// </summary>
        private Forms.frmSetting frm;

        internal JsOnDutyObject(Forms.frmSetting frm)
        {
            this.frm = frm;
            // Each name is bound to a handler below; a page call raises Execute on the browser
            // callback thread.
            this.AddFunction("SaveOnDutyInfo").Execute += new CfrV8HandlerExecuteEventHandler(SaveOnDutyInfo);
            this.AddFunction("GetOnDutyInfo").Execute += new CfrV8HandlerExecuteEventHandler(GetOnDutyInfo);
            this.AddFunction("GetOnDutyAllInfo").Execute += new CfrV8HandlerExecuteEventHandler(GetOnDutyAllInfo);
        }

        /// <summary>
        /// Passes the page's first argument to the form's UpdateSettings as a one-item list with
        /// 1L, then shows a success or failure tip in the page.
        /// </summary>
        void GetOnDutyAllInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The argument is expected to be JSON text; a missing argument or unparsable text
                // throws and is logged by the outer catch, while the JSON literal null yields null
                // and ends the call silently.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                // Invoke the C# function asynchronously...
                new Action(() =>
                {
                    try
                    {
                        List<object> list = new List<object>();
                        list.Add(data);
                        // Runs on the background thread, so this call blocks only that thread.
                        string jsoncmd = frm.UpdateSettings(list, 1L);
                        bool success = false;
                        JObject jData = null;
                        string result = string.Empty;

                        // A reply of exactly "True" skips parsing and leaves success false, so the
                        // page shows the failure tip.
                        if (string.Compare("True", jsoncmd) != 0)
                        {
                            jData = JsonConvert.DeserializeObject(jsoncmd) as JObject;
                            // The flag is set when Check_Bool on the field named by
                            // Resources.sSuccess returns false; otherwise the field named by
                            // Resources.sValue is read.
                            if (!CheckData.Check_Bool(jData[Resources.sSuccess]))
                                success = true;
                            else
                                result = CheckData.Check_String(jData[Resources.sValue]);
                        }

                        // Skipping when the form has no handle or is disposed avoids calling
                        // BeginInvoke on a closed form.
                        if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                        {
                            // Page script is run on the UI thread, so the tip is queued there.
                            frm.BeginInvoke((Action)(() =>
                            {
                                if (success)
                                    frm.Chromium.ExecuteJavascript("showSuccess('" + TipsHelper.SuccessTips() + "')");
                                else
                                    frm.Chromium.ExecuteJavascript("showError('" + TipsHelper.FailTips() + "')");
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("获取排班清单失败：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取排班清单失败：" + ex.ToString());
            }
        }
        /// <summary>
        /// Ignores any page arguments; requests the "lng" and "onduty" settings from the server and
        /// hands the reply to the page in frame1.
        /// </summary>
        void GetOnDutyInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Invoke the C# function asynchronously...
            new Action(() =>
            {
                try
                {
                    List<SettingParam> param = new List<SettingParam>();
                    //lng:
                    param.Add(new SettingParam() { paramname = "lng", lng = EnumLng.none.ToString() });
                    param.Add(new SettingParam() { paramname = "onduty", lng = EnumLng.none.ToString() });
                    bool result = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("method", "getsetting");
                    // The parameter list goes as one compact JSON string under "settings", next to
                    // method=getsetting.
                    dic.Add("settings", JsonConvert.SerializeObject(param, Formatting.None));
                    string data = frm.SybeTecHttpRequest("POST", "finger_api.php", dic,"");
                    JObject jData = null;
                    if (string.Compare("True", data) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(data) as JObject;
                        if (!CheckData.Check_Bool(jData[Resources.sSuccess]))
                            result = true;
                    }

                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        frm.BeginInvoke((Action)(() =>
                        {
                            // On success the settings and calendar members of the reply are
                            // serialized as JSON literals straight into a setOnDutyData call in
                            // the child frame "frame1"; the failure tip goes to the main frame.
                            if (result)
                                frm.Chromium.Browser.GetFrame("frame1").ExecuteJavaScript("setOnDutyData(" + JsonConvert.SerializeObject(jData["settings"], Formatting.None) + ", " + JsonConvert.SerializeObject(jData["calendar"], Formatting.None) + ")");
                            else
                                frm.Chromium.ExecuteJavascript("showError('" + TipsHelper.FailTips() + "')");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("保存排班设置失败：" + ex.ToString());
                }
            }).BeginInvoke(null, null);

        }
        /// <summary>
        /// Saves the onduty member of the page's argument on the server and, on success, stores it
        /// in the child frame as well.
        /// </summary>
        void SaveOnDutyInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                // Invoke the C# function asynchronously...
                new Action(() =>
                   {
                       try
                       {
                           Dictionary<string, string> dic = new Dictionary<string, string>();
                           // Only the onduty member is sent, as compact JSON that is then
                           // URL-encoded; for {"onduty":[1]} the value becomes %5b1%5d.
                           dic.Add("settings", HttpUtility.UrlEncode(JsonConvert.SerializeObject(data["onduty"], Formatting.None)));
                           // The current tick count makes each request URL distinct; server
                           // address and account id come from Config.
                           string url = Config.ServerURL + "finger_api.php?method=setting&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                           string response = RequestCommon.HttpGetData(url, "GetOnDutyInfo", dic);
                           bool success = false;
                           JObject jData = null;
                           string value = string.Empty;
                           if (string.Compare("True", response) != 0)
                           {
                               jData = JsonConvert.DeserializeObject(response) as JObject;
                               if (!CheckData.Check_Bool(jData[Resources.sSuccess]))
                                   success = true;
                               else
                                   value = CheckData.Check_String(jData[Resources.sValue]);
                           }

                           if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                           {
                               frm.BeginInvoke((Action)(() =>
                               {
                                   if (success)
                                   {
                                       // Stores the same onduty token that was sent as jQuery data
                                       // under calendarPeople on #choose-people in frame1.
                                       frm.Chromium.Browser.GetFrame("frame1").ExecuteJavaScript("$('#choose-people').data('calendarPeople', " + JsonConvert.SerializeObject(data["onduty"], Formatting.None) + ")");
                                       // The success tip is shown only after the frame data has
                                       // been set.
                                       frm.Chromium.ExecuteJavascript("showSuccess('" + TipsHelper.SuccessTips() + "')");
                                   }
                                   else
                                   {
                                       frm.Chromium.ExecuteJavascript("showError('" + TipsHelper.FailTips() + "')");
                                   }
                               }));
                           }
                       }
                       catch (Exception ex)
                       {
                           LogHelper.Log("获取排班设置失败：" + ex.ToString());
                       }
                   }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // Catches failures from reading or parsing the argument on the callback thread;
                // errors in the background work are logged by the inner catch.
                LogHelper.Log("获取排班设置失败：" + ex.ToString());
            }
        }
    }
    #endregion
}
