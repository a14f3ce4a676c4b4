namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 页面提示文字
    /// </summary>
    public static class PageLanguages
    {
        public static class PageLang
        {
            public const string Message_NoData = "没有数据";
            public const string HistoryData_Fail = "操作失败";
            public const string HistoryData_UpdateSuccess = "修改成功";
            public const string HistoryData_XLSFile = "通话记录";
            public const string HistoryData_Exporting = "正在导出...";
            public const string HistoryData_Success = "导出成功";
            public const string HistoryData_ExportUser = "用户编号";
            public const string HistoryData_ExportUserTel = "用户电话";
            public const string HistoryData_ExportFansExten = "分机号";
            public const string HistoryData_ExportCallType = "呼叫类型";
            public const string HistoryData_ExportCallTime = "通话时间";
            public const string HistoryData_ExportCaller = "主叫";
            public const string HistoryData_ExportCallee = "被叫";
            public const string HistoryData_ExportDict = "通话结果";
            public const string HistoryData_ExportOperator = "坐席";
            public const string HistoryData_ExportDuration = "通话时长(秒)";
            public const string HistoryData_ExportFileSize = "录音大小";
            public const string HistoryData_ExportStatus = "状态";
            public const string HistoryData_CallOut = "呼出";
            public const string HistoryData_CallIn = "呼入";
            public const string HistoryData_Status0 = "未接通";
            public const string HistoryData_Status1 = "已接通";
            public const string HistoryData_Status2 = "留言";
            public const string HistoryData_Status3 = "转接";
            public const string HistoryData_Status4 = "呼叫失败";
            public const string HistoryData_StatusOther = "其他";
        }

        public static class CommonLang
        {
            public const string XlsFilter = "Excel文件(*.xls)|*.xls";
        }
    }
}
