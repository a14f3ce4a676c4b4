namespace SybeTec.Code.Common
{
    /// <summary>
    /// 字符串处理
    /// </summary>
    public static partial class StringHelper
    {
        /// <summary>
        /// 隐藏电话号码的中间部分：保留前3位和后4位（短号码保留首尾各1/3），中间用*代替
        /// </summary>
        public static string PartTelphone(string tel)
        {
            if (string.IsNullOrEmpty(tel)) return string.Empty;
            int head = tel.Length >= 11 ? 3 : tel.Length / 3;
            int tail = tel.Length >= 11 ? 4 : tel.Length / 3;
            return tel.Substring(0, head) + new string('*', tel.Length - head - tail) + tel.Substring(tel.Length - tail);
        }
    }
}
