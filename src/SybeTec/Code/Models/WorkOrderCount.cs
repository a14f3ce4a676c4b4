namespace SybeTec.Code.Models
{
    /// <summary>
    /// 工单的数量模型
    /// </summary>
    public partial class WorkOrderCount
    {
        /// <summary>
        /// 等待我
        /// </summary>
        public int waitme { get; set; }

        /// <summary>
        /// 抄送我
        /// </summary>
        public int ccme { get; set; }

        /// <summary>
        /// 等待分配我
        /// </summary>
        public int waitallot { get; set; }

        /// <summary>
        /// 等待回复我
        /// </summary>
        public int waitreply { get; set; }


        /// <summary>
        /// 处理中我
        /// </summary>
        public int processing { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkOrderCount()
        {
            // Construction delegates to Clear, so defaults for these counters belong there; field
            // initializers would run first and could be overwritten.
            Clear();
        }
    }
}
