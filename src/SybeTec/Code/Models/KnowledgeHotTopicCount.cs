/*
 * Holds a question id, its text and an integer total as a plain settable data shape.
 */
namespace SybeTec.Code.Models
{
    public class KnowledageHotTopicCount
    {
        public long questionid { get; set; }
        public string question { get; set; }
        public int total  { get; set; }
        /// <summary>
        /// 标准构造函数
        /// </summary>

        public KnowledageHotTopicCount()
        {
        }
    }
}
