using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.UIControl;
using SybeTec.Code.Common;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// CRM系统的JS类
    /// </summary>
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// 使用CRM服务器请求
        /// </summary>
        /// <param name="data"></param>
        public void UseCRMServerRequest(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string param = (string)CheckData.Check_String(data["params"]);
                    Dictionary<string, string> header = new Dictionary<string, string>();
                    header["params"] = param;

                    string result = this.MainForm.SybeTecHttpRequest("post", "/api/crm/request", header, "");
                    bool success = false;
                    JObject reqData = null;
                    if (string.Compare("success", result) != 0)
                    {
                        reqData = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(reqData["hasSelect"]))
                        {
                            success = true;
                        }
                    }

                    if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                    {
                        this.MainForm.BeginInvoke(new Action(delegate ()
                        {
                            if (success)
                            {
                                this.MainForm.Chromium.ExecuteJavascript("showSuccess('" + CrmMessages.GetSuccessMessage() + "')");
                                this.MainForm.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("refresh();");
                            }
                            else if ((string)CheckData.Check_String(reqData["content"]) == "exists")
                            {
                                this.MainForm.Chromium.ExecuteJavascript("showError('" + CrmMessages.GetContentMatchedMessage() + "')");
                            }
                            else
                            {
                                this.MainForm.Chromium.ExecuteJavascript("showError('" + CrmMessages.GetFailMessage() + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("CCClient JS => UseCRMServerRequest Error=> " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 使用CRM服务器请求（请求和返回数据都是Post类型的接口）
        /// </summary>
        /// <param name="data"></param>
        public void UseCRMServerRequest_Post_Post(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string param = (string)CheckData.Check_String(data["params"]);
                    string paramData = (string)CheckData.Check_String(data["data"]);
                    Dictionary<string, string> header = new Dictionary<string, string>();
                    header["params"] = param;
                    header["data"] = paramData;

                    string result = this.MainForm.SybeTecHttpRequest("post", "/api/crm/request_post", header, "");
                    bool success = false;
                    JObject reqData = null;
                    if (string.Compare("success", result) != 0)
                    {
                        reqData = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(reqData["hasSelect"]))
                        {
                            success = true;
                        }
                    }

                    if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                    {
                        this.MainForm.BeginInvoke(new Action(delegate () { CallBackResult_Fail((string)data["callBackFail"], success); }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("CCClient JS => UseCRMServerRequest_Post_Post Error=> " + ex.ToString());
                }
            });
        }
        
    }
}
