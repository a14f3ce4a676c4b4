namespace ResourceManager2
{
    /// <summary>
    /// 数据集架构用的字符串（取自字符串表）
    /// </summary>
    internal static class StringTable
    {
        internal static object RKbMAHmicU(int id)
        {
            return SybeTec.Code.Common.StringTable.Get(id);
        }
    }
}
