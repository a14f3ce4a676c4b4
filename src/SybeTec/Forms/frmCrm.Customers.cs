using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.JSObjects;
using SybeTec.Code.Models;

namespace SybeTec.Forms
{
    /// <summary>
    /// 客户管理：JsCrmObject的各JS方法（在线程池中调用）的实现。
    /// 客户和客户类型从本地CRM库读取（由同步写入），写操作先提交服务器，再把服务器返回的数据写入本地库。
    /// 结果交给页面传入的回调函数（参数callback）
    /// </summary>
    public partial class frmCrm
    {
        public frmCrm()
        {
            InitializeComponent();
            this.GlobalObject.Add("JsCrmObject", new JsCrmObject(this));
            this.GlobalObject.AddFunction("ShowDevTools").Execute += ShowDevToolsFunction_Execute;
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
        }

        /// <summary>
        /// 分页查询客户（本地库），并统计当前条件下各类型、各分组的客户数
        /// </summary>
        public void GetCustomerByWhere(JObject data)
        {
            try
            {
                int currPage = Math.Max(1, CheckData.Check_Int(data["currPage"]));
                int pageSize = CheckData.Check_Int(data["pageSize"]);
                if (pageSize <= 0) pageSize = 20;
                string sql = CustomerWhere(data);
                long tagid = CheckData.Check_Long(data["tagid"]);
                int recordCount = 0;
                CRMData crm = new CRMData();
                List<CustomItem> list = tagid > 0
                    ? crm.GetCustomListFromView(currPage, pageSize, ref recordCount, Join(sql, "tagid=" + tagid), " order by updatetime desc")
                    : crm.GetCustomList(currPage, pageSize, ref recordCount, sql, " order by updatetime desc");
                List<DictionaryItem> dict = crm.GetGroupTagCount(SettingCacheManager.GetCacheList<DictionaryItem>("(kind=1 or kind=2) and isdel=0", "seq"), sql);

                JObject result = new JObject();
                result.Add("rows", JToken.FromObject(list));
                result.Add("currPage", currPage);
                result.Add("pageSize", pageSize);
                result.Add("totalPage", (int)Math.Ceiling((double)recordCount / pageSize));
                result.Add("totalCount", recordCount);
                result.Add("tags", JToken.FromObject(dict.Where(d => d.kind == 1).ToList()));
                result.Add("groups", JToken.FromObject(dict.Where(d => d.kind == 2).ToList()));
                CallBack(data, result);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerByWhere:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 添加或修改客户：服务器保存后返回客户和它的类型，新客户写入本地库，已有客户更新本地的客户和类型
        /// </summary>
        public void AddCustomer(JObject data)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["custom"] = JsonConvert.SerializeObject(data);
                JObject jData = CrmRequest("AddCustomer", dic);
                if (jData == null) return;
                CustomItem item = jData["data"]["custom"].ToObject<CustomItem>();
                List<CustomTagItem> tags = jData["data"]["tags"].ToObject<List<CustomTagItem>>();
                CRMData crm = new CRMData();
                if (crm.GetCustomItemByID(item.customid) == null)
                {
                    crm.UpdateLocalData(tags, new List<CustomItem> { item });
                }
                else
                {
                    crm.UpdateCustomItem(item);
                    List<CustomTagItem> localTags = crm.GetCustomTagList(item.customid);
                    foreach (CustomTagItem tag in localTags ?? new List<CustomTagItem>())
                    {
                        if (!tags.Any(t => t.id == tag.id))
                        {
                            tag.isdel = 1;
                            crm.AddCustomTagItem(tag);
                        }
                    }
                    foreach (CustomTagItem tag in tags)
                    {
                        crm.AddCustomTagItem(tag);
                    }
                }
                ShowSuccess(Prompts.SucceededText());
                CallBack(data, JToken.FromObject(item));
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddCustomer:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 客户详情和它的类型（本地库）
        /// </summary>
        public void GetCustomerInfoByID(JObject data)
        {
            try
            {
                string customid = CheckData.Check_String(data["customid"]);
                CRMData crm = new CRMData();
                CustomItem item = crm.GetCustomItemByID(customid);
                if (item == null)
                {
                    ShowError("客户不存在");
                    return;
                }
                JObject result = new JObject();
                result.Add("custom", JToken.FromObject(item));
                result.Add("tags", JToken.FromObject(crm.GetCustomTagList(customid) ?? new List<CustomTagItem>()));
                CallBack(data, result);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerInfoByID:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 分页读取客户的跟进记录（服务器）
        /// </summary>
        public void GetCustomerServicesInfoByID(JObject data)
        {
            try
            {
                int currPage = Math.Max(1, CheckData.Check_Int(data["currPage"]));
                int pageSize = CheckData.Check_Int(data["pageSize"]);
                if (pageSize <= 0) pageSize = 20;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["customid"] = CheckData.Check_String(data["customid"]);
                dic["currPage"] = currPage.ToString();
                dic["pageSize"] = pageSize.ToString();
                JObject jData = CrmRequest("GetCustomerServicesInfoByID", dic);
                if (jData == null) return;
                JObject result = new JObject();
                result.Add("rows", jData["data"]);
                result.Add("currPage", currPage);
                result.Add("pageSize", pageSize);
                result.Add("totalPage", (int)Math.Ceiling(CheckData.Check_Double(jData["total"]) / pageSize));
                result.Add("totalCount", CheckData.Check_Int(jData["total"]));
                CallBack(data, result);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerServicesInfoByID:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 添加客户的跟进记录（工单）
        /// </summary>
        public void AddCustomerServices(JObject data)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["customid"] = CheckData.Check_String(data["customid"]);
                dic["content"] = CheckData.Check_String(data["content"]);
                dic["status"] = CheckData.Check_String(data["status"]);
                JObject jData = CrmRequest("AddCustomerServices", dic);
                if (jData == null) return;
                ShowSuccess(Prompts.SucceededText());
                CallBack(data, jData["data"]);
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddCustomerServices:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 更改工单（跟进记录）的状态
        /// </summary>
        public void ChangeOrderStatus(JObject data)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["id"] = CheckData.Check_String(data["id"]);
                dic["status"] = CheckData.Check_String(data["status"]);
                JObject jData = CrmRequest("ChangeOrderStatus", dic);
                if (jData == null) return;
                ShowSuccess(CrmMessages.GetSuccessMessage());
                CallBack(data, jData["data"]);
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChangeOrderStatus:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 按分组和名称查找客服（本地缓存），供选择客户负责人
        /// </summary>
        public void GetUserByWhere(JObject data)
        {
            try
            {
                List<string> where = new List<string>();
                long groupid = CheckData.Check_Long(data["groupid"]);
                if (groupid > 0) where.Add("groupid=" + groupid);
                string keyword = Escape(CheckData.Check_String(data["keyword"]));
                if (keyword != "") where.Add("(operatorname like '%" + keyword + "%' or friendlyname like '%" + keyword + "%')");
                List<SimpleOperatorItem> list = OperatorCacheManager.GetCacheList<SimpleOperatorItem>(string.Join(" and ", where), "operatorid");
                JObject result = new JObject();
                result.Add("rows", JToken.FromObject(list));
                CallBack(data, result);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetUserByWhere:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 设置客户负责人：服务器修改后更新本地库
        /// </summary>
        public void SetCustomerOwner(JObject data)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["customid"] = CheckData.Check_String(data["customid"]);
                dic["owner"] = CheckData.Check_String(data["owner"]);
                JObject jData = CrmRequest("SetCustomerOwner", dic);
                if (jData == null) return;
                CustomItem item = jData["data"].ToObject<CustomItem>();
                Dictionary<string, object> columns = new Dictionary<string, object>();
                columns["owner"] = item.owner;
                columns["modifier"] = item.modifier;
                columns["updatetime"] = item.updatetime;
                columns["ticks"] = item.ticks;
                if (!new CRMData().UpdateCustomColumns(item.customid, columns))
                {
                    ShowError(CrmMessages.GetFailMessage());
                    return;
                }
                ShowSuccess(CrmMessages.GetSuccessMessage());
                CallBack(data, JToken.FromObject(item));
            }
            catch (Exception ex)
            {
                LogHelper.Log("SetCustomerOwner:" + ex.ToString());
                ShowError(CrmMessages.GetFailMessage());
            }
        }

        /// <summary>
        /// 把查询条件下的全部客户导出到Excel文件（xls或xlsx）
        /// </summary>
        public void OutResult(JObject data, string filename)
        {
            try
            {
                string sql = CustomerWhere(data);
                long tagid = CheckData.Check_Long(data["tagid"]);
                int recordCount = 0;
                CRMData crm = new CRMData();
                List<CustomItem> list = tagid > 0
                    ? crm.GetCustomListFromView(1, int.MaxValue, ref recordCount, Join(sql, "tagid=" + tagid), " order by updatetime desc")
                    : crm.GetCustomList(1, int.MaxValue, ref recordCount, sql, " order by updatetime desc");
                Dictionary<string, string> col = new Dictionary<string, string>();
                col.Add("name", "姓名");
                col.Add("sex", "性别");
                col.Add("tel", "电话");
                col.Add("company", "公司");
                col.Add("email", "邮箱");
                col.Add("address", "地址");
                col.Add("owner", "负责人");
                col.Add("createtime", "创建时间");
                DataTable table = new DataTable();
                foreach (string key in col.Keys) table.Columns.Add(key);
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                foreach (CustomItem item in list)
                {
                    SimpleOperatorItem owner = operators.FirstOrDefault(o => o.operatorid == item.owner);
                    table.Rows.Add(item.name, item.sex == 1 ? "男" : item.sex == 2 ? "女" : "未知", item.tel, item.company, item.email, item.address,
                        owner == null ? "" : owner.operatorname, item.createtime.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                if (table.Rows.Count > 0 && NPOIHelper.PageSaveToXls(filename, table, col))
                    ShowSuccess("导出成功");
                else
                    ShowError("导出失败");
            }
            catch (Exception ex)
            {
                LogHelper.Log("OutResult:" + ex.ToString());
                ShowError("导出失败");
            }
        }

        /// <summary>
        /// 页面的查询条件转为本地库的条件：关键词（姓名、电话、公司、邮箱、QQ、微信）、分组、负责人
        /// </summary>
        static string CustomerWhere(JObject data)
        {
            string sql = "";
            string keyword = Escape(CheckData.Check_String(data["keyword"]));
            if (keyword != "")
            {
                sql = Join(sql, "(name like '%" + keyword + "%' or tel like '%" + keyword + "%' or company like '%" + keyword + "%' or email like '%"
                    + keyword + "%' or qq like '%" + keyword + "%' or weixin like '%" + keyword + "%')");
            }
            long groupid = CheckData.Check_Long(data["groupid"]);
            if (groupid > 0) sql = Join(sql, "groupid=" + groupid);
            long owner = CheckData.Check_Long(data["owner"]);
            if (owner > 0) sql = Join(sql, "owner=" + owner);
            return sql;
        }

        static string Join(string sql, string condition)
        {
            return string.IsNullOrEmpty(sql) ? condition : sql + " and " + condition;
        }

        static string Escape(string text)
        {
            return text.Trim().Replace("'", "''");
        }

        /// <summary>
        /// 请求CRM服务器；失败时提示页面并返回null
        /// </summary>
        JObject CrmRequest(string act, Dictionary<string, string> dic)
        {
            string s = SybeTecHttpRequest("v1/crm/post", act, dic);
            JObject jData = null;
            if (string.Compare("连接服务器发生异常", s) != 0)
            {
                jData = JsonConvert.DeserializeObject(s) as JObject;
            }
            if (jData == null || CheckData.Check_Bool(jData["error"]))
            {
                ShowError(jData == null || CheckData.Check_String(jData["message"]) == "" ? CrmMessages.GetFailMessage() : CheckData.Check_String(jData["message"]));
                return null;
            }
            return jData;
        }

        void CallBack(JObject data, JToken result)
        {
            RunScript(CheckData.Check_String(data["callback"]) + "(" + JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter) + ")");
        }

        void ShowSuccess(string text)
        {
            RunScript("showSuccess('" + text + "')");
        }

        void ShowError(string text)
        {
            RunScript("showError('" + text.Replace("'", "\\'") + "')");
        }

        void RunScript(string script)
        {
            if (!IsHandleCreated || IsDisposed) return;
            BeginInvoke(new Action(() => ExecuteJavascript(script)));
        }
    }
}
