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
            { 39102, "province" },
            { 119264, "callway" },
            { 121758, "intention" },
            { 129112, "Constraint1" },
            { 129138, "http://www.w3.org/2001/XMLSchema" },
            { 129206, "urn:schemas-microsoft-com:xml-diffgram-v1" },
            { 129292, "namespace" },
            { 129314, "tableTypeName" },
            { 133310, "isp" },
            { 133440, "recordefileurl" },
            { 133472, "ivrtime" },
            { 133554, "ansCode" },
            { 133618, "seathanguptime" },
            { 134120, "CloudTaskDataTable" },
        };

        public static string Get(int id)
        {
            string value;
            return table.TryGetValue(id, out value) ? value : string.Empty;
        }
    }
}
