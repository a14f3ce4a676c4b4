/*
 * Handlers called from JavaScript in the embedded Chromium page; each one that reads input parses
 * its first argument as a JSON object. DetailedReport and ExportCoachListReport read "times" and
 * fetch records through CoachDriverFormBLL on a thread-pool delegate so the browser call returns
 * at once. DetailedReport sends the records back by running script on the page, while
 * ExportCoachListReport asks for a folder on fReport's thread and writes the rows as an .xls file.
 * The three operator handlers parse "times" and "operatorid" and start a delegate with an empty
 * body. ShowDevTools opens the developer tools of fReport's browser.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace SybeTec.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        #region 获取过车记录
        /// <summary>
        /// 获取详细报表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailedReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // This try only covers work on the calling thread, such as JSON parsing; failures
            // inside the background action surface later through EndInvoke in the callback below.
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string times = "", operatorname = "";
                    DateTime begintime, endtime;
                    // Argument text that cannot be read as a JSON object throws here and goes to
                    // the outer catch, so nothing is sent back to the page.
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // A null result or an empty object "{}" ends the call silently, with no script
                    // run on the page.
                    if (json != null && json.Count != 0)
                    {
                        #region 查询时间
                        //查询时间
                        times = CheckData.Check_String(json["times"]);
                        #endregion

                        operatorname = CheckData.Check_String(json["operatorname"]);

                        #region 开始时间
                        // Taken on the calling thread before the delegate starts, so the
                        // start-to-end span in the log text includes the query time.
                        begintime = DateTime.Now;
                        #endregion

                        // The lambda captures this same variable and reassigns it once the query
                        // has finished.
                        endtime = DateTime.Now;

                        Action action = () =>
                        {
                            //操作员信息
                            OperatorItem operatorItem = new OperatorItem();
                            JsMessageObject msg = new JsMessageObject();
                            // Runs on a thread-pool thread because the delegate is started with
                            // BeginInvoke.
                            DataTable CoachDriverFormDT = CoachDriverFormBLL.GetCoachDriverRecords(times);

                            #region 结束时间
                            endtime = DateTime.Now;
                            #endregion

                            // If "modular" or "content" is absent, json[...] returns null and
                            // ToString throws; the exception reaches EndInvoke in the callback,
                            // which logs it and removes the overlay.
                            string log = operatorname + "在操作模块" + new JsonHelper().Modular(json["modular"].ToString())
                                        + "，操作内容为" + new JsonHelper().Operationcontent(json["content"].ToString())
                                        + "。开始时间：" + begintime + "结束时间：" + endtime;
                            #region 成功
                            // A single script string: the overlay is removed first, then the table
                            // JSON is passed to GetDataTable as a literal, together with the
                            // number 1.
                            ExecuteJavascript("P2V99R10Oa.removeOverlay();" +
                                              "P2V99R10Oa.GetDataTable(" + CoachDriverFormDT.DataTableToJsondata() + "," + 1 + ");");//导入数据到表格里
                            #endregion
                        };
                        // The callback runs on a pool thread after the action finishes; EndInvoke
                        // rethrows any exception the action raised, so a failed query still
                        // removes the overlay.
                        action.BeginInvoke(ar =>
                        {
                            try
                            {
                                action.EndInvoke(ar);
                            }
                            catch (Exception ex)
                            {
                                // The log text and the overlay removal mirror the success path, so
                                // the page is not left behind the overlay on failure.
                                LogHelper.Log("获取详细报表异常：" + ex.ToString());
                                ExecuteJavascript("P2V99R10Oa.removeOverlay();");
                            }
                        }, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取详细报表异常：" + ex.ToString());
            }
        }
        #endregion

        #region 导出详细报表
        /// <summary>
        /// Reads the same "times" filter as DetailedReport, but writes the records to a file
        /// instead of returning them to the page.
        /// </summary>
        private void ExportCoachListReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string times = "", operatorname = "";
                    DateTime begintime, endtime;
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null && json.Count != 0)
                    {
                        #region 查询时间
                        //查询时间
                        times = CheckData.Check_String(json["times"]);
                        #endregion

                        operatorname = CheckData.Check_String(json["operatorname"]);

                        #region 开始时间
                        begintime = DateTime.Now;
                        #endregion

                        endtime = DateTime.Now;

                        Action action = () =>
                        {
                            //操作员信息
                            OperatorItem operatorItem = new OperatorItem();
                            JsMessageObject msg = new JsMessageObject();
                            string spath = "";
                            // The dialog object is created on the background thread, but
                            // ShowDialog is marshalled through fReport.Invoke, which blocks this
                            // thread until the user closes the dialog.
                            using (var fbd = new FolderBrowserDialog())
                            {
                                DialogResult result = (DialogResult)fReport.Invoke(new Func<DialogResult>(() => fbd.ShowDialog()));
                                // The DialogResult is not checked; leaving the dialog with no
                                // folder selected leaves SelectedPath empty, so the action returns
                                // before querying, without writing a file or showing a message.
                                if (!string.IsNullOrWhiteSpace(fbd.SelectedPath))
                                {
                                    spath = fbd.SelectedPath;
                                }
                                else
                                {
                                    return;
                                }
                            }
                            DataTable dt = CoachDriverFormBLL.GetCoachDriverRecords(times);
                            // The workbook is built fully in memory; ToArray copies the whole
                            // stream before it is written.
                            MemoryStream ms = new ExcelUtil().TableToExcelBytes(dt);
                            //将流保存成临时文件
                            if (!string.IsNullOrEmpty(spath))
                            {
                                // With spath "D:\r" and times "T1" the file becomes
                                // "D:\r/专用校车检修记录表(T1).xls"; characters in times that are not
                                // allowed in file names make WriteAllBytes throw.
                                var FilePath = spath + "/专用校车检修记录表(" + times + ")" + ".xls";
                                File.WriteAllBytes(FilePath, ms.ToArray());
                            }
                            #region 结束时间
                            endtime = DateTime.Now;
                            #endregion

                            #region 成功
                            // Reached only after the file has been written, since any earlier
                            // exception leaves the action.
                            ShowMessageBox(1, "报表保存在您选择的路径下:" + spath);
                            #endregion
                        };
                        // No callback is passed, so EndInvoke is never called and an exception
                        // inside the action is not logged by this method.
                        action.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("导出详细报表异常：" + ex.ToString());
            }
        }
        #endregion

        #region 操作员报表
        /// <summary>
        /// Reads its filter and starts a background action; the delegate body is empty, so no
        /// script runs and no message is shown.
        /// </summary>
        private void OperatorReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string times = "";
                    long operatorid = 0;
                    DateTime begintime, endtime;
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null && json.Count != 0)
                    {
                        #region 查询时间
                        //查询时间
                        times = CheckData.Check_String(json["times"]);
                        #endregion

                        // The id goes through Check_Long, while "times" is read as a string in the
                        // same way as in the coach-record handlers.
                        operatorid = CheckData.Check_Long(json["operatorid"]);

                        #region 开始时间
                        begintime = DateTime.Now;
                        #endregion

                        endtime = DateTime.Now;

                        Action action = () => { };
                        action.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("操作员报表异常：" + ex.ToString());
            }
        }
        #endregion

        #region 操作员详细报表
        /// <summary>
        /// Parses the same two fields as OperatorReport and likewise starts an empty delegate.
        /// </summary>
        private void OperatorDetailedReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string times = "";
                    long operatorid = 0;
                    DateTime begintime, endtime;
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null && json.Count != 0)
                    {
                        #region 查询时间
                        //查询时间
                        times = CheckData.Check_String(json["times"]);
                        #endregion

                        operatorid = CheckData.Check_Long(json["operatorid"]);

                        #region 开始时间
                        begintime = DateTime.Now;
                        #endregion

                        endtime = DateTime.Now;

                        Action action = () => { };
                        action.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("操作员报表异常：" + ex.ToString());
            }
        }
        #endregion

        #region 导出操作员报表
        /// <summary>
        /// Same parsing as the other operator handlers; nothing is written to disk and no dialog is
        /// shown.
        /// </summary>
        private void ExportOperatorReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string times = "";
                    long operatorid = 0;
                    DateTime begintime, endtime;
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null && json.Count != 0)
                    {
                        #region 查询时间
                        //查询时间
                        times = CheckData.Check_String(json["times"]);
                        #endregion

                        operatorid = CheckData.Check_Long(json["operatorid"]);

                        #region 开始时间
                        begintime = DateTime.Now;
                        #endregion

                        endtime = DateTime.Now;

                        Action action = () => { };
                        action.BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("导出操作员报表异常：" + ex.ToString());
            }
        }
        #endregion

        #region 开发者工具
        private void ShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Arguments are ignored; the developer tools open for the browser hosted in fReport.
            fReport.Chromium.ShowDevTools(null);
        }
        #endregion
    }
}
