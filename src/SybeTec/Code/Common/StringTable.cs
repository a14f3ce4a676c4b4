using System.Collections.Generic;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 字符串表：按编号取字符串（编号为原字符串表中的偏移）
    /// </summary>
    public static class StringTable
    {
        static readonly Dictionary<int, string> table = new Dictionary<int, string>
        {
            { 12054, "paramname" },
            { 12076, "paramvalue" },
            { 72974, "--更新设置失败:没有设置数据库" },
            { 73050, "delete from SettingItems where paramname=@paramname" },
            { 73156, "insert into SettingItems(paramname,paramvalue) values (@paramname,@paramvalue)" },
            { 73316, "--更新设置异常:" },
            { 73372, "--批量更新设置失败:没有设置数据库" },
            { 73450, "select count(paramname) from SettingItems where paramname=@paramname" },
            { 73590, "update SettingItems set paramvalue=@paramvalue where paramname=@paramname" },
            { 73740, "--批量更新设置异常:" },
            { 73798, "--读取设置失败:没有设置数据库" },
            { 73876, "select * from SettingItems" },
            { 73932, "--读取设置异常:" },
        };

        public static string Get(int id)
        {
            string value;
            return table.TryGetValue(id, out value) ? value : string.Empty;
        }
    }
}
