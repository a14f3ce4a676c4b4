using System;
using System.Collections.Generic;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.Event;
using SybeTec.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace SybeTec.Code.JSObjects
{
    public partial class JsOperatorObject : JSObject
    {
        private sealed class ResultCallback
        {
            public bool success;
            public RequestOwner parent;

            internal void Invoke()
            {
                if (success)
                {
                    parent.owner.settingForm.Chromium.ExecuteJavascript("successPrefix" + GoPVfHUZoLR71TfRZv.c0atsdwfXJZMLKy4w7.TlFcg7IY2J() + "scriptSuffix");
                    parent.owner.settingForm.Chromium.Browser.GetFrame("frameName").ExecuteJavaScript("frameScript");
                }
                else
                {
                    parent.owner.settingForm.Chromium.ExecuteJavascript("failurePrefix" + GoPVfHUZoLR71TfRZv.c0atsdwfXJZMLKy4w7.FQjcXPv70H() + "scriptSuffix");
                }
            }
        }

        private sealed class KeyRequest
        {
            public JObject data;
            public JsOperatorObject owner;

            internal void Run()
            {
                try
                {
                    KeyRequestCallback callback = new KeyRequestCallback();
                    callback.request = this;
                    Dictionary<string, string> strPostData = new Dictionary<string, string>();
                    strPostData["field"] = CheckData.Check_String(data["field"]);

                    string pageSource = owner.settingForm.SybeTecHttpRequest("POST", "KeyRequestUrl", strPostData, "");

                    callback.success = false;
                    JObject pageObject = null;
                    if (string.Compare("errorResponse", pageSource) != 0)
                    {
                        pageObject = JsonConvert.DeserializeObject(pageSource) as JObject;
                        if (!CheckData.Check_Bool(pageObject["flag"]))
                        {
                            callback.success = true;
                        }
                    }
                    if (owner.settingForm.IsHandleCreated && !owner.settingForm.IsDisposed)
                    {
                        owner.settingForm.BeginInvoke(new Action(callback.Invoke));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("function KeyRequest error:" + ex.ToString());
                }
            }
        }

        private sealed class KeyRequestCallback
        {
            public bool success;
            public KeyRequest request;

            internal void Invoke()
            {
                if (success)
                {
                    request.owner.settingForm.Chromium.ExecuteJavascript("successPrefix" + GoPVfHUZoLR71TfRZv.c0atsdwfXJZMLKy4w7.TlFcg7IY2J() + "scriptSuffix");
                    request.owner.settingForm.Chromium.Browser.GetFrame("frameName").ExecuteJavaScript("frameScript");
                }
                else
                {
                    request.owner.settingForm.Chromium.ExecuteJavascript("failurePrefix" + GoPVfHUZoLR71TfRZv.c0atsdwfXJZMLKy4w7.FQjcXPv70H() + "scriptSuffix");
                }
            }
        }

        private sealed partial class FormRequest
        {
            public JObject data;
            public JsOperatorObject owner;

            internal void Run()
            {
                try
                {
                    FormRequestCallback callback = new FormRequestCallback();
                    callback.request = this;
                    Dictionary<string, string> strPostData = new Dictionary<string, string>();
                    strPostData["field1"] = CheckData.Check_String(data["field1"]);
                    strPostData["field2"] = CheckData.Check_String(data["field2"]);
                    strPostData["field3"] = CheckData.Check_String(data["field3"]);
                    strPostData["field4"] = CheckData.Check_String(data["field4"]);
                    strPostData["field5"] = CheckData.Check_String(data["field5"]);
                    strPostData["field6"] = CheckData.Check_String(data["field6"]);
                    strPostData["field7"] = CheckData.Check_String(data["field7"]);
                    strPostData["field8"] = CheckData.Check_String(data["field8"]);
                    strPostData["field9"] = CheckData.Check_String(data["field9"]);

                    string pageSource = owner.settingForm.SybeTecHttpRequest("POST", "FormRequestUrl", strPostData, "");

                    callback.success = false;
                    JObject pageObject = null;
                    callback.error = string.Empty;
                    if (string.Compare("errorResponse", pageSource) != 0)
                    {
                        pageObject = JsonConvert.DeserializeObject(pageSource) as JObject;
                        if (!CheckData.Check_Bool(pageObject["flag"]))
                        {
                            callback.success = true;
                        }
                        else
                        {
                            callback.error = CheckData.Check_String(pageObject["resMessage"]);
                        }
                    }
                    if (owner.settingForm.IsHandleCreated && !owner.settingForm.IsDisposed)
                    {
                        owner.settingForm.BeginInvoke(new Action(callback.Invoke));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("function FormRequest error:" + ex.ToString());
                }
            }
        }
    }
}
