namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 修改用户信息和密码的提示
    /// </summary>
    public static class Messages
    {
        public static string SaveSucceeded() { return "保存成功！"; }
        public static string ChangeSucceeded() { return "修改成功！"; }
        public static string OperationFailed() { return "操作失败！"; }
        //原密码错误
        public static string ErrorDetail() { return "原密码错误！"; }
    }

    public static class MessageText
    {
        public static string OperationSucceeded() { return "操作成功！"; }
        public static string OperationFailed() { return "操作失败！"; }
    }

    public static class TipsText
    {
        public static string GetMenuSuccessTip() { return "获取菜单成功！"; }
        public static string GetChildMenuSuccessTip() { return "获取子菜单成功！"; }
        public static string GetFailedTip() { return "获取失败！"; }
        public static string GetErrorTip() { return "请求出错！"; }
    }

    public static class BridgeMessages
    {
        public static string SuccessMessage() { return "操作成功！"; }
        public static string ErrorMessage() { return "操作失败！"; }
        public static string EmptyErrorMessage() { return "未知错误！"; }
        public static string FailMessage() { return "操作失败！"; }
    }

    /// <summary>
    /// 操作员列表页面的提示
    /// </summary>
    public static class MessageResource
    {
        public const string OperationSucceeded = "操作成功！";
        public const string OperationFailed = "操作失败！";
        public const string LoadFailed = "加载失败！";
        public const string UploadSucceeded = "上传成功！";
    }

    public static class SoundResource
    {
        public const string OpenFileFilter = "声音文件(*.wav;*.mp3)|*.wav;*.mp3";
        public const string FileTooLarge = "声音文件太大！";
    }

    public static class ClientMessages
    {
        public static string GetVoiceSaveSucceeded() { return "语音设置保存成功！"; }
        public static string GetVoiceSaveFailed() { return "语音设置保存失败！"; }
        public static string GetVoiceLoadFailed() { return "语音设置读取失败！"; }
    }

    public static class Global
    {
        public static string getSaveFailedTips() { return "保存失败！"; }
    }

    public static class TipsHelper
    {
        public static string SuccessTips() { return "操作成功！"; }
        public static string FailTips() { return "操作失败！"; }
    }

    /// <summary>
    /// 头像图片
    /// </summary>
    public static class AppHelper
    {
        public const string Filter = "图片文件(*.jpg;*.jpeg;*.png;*.gif;*.bmp)|*.jpg;*.jpeg;*.png;*.gif;*.bmp";
        public const string PicSizeOverLimit = "图片不能超过2M！";
    }

    /// <summary>
    /// 修改密码的参数名和接口
    /// </summary>
    public static class JS_Parameter
    {
        public const string User_Old_Password = "oldpwd";
        public const string User_Password = "newpwd";
        public const string Success = "success";
        public const string Error = "error";
    }

    public static class ApiURLModel
    {
        public const string Api_In_SaveUserPwd = "/user/updatePassword";
    }

    public static class HttpConstant
    {
        public const string POST = "POST";
    }

    /// <summary>
    /// 接口名、参数名和页面脚本
    /// </summary>
    public static class Resources
    {
        //返回的错误标志和信息
        public const string sSuccess = "success";
        public const string sValue = "value";

        public const string OperatorApi = "nWinFormium";
        public const string MenuGet = "menu/get";
        public const string ChildMenuGet = "menu/child";
        public const string UserLogin = "operator/login";
        public const string IsError = "iserror";
        public const string ErrorMsg = "message";
        public const string RequestFail = "连接服务器发生异常";
        public const string SuccessDialog = "BasicInfoPageRef.control.Dialog('";
        public const string AfterSuccess = "refresh();";
        public const string RequestDataerr = "--请求数据异常:";
        public const string LoginDataerr = "--登录异常:";
        public const string Account = "account";
        public const string Password = "password";
        public const string user = "user";
    }
}
