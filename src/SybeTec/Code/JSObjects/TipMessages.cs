namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 短信触发器页面的提示文字
    /// </summary>
    public static class TipMessages
    {
        public static string LoadFailed()
        {
            return "加载失败！";
        }

        public static string SaveSucceeded()
        {
            return "保存成功！";
        }

        public static string OperationFailed()
        {
            return "操作失败！";
        }

        public static string DeleteSucceeded()
        {
            return "删除成功！";
        }
    }
}
