/*
 * Holds one customer-to-tag link as a plain data record whose properties mirror sys_custom_tag
 * columns, plus the assigning user and a reported tick value.
 */
using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 客户的标签
    /// </summary>
    public class CustomTagItem
    {
        public long id { get; set; }            // sys_custom_tag.id ,自增
        public long tagid { get; set; }        // sys_custom_tag.tag_id
        public string customid { get; set; }        // sys_custom_tag.custom_id
        public int isdel { get; set; }         // sys_custom_tag.is_del
        public DateTime createtime { get; set; }    // sys_custom_tag.createtime
        public long operatorid { get; set; }       // 指派用户ID
        public long ticks { get; set; }        // 上报时的tick值
        /// <summary>
        /// Sets nothing, so createtime stays DateTime.MinValue and customid stays null until
        /// assigned.
        /// </summary>
        public CustomTagItem()
        {
            
        }
    }
}
