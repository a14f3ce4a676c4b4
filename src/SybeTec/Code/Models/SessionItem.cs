/*
 * Holds one call-session record as flat public get/set auto-properties with no logic, attributes
 * or validation. Its members match DummySessionItem's, except that it drops modifier and
 * modifytime and adds totalwaittime and waitstarttime, so converting between the two leaves those
 * fields at their defaults. Unset ints and longs read as 0, unset strings as null and unset
 * DateTime values as DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace SybeTec.Code.Models
{
    public class SessionItem
    {
        /// <summary>
        /// sessionid is a plain string; nothing here requires it to be non-null or unique.
        /// </summary>
        public string sessionid { get; set; }
        public string visitorid { get; set; }
        public string companyname { get; set; }
        public string visitorname { get; set; }
        public string telphone { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string isp { get; set; }
        public int calltimes { get; set; }
        public int callingtimes { get; set; }
        public int calledtimes { get; set; }
        public int sex { get; set; }
        public string email { get; set; }
        public string wechat { get; set; }
        public string qq { get; set; }
        public string remark { get; set; }
        public int groupid { get; set; }
        public string tags { get; set; }
        public long lastoperatorid { get; set; }
        public DateTime createtime { get; set; }
        public long creator { get; set; }
        public int firststartmode { get; set; }
        public DateTime firstcalltime { get; set; }
        public DateTime lastcalltime { get; set; }
        public long ticks { get; set; }
        public int callway { get; set; }
        public int ringtime { get; set; }
        public DateTime starttime { get; set; }
        public int responsestatus { get; set; }
        public int outcallmode { get; set; }
        public int isivr { get; set; }
        public long operatorid { get; set; }
        public string seatnum { get; set; }
        public string generalnum { get; set; }
        public int startmode { get; set; }
        public int endmode { get; set; }
        public string recordefileurl { get; set; }
        public int totaltime { get; set; }
        public int ivrtime { get; set; }
        public int dir { get; set; }
        public int callstatus { get; set; }
        public long sessionticks { get; set; }
        public string operatorids { get; set; }
        /// <summary>
        /// endtime and starttime are set independently: nothing checks that endtime is not earlier
        /// than starttime, and totaltime is not computed from them.
        /// </summary>
        public DateTime endtime { get; set; }
        public DateTime edittime { get; set; }
        public int ansCode { get; set; }
        public DateTime seatanswertime { get; set; }
        public DateTime seathanguptime { get; set; }
        public DateTime useranswertime { get; set; }
        public DateTime userhanguptime { get; set; }
        public int category { get; set; }
        public string notes { get; set; }
        public string description { get; set; }
        public int intention { get; set; }
        public string area { get; set; }
        /// <summary>
        /// totalwaittime is an int like totaltime and ivrtime, and no code here derives it from
        /// waitstarttime, so both must be set by the caller.
        /// </summary>
        public int totalwaittime { get; set; }
        /// <summary>
        /// waitstarttime is a long, unlike the DateTime start, end and answer times above, so it
        /// must be converted before it can be compared with them.
        /// </summary>
        public long waitstarttime { get; set; }
    }
}
