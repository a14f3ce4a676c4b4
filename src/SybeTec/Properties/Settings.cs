using System.Configuration;

namespace SybeTec.Properties
{
    /// <summary>
    /// 用户设置（代理等），保存在用户配置文件中
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// 网页登录地址（程序配置LoginUrl）
        /// </summary>
        public static string Url
        {
            get { return ConfigurationManager.AppSettings["LoginUrl"] ?? string.Empty; }
        }

        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("0")]
        public int UseProxy { get { return (int)this["UseProxy"]; } set { this["UseProxy"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyAddress { get { return (string)this["ProxyAddress"]; } set { this["ProxyAddress"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ProxyPort { get { return (int)this["ProxyPort"]; } set { this["ProxyPort"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyUsername { get { return (string)this["ProxyUsername"]; } set { this["ProxyUsername"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyPassword { get { return (string)this["ProxyPassword"]; } set { this["ProxyPassword"] = value; } }

        [UserScopedSetting, DefaultSettingValue("30")]
        public int SessionTimeoutMinutes { get { return (int)this["SessionTimeoutMinutes"]; } set { this["SessionTimeoutMinutes"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ClearTimeoutSessions { get { return (int)this["ClearTimeoutSessions"]; } set { this["ClearTimeoutSessions"] = value; } }

        [UserScopedSetting, DefaultSettingValue("30")]
        public int ChatListTimeout { get { return (int)this["ChatListTimeout"]; } set { this["ChatListTimeout"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ChatListAutoClear { get { return (int)this["ChatListAutoClear"]; } set { this["ChatListAutoClear"] = value; } }
    }
}
