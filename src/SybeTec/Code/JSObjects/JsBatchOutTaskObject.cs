using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace SybeTec.Code.JSObjects
{
    public class JsBatchOutTaskObject : JSObject
    {
        frmBatchOutTask batchForm;

        internal JsBatchOutTaskObject(frmBatchOutTask frm)
        {
            batchForm = frm;

            this.AddFunction("BatchAssignOutTask").Execute += new CfrV8HandlerExecuteEventHandler(OnBatchAssignOutTask);
            this.AddFunction("BatchAssignOutTaskFile").Execute += new CfrV8HandlerExecuteEventHandler(OnBatchAssignOutTaskFile);
            this.AddFunction("BatchRefuseOutTask").Execute += new CfrV8HandlerExecuteEventHandler(OnBatchRefuseOutTask);
            this.AddFunction("BatchDeleteOutTask").Execute += new CfrV8HandlerExecuteEventHandler(OnBatchDeleteOutTask);
            this.AddFunction("DownloadBatchCallOutFile").Execute += new CfrV8HandlerExecuteEventHandler(OnDownloadBatchCallOutFile);
            this.AddFunction("BatchGetStatDetailData").Execute += new CfrV8HandlerExecuteEventHandler(OnBatchGetStatDetailData);
            this.AddFunction("Batch_BrowseFile").Execute += new CfrV8HandlerExecuteEventHandler(OnBrowseFile);
            this.AddFunction("Batch_CloseDialog").Execute += new CfrV8HandlerExecuteEventHandler(OnCloseDialog);
        }

        void OnBatchAssignOutTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            var para = new Dictionary<string, string>();
                            para["outcallid"] = CheckData.Check_String(data["outcallid"]);
                            para["optype"] = CheckData.Check_String(data["optype"]);
                            para["outuserids"] = CheckData.Check_String(data["OutUserIDs"]);
                            para["destuserids"] = CheckData.Check_String(data["DestUserIDs"]);

                            string jsonRet = batchForm.SybeTecHttpRequest("BatchOutTaskHandle", "BatchAssignOutTask", para, "");

                            bool success = false;
                            JObject jData = null;

                            if (string.Compare("", jsonRet) != 0)
                            {
                                jData = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonRet) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                            {
                                return;
                            }
                            batchForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    batchForm.DialogResult = DialogResult.OK;
                                    batchForm.Close();
                                }
                                else
                                {
                                    batchForm.Chromium.ExecuteJavascript("showTip('Assignment failed, please try again.');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            SybeTec.Code.Common.LogHelper.Log("frmMainPc.AssignOutTask error:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmMainPc.AssignOutTask error:" + ex.ToString());
            }
        }

        void OnCloseDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            batchForm.BeginInvoke(new Action(batchForm.Close));
        }

        void OnOpenBrowser(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string url = HttpUtility.UrlDecode(e.Arguments[0].ToString());
                    Uri uri;
                    if (!string.IsNullOrEmpty(url)
                        && Uri.TryCreate(url, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        CheckData.OpenBrowser(url);
                    }
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmMainPc.DownloadBatchCallOutFile error:" + ex.ToString());
            }
        }

        void OnBrowseFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "XLS|*.xls|XLSX|*.xlsx";
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string filename = dialog.FileName;
            new Action(() => ImportFile(filename)).BeginInvoke(null, null);
        }

        void ImportFile(string filename)
        {
            try
            {
                DataTable table = NPOIHelper.ReadToDataTable(filename, "Sheet1");
                if (table == null || table.Rows.Count == 0)
                {
                    batchForm.BeginInvoke(new Action(ShowImportEmptyTip));
                    return;
                }
                if (!table.Columns.Contains("name") || !table.Columns.Contains("phone"))
                {
                    batchForm.BeginInvoke(new Action(ShowImportFormatTip));
                    return;
                }

                JObject obj = new JObject();
                JArray list = new JArray();
                if (table != null && table.Rows.Count > 0)
                {
                    string invalidPhones = string.Empty;
                    foreach (DataRow row in table.Rows)
                    {
                        string phone = CheckData.Check_String(row["phone"]).Trim();
                        if (!Regex.IsMatch(phone, @"^1\d{10}$"))
                        {
                            invalidPhones = invalidPhones + phone + ",";
                            continue;
                        }
                        JObject item = new JObject();
                        item.Add("name", CheckData.Check_String(row["name"]));
                        item.Add("phone", phone);
                        item.Add("remark", table.Columns.Contains("remark") ? CheckData.Check_String(row["remark"]) : "");
                        list.Add(item);
                    }
                    SybeTec.Code.Common.LogHelper.Log("Invalid phone numbers in import file:" + invalidPhones);
                }
                obj.Add("list", list);

                if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                {
                    return;
                }
                batchForm.BeginInvoke(new Action(() =>
                {
                    batchForm.Chromium.ExecuteJavascript("receiveBatchAssignOutTaskFile(" + Newtonsoft.Json.JsonConvert.SerializeObject(obj) + ");");
                }));
            }
            catch (Exception ex)
            {
                batchForm.BeginInvoke(new Action(ShowImportErrorTip));
                SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.ImportFile error:" + ex.ToString());
            }
        }

        void OnBatchAssignOutTaskFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            Dictionary<string, string> para = new Dictionary<string, string>();
                            para["externalid"] = CheckData.Check_String(data["externalid"]);
                            para["optype"] = CheckData.Check_String(data["optype"]);
                            para["outstatus"] = CheckData.Check_String(data["outstatus"]);
                            para["destuserids"] = CheckData.Check_String(data["destuserids"]);
                            para["destphone"] = CheckData.Check_String(data["destphone"]);
                            para["remark"] = CheckData.Check_String(data["remark"]);
                            para["destemails"] = CheckData.Check_String(data["destemails"]);
                            para["outemails"] = CheckData.Check_String(data["outemails"]);
                            para["outuserids"] = CheckData.Check_String(data["outuserids"]);
                            para["rows"] = Newtonsoft.Json.JsonConvert.SerializeObject(data["rows"]);
                            para["locationid"] = CheckData.Check_String(Config.OperatorID);
                            para["taskname"] = CheckData.Check_String(data["taskname"]);
                            if (batchForm.outcallid != 0L)
                            {
                                para["outcallid"] = CheckData.Check_String(batchForm.outcallid);
                            }

                            string jsonRet = batchForm.SybeTecHttpRequest("BatchOutTaskHandle", "BatchAssignOutTaskFile", para, "");

                            bool success = false;
                            JObject jData = null;

                            if (string.Compare("", jsonRet) != 0)
                            {
                                jData = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonRet) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                            {
                                return;
                            }
                            batchForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    batchForm.DialogResult = DialogResult.OK;
                                    batchForm.Close();
                                }
                                else
                                {
                                    batchForm.Chromium.ExecuteJavascript("showTip('Assignment failed, please try again.');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchAssignOutTaskFile error:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchAssignOutTaskFile error:" + ex.ToString());
            }
        }

        void OnDownloadBatchCallOutFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            int currPage = CheckData.Check_Int(data["page"]);
                            int pageSize = CheckData.Check_Int(data["pageSize"]);
                            string name = CheckData.Check_String(data["name"]);
                            string type = CheckData.Check_String(data["type"]);
                            string locationid = CheckData.Check_String(data["locationid"]);

                            Dictionary<string, string> para = new Dictionary<string, string>();
                            para["locationid"] = CheckData.Check_String(locationid);
                            para["name"] = CheckData.Check_String(name);
                            para["type"] = CheckData.Check_String(type);
                            para["page"] = CheckData.Check_String(currPage);
                            para["pageSize"] = CheckData.Check_String(pageSize);

                            string jsonRet = batchForm.SybeTecHttpRequest("BatchOutTaskHandle", "DownloadBatchCallOutFile", para, "");

                            bool success = false;
                            JObject jData = null;

                            if (string.Compare("", jsonRet) != 0)
                            {
                                jData = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonRet) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                            {
                                return;
                            }
                            batchForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    var res = new JObject();
                                    res.Add("dialog", jData["data"] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(jData["data"]));
                                    res.Add("page", currPage);
                                    res.Add("pageSize", pageSize);
                                    res.Add("pageCount", (int)Math.Ceiling(CheckData.Check_Double(jData["total"]) / pageSize));
                                    res.Add("recordCount", CheckData.Check_Int(jData["total"]));
                                    batchForm.Chromium.ExecuteJavascript("refreshdownloadBatchCallOutFile(" +
                                        Newtonsoft.Json.JsonConvert.SerializeObject(res, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }) + ");");
                                }
                                else
                                {
                                    batchForm.Chromium.ExecuteJavascript("showTip('Request failed, please try again.');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            SybeTec.Code.Common.LogHelper.Log("frmMainPc.DownloadBatchCallOutFile error:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmMainPc.DownloadBatchCallOutFile error:" + ex.ToString());
            }
        }

        void OnBatchGetStatDetailData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    string callback = CheckData.Check_String(data["callback"]);
                    if (!IsScriptFunctionName(callback))
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        try
                        {
                            string jsonRet = batchForm.SybeTecHttpRequest("BatchOutTaskHandle", "BatchGetStatDetailData", null, "");

                            bool success = false;
                            JObject jData = null;

                            if (string.Compare("", jsonRet) != 0)
                            {
                                jData = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonRet) as JObject;
                                if (!CheckData.Check_Bool(jData["error"]))
                                {
                                    success = true;
                                }
                            }
                            if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                            {
                                return;
                            }
                            batchForm.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    var res = new JObject();
                                    res.Add("dialog", jData["data"] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(jData["data"]));
                                    batchForm.Chromium.ExecuteJavascript(callback + "(" +
                                        Newtonsoft.Json.JsonConvert.SerializeObject(res, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }) +
                                        ",'" + HttpUtility.JavaScriptStringEncode(CheckData.Check_String(data["type"])) + "');");
                                }
                                else
                                {
                                    batchForm.Chromium.ExecuteJavascript("showTip('Request failed, please try again.');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchAssignOutTask error:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchAssignOutTask error:" + ex.ToString());
            }
        }

        private static bool IsScriptFunctionName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && Regex.IsMatch(name, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$");
        }

        void OnBatchDeleteOutTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                new Action(onDeleteOutTask).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchDeleteOutTask error:" + ex.ToString());
            }
        }

        void OnBatchRefuseOutTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(onRefuseOutTask).BeginInvoke(null, null);
        }

        void ShowImportEmptyTip()
        {
            batchForm.Chromium.ExecuteJavascript("showTip('The selected file contains no data.');");
        }

        void ShowImportFormatTip()
        {
            batchForm.Chromium.ExecuteJavascript("showTip('The selected file does not match the import template.');");
        }

        void ShowImportErrorTip()
        {
            batchForm.Chromium.ExecuteJavascript("showTip('Operation failed, please try again.');");
        }

        void onDeleteOutTask()
        {
            try
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para["outcallid"] = CheckData.Check_String(batchForm.outcallid);

                string jsonRet = batchForm.SybeTecHttpRequest("BatchOutTaskHandle", "BatchDeleteOutTask", para, "");

                bool success = false;
                JObject jData = null;

                if (string.Compare("", jsonRet) != 0)
                {
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonRet) as JObject;
                    if (!CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }
                if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                {
                    return;
                }
                batchForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        var res = new JObject();
                        res.Add("dialog", jData["data"] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(jData["data"]));
                        batchForm.Chromium.ExecuteJavascript("_backstagemgr.batchMethod.callback('deleteout'," +
                            Newtonsoft.Json.JsonConvert.SerializeObject(res, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }) + ");");
                    }
                    else
                    {
                        batchForm.Chromium.ExecuteJavascript("showTip('Request failed, please try again.');");
                    }
                }));
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchDeleteOutTask error:" + ex.ToString());
            }
        }

        private void onRefuseOutTask()
        {
            try
            {
                string result = batchForm.SybeTecHttpRequest("BatchOutTaskHandle", "BatchRefuseOutTask", null, "");

                bool success = false;
                JObject jData = null;

                if (string.Compare("", result) != 0)
                {
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }
                if (!batchForm.IsHandleCreated || batchForm.IsDisposed)
                {
                    return;
                }
                batchForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        batchForm.Chromium.ExecuteJavascript("_backstagemgr.batchMethod.callback('refuse'," +
                            Newtonsoft.Json.JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ");");
                    }
                    else
                    {
                        batchForm.Chromium.ExecuteJavascript("showTip('Operation failed, please try again.');");
                    }
                }));
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log("frmBatchOutTask.BatchRefuseOutTask error:" + ex.ToString());
            }
        }
    }
}
