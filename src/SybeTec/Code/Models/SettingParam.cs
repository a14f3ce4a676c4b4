/*
 * Stores one name/value setting tagged with an int parameter group, a language and an operator.
 * Construction calls SQLiteDB.CreateTable for this type.
 */
using SybeTec.Code.Tools;

namespace SybeTec.Code.Models
{
    public class SettingParam
    {
        public string paramname { get; set; }//参数名称
        public string paramvalue { get; set; }//参数值
        public int paramgroup { get; set; }//参数组
        public string lng { get; set; }//语言
        public long operatorid { get; set; }//操作员
        public SettingParam()
        {
            SQLiteDB.CreateTable<SettingParam>();
        }
    }
}
