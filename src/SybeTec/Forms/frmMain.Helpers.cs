using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;

namespace SybeTec.Forms
{
    /// <summary>
    /// 主窗口的状态数据和辅助方法
    /// </summary>
    public partial class frmMain
    {
        // 同步处理的结果（会话列表、坐席、提醒），供页面各框架使用
        private List<SessionItem> updatesessions;
        private List<OperatorItem> updateoperators;
        private List<string> modifysessions;
        private List<string> chatremind = new List<string>();
        private List<string> waitremind = new List<string>();
        private List<SessionItem> allsessions = new List<SessionItem>();
        private SessionItem chatsession;
        // 页面已加载
        private bool inited;
        // 状态变化的会话编号（JSON数组）
        private JArray htmls = new JArray();
        // 会话记录中的通话数据列
        private readonly string[] datacolums = { "callstatus", "operatorid", "operatorids", "lastoperatorid", "starttime", "endtime", "totaltime", "ivrtime", "recordefileurl", "endmode" };
        // 已注册的全局快捷键
        private int primaryHotKey;
        private int secondaryHotKey;

        private Timer synchTimer
        {
            get { return timerSynch; }
        }

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// 字符串表
        /// </summary>
        private static string JVal(int id)
        {
            return StringTable.Get(id);
        }

        /// <summary>
        /// 转为发给页面的数据，文字做HTML编码
        /// </summary>
        private static JToken Encode(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            return JToken.FromObject(value is string ? HttpUtility.HtmlEncode((string)value) : value);
        }

        /// <summary>
        /// 本次登录的标识（即主窗口标题）
        /// </summary>
        private string GetSessionKey()
        {
            return string.Format(TitleResource.MainTitleFormat(), AppResource.AppTitle, Config.AccountID, Config.OperatorName);
        }

        private static string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// 本机的机器码（即客户端标识）
        /// </summary>
        private static string GetMachineCode()
        {
            return Config.ClientID;
        }

        private static string GetLocalAddress()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => a.Address.ToString()).FirstOrDefault() ?? "127.0.0.1";
            }
            catch (Exception)
            {
                return "127.0.0.1";
            }
        }

        private static string EscapeScript(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text);
        }

        private static string UnescapeMessage(string text)
        {
            return HttpUtility.UrlDecode(text);
        }

        /// <summary>
        /// 在界面线程上执行（参数为空时无参调用）
        /// </summary>
        private void InvokeOnUi(Delegate method, object arg1, object arg2)
        {
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            BeginInvoke(method, method.Method.GetParameters().Length == 0 ? new object[0] : new[] { arg1, arg2 });
        }

        private bool IsShowing()
        {
            return Visible && WindowState != FormWindowState.Minimized;
        }

        private void SetShowState(bool show)
        {
            ShowInTaskbar = show;
            _flag_frmLayoutLoaded = show;
        }

        /// <summary>
        /// 显示会话列表和当前会话
        /// </summary>
        private void ShowSessions(List<SessionItem> sessions, SessionItem chat)
        {
            allsessions = sessions;
            chatsession = chat;
            SyncAllSessions();
        }

        /// <summary>
        /// 刷新消息所属的会话
        /// </summary>
        private void RefreshSession(MessageItem msg)
        {
            SyncSessionMember(msg);
        }

        /// <summary>
        /// 会话列表：缓存中的全部会话，及选中的会话
        /// </summary>
        private void RenderChatList()
        {
            string selected = CheckData.Check_String(AppGlobal.SelectedSessionid);
            SessionItem chat = string.IsNullOrEmpty(selected) ? null : SessionCacheManager.GetCacheModel<SessionItem>(KeyConst.SessionModelKey + selected + "'", "");
            ShowSessions(SessionCacheManager.GetCacheList<SessionItem>(null, "ticks DESC"), chat);
        }

        /// <summary>
        /// 坐席面板：全部坐席
        /// </summary>
        private void RenderOperatorPanel()
        {
            updatesessions = null;
            modifysessions = null;
            updateoperators = OperatorCacheManager.GetCacheList<OperatorItem>(null, "");
            SyncSessions();
        }

        /// <summary>
        /// 清除会话（内容为逗号分隔的会话编号），并从页面的会话列表中移除
        /// </summary>
        private void DoClearSession(string content)
        {
            string[] removed = SessionCacheManager.ClearTimeOutSessions(CheckData.Check_String(content).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            if (removed == null || removed.Length == 0)
            {
                return;
            }
            this.ExecuteJavascript(string.Format(JVal(10766), JArray.FromObject(removed).ToString(Formatting.None)));
        }

        /// <summary>
        /// 退出登录（relogin）或退出程序
        /// </summary>
        private void DoLogout(bool relogin)
        {
            if (relogin)
            {
                Logout();
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// 调用页面的无参函数
        /// </summary>
        private void ExecuteFunction(string name)
        {
            this.ExecuteJavascript(name + "();");
        }

        /// <summary>
        /// 挂起：坐席暂时离开
        /// </summary>
        private void DoSuspend()
        {
            ChangeStatus(EnumOperatorStatus.temp);
        }

        /// <summary>
        /// 关闭主窗口以外的窗口
        /// </summary>
        private void CloseFormium()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(CloseFormium));
                return;
            }
            FormHelper.CloseOpenedForms(this);
        }

        private void StopMessageListener()
        {
            if (_synch_data != null)
            {
                _synch_data.Stop();
            }
        }

        private void StopHeartbeat()
        {
            StopTimer(timerPatchVersion);
        }

        /// <summary>
        /// 停止后台同步，清除缓存
        /// </summary>
        private void ReleaseResources()
        {
            notifyIcon.Visible = false;
            StopCommonSync();
            ClearSessionCache();
            ClearOperatorCache();
        }

        private void ReleaseHotKey(int id)
        {
            if (id == 0)
            {
                return;
            }
            try
            {
                UnregisterHotKey(Handle, id);
            }
            catch (Exception ex)
            {
                LogHelper.Log("--注销快捷键失败:" + ex.Message);
            }
        }

        /// <summary>
        /// 保存本次登录的最后状态，下次登录时使用
        /// </summary>
        private void SaveSession(string key)
        {
            if (Config.SettingManage != null)
            {
                Config.SettingManage.UpdateSetting("LoginStatus", Config.LoginStatus);
            }
            LogHelper.Log("--退出:" + key);
        }

        /// <summary>
        /// 与服务器的连接状态：断开时托盘显示离线
        /// </summary>
        private void SetConnected(bool connected)
        {
            Asynch(() =>
            {
                if (connected)
                {
                    ShowMenu();
                }
                else
                {
                    SetFlashTray(TrayStatus.Offline);
                }
            });
        }

        private string GetErrorCommand()
        {
            return "syncerror";
        }

        private string GetExpiredMessage()
        {
            return "登录已失效，请重新登录";
        }

        private string GetReplacedMessage()
        {
            return "您的账号已在其它地方登录";
        }

        private string GetDisabledMessage()
        {
            return "账号已被停用，请联系管理员";
        }

        private string GetConnectionMessage()
        {
            return "网络连接失败，请检查网络";
        }

        private string GetBusyMessage()
        {
            return "服务器繁忙，请稍后再试";
        }
    }
}
