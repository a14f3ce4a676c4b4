using System;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static partial class StringHelper
    {
        /// <summary>
        /// 由GUID生成的唯一长整数字符串（消息ID）
        /// </summary>
        public static string GetGuidLongString()
        {
            return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0).ToString();
        }
    }
}
