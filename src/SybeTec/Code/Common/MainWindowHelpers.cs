using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 界面文字：键为"模块.默认文字"，取默认文字
    /// </summary>
    public static class ResourcesHelper
    {
        public static string GetString(string key)
        {
            return key.Substring(key.IndexOf('.') + 1);
        }
    }

    /// <summary>
    /// 程序的提示消息（写入日志）
    /// </summary>
    public static class MsgHelper
    {
        public static void ShowMessage(string message)
        {
            LogHelper.Log(message);
        }
    }

    public static partial class MessageHelper
    {
        public static string GetFailMessage()
        {
            return "操作失败，请稍后再试";
        }
    }

    public static class ClientState
    {
        public static string GetFirstValue() { return "online"; }
        public static string GetSecondValue() { return "busy"; }
        public static string GetThirdValue() { return "leave"; }
    }

    public static class ClientTexts
    {
        public static string GetFirstText() { return "上线"; }
        public static string GetSecondText() { return "忙碌"; }
        public static string GetThirdText() { return "您有{0}条新消息"; }
        public static string GetFourthText() { return "离开"; }
    }

    /// <summary>
    /// 会话分配消息（operatorsessionchange）的字段名和缓存条件
    /// </summary>
    public static class Strings
    {
        public const string Operator = "operators";
        public const string Status = "status";
        public const string Operatorid = "operatorid";
        public const string Userstatus = "userstatus";
        public const string History = "history";
        public const string SESSION_KEY_PREFIX = "sessionid='";
        public const string SESSION_KEY_SUFFIX = "'";
        public const string CODE_CHECKDATA_ERROR = "--解析会话分配消息失败:";
    }
}

namespace SybeTec.Code
{
    /// <summary>
    /// 客户端异常（写入日志）
    /// </summary>
    public static class AppManager
    {
        public static void ShowClientExceptionMessage(string message)
        {
            Common.LogHelper.Log(message);
        }
    }

    public static class Constant
    {
        /// <summary>
        /// 主页面的模块地址（sysmsg的来源）
        /// </summary>
        public const string ModuleUrl = "main";
    }
}
