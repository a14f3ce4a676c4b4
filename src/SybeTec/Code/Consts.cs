/*
 * Central constants: a shared JSON date converter, the field names read from and written to page
 * scripts and APIs, script fragments used to build JavaScript calls, and frame names.
 */
using Newtonsoft.Json.Converters;

namespace SybeTec.Code
{
    public class Consts
    {
        /// <summary>
        /// One static instance serves every serialization that uses it, and its date format comes
        /// from a resource string, so changing this field or its format affects all callers.
        /// </summary>
        public static IsoDateTimeConverter DateTimeConverter = new IsoDateTimeConverter() { DateTimeFormat = Res.Res.YYYY_MM_DD };

        //触发日志：页面与接口的字段、脚本
        public const string JS_INTER_CURR_LIST = "currPage";
        public const string JS_INTER_PAGE_SIZE = "pageSize";
        public const string JS_INTER_DATA = "list";
        public const string JS_INTER_TOTAL_SIZE = "totalPage";
        public const string JS_INTER_TOTAL_COUNT = "totalCount";
        public const string API_STATUS_OK = "";
        public const string API_KEY_STATUS = "error";
        public const string API_KEY_DATA = "data";
        public const string API_KEY_TOTAL = "total";
        public const string JS_FRAME_NAME = "sonFrame";
        /// <summary>
        /// Used as start + message + end, which places the message inside a single-quoted script
        /// argument.
        /// </summary>
        public const string JS_SHOW_ERROR_START = "ShowError('";
        public const string JS_SHOW_ERROR_END = "')";
        /// <summary>
        /// Each callback opener is closed with JS_FUNC_END after the argument text is appended.
        /// </summary>
        public const string JS_ADD_TRIGGER_LOG_CALLBACK = "AddTriggerLogSuccess(";
        public const string JS_GET_TRIGGER_LOG_LIST_CALLBACK = "LoadTriggerLogSuccess(";
        public const string JS_FUNC_END = ")";
        public const string EXT_GET_TRIGER_LIST = "extGetTriggerLogList";

        //设置窗口中操作员列表所在的框架
        public const string FRAMENAMEMAIN = "mainFrame";
        //操作员头像的下载路径（后接账号ID）
        public const string ServiceOperatorImgDownloadUri = "upload/avatar/";
    }

    public class ConstsApi
    {
        //触发日志的接口(与触发器相同)
        public const string DEFAULT_API = "POST";
    }
}
