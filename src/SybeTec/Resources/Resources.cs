namespace SybeTec.Resources
{
    /// <summary>
    /// 程序资源
    /// </summary>
    internal static class Resources
    {
        //本地数据库密码（用Config.EncryptKey加密）
        internal static string text_sqlite_key = "CE7B417E1B7A66D8EC06652672B3E814";
    }
}
