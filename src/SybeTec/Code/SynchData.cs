using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;

namespace SybeTec.Code
{
    /// <summary>
    /// 会话和消息的定时同步：按会话、消息的最大时间戳向服务器取增量数据
    /// </summary>
    public class SynchData
    {
        public static long STicks;
        public static long MTicks;
        public static long ServerTicks;
        public static SynchData Instance { get; private set; }

        static event SynchCompletedHandler Completed;
        event OnSynchDataSuccessHandler Success;
        event OnSynchDataErrorHandler Failed;
        Timer timer;
        int running;

        public SynchData()
        {
            Instance = this;
        }

        public void RegistEvent(OnSynchDataSuccessHandler handler)
        {
            Success += handler;
        }

        public void RegistErrorEvent(OnSynchDataErrorHandler handler)
        {
            Failed += handler;
        }

        public static void RegistCompletedEvent(SynchCompletedHandler handler)
        {
            Completed -= handler;
            Completed += handler;
        }

        public void Start(int interval = 5000)
        {
            Stop();
            timer = new Timer(Synch, null, 0, interval);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// 服务器返回的错误转为提示
        /// </summary>
        public string CatchError(string error)
        {
            return string.IsNullOrEmpty(error) ? "同步数据失败" : "同步数据失败:" + error;
        }

        void Synch(object state)
        {
            if (Interlocked.Exchange(ref running, 1) == 1) return;
            try
            {
                string url = Config.ServerURL + "WebApi/Client/SessionData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
                string ret = RequestCommon.HttpGetData(url, "synch", new Dictionary<string, string> { { "sticks", STicks.ToString() }, { "mticks", MTicks.ToString() } });
                JObject result = JObject.Parse(GZipUtil.DecompressString(ret));
                if (result["success"].Check_Bool())
                {
                    Failed?.Invoke(this, new SynchDataErrorEventArgs { Error = result["message"].Check_String() });
                    return;
                }
                ServerTicks = result["ticks"].Check_Long();
                Success?.Invoke(this, new SynchDataSuccessEventArgs { data = result["custom"] });
                Completed?.Invoke();
            }
            catch (Exception ex)
            {
                Failed?.Invoke(this, new SynchDataErrorEventArgs { Error = ex.Message });
            }
            finally
            {
                Interlocked.Exchange(ref running, 0);
            }
        }
    }

    /// <summary>
    /// 消息通道：本客户端以SynchData的定时同步接收服务器消息
    /// </summary>
    public static class Signalr_Temp
    {
        public static void Start()
        {
            if (SynchData.Instance != null)
            {
                SynchData.Instance.Start();
            }
        }
    }

    /// <summary>
    /// 客户端运行方式与页面调用
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 客户端模式（程序配置ClientMode）：为空时由页面处理窗口关闭
        /// </summary>
        public static string GetClientMode()
        {
            return System.Configuration.ConfigurationManager.AppSettings["ClientMode"] ?? "pc";
        }

        public static void ExecuteWebBrowerJS(System.Windows.Forms.Form form, string script)
        {
            Net.HtmlUI.Formium formium = form as Net.HtmlUI.Formium;
            if (formium != null)
            {
                formium.ExecuteJavascript(script);
            }
        }

        public static string GetSeatId()
        {
            return Config.Seatnum;
        }

        public static string GetSessionId()
        {
            return Config.SID.ToString();
        }

        /// <summary>
        /// 按分组和名称取界面文字
        /// </summary>
        public static string GetResourceString(string[] keys)
        {
            switch (string.Join(".", keys))
            {
                case "Tips.AccountOrPasswordIsWrong": return "账号或密码错误！";
                default: return string.Empty;
            }
        }
    }
}
