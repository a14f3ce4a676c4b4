/*
 * Holds one reply message of a work order as plain properties; WorkOrderDetail collects these in
 * MsgList, and WorkOrderUpdateMsg carries one beside an order update, with orderid linking it to
 * its order.
 */
using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 工单回复
    /// </summary>
    public class WorkOrderMessageItem
    {
        public DateTime createtime { get; set; }

        public long id { get; set; }

        /// <summary>
        /// 工单Id
        /// </summary>
        public long orderid { get; set; }


        /// <summary>
        /// No constructor sets defaults, so the string properties start as null and the numeric
        /// ones as zero until a caller assigns them.
        /// </summary>
        public string sender { get; set; }

        public string receiver { get; set; }


        /// <summary>
        /// 消息类型
        /// </summary>
        public int msgtype { get; set; }


        public int replytype { get; set; }


        /// <summary>
        /// 内容类型
        /// </summary>
        public int contenttype { get; set; }
        /// <summary>
        /// 回复内容
        /// </summary>
        public string content { get; set; }


        public string other { get; set; }


        public long ticks { get; set; }

    }
}
