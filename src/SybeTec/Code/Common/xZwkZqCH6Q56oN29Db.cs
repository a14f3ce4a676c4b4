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

namespace tYFK7Nxr8nlOuVkwax
{
    /// <summary>
    /// 混淆工具的运行时初始化入口：字符串表是普通的静态表，无需初始化
    /// </summary>
    public static class iFQx7DL6IvrOvl8ABg
    {
        public static void sYXKZLjzafCnn()
        {
        }
    }
}
