namespace SybeTec.Code.Common
{
    /// <summary>
    /// 字符串处理
    /// </summary>
    public static partial class StringHelper
    {
        /// <summary>
        /// 隐藏电话号码中间四位，如 138****0001
        /// </summary>
        public static string PartTelphone(string tel)
        {
            if (string.IsNullOrEmpty(tel) || tel.Length < 7)
            {
                return tel;
            }
            return tel.Substring(0, 3) + "****" + tel.Substring(7);
        }
    }
}
