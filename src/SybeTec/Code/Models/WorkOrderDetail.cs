using System.Collections.Generic;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 工单详情
    /// </summary>
    public class WorkOrderDetail
    {
        /// <summary>
        /// 工单ID
        /// </summary>
        public long id;

        /// <summary>
        /// 工单组信息
        /// </summary>
        public WorkOrderSourceItem Source;

        /// <summary>
        /// 消息列表
        /// </summary>
        public List<WorkOrderMessageItem> MsgList;

        public WorkOrderDetail()
        {
            // MsgList starts empty, never null, so callers can iterate or add without checks;
            // Source stays null until assigned.
            id = 0;
            MsgList = new List<WorkOrderMessageItem>();
            Source = null;
        }
    }
}
