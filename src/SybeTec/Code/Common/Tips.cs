namespace SybeTec.Code.Common
{
    /// <summary>
    /// 操作结果提示
    /// </summary>
    public static class Tips
    {
        public static string OperationSucceeded() { return "操作成功！"; }
        public static string OperationFailed() { return "操作失败！"; }
        public static string SaveSucceeded() { return "保存成功！"; }
    }

    /// <summary>
    /// 列表查询提示
    /// </summary>
    public static class ListTips
    {
        public static string QueryFailed() { return "查询失败！"; }
    }
}
