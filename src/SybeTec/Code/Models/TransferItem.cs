/*
 * Model for a visitor's transfer to a human operator, holding session, visitor, operator and
 * remark fields. The constructor gives every field a starting value, so none of the four strings
 * starts as null.
 */
using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 用户转人工
    /// </summary>
    public class TransferItem
    {
        /// <summary>
        /// 会话id
        /// </summary>
        public long sessionid { get; set; }

        public string visitorid { get; set; }

        public string visitorname { get; set; }

        //转人工时间
        public DateTime lasttransfertime { get; set; }

        public long lasttransferoperatorid { get; set; }

        public string operatorname { get; set; }

        public string transferremark { get; set; }


        /// <summary>
        /// 构造函数，实现初始化
        /// </summary>
        public TransferItem()
        {
            this.sessionid = 0;

            this.visitorid = "";

            this.visitorname = "";

            // Local time at construction, kept until a caller sets the actual transfer time.
            this.lasttransfertime = DateTime.Now;

            this.lasttransferoperatorid = 0;

            this.operatorname = "";

            transferremark = "";
        }
    }
}
