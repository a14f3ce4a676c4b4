/*
 * Sends client and operator status changes to the server on background tasks, stores the result
 * locally, and then refreshes the form on its UI thread. Config.LoginStatus, the saved settings
 * and the operator cache are the state these methods share. Send_ToPage pushes any object into the
 * embedded page as JSON. Exit_Client logs the server's reply and then ends the application.
 */
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClientStatus = SybeTec.Code.EnumOperatorStatus;

namespace SybeTec.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region 【客户端主要类】客户端主要代码

        #region 设置客户端状态，获取移除客户端服务器状态。
        /// <summary>
        /// 设置运行状态。
        /// </summary>
        /// <param name="status"></param>
        public void Set_ClientStatus(ClientStatus status)
        {
            // The HTTP call runs on a thread-pool task so the UI thread is not blocked. Exceptions
            // are caught and logged inside the task, so the caller never sees them.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Stays false unless the reply is non-empty and the else branch runs. It
                    // decides whether the UI refresh happens.
                    bool success = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // The enum is sent as its integer value, so a member with value 2 goes out as
                    // "2".
                    dic.Add("Status", ((int)status).ToString());
                    string url = Config.ServerURL + "/Client/UpdateStatus?accountId=" + Config.AccountID + ".secret" + DateTime.Now.Ticks;
                    var ret = RequestCommon.HttpGetData(url, "client_status", dic);
                    // An empty reply skips parsing and the local update, so success stays false.
                    if (string.Compare("", ret) != 0)
                    {
                        JObject jc = JsonConvert.DeserializeObject(ret) as JObject;
                        if (CheckData.Check_Bool(jc["success"]))
                        {
                            LogHelper.Log("设置客户端状态失败：" + CheckData.Check_String(jc["message"]));
                        }
                        else
                        {
                            // Config.LoginStatus is set first because the settings dictionary
                            // below reads its new value.
                            Config.LoginStatus = (int)status;
                            success = true;
                            //设置状态值。
                            Dictionary<string, object> setting = new Dictionary<string, object>();
                            setting.Add("LoginStatus", Config.LoginStatus);
                            //修改当前状态。
                            Config.SettingManage.UpdateSettings(setting);
                        }
                    }
                    // BeginInvoke needs a created handle and fails on a disposed form, so this
                    // check guards the call from the background thread. The post is asynchronous,
                    // so the task does not wait for the refresh.
                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                                Reload_ClientStatus();
                        }));
                }
                catch (Exception ex) { LogHelper.Log("设置客户端状态（Set_ClientStatus）时发生错误：" + ex.ToString()); }
            });
        }

        /// <summary>
        /// 设置操作员状态。
        /// </summary>
        /// <param name="status"></param>
        public void Set_OperatorStatus(int status)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same request flow as Set_ClientStatus, but with the operator field and the
                    // operator cache.
                    bool success = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("OperatorStatus", status.ToString());
                    string url = Config.ServerURL + "/Client/UpdateStatus?accountId=" + Config.AccountID + ".secret" + DateTime.Now.Ticks;
                    var ret = RequestCommon.HttpGetData(url, "operator_status", dic);
                    if (string.Compare("", ret) != 0)
                    {
                        JObject jc = JsonConvert.DeserializeObject(ret) as JObject;
                        if (CheckData.Check_Bool(jc["success"]))
                        {
                            LogHelper.Log("设置客户端状态失败：" + CheckData.Check_String(jc["message"]));
                        }
                        else
                        {
                            Dictionary<string, object> setting = new Dictionary<string, object>();
                            setting["OperatorStatus"] = status;
                            // The cached operator row is chosen by a filter string built from
                            // Config.OperatorID.
                            OperatorCacheManager.UpdateCacheModel<OperatorItem>(setting, "OperatorID='" + Config.OperatorID + "'");
                            success = true;
                        }
                    }
                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() =>
                        {
                            // Unlike the client version, this refresh is always posted, and the
                            // success flag is passed in.
                            Reload_OperatorStatus(success);
                        }));
                }
                catch (Exception ex) { LogHelper.Log("设置客户端状态（Set_ClientStatus）时发生错误：" + ex.ToString()); }
            });
        }

        /// <summary>
        /// 向页面发送数据。
        /// </summary>
        /// <param name="my"></param>
        /// <param name="data"></param>
        public static void Send_ToPage(Net.HtmlUI.Formium form, object data)
        {
            // Invoke is synchronous, so the calling thread waits until the script has run on the
            // form's thread.
            form.Invoke(new Action(() =>
            {
                // Formatting.None keeps the JSON on one line, and it is placed directly as the
                // literal argument of window.onClientMessage.
                form.ExecuteJavascript("window.onClientMessage(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
            }));
        }

        /// <summary>
        /// 退出客户端。
        /// </summary>
        /// <param name="ret"></param>
        private void Exit_Client(string ret)
        {
            Task.Factory.StartNew(() =>
            {
                // An empty reply skips logging, but the exit below still runs.
                if (string.Compare("", ret) != 0)
                {
                    JObject jc = JsonConvert.DeserializeObject(ret) as JObject;
                    if (CheckData.Check_Bool(jc["success"]))
                        LogHelper.Log("退出客户端：" + CheckData.Check_String(jc["message"]));
                }
                // Application.Exit closes all forms and ends the message loops.
                Application.Exit();
            });
        }

        #endregion

        #endregion
    }
}
