/*
 * Describes a named, ordered parameter group that ParamItem rows refer to through groupid. Each
 * constructor call invokes SQLiteDB.CreateTable for this type.
 */
using SybeTec.Code.Tools;

namespace SybeTec.Code.Models
{
    //参数组表
   public class ParamGroupItem
    {
        public long groupid { get; set; }//参数组ID
        public int kind { get; set; }//参数组类型  1  灰度   2 发布
        public string groupname { get; set; }//参数组名称
        public string remark { get; set; }//备注
        public int seq { get; set; }//顺序
        public ParamGroupItem()
        {
            SQLiteDB.CreateTable<ParamGroupItem>();
        }
    }
}
