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
            { 5332, "');" },
            { 8880, "signature" },
            { 8902, "email" },
            { 8926, "tel" },
            { 10484, "friendlyname" },
            { 13426, "popuiframe" },
            { 13842, "qq" },
            { 16326, "连接服务器发生异常" },
            { 18720, "iserror" },
            { 18840, "message" },
            { 29828, "--保存用户资料异常:" },
            { 29890, "--修改用户信息异常:" },
            { 29952, "POST" },
            { 34650, "showErrorMessage('" },
            { 116682, "weixin" },
            { 118624, "showSuccessMessage('" },
            { 122296, "sex" },
            { 124112, "resetPasswordForm();" },
            { 124440, "mobile" },
            { 124456, "oldpwd_error" },
            { 124492, "address" },
            { 124522, "/user/field" },
            { 124548, "province" },
            { 124568, "/user/updateInfo" },
        };

        public static string Get(int id)
        {
            string value;
            return table.TryGetValue(id, out value) ? value : string.Empty;
        }
    }
}
