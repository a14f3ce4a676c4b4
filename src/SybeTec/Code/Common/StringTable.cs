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
            { 382, "'" },
            { 5362, "begin" },
            { 5376, "end" },
            { 5810, "operatorid" },
            { 8354, "operatorid=" },
            { 10484, "friendlyname" },
            { 12054, "paramname" },
            { 12076, "paramvalue" },
            { 31352, "times" },
            { 31634, "inboundnum" },
            { 31658, "来电数" },
            { 31698, "throughnum" },
            { 31722, "接通数" },
            { 31732, "throughrate" },
            { 31758, "接通率" },
            { 31844, "responsetime" },
            { 31872, "平均响应时长" },
            { 31888, "duration" },
            { 31908, "平均通话时长" },
            { 31948, "外呼数" },
            { 31978, "外呼接通数" },
            { 32008, "接通率" },
            { 32018, "坐席名称" },
            { 32030, "transfernum" },
            { 32056, "留言数" },
            { 32066, "未知操作员" },
            { 32080, "calloutnum" },
            { 32104, "callingnum" },
            { 32128, "callingrate" },
            { 32154, "stronlinetime" },
            { 32184, "在线总时长" },
            { 32198, "strduration" },
            { 32224, "通话总时长" },
            { 32238, "onlinetime" },
            { 32262, "在线时长" },
            { 32274, "strbusytime" },
            { 32300, "忙碌时长" },
            { 32312, "strleavetime" },
            { 32340, "离开时长" },
            { 32352, "busytime" },
            { 32372, "leavetime" },
            { 32394, "--OnCreateReport 生成报表发生异常:" },
            { 32450, "--OnExportReport 导出报表发生异常:" },
            { 59508, "starttime" },
            { 59530, "endtime" },
            { 60808, "--考勤统计失败:没有历史数据库" },
            { 61824, "--考勤统计查询异常:" },
            { 66836, "select distinct operator from attendance where acttime>=@starttime and acttime<=@endtime" },
            { 67044, "全部" },
            { 67052, " and operator='" },
            { 67382, "select status,acttime from attendance where acttime>=@starttime and acttime<=@endtime and operator='" },
            { 67602, " and acttime>=@begin and acttime<=@end order by acttime" },
            { 67728, " order by acttime" },
            { 67766, "select status,acttime,actip,actlocation from attendance where operator='" },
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
