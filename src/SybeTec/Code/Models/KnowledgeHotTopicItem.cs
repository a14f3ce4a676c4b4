/*
 * Holds one record pairing a question id with its text, plus flag and operator fields.
 */
using System;

namespace SybeTec.Code.Models
{
    public class KnowledageHotTopicItem
    {
        public KnowledageHotTopicItem()
        {
            // Defaults createtime to local time at construction; any later assignment replaces it.
            createtime = DateTime.Now;
        }
        public long id { get; set; }
        public long questionid { get; set; }
        public string question { get; set; }
        public DateTime createtime { get; set; }
        public int isdel { get; set; }
        public int operatorid { get; set; }
    }
}
