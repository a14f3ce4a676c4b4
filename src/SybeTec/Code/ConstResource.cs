using System;
using System.Collections.Generic;

namespace SybeTec.Code
{
    /// <summary>
    /// 授权登录(frmOAuth)使用的常量字符串
    /// </summary>
    public static class ConstResource
    {
        static readonly Dictionary<string, string> table = new Dictionary<string, string>
        {
            { "oauthApi_operatorAuth", "?user=" },
            { "oauthApi_password", "&ID=" },
            { "oauthApi_isAccountHost", "&accountid=" },
            { "oauthApi_suffix", "&t=" },
            { "common_post", "GET" },
            { "common_success", "null" },
            { "frmOAuth_RequestFail", "--获取服务地址失败:" },
            { "frmOAuth_ExpType2", "--获取服务地址失败:" },
            { "frmOAuth_errorKey", "Error" },
            { "frmOAuth_dataKey", "Data" },
            { "frmOAuth_codeKey", "ErrorCode" },
            { "frmOAuth_accountid", "accountid" },
            { "frmOAuth_host", "host" },
            { "frmOAuth_updateurl", "updateurl" },
            { "frmOAuth_urlPrefix", "http://" },
            { "frmOAuth_urlSuffix", "/" },
            { "frmOAuth_postKey1", "type" },
            { "frmOAuth_postValue1", "oauth" },
            { "frmOAuth_postKey2", "oauth" },
            { "frmOAuth_postValue", "1" },
            { "frmOAuth_did", "did" },
            { "frmOAuth_code", "code" },
            { "frmOAuth_clientKey1", "clientid" },
            { "frmOAuth_clientKey2", "mac" },
            { "frmOAuth_postKey3", "ip" },
            { "frmOAuth_postKey4", "version" },
            { "frmOAuth_loginstatus", "status" },
            { "frmOAuth_postKey5", "platform" },
            { "frmOAuth_authPath", "api/login?accountid=" },
            { "frmOAuth_HttpError", "--登录请求失败:" },
            { "frmOAuth_LoginFail", "--登录失败:" },
            { "frmOAuth_ExpType1", "--登录异常:" },
            { "frmOAuth_ErrCode01", "E01" },
            { "frmOAuth_ErrCode02", "E02" },
            { "frmOAuth_ErrCode03", "E03" },
            { "frmOAuth_ErrCode04", "E04" },
            { "frmOAuth_ErrCode05", "E05" },
            { "frmOAuth_ErrCode06", "E06" },
            { "frmOAuth_ErrCode07", "E07" },
            { "frmOAuth_ErrCode08", "E08" },
            { "frmOAuth_ErrCode09", "E09" },
            { "frmOAuth_ErrCode10", "E10" },
            { "frmOAuth_ErrCode11", "E11" },
            { "frmOAuth_dummyoperators", "OPERATOR" },
            { "frmOAuth_groups", "GROUP" },
            { "frmOAuth_roles", "ROLE" },
            { "frmOAuth_generals", "GENERAL" },
            { "frmOAuth_operatorid", "operatorid" },
            { "frmOAuth_operatorname", "operatorname" },
            { "frmOAuth_groupid", "groupid" },
            { "frmOAuth_roleid", "roleid" },
            { "frmOAuth_sid", "sid" },
            { "frmOAuth_historypwd", "historypwd" },
            { "frmOAuth_clientpwd", "clientpwd" },
            { "frmOAuth_accountpermission", "accountpermission" },
            { "frmOAuth_maxgeneral", "maxgeneral" },
            { "frmOAuth_recordurl", "recordurl" },
            { "frmOAuth_loginticks", "loginticks" },
            { "frmOAuth_customervisiblefields", "customervisiblefields" },
            { "frmOAuth_customerfieldsname", "customerfieldsname" },
            { "frmOAuth_robotid", "robotid" },
            { "frmOAuth_robotname", "robotname" },
            { "frmOAuth_robotsignature", "robotsignature" },
            { "frmOAuth_robotsignature2", "robot_signature" },
            { "frmOAuth_smshost", "smshost" },
            { "frmOAuth_dataaccessappid", "appid" },
            { "frmOAuth_dataaccessappsecret", "appsecret" },
            { "frmOAuth_dataaccesscustomurl", "customurl" },
            { "frmOAuth_dataaccesstokenurl", "tokenurl" },
            { "frmOAuth_dataaccesscardpushurl", "cardpushurl" },
            { "frmOAuth_dataaccessordergeturl", "ordergeturl" },
            { "frmOAuth_dataaccessworkorderpushurl", "workorderpushurl" },
            { "frmOAuth_chattype1", "chattype" },
            { "frmOAuth_chattype2", "chathost" },
            { "frmOAuth_chattype3", "chatport" },
            { "frmOAuth_roleCacheKey", "roleid=" },
            { "frmOAuth_operatorCacheKey", "operatorid=" },
            { "frmOAuth_settingOperatorID", "OperatorID" },
            { "frmOAuth_settingOperatorName", "OperatorName" },
            { "frmOAuth_settingLoginStatus", "LoginStatus" },
            { "frmOAuth_settingClientPWD", "Password" },
            { "frmOAuth_socket", "服务器连接失败!" },
            { "frmOAuth_ExpMsg2", "ACCOUNT" },
            { "frmOAuth_lblmessage", "lblmessage" },
            { "frmOAuth_Msg", "正在授权登录，请稍候..." },
            { "frmOAuth_Title", "授权登录" },
            { "frmBinding_frmName", "frmOAuth" },
        };

        public static string str(string key)
        {
            string value;
            return table.TryGetValue(key, out value) ? value : string.Empty;
        }
    }

    /// <summary>
    /// 授权登录的提示文字，与登录窗口的提示相同
    /// </summary>
    public static class LangResource
    {
        static readonly Dictionary<string, Func<string>> table = new Dictionary<string, Func<string>>
        {
            { "Login_Tips_05", LoginTip.ServerError },
            { "Login_Tips_22", LoginTip.ConnectFailed },
            { "OAuth_Tips_NoData", LoginTip.DataError },
            { "OAuth_Tips_Unknown", LoginTip.UnknownError },
            { "OAuth_Tips_01", LoginTip.ErrorTip1 },
            { "OAuth_Tips_02", LoginTip.ErrorTip2 },
            { "OAuth_Tips_03", LoginTip.ErrorTip3 },
            { "OAuth_Tips_04", LoginTip.ErrorTip4 },
            { "OAuth_Tips_05", LoginTip.ErrorTip5 },
            { "OAuth_Tips_06", LoginTip.ErrorTip6 },
            { "OAuth_Tips_07", LoginTip.ErrorTip7 },
            { "OAuth_Tips_08", LoginTip.ErrorTip8 },
            { "OAuth_Tips_09", LoginTip.ErrorTip9 },
        };

        public static string GetLangResourceStr(string key)
        {
            Func<string> value;
            return table.TryGetValue(key, out value) ? value() : string.Empty;
        }

        //短信窗口的提示文字
        public const string Common_OperationSucceeded = "操作成功！";
        public const string Common_OperationFailed = "操作失败！";
        public const string Common_DeleteSucceeded = "删除成功！";
        public const string Common_NotLogin = "登录已失效，请重新登录！";
        public const string Common_NoPermission = "没有操作权限！";
        public const string Common_ParamError = "参数错误！";
        public const string SMS_ExportFileName = "短信记录";
        public const string SMS_Sending_failure = "发送失败";
        public const string SMS_Sending_Send_ItWillBeReceivedwithinAfewseconds = "已发送，几秒内送达";
        public const string SMS_Sending_OfflineWillbeSentAfterConnection = "离线，连接后发送";
        public static string PasswordFormatError { get { return "密码须为6-20位，且同时包含字母和数字！"; } }
        public static string OperateSuccess { get { return "操作成功！"; } }
        public static string OperateFailed { get { return "操作失败！"; } }
        public static string NameRepeated { get { return "名称已存在！"; } }
        public static string OldPasswordError { get { return "原密码错误！"; } }
        public static string GetUserInfoFailed { get { return "获取用户信息失败！"; } }
    }

    /// <summary>
    /// 授权登录使用的服务地址，与登录窗口相同
    /// </summary>
    public static class AppConfig
    {
        public static string ServerHost
        {
            get { return AppResource.DefaultHost(); }
        }

        public static string DispatchURL
        {
            get { return AppResource.LoginServiceUrl(); }
        }
    }
}
