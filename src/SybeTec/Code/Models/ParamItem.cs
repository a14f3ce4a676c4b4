/*
 * Holds one named parameter value inside a group, keyed by id and linked to ParamGroupItem by
 * groupid, with language and operator columns. Construction calls SQLiteDB.CreateTable for this
 * type.
 */
using SybeTec.Code.Tools;

namespace SybeTec.Code.Models
{
    //参数表
    public class ParamItem
    {
        public long id { get; set; }//参数ID
        public long groupid { get; set; }//参数组ID
        public string paramname { get; set; }//参数名称
        public string paramvalue { get; set; }//参数值
        public string paramother { get; set; }//参数其他
        public string lng { get; set; }//语言
        public long operatorid { get; set; }//操作员
        public int seq { get; set; }//顺序

        public ParamItem()
        {
            SQLiteDB.CreateTable<ParamItem>();
        }
    }
}
