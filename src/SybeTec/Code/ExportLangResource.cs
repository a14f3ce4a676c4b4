namespace SybeTec.Code
{
    /// <summary>
    /// 导出Excel的提示文字
    /// </summary>
    public static class ExportLangResource
    {
        public const string Exporting = "正在导出，请稍候...";
        public const string NoData = "没有可导出的数据！";
        public const string ExportSucceeded = "导出成功！";
    }
}
