/*
 * Exports a table sent by page script to an Excel file chosen by the user. After a save dialog,
 * the JSON string under "excelString" in jData becomes a DataTable. Each row is then rewritten in
 * place: the phone goes through StringHelper.PartTelphone, status codes become text, the
 * consultant name is built, dates are copied as text, and the operator name is looked up from
 * OperatorCacheManager. The table and a column-to-header map go to NPOIHelper.PageSaveToXls, and
 * every outcome is reported back by running page functions (showMessage, showLoading, hideLoading,
 * alert) in the browser.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using System.Data;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Models;
using Net.HtmlUI;
using SybeTec.Forms;
using SybeTec.Code.Common;
using Newtonsoft.Json;

namespace SybeTec.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// 保存excel文件
        /// </summary>
        /// <example>                      
        /// 请求：CAgent.GetData({wmName:"saveExcelFile",jsonArgs:"{excelString:exestr}"});                      
        /// </example>
        public void saveExcelFile(BrowserControl browser, Dictionary<string, object> args, Int32 opArg1, int opArg2, JObject jData)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.DefaultExt = "xls";
            sfd.Filter = "Excel文件(*.xls)|*.xls|Excel文件(*.xlsx)|*.xlsx";
            // The suggested file name is a fixed prefix followed by today's date in yyyy-MM-dd
            // form.
            string defaultName = "新留资案件处理详情_" + DateTime.Now.ToString("yyyy-MM-dd");
            sfd.FileName = defaultName;
            // If the user cancels the dialog, the method returns without telling the page
            // anything.
            if (browser.Chromium.ShowSaveFileDialog(sfd) == DialogResult.OK)
            {
                // The data check runs only after the dialog, so a path is chosen before missing
                // data is reported.
                bool success = jData != null;
                if (!success)
                {
                    browser.Form.Chromium.ExecuteJavascript("showMessage('" + "数据获取失败" + "')");
                    return;
                }

                // Json.NET builds the columns from the JSON property names. The loop below reads
                // Phone, Status, Consultant, SRConsultant, VisitDate, DealTime, CreateTime,
                // UpdateTime and OperatorID by name, and DataRow throws if any of them is absent.
                DataTable dataTable = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(jData["excelString"]));
                browser.Form.Chromium.ExecuteJavascript("showLoading('" + "正在导出数据" + "')");
                string filePath = sfd.FileName;
                // showLoading has already run, so each exit after it calls hideLoading first. An
                // empty table is reported as a save failure.
                if (dataTable == null || dataTable.Rows.Count == 0)
                {
                    browser.Form.Chromium.ExecuteJavascript("hideLoading()");
                    browser.Form.Chromium.ExecuteJavascript("alert('" + "文件保存失败" + "')");
                    return;
                }

                Dictionary<string, string> col = new Dictionary<string, string>();
                // Columns.Add with only a name creates string columns. Formatted text and empty
                // strings can then be stored without changing the typed source columns.
                dataTable.Columns.Add("StatusName");
                dataTable.Columns.Add("Operator");
                dataTable.Columns.Add("VisitDateText");
                dataTable.Columns.Add("DealTimeText");
                dataTable.Columns.Add("CreateTimeText");
                dataTable.Columns.Add("UpdateTimeText");

                // Keys are DataTable column names and values are their header text. Both Status
                // and StatusName exist in the table, but only StatusName is mapped.
                col.Add("CaseNum", "案例号");
                col.Add("Phone", "电话");
                col.Add("StudentName", "团员姓名");
                col.Add("Channel", "渠道");
                col.Add("StatusName", "团员状态");
                col.Add("Consultant", "学服");
                col.Add("StudentContent", "跟踪记录");
                col.Add("Operator", "文案");
                col.Add("VisitDateText", "回访日期");
                col.Add("DealTimeText", "跟进日期");
                col.Add("CreateTimeText", "创建日期");
                col.Add("UpdateTimeText", "更新日期");

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    //处理电话
                    string phone = StringHelper.PartTelphone(CheckData.Check_String(dataTable.Rows[i]["Phone"]));

                    string status = CheckData.Check_String(dataTable.Rows[i]["Status"]);
                    // Codes 0, 1 and 2 become text. Any other value, including an empty one,
                    // passes through unchanged into StatusName.
                    if (string.Compare(status, "0") == 0)
                    {
                        status = "无";
                    }
                    else if (string.Compare(status, "1") == 0)
                    {
                        status = "成功";
                    }
                    else if (string.Compare(status, "2") == 0)
                    {
                        status = "失败";
                    }

                    string consultant = CheckData.Check_String(dataTable.Rows[i]["Consultant"]);
                    string srConsultant = CheckData.Check_String(dataTable.Rows[i]["SRConsultant"]);
                    // An empty consultant or the value "无" gives "无". Otherwise the two fields are
                    // joined with no separator, so "A" and "B" give "AB". The Consultant column
                    // itself is overwritten.
                    string consultantName = "无";
                    if (!string.IsNullOrEmpty(consultant))
                    {
                        if (string.Compare(consultant, "无") == 0)
                        {
                            consultantName = "无";
                        }
                        else
                        {
                            consultantName = consultant + srConsultant;
                        }
                    }

                    dataTable.Rows[i]["Phone"] = phone;
                    dataTable.Rows[i]["StatusName"] = status;
                    dataTable.Rows[i]["Consultant"] = consultantName;
                    // Each date is first copied as text, then cleared below when it cannot serve
                    // as a date.
                    dataTable.Rows[i]["VisitDateText"] = CheckData.Check_String(dataTable.Rows[i]["VisitDate"]);
                    dataTable.Rows[i]["DealTimeText"] = CheckData.Check_String(dataTable.Rows[i]["DealTime"]);
                    dataTable.Rows[i]["CreateTimeText"] = CheckData.Check_String(dataTable.Rows[i]["CreateTime"]);
                    dataTable.Rows[i]["UpdateTimeText"] = CheckData.Check_String(dataTable.Rows[i]["UpdateTime"]);

                    //下次回访时间
                    var VisitDate = CheckData.Check_DateTime(dataTable.Rows[i]["VisitDate"]);
                    // A DateTime.MinValue result from Check_DateTime empties the text cell rather
                    // than showing that sentinel.
                    if (VisitDate == DateTime.MinValue)
                    {
                        dataTable.Rows[i]["VisitDateText"] = "";
                    }
                    var DealTime = CheckData.Check_DateTime(dataTable.Rows[i]["DealTime"]);
                    if (DealTime == DateTime.MinValue)
                    {
                        dataTable.Rows[i]["DealTimeText"] = "";
                    }
                    var CreateTime = CheckData.Check_DateTime(dataTable.Rows[i]["CreateTime"]);
                    if (CreateTime == DateTime.MinValue)
                    {
                        dataTable.Rows[i]["CreateTimeText"] = "";
                    }
                    var UpdateTime = CheckData.Check_DateTime(dataTable.Rows[i]["UpdateTime"]);
                    if (UpdateTime == DateTime.MinValue)
                    {
                        dataTable.Rows[i]["UpdateTimeText"] = "";
                    }

                    // The operator list is fetched again for every row, and OperatorID is re-read
                    // on each comparison. The first matching id wins; with no match, Operator
                    // stays unset.
                    List<SimpleOperatorItem> operatorItems = OperatorCacheManager.GetOperators();
                    foreach (var one in operatorItems)
                    {
                        long operatorId = CheckData.Check_Long(dataTable.Rows[i]["OperatorID"]);
                        if (operatorId == one.operatorid)
                        {
                            dataTable.Rows[i]["Operator"] = one.operatorname;
                            break;
                        }
                    }
                }

                // The success flag is reused for the save result, and both branches hide the
                // loading indicator before the alert.
                success = NPOIHelper.PageSaveToXls(filePath, dataTable, col);
                if (success)
                {
                    browser.Form.Chromium.ExecuteJavascript("hideLoading()");
                    browser.Form.Chromium.ExecuteJavascript("alert('" + "文件保存成功" + "')");
                }
                else
                {
                    browser.Form.Chromium.ExecuteJavascript("hideLoading()");
                    browser.Form.Chromium.ExecuteJavascript("alert('" + "文件保存失败" + "')");
                }
            }
        }
    }
}
