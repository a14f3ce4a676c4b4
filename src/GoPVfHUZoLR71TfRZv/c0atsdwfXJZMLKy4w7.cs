namespace GoPVfHUZoLR71TfRZv
{
    /// <summary>
    /// 隐藏文字的占位替身（修改操作员信息的提示）：不解码，每个成员都返回同一个占位（空字符串）
    /// </summary>
    internal static class c0atsdwfXJZMLKy4w7
    {
        internal static string TlFcg7IY2J() { return string.Empty; }
        internal static string FQjcXPv70H() { return string.Empty; }
    }
}
