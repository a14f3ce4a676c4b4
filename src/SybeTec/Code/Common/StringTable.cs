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
            { 500, ");" },
            { 4986, "main" },
            { 5332, "');" },
            { 5810, "operatorid" },
            { 6162, "kind,seq" },
            { 7288, "chatmain" },
            { 8612, "连接服务器发生异常" },
            { 8664, "上传文件发生异常!" },
            { 9406, "status" },
            { 9510, "sessionid" },
            { 10484, "operatorname" },
            { 10536, "operators" },
            { 10610, "GXSSynchGroupChat({0},'synchgroupchat');" },
            { 10614, "ticks DESC" },
            { 10642, "sessions" },
            { 10662, "--同步群组数据失败:" },
            { 10714, "--同步会话数据失败:" },
            { 10766, "GXSRemoveSessions({0},'removesessions');" },
            { 13874, "data" },
            { 16326, "" },
            { 18720, "iserror" },
            { 18738, "data" },
            { 21090, "error" },
            { 24020, "sms" },
            { 26570, "getDict" },
            { 26588, "querycall" },
            { 26610, "processcall" },
            { 26636, "savenote" },
            { 26656, "readnotify" },
            { 26680, "session" },
            { 26698, "savesession" },
            { 26724, "smslist" },
            { 26742, "smssubmit" },
            { 26764, "--发送短信失败:" },
            { 26834, "--查询短信记录失败:" },
            { 26894, "--读取字典失败:" },
            { 26954, "--保存会话资料失败:" },
            { 27022, "--获取会话失败:" },
            { 27082, "--会话已读通知失败:" },
            { 27148, "--保存会话备注:" },
            { 27210, "--处理来电失败:" },
            { 27278, "--查询通话:" },
            { 27342, "LibraryCommon.alert('" },
            { 27388, "not_logged" },
            { 27412, "error_params" },
            { 27440, "error_server" },
            { 27468, "error_action" },
            { 27496, "no_permission" },
            { 27526, "account_not_exist" },
            { 27564, "--解析服务器返回的数据出错:" },
            { 27638, ",返回:" },
            { 27656, "__success" },
            { 63056, "newsession" },
            { 119554, "rows" },
            { 119566, "count" },
            { 119788, "visitorname" },
            { 120622, "callback" },
            { 122976, "smsmanage" },
            { 122998, "sendmessages" },
            { 123026, "LibraryCommon.success('" },
            { 123076, "LibraryCommon.reloadTables();" },
            { 123138, "limit" },
            { 123152, "page" },
            { 123164, "querysmsrecords" },
            { 123198, "total" },
            { 123212, "tag" },
            { 123222, "(" },
            { 123260, "LibraryCommon.dictionary(" },
            { 123314, "remark" },
            { 123330, "notes" },
            { 123344, "categoryid" },
            { 123368, "session" },
            { 123386, "groupid" },
            { 123404, "telphone" },
            { 123424, "LibraryCommon.newSession(" },
            { 123478, "content" },
            { 123518, "LibraryCommon.refreshSession();" },
            { 123584, "LibraryCommon.refreshCall();" },
        };

        public static string Get(int id)
        {
            string value;
            return table.TryGetValue(id, out value) ? value : string.Empty;
        }
    }
}

namespace GVPNbjM0iF93SXaTkb
{
    /// <summary>
    /// 混淆后的字符串表入口（即StringTable）
    /// </summary>
    internal static class xZwkZqCH6Q56oN29Db
    {
        internal static object RKbMAHmicU(int id)
        {
            return SybeTec.Code.Common.StringTable.Get(id);
        }
    }
}
