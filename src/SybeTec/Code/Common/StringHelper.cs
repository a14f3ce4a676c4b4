using System;
using System.Text.RegularExpressions;
using System.Web;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 字符串处理
    /// </summary>
    public static partial class StringHelper
    {
        /// <summary>
        /// 去除HTML标签，还原转义字符，得到纯文本
        /// </summary>
        public static string HtmlToTxt(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            string text = Regex.Replace(html, @"<(script|style)[^>]*>[\s\S]*?</\1>", "", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return HttpUtility.HtmlDecode(text).Trim();
        }

        /// <summary>
        /// 处理SQL中的引号：isDel为true时删除，否则转为HTML字符实体
        /// </summary>
        public static string SqlSafeString(string text, bool isDel)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            if (isDel)
            {
                return text.Replace("'", "").Replace("\"", "");
            }
            return text.Replace("'", "&#39;").Replace("\"", "&#34;");
        }

        /// <summary>
        /// 由GUID生成的唯一长整数字符串（消息ID）
        /// </summary>
        public static string GetGuidLongString()
        {
            return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0).ToString();
        }
    }
}
