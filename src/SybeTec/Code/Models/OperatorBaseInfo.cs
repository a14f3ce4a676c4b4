/*
 * Holds one operator's data as settable properties: identity, group and role ids, profile and
 * contact details, last-login details, the reception limit and seat fields. It has no behaviour
 * and checks none of its values.
 */
using System;

namespace SybeTec.Code.Models
{
    public class OperatorBaseInfo
    {
        public long operatorid { get; set; }

        public string operatorname { get; set; }

        public string friendlyname { get; set; }

        public string signature { get; set; }

        public long groupid { get; set; }

        /// <summary>
        /// DateTime is a value type, so an unset createtime reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime createtime { get; set; }

        public long roleid { get; set; }

        public string avatar { get; set; }

        public int sex { get; set; }

        public string mobile { get; set; }

        public string tel { get; set; }

        public string address { get; set; }

        public string email { get; set; }

        public string wexin { get; set; }

        public string qq { get; set; }

        public string postcode { get; set; }

        public int age { get; set; }

        public string country { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        /// <summary>
        /// Like createtime, an unset lastlogintime reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime lastlogintime { get; set; }

        public string lastloginip { get; set; }

        public string lastloginlocation { get; set; }

        public int lastlogindevice { get; set; }

        public int maxreception { get; set; }

        public string wxqrcode { get; set; }
        // 座席号
        public long generalid { get; set; }
        // 座席ids
        public string generalids { get; set; }
        // 座席电话号码
        public string generalnum { get; set; }
        /// <summary>
        /// seatnum is a string kept apart from the numeric generalid and the string generalnum, and
        /// nothing here links their values.
        /// </summary>
        public string seatnum { get; set; }
        // 自动接听
        public int isautocall { get; set; }
        public DateTime freestarttime { get; set; }
    }
}
