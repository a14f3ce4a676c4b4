namespace SybeTec.Code.Models
{
    /// <summary>
    /// 精确匹配到的问题及其答案
    /// </summary>
    public class QuestionAnswerItem
    {
        public long id { get; set; }
        public long typeid { get; set; }
        public string question { get; set; }//标准问题
        public string answer { get; set; }
        public int contenttype { get; set; }//答案内容类型
        public string contentlink { get; set; }
        public string coverimage { get; set; }
        public string summary { get; set; }
    }
}
