using System;
using System.IO;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 导出文件：保存对话框的过滤、默认文件名和后台导出的目录
    /// </summary>
    public static class ExportHelper
    {
        public static string FileFilter = "Excel文件(*.xls)|*.xls|Excel文件(*.xlsx)|*.xlsx";

        /// <summary>
        /// 默认文件名（不含扩展名）：客户资料_年月日时分秒
        /// </summary>
        public static string GetFileName()
        {
            return "客户资料_" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// 后台导出文件所在目录（账号缓存目录下的Export）
        /// </summary>
        public static string GetBackPath()
        {
            string path = Config.AccountCacheDir + "Export" + Path.DirectorySeparatorChar;
            return path.Replace("\\", "/");
        }
    }
}
