using System.Collections.Generic;

namespace SybeTec.Code
{
    /// <summary>
    /// 按键取提示文字
    /// </summary>
    public static class LanguageManager
    {
        static readonly Dictionary<string, string> table = new Dictionary<string, string>
        {
            { "s21312", "没有登录账号，无法同步历史数据" },
            { "s21378", "--同步历史数据异常:" },
            { "s21558", "无法读取或创建历史数据的同步标记" },
        };

        public static string GetLangBykey(string key)
        {
            string value;
            return table.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
