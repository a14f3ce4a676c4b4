using System;
using System.Configuration;
using System.Drawing;

namespace SybeTec.Code
{
    /// <summary>
    /// 程序名称、图标和服务地址（服务地址取自程序配置文件的appSettings）
    /// </summary>
    public static class AppResource
    {
        public static string AppTitle = "FENSALIX";

        public static Icon Logo()
        {
            return Properties.Resources.BlankIcon();
        }

        /// <summary>
        /// 固定的服务器地址(host:port)，为空时向调度服务查询
        /// </summary>
        public static string DefaultHost()
        {
            return Setting("DefaultHost");
        }

        /// <summary>
        /// 调度服务地址：按账号查询服务器地址
        /// </summary>
        public static string LoginServiceUrl()
        {
            return Setting("LoginServiceUrl");
        }

        /// <summary>
        /// 读取程序配置文件的appSettings（每次读文件，修改后不必重启）
        /// </summary>
        static string Setting(string key)
        {
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            return element == null ? string.Empty : element.Value;
        }
    }

    public static class TitleResource
    {
        /// <summary>
        /// 主窗口标题：程序名|账号|客服名
        /// </summary>
        public static string MainTitleFormat()
        {
            return "{0}|{1}|{2}";
        }

        public static string AlreadyLoggedIn()
        {
            return "客服{0}已经登录";
        }
    }

    /// <summary>
    /// 登录提示
    /// </summary>
    public static class LoginTip
    {
        public static string ConnectFailed() { return "无法连接服务器，请检查网络或代理设置"; }
        public static string ServerError() { return "服务器连接失败，请稍后再试"; }
        public static string DataError() { return "服务器返回的数据有误"; }
        public static string UnknownError() { return "登录失败，未知错误"; }
        //E01,E02
        public static string ErrorTip1() { return "客服名或密码错误"; }
        //E03
        public static string ErrorTip2() { return "账号不存在"; }
        //E04
        public static string ErrorTip3() { return "客服已被停用"; }
        //E05
        public static string ErrorTip4() { return "账号已过期"; }
        //E06
        public static string ErrorTip5() { return "客服已被停用"; }
        //E07
        public static string ErrorTip6() { return "在线客服数已达到账号上限"; }
        //E08,E09
        public static string ErrorTip7() { return "客户端版本过低，请更新后登录"; }
        //E10
        public static string ErrorTip8() { return "该客服已在其他地方登录"; }
        //E11
        public static string ErrorTip9() { return "不允许从当前IP登录"; }
    }
}
