using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;

namespace SybeTec.Code
{
    /// <summary>
    /// 全局配置：登录会话、服务地址和本地缓存目录
    /// </summary>
    public static class Config
    {
        public static long AccountID;
        public static long OperatorID;
        public static string OperatorName = string.Empty;
        public static long GroupID;
        public static long RoleID;
        public static long SID;
        public static long Permission;
        public static long AccountPermission;
        public static int MaxGeneral;
        public static int LoginStatus;
        public static long LoginTicks;
        public static string LoginPwd = string.Empty;
        public static string HistoryPWD = string.Empty;
        public static string ClientPWD = string.Empty;
        public static string RecordURL = string.Empty;
        public static string UpdateURL = string.Empty;
        public static string ServerURL = string.Empty;
        public static string SMSHost = string.Empty;
        public static string Avatar = string.Empty;
        public static string Generalnum = string.Empty;
        public static string GeneralIds = string.Empty;
        public static string Seatnum = string.Empty;
        public static string CustomerVisibleFields = string.Empty;
        public static string CustomerFieldsName = string.Empty;
        public static string RobotID = string.Empty;
        public static string RobotName = string.Empty;
        public static string RobotSignature = string.Empty;
        public static string DataAccessAppID = string.Empty;
        public static string DataAccessAppSecret = string.Empty;
        public static string DataAccessCustomURL = string.Empty;
        public static string DataAccessTokenURL = string.Empty;
        public static string DataAccessCardPushURL = string.Empty;
        public static string DataAccessOrderGetURL = string.Empty;
        public static string DataAccessWorkOrderPushUrl = string.Empty;
        public static string ChatType = string.Empty;
        public static string ChatHost = string.Empty;
        public static string ChatPort = string.Empty;
        public static SettingItem UserSetting;
        public static SettingData SettingManage;

        //OAuth授权登录参数（由启动参数传入）
        public static string Auth_Did = string.Empty;
        public static string Auth_Code = string.Empty;
        public static long Auth_Aid;

        //本地数据库加密密钥(8位)
        public static string EncryptKey = "SybeTec8";

        public static string ClientID = Encryption.GetMD5(Environment.MachineName);

        public static string AppStartPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        public static string CacheDir
        {
            get { return AppStartPath + "Cache" + Path.DirectorySeparatorChar; }
        }

        public static string AccountCacheDir
        {
            get { return GetAccountCacheDir(AccountID); }
        }

        public static string GetAccountCacheDir(long accountId)
        {
            return CacheDir + accountId + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 登录过的账号，最近使用的在前
        /// </summary>
        public static List<long> GetCacheAccounts()
        {
            if (!Directory.Exists(CacheDir)) return new List<long>();
            return new DirectoryInfo(CacheDir).GetDirectories()
                .Where(d => CheckData.Check_Long(d.Name) > 0)
                .OrderByDescending(d => d.LastWriteTime)
                .Select(d => CheckData.Check_Long(d.Name)).ToList();
        }

        /// <summary>
        /// 账号下登录过的操作员，最近使用的在前
        /// </summary>
        public static List<long> GetCacheOperators(long accountId)
        {
            string dir = GetAccountCacheDir(accountId);
            if (!Directory.Exists(dir)) return new List<long>();
            return new DirectoryInfo(dir).GetFiles(SettingData.FilePrefix + "*.db")
                .OrderByDescending(f => f.LastWriteTime)
                .Select(f => CheckData.Check_Long(Path.GetFileNameWithoutExtension(f.Name).Substring(SettingData.FilePrefix.Length)))
                .Where(id => id > 0).ToList();
        }

        /// <summary>
        /// 删除缓存的操作员，账号下没有操作员时删除账号
        /// </summary>
        public static void DeleteCacheOperators(long accountId, long operatorId)
        {
            string dir = GetAccountCacheDir(accountId);
            File.Delete(dir + SettingData.FilePrefix + operatorId + ".db");
            if (GetCacheOperators(accountId).Count == 0 && Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// 按设置使用代理(0不使用；1socket代理；2http代理)
        /// </summary>
        public static void SetProxy()
        {
            Properties.Settings settings = Properties.Settings.Default;
            if (settings.UseProxy == 0 || string.IsNullOrEmpty(settings.ProxyAddress))
            {
                WebRequest.DefaultWebProxy = null;
                return;
            }
            WebProxy proxy = new WebProxy(settings.ProxyAddress, settings.ProxyPort);
            if (!string.IsNullOrEmpty(settings.ProxyUsername))
            {
                proxy.Credentials = new NetworkCredential(settings.ProxyUsername, settings.ProxyPassword);
            }
            WebRequest.DefaultWebProxy = proxy;
        }

        public static void SetChatType(string type, string host, string port)
        {
            ChatType = type;
            ChatHost = host;
            ChatPort = port;
        }

        public static string WeiboHost = string.Empty;
        //头像地址：头像文件名接在其后
        public static string AvatarURL
        {
            get { return ServerURL + Consts.ServiceOperatorImgDownloadUri + AccountID + "/"; }
        }

        //页面上传文件的地址
        public static string SoundDir
        {
            get { return AppStartPath + "Sound" + Path.DirectorySeparatorChar; }
        }

        public static string UploadURL
        {
            get { return ServerURL + "upload/"; }
        }

        //公众号服务地址（账号未开通时为空）
        public static string MPHost = string.Empty;

        //头像图片、提醒声音、上传语音文件的大小上限(字节)
        public static long Pic_Size_Max = 2 * 1024 * 1024;
        public static long Sound_Size_Max = 1024 * 1024;
        public static long Voice_Size_Max = 10 * 1024 * 1024;

        /// <summary>
        /// 操作员自定义的提醒声音目录
        /// </summary>
        public static string CustomSoundDir
        {
            get
            {
                string dir = AccountCacheDir + "Sound" + Path.DirectorySeparatorChar + OperatorID + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// 提醒声音文件：设置的声音，其次自定义目录中的声音，否则程序自带的声音
        /// </summary>
        public static string GetSoundFile(RemindKind kind)
        {
            string file = null;
            if (UserSetting != null)
            {
                if (kind == RemindKind.NewWait) file = UserSetting.NewWaitSoundFile;
                if (kind == RemindKind.NewChat) file = UserSetting.NewChatSoundFile;
            }
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                file = CustomSoundDir + kind + ".wav";
            }
            if (!File.Exists(file))
            {
                file = AppStartPath + "Sound" + Path.DirectorySeparatorChar + kind + ".wav";
            }
            return file;
        }

        /// <summary>
        /// 保存设置到本地设置库，并更新当前设置
        /// </summary>
        public static bool UpdateSetting(string name, object value)
        {
            bool result = SettingManage != null && SettingManage.UpdateSetting(name, value);
            if (result && UserSetting != null)
            {
                CheckData.SetField<SettingItem>(UserSetting, name, value);
            }
            return result;
        }

        public static bool UpdateSettings(Dictionary<string, object> settings)
        {
            bool result = SettingManage != null && SettingManage.UpdateSettings(settings);
            if (result && UserSetting != null)
            {
                foreach (KeyValuePair<string, object> item in settings)
                {
                    CheckData.SetField<SettingItem>(UserSetting, item.Key, item.Value);
                }
            }
            return result;
        }

        public static string AppVersion
        {
            get { return System.Windows.Forms.Application.ProductVersion; }
        }
    }
}
