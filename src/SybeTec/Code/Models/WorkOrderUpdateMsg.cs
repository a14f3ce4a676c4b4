namespace SybeTec.Code.Models
{
    /// <summary>
    /// 工单更新及消息
    /// </summary>
    public class WorkOrderUpdateMsg
    {
        /// <summary>
        /// 更新
        /// </summary>
        public WorkOrderItem update;

        /// <summary>
        /// 回复消息
        /// </summary>
        public WorkOrderMessageItem msg;


        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkOrderUpdateMsg()
        {
            // Both start null and either may stay unset, so check each before use.
            update = null;
            msg = null;
        }
    }
}
