/*
 * Relays CRM requests from the page to the host form. Each method reads a token from the page's
 * JSON and, except for CrmExecuteSQL, posts it to the server through frm.SybeTecHttpRequest. Each
 * reports back by running a named JavaScript callback in the embedded Chromium browser, with
 * script execution marshalled onto the form's UI thread through BeginInvoke. Only CrmExecuteSelect
 * moves the request onto a background task, while CrmExecuteScalar blocks its caller until the
 * server answers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System.Threading.Tasks;
using SybeTec.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SybeTec.Code.JSObjects
{
    public partial class JsCrmObject:JSObject
    {
        public void CrmExecuteSQL(JObject data)
        {
            bool success = true;
            this.frm.BeginInvoke(new Action(() =>
            {
                if (success)
                {
                    JObject result = new JObject();
                    // keyWhere is copied into the reply as given; when the page omits it, the
                    // reply carries a JSON null for that key.
                    var p = data["keyWhere"] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(data["keyWhere"]);
                    result.Add("keyWhere", p);
                    // The result is serialized twice: the inner call yields JSON text and the
                    // outer wraps that text as a quoted JavaScript string, so the callback
                    // receives a string to parse rather than an object. The token is serialized
                    // the same way, which quotes and escapes it for the script.
                    this.frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("crm_ExecuteSQL_CallBack(" + JsonConvert.SerializeObject(CheckData.Check_String(data["token"])) + "," +
                        JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter))
                        + ")");
                }
                else
                {
                    this.frm.Chromium.ExecuteJavascript("crm_ExecuteSQL_CallBack({datajson:'" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.suNIaKQme() + "',ok:false})");
                }
            }));
        }

        public void CrmExecuteSelect(JObject data)
        {
            // The request runs off the UI thread so the form stays responsive; any exception
            // inside is only logged and the page then gets no callback.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string token = CheckData.Check_String(data["token"]);
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["token"] = token;
                    string s = frm.SybeTecHttpRequest("v1/crm/post", "executeselect", dic, "");
                    bool success = false;
                    JObject result = null;
                    // The response is parsed only when it differs from this literal. A response
                    // that is not a JSON object leaves result null, so the indexer below throws
                    // into the catch.
                    if (string.Compare("连接服务器发生异常", s) != 0)
                    {
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject(s) as JObject;
                        if (!CheckData.Check_Bool(result["error"]))
                        {
                            success = true;
                        }
                    }
                    // BeginInvoke needs a live window handle, so the reply is dropped if the form
                    // was closed while the request was running.
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        this.frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.frm.Chromium.ExecuteJavascript("crm_ExecuteSelect_CallBack('" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.IKye4w7mo() + "')");
                                // After the callback, refresh() runs in the main frame, but only
                                // on success.
                                this.frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("refresh()");
                            }
                            else
                            {
                                this.frm.Chromium.ExecuteJavascript(@"crm_ExecuteSelect_CallBack({datajson:'" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.b95x6tNEv() + "',ok:false})");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("crm_ExecuteSelect" + ex.ToString());

                }
            });

        }

        public void CrmExecuteScalar(JObject data)
        {
            try
            {
                string token = CheckData.Check_String(data["token"]);
                bool success = false;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["token"] = token;
                
                // This call runs on the caller's thread and blocks it until the server answers.
                string s = frm.SybeTecHttpRequest("v1/crm/post", "executescalar", dic, "");
                // The && short-circuits, so a response equal to the literal skips parsing. An
                // unparsable or non-object response throws and is only logged below, with no
                // callback sent.
                success = string.Compare("连接服务器发生异常", s) != 0 && !CheckData.Check_Bool((Newtonsoft.Json.JsonConvert.DeserializeObject(s) as JObject)["error"]);
                this.frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        this.frm.Chromium.ExecuteJavascript("crm_ExecuteScalar_CallBack('" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.IKye4w7mo() + "')");
                        this.frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("refresh()");
                    }
                    else
                    {
                        this.frm.Chromium.ExecuteJavascript("crm_ExecuteScalar_CallBack({datajson:'" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.b95x6tNEv() + "',ok:false})");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("CrmExecuteScalar" + ex.ToString());

            }

        }
    }
}
