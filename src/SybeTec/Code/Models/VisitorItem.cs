/*
 * Holds one visitor's contact details, location, call counts and timestamps as plain settable
 * properties with no validation, so whatever code fills it must keep the fields consistent.
 */
using System;

namespace SybeTec.Code.Models
{
	public class VisitorItem
	{
		public string visitorid { get; set; }

		public string companyname { get; set; }

		public string visitorname { get; set; }

		public string telphone { get; set; }

		public string province { get; set; }

		public string city { get; set; }

		public string isp { get; set; }

		/// <summary>
		/// The three counters are independent, and nothing here makes calltimes equal the sum of
		/// the other two.
		/// </summary>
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

		public int firststartmode { get; set; }

		/// <summary>
		/// These DateTime properties are non-nullable, so unset times read as DateTime.MinValue
		/// rather than null.
		/// </summary>
		public DateTime firstcalltime { get; set; }

		public DateTime lastcalltime { get; set; }

		public long ticks { get; set; }

		public int isdel { get; set; }
	}
}
