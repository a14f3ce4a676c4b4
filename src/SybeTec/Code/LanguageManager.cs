namespace SybeTec.Code
{
    /// <summary>
    /// 按键取提示文字的占位替身：键是隐藏的编号（"s21312"...），不解码；每个键都返回同一个占位（空字符串）
    /// </summary>
    public static class LanguageManager
    {
        public static string GetLangBykey(string key)
        {
            return string.Empty;
        }
    }
}
