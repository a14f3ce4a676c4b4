namespace cA37xs3lxCOXvbkeLr
{
    /// <summary>
    /// 主页面请求的错误提示
    /// </summary>
    internal static class MCQtppPk9vdWQcFqd5
    {
        internal static string DtH2qdjK4v() { return "连接服务器失败，请检查网络"; }
        internal static string YAH2zcv1MV() { return "上传文件失败"; }
        internal static string LXkyJJPG7F() { return "登录已失效，请重新登录"; }
        internal static string wU3ycQgpkO() { return "操作失败，请稍后再试"; }
        internal static string GZdySki3s0() { return "没有操作权限"; }
        internal static string XDqyK52agw() { return "账号不存在"; }
    }
}

namespace oBcAxRGyfsumUEctlJ
{
    /// <summary>
    /// 短信请求的提示
    /// </summary>
    internal static class vNjZVcZkExGn0Q31Q3
    {
        internal static string Sd4FSEZXK8() { return "短信发送失败"; }
        internal static string hHMF3P97pG() { return "短信发送成功"; }
        internal static string yEuFKrCbR5() { return "获取短信记录失败"; }
    }
}
