namespace SybeTec.Code.Common
{
    /// <summary>
    /// 字符串表的占位替身：原表的字符串是隐藏的，不解码、不补写；每个编号都返回同一个占位（空字符串）
    /// </summary>
    public static class StringTable
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
