using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Forms;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 操作员管理：宿主窗口，操作员数据的读取与回传，页面请求的处理
    /// </summary>
    public partial class JsOperatorObject
    {
        private frmSetting settingForm;

        //读取操作员、分组、角色数据到缓存
        private void GetCachedData_OperatorList(JObject data, string name)
        {
            LoadOperatorData();
        }

        //操作员数据读取完成，回传页面
        private void OnOperatorDataLoaded(bool success, JObject data)
        {
            if (success)
            {
                settingForm.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.loadOperatorData(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
            }
            else
            {
                settingForm.Chromium.ExecuteJavascript("showErrorTip('" + MessageResource.LoadFailed + "');");
            }
        }

        private sealed class RequestOwner
        {
            public JsOperatorObject owner;
        }

        private sealed partial class FormRequest
        {
            private sealed class FormRequestCallback
            {
                public FormRequest request;
                public bool success;
                public string error;

                internal void Invoke()
                {
                    frmSetting form = request.owner.settingForm;
                    if (success)
                    {
                        form.Chromium.ExecuteJavascript("successPrefix" + GoPVfHUZoLR71TfRZv.c0atsdwfXJZMLKy4w7.TlFcg7IY2J() + "scriptSuffix");
                        form.Chromium.Browser.GetFrame("frameName").ExecuteJavaScript("frameScript");
                    }
                    else
                    {
                        form.Chromium.ExecuteJavascript("failurePrefix" + (string.IsNullOrEmpty(error) ? GoPVfHUZoLR71TfRZv.c0atsdwfXJZMLKy4w7.FQjcXPv70H() : error) + "scriptSuffix");
                    }
                }
            }
        }

        /// <summary>
        /// 操作员管理页面的请求：列表取自缓存，增删改提交服务端，成功后重新读取缓存
        /// </summary>
        private sealed class HandlerMgr
        {
            public static readonly HandlerMgr Instance = new HandlerMgr();

            //按分类和名称显示操作员
            public void OperatorList(JsOperatorObject obj, string cachedata, JObject data)
            {
                obj.ShowOperatorList(data);
            }

            //从服务端重新读取缓存
            public void SetCachedData_OperatorList(JsOperatorObject obj, string cachedata, JObject data)
            {
                obj.LoadOperatorData();
            }

            //清除缓存，下次显示列表时重新读取
            public void ClearCachedData_OperatorList(JsOperatorObject obj, string cachedata, JObject data)
            {
                obj.operator_cachedata = null;
                obj.group_cachedata = null;
                obj.role_cachedata = null;
                obj.general_cachedata = null;
            }

            public void AddOperator(JsOperatorObject obj, string cachedata, JObject data)
            {
                Submit(obj, "operator/add", data);
            }

            public void DeleteOperator(JsOperatorObject obj, string cachedata, JObject data)
            {
                Submit(obj, "operator/delete", data);
            }

            //保存：新增(operatorid为0)或修改
            public void CommSave(JsOperatorObject obj, string cachedata, JObject data)
            {
                Submit(obj, "operator/save", data);
            }

            //修改操作员
            public void CommChange(JsOperatorObject obj, string cachedata, JObject data)
            {
                obj.UpdateOperator(data);
            }

            //重新读取操作员数据
            public void CommGetData(JsOperatorObject obj, string cachedata, JObject data)
            {
                obj.LoadOperatorData();
            }

            //从缓存取要编辑的操作员
            public void CommGetDataEdit(JsOperatorObject obj, string cachedata, JObject data)
            {
                List<OperatorItem> list = JsonConvert.DeserializeObject<List<OperatorItem>>(cachedata) ?? new List<OperatorItem>();
                OperatorItem item = list.FirstOrDefault(r => r.operatorid == CheckData.Check_Long(data["operatorid"]));
                if (!obj.settingForm.IsHandleCreated || obj.settingForm.IsDisposed) return;
                obj.settingForm.BeginInvoke(new Action(() =>
                {
                    obj.settingForm.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.showEditData(" + JsonConvert.SerializeObject(item, Formatting.None, Consts.DateTimeConverter) + ");");
                }));
            }

            public void CommDelete(JsOperatorObject obj, string cachedata, JObject data)
            {
                Submit(obj, "operator/delete", data);
            }

            //初始化页面数据
            public void InitActiveX(JsOperatorObject obj)
            {
                obj.LoadOperatorData();
            }

            private void Submit(JsOperatorObject obj, string act, JObject data)
            {
                try
                {
                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                    postdata["data"] = CheckData.Check_String(data["data"]);
                    string res = obj.settingForm.SybeTecHttpRequest("nWinFormium", act, postdata, "");
                    JObject json = JsonConvert.DeserializeObject(res) as JObject;
                    bool success = !CheckData.Check_Bool(json["success"]);
                    string error = success ? string.Empty : CheckData.Check_String(json["msg"]);
                    if (success)
                    {
                        obj.LoadOperatorData();
                    }
                    if (obj.settingForm.IsHandleCreated && !obj.settingForm.IsDisposed)
                    {
                        obj.settingForm.BeginInvoke(new Action(() =>
                        {
                            obj.settingForm.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.showResult(" + JsonConvert.SerializeObject(new { success = success, error = error }, Formatting.None) + ");");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("operatorManager_" + act + "_ERR:" + ex.ToString());
                    if (obj.settingForm.IsHandleCreated && !obj.settingForm.IsDisposed)
                        obj.settingForm.BeginInvoke(new Action(() => obj.settingForm.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.showResult(" + JsonConvert.SerializeObject(new { success = false, error = string.Empty }, Formatting.None) + ");")));
                }
            }
        }
    }
}
