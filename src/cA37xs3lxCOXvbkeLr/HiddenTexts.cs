namespace cA37xs3lxCOXvbkeLr
{
    /// <summary>
    /// 隐藏文字的占位替身（主页面请求的提示）：不解码，每个成员都返回同一个占位（空字符串）
    /// </summary>
    internal static class MCQtppPk9vdWQcFqd5
    {
        internal static string DtH2qdjK4v() { return string.Empty; }
        internal static string YAH2zcv1MV() { return string.Empty; }
        internal static string LXkyJJPG7F() { return string.Empty; }
        internal static string wU3ycQgpkO() { return string.Empty; }
        internal static string GZdySki3s0() { return string.Empty; }
        internal static string XDqyK52agw() { return string.Empty; }
    }
}

namespace oBcAxRGyfsumUEctlJ
{
    /// <summary>
    /// 隐藏文字的占位替身（短信请求的提示）：不解码，每个成员都返回同一个占位（空字符串）
    /// </summary>
    internal static class vNjZVcZkExGn0Q31Q3
    {
        internal static string Sd4FSEZXK8() { return string.Empty; }
        internal static string hHMF3P97pG() { return string.Empty; }
        internal static string yEuFKrCbR5() { return string.Empty; }
    }
}
