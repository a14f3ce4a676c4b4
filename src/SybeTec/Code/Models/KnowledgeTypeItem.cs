using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 知识问答类型
    /// </summary>
    public class KnowledgeTypeItem
    {
        public long id { get; set; }
        public string name { get; set; }
        public long pid { get; set; }//父类型
        public int seq { get; set; }//排序
        public long ticks { get; set; }
        public int isdel { get; set; }
        public DateTime createtime { get; set; }
        public long operatorid { get; set; }
    }
}
