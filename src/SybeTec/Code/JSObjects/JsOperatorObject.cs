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
            public fz parent;

            internal void Invoke()
            {
                if (success)
                {
                    parent.yy.settingForm.Chromium.ExecuteJavascript(StringTable.Get(118624) + Messages.SaveSucceeded() + StringTable.Get(5332));
                    parent.yy.settingForm.Chromium.Browser.GetFrame(StringTable.Get(13426)).ExecuteJavaScript(StringTable.Get(124112));
                }
                else
                {
                    parent.yy.settingForm.Chromium.ExecuteJavascript(StringTable.Get(34650) + Messages.OperationFailed() + StringTable.Get(5332));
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
                    strPostData[StringTable.Get(124492)] = CheckData.Check_String(data[StringTable.Get(124492)]);

                    string pageSource = owner.settingForm.SybeTecHttpRequest("POST", StringTable.Get(124522), strPostData, "");

                    callback.success = false;
                    JObject pageObject = null;
                    if (string.Compare(StringTable.Get(16326), pageSource) != 0)
                    {
                        pageObject = JsonConvert.DeserializeObject(pageSource) as JObject;
                        if (!CheckData.Check_Bool(pageObject[StringTable.Get(18720)]))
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
                    request.owner.settingForm.Chromium.ExecuteJavascript(StringTable.Get(118624) + Messages.SaveSucceeded() + StringTable.Get(5332));
                    request.owner.settingForm.Chromium.Browser.GetFrame(StringTable.Get(13426)).ExecuteJavaScript(StringTable.Get(124112));
                }
                else
                {
                    request.owner.settingForm.Chromium.ExecuteJavascript(StringTable.Get(34650) + Messages.OperationFailed() + StringTable.Get(5332));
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
                    ge callback = new ge();
                    callback.zi = this;
                    Dictionary<string, string> strPostData = new Dictionary<string, string>();
                    strPostData[StringTable.Get(10484)] = CheckData.Check_String(data[StringTable.Get(10484)]);
                    strPostData[StringTable.Get(124548)] = CheckData.Check_String(data[StringTable.Get(124548)]);
                    strPostData[StringTable.Get(122296)] = CheckData.Check_String(data[StringTable.Get(122296)]);
                    strPostData[StringTable.Get(8880)] = CheckData.Check_String(data[StringTable.Get(8880)]);
                    strPostData[StringTable.Get(8902)] = CheckData.Check_String(data[StringTable.Get(8902)]);
                    strPostData[StringTable.Get(8926)] = CheckData.Check_String(data[StringTable.Get(8926)]);
                    strPostData[StringTable.Get(13842)] = CheckData.Check_String(data[StringTable.Get(13842)]);
                    strPostData[StringTable.Get(116682)] = CheckData.Check_String(data[StringTable.Get(116682)]);
                    strPostData[StringTable.Get(124440)] = CheckData.Check_String(data[StringTable.Get(124440)]);

                    string pageSource = owner.settingForm.SybeTecHttpRequest("POST", StringTable.Get(124568), strPostData, "");

                    callback.success = false;
                    JObject pageObject = null;
                    callback.error = string.Empty;
                    if (string.Compare(StringTable.Get(16326), pageSource) != 0)
                    {
                        pageObject = JsonConvert.DeserializeObject(pageSource) as JObject;
                        if (!CheckData.Check_Bool(pageObject[StringTable.Get(18720)]))
                        {
                            callback.success = true;
                        }
                        else
                        {
                            callback.error = CheckData.Check_String(pageObject[StringTable.Get(18840)]);
                        }
                    }
                    if (owner.settingForm.IsHandleCreated && !owner.settingForm.IsDisposed)
                    {
                        owner.settingForm.BeginInvoke(new Action(callback.zj));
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
