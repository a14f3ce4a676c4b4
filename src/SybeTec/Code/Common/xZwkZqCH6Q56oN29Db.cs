using SybeTec.Code.Common;

namespace GVPNbjM0iF93SXaTkb
{
    /// <summary>
    /// 按编号取字符串（与StringTable同一张表）
    /// </summary>
    public static class xZwkZqCH6Q56oN29Db
    {
        public static string RKbMAHmicU(int id)
        {
            return StringTable.Get(id);
        }
    }
}
