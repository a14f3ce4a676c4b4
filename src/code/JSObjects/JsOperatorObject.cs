using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    public partial class JsOperatorObject : Chromium.WebBrowser.JSObject
    {
        private void LoadOperatorData()
        {
            try
            {
                var res = this.nG7wqXDwEg.SybeTecHttpRequest("nWinFormium", "operator/list", null, "");

                var success = false;
                Newtonsoft.Json.Linq.JObject json = null;
                Newtonsoft.Json.Linq.JObject data = null;
                if (string.Compare("0", res) != 0)
                {
                    json = Newtonsoft.Json.JsonConvert.DeserializeObject(res) as Newtonsoft.Json.Linq.JObject;
                    if (!SybeTec.Code.Common.CheckData.Check_Bool(json["success"]))
                    {
                        success = true;
                        if (json["data"]["dbMap"] != null)
                            dsHwRV5dK8 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.OperatorItem>>(json["data"]["dbMap"].ToString());
                        if (json["data"]["roleMap"] != null)
                            awow4Im4Ka = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.OperatorGroupItem>>(json["data"]["roleMap"].ToString());
                        //roleLevelMap角色
                        if (json["data"]["roleLevelMap"] != null)
                            lj9wiY4YWI = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.RoleItem>>(json["data"]["roleLevelMap"].ToString());
                        if (lj9wiY4YWI != null)
                        {
                            foreach (var r in lj9wiY4YWI)
                            {
                                r.plist = SybeTec.Code.Common.PermissionHelper.GetOperatorPermissionString(r.permission);
                            }
                        }
                        //pageMap页面权限
                        if (json["data"]["pageMap"] != null)
                            OC4wOeExCq = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.GeneralItem>>(json["data"]["pageMap"].ToString());

                        data = new Newtonsoft.Json.Linq.JObject();
                        data.Add("dbMap", dsHwRV5dK8 == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(dsHwRV5dK8));
                        data.Add("roleMap", awow4Im4Ka == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(awow4Im4Ka));
                        data.Add("roleLevelMap", lj9wiY4YWI == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(lj9wiY4YWI));
                        data.Add("pageMap", OC4wOeExCq == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(OC4wOeExCq));
                    }
                }

                if (this.nG7wqXDwEg.IsHandleCreated && !this.nG7wqXDwEg.IsDisposed)
                {
                    this.nG7wqXDwEg.BeginInvoke(new Action(() => OnOperatorDataLoaded(success, data)));
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("operatorManager_jsEditOperator_Execute_ERR:" + ex.ToString());
            }
        }

        private void ShowOperatorList(JObject data)
        {
            try
            {
                var category = SybeTec.Code.Common.CheckData.Check_String(data["category"]);
                var operatorname = SybeTec.Code.Common.CheckData.Check_String(data["operatorname"]);
                string key = "KEY_Dbs2";
                if (string.Compare(category, "all") != 0)
                {
                    key = key + "(" + category + ")";
                }
                List<SybeTec.Code.Models.DummyOperatorItem> list = SybeTec.Code.Common.OperatorCacheManager.GetCacheList<SybeTec.Code.Models.DummyOperatorItem>(key, "");
                if (!string.IsNullOrEmpty(operatorname))
                {
                    list = list.Where(r => r.operatorname.IndexOf(operatorname) > -1).ToList();
                }
                this.nG7wqXDwEg.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.showOperators(" + Newtonsoft.Json.JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("operatorManager_ShowOperatorList_ERR:" + ex.ToString());
            }
        }

        private void UpdateOperator(JObject data)
        {
            try
            {
                Dictionary<string, string> data2 = new Dictionary<string, string>();
                data2["data"] = SybeTec.Code.Common.CheckData.Check_String(data["data"]);
                var res = this.nG7wqXDwEg.SybeTecHttpRequest("nWinFormium", "operator/update", data2, "");

                var success = false;
                var error = string.Empty;
                Newtonsoft.Json.Linq.JObject json = null;
                if (string.Compare("0", res) != 0)
                {
                    json = Newtonsoft.Json.JsonConvert.DeserializeObject(res) as Newtonsoft.Json.Linq.JObject;
                    if (!SybeTec.Code.Common.CheckData.Check_Bool(json["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = SybeTec.Code.Common.CheckData.Check_String(json["msg"]);
                    }
                }
                if (this.nG7wqXDwEg.IsHandleCreated && !this.nG7wqXDwEg.IsDisposed)
                {
                    this.nG7wqXDwEg.BeginInvoke(new Action(() =>
                    {
                        this.nG7wqXDwEg.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript(Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            success = success,
                            error = error
                        }, Newtonsoft.Json.Formatting.None));
                    }));
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("operatorManager_jsOperatorUpdate_Execute_ERR:" + ex.ToString());
            }
        }
    }
}
