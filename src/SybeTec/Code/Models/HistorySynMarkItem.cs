/*
 * Holds the sync progress for one monthly table partition. For the history, edit, operator and
 * reply logs it keeps two marks each: the row count returned by the last incremental read and the
 * timestamp of the latest operation. Only historynumber gets a default other than zero.
 */
using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 数据表同步历史日志
    /// </summary>
    public class HistorySynMarkItem
    {
        /// <summary>
        /// 与过滤策略有关的字段数据;
        /// </summary>
        public DateTime datamonth //数据采集日期对应的月份分表标识;
        {
            get;
            set;
        }

        public int historynumber
        {
            get;
            set;
        }

        public int historyreadline //成功增量读取历史库的返回行数,对应结果集中的历史日志id可能不是递增的;
        {
            get;
            set;
        }

        public Int64 historyticks //最近操作的时间戳,跨连接同步时使用;
        {
            get;
            set;
        }

        /// <summary>
        /// The edit-log, operator-log and reply-log pairs follow the same readline and ticks
        /// pattern as the history fields.
        /// </summary>
        public int editlogreadline
        {
            get;
            set;
        }

        public Int64 editlogticks
        {
            get;
            set;
        }

        public int operatorlogreadline
        {
            get;
            set;
        }

        public Int64 operatorlogticks
        {
            get;
            set;
        }

        public int replylogreadline
        {
            get;
            set;
        }

        public Int64 replylogticks
        {
            get;
            set;
        }

        public HistorySynMarkItem()
        {
            // historynumber starts at 1, and datamonth stays DateTime.MinValue until set.
            historynumber = 1;
        }
    }
}
