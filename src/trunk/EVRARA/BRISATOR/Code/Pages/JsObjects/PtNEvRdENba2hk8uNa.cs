namespace mQmeXe82EJrePsMkeD
{
    /// <summary>
    /// 报表导出结果的提示（页面脚本的字符串参数，已带引号）
    /// </summary>
    internal static class PtNEvRdENba2hk8uNa
    {
        //没有数据
        internal static string relcpTU88B()
        {
            return "'没有可导出的数据'";
        }

        //导出成功
        internal static string A44cJooPgX()
        {
            return "'导出成功'";
        }

        //导出失败
        internal static string N8tckicc8y()
        {
            return "'导出失败'";
        }
    }
}
