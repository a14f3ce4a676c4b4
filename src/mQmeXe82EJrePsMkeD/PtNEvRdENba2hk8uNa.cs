namespace mQmeXe82EJrePsMkeD
{
    /// <summary>
    /// 隐藏文字的占位替身（报表导出结果的提示）：不解码，每个成员都返回同一个占位（空字符串）
    /// </summary>
    internal static class PtNEvRdENba2hk8uNa
    {
        internal static string relcpTU88B() { return string.Empty; }
        internal static string A44cJooPgX() { return string.Empty; }
        internal static string N8tckicc8y() { return string.Empty; }
    }
}
