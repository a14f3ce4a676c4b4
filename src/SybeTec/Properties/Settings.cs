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

        //聊天列表自动清理(0不清理)和清理时限(分钟)
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ChatListAutoClear { get { return (int)this["ChatListAutoClear"]; } set { this["ChatListAutoClear"] = value; } }

        [UserScopedSetting, DefaultSettingValue("720")]
        public int ChatListTimeout { get { return (int)this["ChatListTimeout"]; } set { this["ChatListTimeout"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ChatListKeep { get { return (int)this["ChatListKeep"]; } set { this["ChatListKeep"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ChatListStyle { get { return (int)this["ChatListStyle"]; } set { this["ChatListStyle"] = value; } }

        //自动同步历史记录(1同步)
        [UserScopedSetting, DefaultSettingValue("1")]
        public int AutoSynchHistory { get { return (int)this["AutoSynchHistory"]; } set { this["AutoSynchHistory"] = value; } }

        //页面的设置可能同时保存，依次写入配置文件
        public override void Save()
        {
            lock (this)
            {
                base.Save();
            }
        }

        /// <summary>
        /// 报表导出的默认文件名和导出时的提示
        /// </summary>
        public static string TeamReportName = "坐席报表";
        public static string HistoryReportName = "通话统计报表";
        public static string LoadingText = "正在导出，请稍候...";

        [UserScopedSetting, DefaultSettingValue("30")]
        public int SessionTimeoutMinutes { get { return (int)this["SessionTimeoutMinutes"]; } set { this["SessionTimeoutMinutes"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ClearTimeoutSessions { get { return (int)this["ClearTimeoutSessions"]; } set { this["ClearTimeoutSessions"] = value; } }
    }
}
