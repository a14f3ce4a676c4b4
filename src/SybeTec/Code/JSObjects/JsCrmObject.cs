using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System.Threading.Tasks;
using SybeTec.Form;
using SybeTec.Code.Common;
using SybeTec.Code.BLL;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SybeTec.Code.JSObjects
{
    public partial class JsCrmObject:JSObject
    {
        public void CrmExecuteSQL(JObject data)
        {
            JObject jData = data as JObject;
            bool success = true;
            this.X5X8EwDJyP.BeginInvoke(new Action(() =>
            {
                if (success)
                {
                    JObject result = new JObject();
                    var p = jData["keyWhere"] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(jData["keyWhere"]);
                    result.Add("keyWhere", p);
                    this.X5X8EwDJyP.Chromium.Browser.GetFrame("main").ExecuteJavaScript(CheckData.Check_String(data["token"]) + "','" +
                        Newtonsoft.Json.JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter)
                        + "')");
                }
                else
                {
                    this.X5X8EwDJyP.Chromium.ExecuteJavascript("crm_ExecuteSQL_CallBack({datajson:'" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.suNIaKQme() + "',ok:false})");
                }
            }));
        }

        public void CrmExecuteSelect(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string token = (string)CheckData.Check_String(data["token"]);
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["token"] = token;
                    string s = X5X8EwDJyP.SybeTecHttpRequest("v1/crm/post", "executeselect", dic, "");
                    bool success = false;
                    JObject result = null;
                    if (string.Compare("", s) != 0)
                    {
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject(s) as JObject;
                        if (!CheckData.Check_Bool(result["error"]))
                        {
                            success = true;
                        }
                    }
                    if (this.X5X8EwDJyP.IsHandleCreated && !this.X5X8EwDJyP.IsDisposed)
                    {
                        this.X5X8EwDJyP.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.X5X8EwDJyP.Chromium.ExecuteJavascript("crm_ExecuteSelect_CallBack('" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.IKye4w7mo() + "')");
                                this.X5X8EwDJyP.Chromium.Browser.GetFrame("main").ExecuteJavaScript("refresh()");
                            }
                            else
                            {
                                this.X5X8EwDJyP.Chromium.ExecuteJavascript(@"crm_ExecuteSelect_CallBack({datajson:'" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.b95x6tNEv() + "',ok:false})");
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
                string token = (string)CheckData.Check_String(data["token"]);
                bool success = true;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["token"] = token;
                
                string s = X5X8EwDJyP.SybeTecHttpRequest("v1/crm/post", "executescalar", dic, "");
                this.X5X8EwDJyP.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        this.X5X8EwDJyP.Chromium.ExecuteJavascript("crm_ExecuteScalar_CallBack('" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.IKye4w7mo() + "')");
                        this.X5X8EwDJyP.Chromium.Browser.GetFrame("main").ExecuteJavaScript("refresh()");
                    }
                    else
                    {
                        this.X5X8EwDJyP.Chromium.ExecuteJavascript("crm_ExecuteScalar_CallBack({datajson:'" + syZ7LKBQ11IID0v6vc.W0yXIRlskPmVjqlpXB.b95x6tNEv() + "',ok:false})");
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
