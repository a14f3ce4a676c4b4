/*
 * Loads operator, role-group, role-level and page-permission lists from the server into instance
 * caches, filters cached operators for the "operatorManager" frame, and posts operator updates and
 * reports the result back to that frame. The HTTP calls run on the calling thread. Load and update
 * results reach the UI through settingForm.BeginInvoke, and only while the form has a handle and
 * is not disposed. In both request methods, a response of exactly "0" skips parsing, and success
 * is set only when Check_Bool of the "success" value returns false.
 */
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
                // Asks for the whole operator dataset with no request parameters.
                var res = this.settingForm.SybeTecHttpRequest("nWinFormium", "operator/list", null, "");

                var success = false;
                Newtonsoft.Json.Linq.JObject json = null;
                Newtonsoft.Json.Linq.JObject data = null;
                // On a "0" reply, success stays false and data stays null, but
                // OnOperatorDataLoaded is still posted below.
                if (string.Compare("0", res) != 0)
                {
                    json = Newtonsoft.Json.JsonConvert.DeserializeObject(res) as Newtonsoft.Json.Linq.JObject;
                    if (!SybeTec.Code.Common.CheckData.Check_Bool(json["success"]))
                    {
                        success = true;
                        // Each section is optional. A missing key leaves that cache field holding
                        // whatever it held before, so earlier cached data can survive a partial
                        // reply.
                        if (json["data"]["dbMap"] != null)
                            operator_cachedata = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.OperatorItem>>(json["data"]["dbMap"].ToString());
                        if (json["data"]["roleMap"] != null)
                            group_cachedata = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.OperatorGroupItem>>(json["data"]["roleMap"].ToString());
                        //roleLevelMap角色
                        if (json["data"]["roleLevelMap"] != null)
                            role_cachedata = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.RoleItem>>(json["data"]["roleLevelMap"].ToString());
                        // Fills plist for every cached role from its permission value, so the
                        // string form travels with the role in the payload built below.
                        if (role_cachedata != null)
                        {
                            foreach (var r in role_cachedata)
                            {
                                r.plist = SybeTec.Code.PermissionHelper.GetOperatorPermissionString(r.permission);
                            }
                        }
                        //pageMap页面权限
                        if (json["data"]["pageMap"] != null)
                            general_cachedata = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SybeTec.Code.Models.GeneralItem>>(json["data"]["pageMap"].ToString());

                        // The payload is rebuilt from the cache fields rather than copied from the
                        // reply, so it carries the computed plist values. A null cache becomes a
                        // null token under its key, so all four keys are always present.
                        data = new Newtonsoft.Json.Linq.JObject();
                        data.Add("dbMap", operator_cachedata == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(operator_cachedata));
                        data.Add("roleMap", group_cachedata == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(group_cachedata));
                        data.Add("roleLevelMap", role_cachedata == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(role_cachedata));
                        data.Add("pageMap", general_cachedata == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(general_cachedata));
                    }
                }

                // BeginInvoke on a form without a handle, or on a disposed form, throws, so in
                // those cases the result is dropped.
                if (this.settingForm.IsHandleCreated && !this.settingForm.IsDisposed)
                {
                    this.settingForm.BeginInvoke(new Action(() => OnOperatorDataLoaded(success, data)));
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; no callback is posted, so the page gets no answer
                // for this load.
                SybeTec.Code.Common.LogHelper.Log("operatorManager_jsEditOperator_Execute_ERR:" + ex.ToString());
            }
        }

        private void ShowOperatorList(JObject data)
        {
            try
            {
                var category = SybeTec.Code.Common.CheckData.Check_String(data["category"]);
                var operatorname = SybeTec.Code.Common.CheckData.Check_String(data["operatorname"]);
                string key = "";
                // For "all" the key stays empty. Otherwise, for example, a category of "3" gives
                // the key "groupid=3".
                if (string.Compare(category, "all") != 0)
                {
                    key = "groupid=" + SybeTec.Code.Common.CheckData.Check_Long(category);
                }
                List<SybeTec.Code.Models.DummyOperatorItem> list = SybeTec.Code.OperatorCacheManager.GetCacheList<SybeTec.Code.Models.DummyOperatorItem>(key, "");
                if (!string.IsNullOrEmpty(operatorname))
                {
                    // Keeps operators whose name contains the search text, using the default
                    // culture-sensitive, case-sensitive IndexOf.
                    list = list.Where(r => r.operatorname.IndexOf(operatorname) > -1).ToList();
                }
                // Runs on the calling thread without BeginInvoke, passing the filtered list as
                // compact JSON into OperatorCfg.showOperators.
                this.settingForm.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.showOperators(" + Newtonsoft.Json.JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None) + ");");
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
                // The page's "data" value is forwarded as a single string field, unparsed.
                data2["data"] = SybeTec.Code.Common.CheckData.Check_String(data["data"]);
                var res = this.settingForm.SybeTecHttpRequest("nWinFormium", "operator/update", data2, "");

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
                        // When the success test fails, the server's "msg" becomes the error text
                        // shown to the page.
                        error = SybeTec.Code.Common.CheckData.Check_String(json["msg"]);
                    }
                }
                // On a "0" reply, the page still receives success false with an empty error
                // string.
                if (this.settingForm.IsHandleCreated && !this.settingForm.IsDisposed)
                {
                    this.settingForm.BeginInvoke(new Action(() =>
                    {
                        // Sends an object shaped as {"success":…,"error":…} to
                        // OperatorCfg.showResult on the UI thread.
                        this.settingForm.Chromium.Browser.GetFrame("operatorManager").ExecuteJavaScript("OperatorCfg.showResult(" + Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            success = success,
                            error = error
                        }, Newtonsoft.Json.Formatting.None) + ");");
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
