using System;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// JsCrmObject的其余函数（CRM服务器请求、记录保存读取、验证码登录、扩展数据、导出Excel）在页面上的注册：
    /// 每个函数以方法名注册，参数为一个JSON对象，在线程池中执行
    /// </summary>
    public partial class JsCrmObject
    {
        void RegisterCrmRequests()
        {
            this.RegisterAsyncJsFunction("CrmExecuteSQL", (s, e) => RunWithData(e, CrmExecuteSQL));
            this.RegisterAsyncJsFunction("CrmExecuteSelect", (s, e) => RunWithData(e, CrmExecuteSelect));
            this.RegisterAsyncJsFunction("CrmExecuteScalar", (s, e) => RunWithData(e, CrmExecuteScalar));
            this.RegisterAsyncJsFunction("UseCRMServerRequest", (s, e) => RunWithData(e, UseCRMServerRequest));
            this.RegisterAsyncJsFunction("UseCRMServerRequest_Post_Post", (s, e) => RunWithData(e, UseCRMServerRequest_Post_Post));
            this.RegisterAsyncJsFunction("SendDataRequestX", (s, e) => RunWithData(e, SendDataRequestX));
            this.RegisterAsyncJsFunction("SaveRecord", (s, e) => RunWithData(e, SaveRecord));
            this.RegisterAsyncJsFunction("LoadRecord", (s, e) => RunWithData(e, LoadRecord));
            this.RegisterAsyncJsFunction("GetVerifyCodeWorker", (s, e) => new Action(() => GetVerifyCodeWorker(ShowVerifyCode)).BeginInvoke(null, null));
            this.RegisterAsyncJsFunction("VerifyCodeWorker", (s, e) => RunWithData(e, VerifyCodeWorker));
            this.RegisterAsyncJsFunction("GetExpendData", (s, e) => RunWithData(e, data => new CrmDataClosure { data = data, owner = this }.Run()));
            this.RegisterAsyncJsFunction("saveExcelFile", (s, e) => RunWithData(e, data => saveExcelFile(new BrowserControl(this.frm), null, 0, 0, data)));
        }

        void RunWithData(CfrV8HandlerExecuteEventArgs e, Action<JObject> handler)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                new Action(() => handler(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCrmObject: " + ex.ToString());
            }
        }

        /// <summary>
        /// 验证码取回后：成功时把验证码（key和图片）交给页面，失败时提示
        /// </summary>
        void ShowVerifyCode(bool success, JObject jData)
        {
            if (success)
                this.frm.Chromium.ExecuteJavascript("showCrmVerifyCode(" + JsonConvert.SerializeObject(jData["data"]) + ");");
            else
                this.frm.Chromium.ExecuteJavascript("showCrmError('" + "failed" + "');");
        }

        /// <summary>
        /// 请求结束后（界面线程）：失败时调用页面给的失败回调，成功时提示成功
        /// </summary>
        void CallBackResult_Fail(string callBackFail, bool success)
        {
            if (success)
                this.frm.Chromium.ExecuteJavascript("showSuccess('" + CrmMessages.GetSuccessMessage() + "')");
            else if (!string.IsNullOrEmpty(callBackFail))
                this.frm.Chromium.ExecuteJavascript(callBackFail + "()");
        }

        private sealed partial class ExpendDataResult
        {
            /// <summary>
            /// 扩展数据取回后（界面线程）：成功时交给页面，失败时提示
            /// </summary>
            internal void ShowExpendData()
            {
                if (success)
                    this.request.owner.frm.Chromium.ExecuteJavascript("GetExpendDataCallBack(" + JsonConvert.SerializeObject(jData["data"]) + ")");
                else
                    this.request.owner.frm.Chromium.ExecuteJavascript("showError('" + CrmMessages.GetFailMessage() + "')");
            }
        }
    }
}
