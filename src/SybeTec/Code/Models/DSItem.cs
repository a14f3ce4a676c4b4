/*
 * Carries a device record with account, host and update URL, stamped with its creation time.
 */
using System;

namespace SybeTec.Code.Models
{
    public class DSItem
    {
        public DateTime createtime { get; set; }//创建时间
        public int accountid { get; set; }//账号
        public string host { get; set; }//设备Host
        public string updateurl { get; set; }//更新URL 
        public DSItem()
        {
            // Uses local time, not UTC, taken when the object is built.
            createtime = DateTime.Now;
        }
    }
}
