/*
 * Holds one work order as a plain property bag, stamping the creation time and its matching tick
 * count when an instance is constructed.
 */
using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 工单
    /// </summary>
    public class WorkOrderItem
    {
        public DateTime createtime { get; set; }
        public long id { get; set; }
        /// <summary>
        /// 5[已结束] 4[处理中]3[已分配]0[已脱落]
        /// </summary>
        public int state { get; set; }
        public int typeid { get; set; }
        public int creator { get; set; }
        public int allotoperatorid { get; set; }
        public int groupid { get; set; }
        public string cc { get; set; }
        public int channel { get; set; }
        public DateTime deadline { get; set; }
        public DateTime handletime { get; set; }
        public int handler { get; set; }
        public string replys { get; set; }
        /// <summary>
        /// 0[低级] 1[普通] 2[高级] 3[加急]
        /// </summary>
        public int level { get; set; }
        public string content { get; set; }
        public int contenttype { get; set; }
        /// <summary>
        /// 1[删除] 0[正常]
        /// </summary>
        public int isdel { get; set; }

        /// <summary>
        /// Set only in the constructor from createtime, so assigning createtime later leaves this
        /// holding the original value.
        /// </summary>
        public long ticks { get; set; }

        public string visitorid { get; set; }
        public long sessionid { get; set; }

        /// <summary>
        /// 初始化创建时间 为了方便前端计算时间
        /// </summary>
        public WorkOrderItem()
        {
            // DateTime.Now gives the server's local time, not UTC, so both createtime and ticks
            // follow the local clock.
            createtime = DateTime.Now;
            // Reads the already stored createtime rather than calling DateTime.Now again, so the
            // two fields describe the same instant.
            ticks = createtime.Ticks;
        }
    }
}
