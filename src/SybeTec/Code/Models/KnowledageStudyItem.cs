/*
 * Records one question learned from a visitor's chat session, with flags for deletion and learned
 * state. The constructor calls SQLiteDB.CreateTable for this type and then stamps the creation
 * time.
 */
using System;
using SybeTec.Code.Tools;
 
namespace SybeTec.Code.Models
{
    public class KnowledageStudyItem
    {
        public long id { get; set; }  //主键
        public string question { get; set; }// 标准问题           
        public string sessionid { get; set; }//来自哪个会话学习而来           
        public string visitorid { get; set; } //访客ID     
        public DateTime createtime { get; set; } // 创建时间        
        public int isdel { get; set; }// 是否已删除           
        public int operatorid { get; set; }//最后修改人   坐席ID     
        public int state { get; set; }//是否已学习   1  已学习    0 未学习
        public KnowledageStudyItem()
        {
            SQLiteDB.CreateTable<KnowledageStudyItem>();
            // Uses local machine time, not UTC. Callers can overwrite it after construction.
            createtime = DateTime.Now;
        }
    }
}
