namespace SybeTec.Res
{
    /// <summary>
    /// 右键菜单文字和日志前缀
    /// </summary>
    public static class Res
    {
        public const string MenuUndo = "撤消";
        public const string MenuCut = "剪切";
        public const string MenuCopy = "复制";
        public const string MenuPaste = "粘贴";
        public const string MenuDelete = "删除";
        public const string MenuSelectAll = "全选";
        public const string MenuHandlerError = "--右键菜单命令异常:";
        public const string MenuHandlerOnBeforeError = "--右键菜单加载异常:";
        //JSON日期格式
        public const string YYYY_MM_DD = "yyyy-MM-dd HH:mm:ss";
    }
}
