namespace SybeTec.Code.Models
{
    /// <summary>
    /// 名目表的实体信息
    /// </summary>
    public class DictionaryItem
    {
        public long dictid { get; set; }//字典表编号
        public string name { get; set; }//字典名称
        public string content { get; set; }//字典内容
        public int kind { get; set; }//名目种类
        public int seq { get; set; }//排序
        public int isdel { get; set; }//删除标记

        public long ticks { get; set; }//上报时的tick值
        public long pid { get; set; }//父ID
        public int num { get; set; }//名目种类数量
        /// <summary>
        /// All fields start at zero or null, so a pid or isdel of 0 may simply mean never assigned.
        /// </summary>
        public DictionaryItem()
        {
            
        }
    }
}
