using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using SybeTec.Code.Models;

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
        bool completed;
        const int MaxCount = 1000;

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
            completed = false;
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
            if (Instance != this)
            {
                Stop();
                return;
            }
            if (Interlocked.Exchange(ref running, 1) == 1) return;
            try
            {
                DummySynchData data = new DummySynchData();
                data.sessions = Download<DummySessionItem>("sessions", STicks);
                data.msgs = Download<MessageItem>("msgs", MTicks);
                if (data.sessions.Count > 0) STicks = data.sessions.Max(s => s.ticks);
                if (data.msgs.Count > 0) MTicks = data.msgs.Max(m => m.ticks);
                if (data.sessions.Count > 0 || data.msgs.Count > 0)
                {
                    Success?.Invoke(this, new SynchDataSuccessEventArgs { data = data });
                }
                if (!completed)
                {
                    completed = true;
                    Completed?.Invoke();
                }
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

        /// <summary>
        /// 取时间戳之后的会话(sessions)或消息(msgs)，应答为压缩的{success(出错标志), message, custom, ticks}
        /// </summary>
        List<T> Download<T>(string action, long beginticks)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("beginticks", beginticks.ToString());
            dic.Add("endticks", "0");
            dic.Add("maxcount", MaxCount.ToString());
            dic.Add("operatorid", Config.OperatorID.ToString());
            string url = Config.ServerURL + "/WebApi/Client/SessionData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            string ret = RequestCommon.HttpGetData(url, action, dic);
            if (ret == "连接服务器发生异常")
            {
                throw new Exception(ret);
            }
            JObject result = JObject.Parse(GZipUtil.DecompressString(ret));
            if (!result["success"].Check_Bool())
            {
                throw new Exception(result["message"].Check_String());
            }
            ServerTicks = result["ticks"].Check_Long();
            return result["custom"].ToObject<List<T>>();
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
