/*
 * Holds one task record as plain public get-set properties with no logic; until filled, strings
 * are null, numbers zero and createtime DateTime.MinValue.
 */
using System;

namespace SybeTec.Code.Models
{
	public class DummyCloudTaskItem
	{
		public string id { get; set; }

		public int kind { get; set; }

		public long accountid { get; set; }

		public string appid { get; set; }

		public int apptype { get; set; }

		public DateTime createtime { get; set; }

		public int status { get; set; }

		public string weekdays { get; set; }

		public string daytime { get; set; }

		public string runtime { get; set; }

		public string lastrundate { get; set; }

		public int state { get; set; }

		public string taskname { get; set; }

		public int operatorid { get; set; }

		public string openid { get; set; }

		public int msgtype { get; set; }

		public string content { get; set; }

		public string appname { get; set; }

		public string other { get; set; }

		/// <summary>
		/// These counters are independent; nothing here keeps sendcount equal to the other two
		/// combined.
		/// </summary>
		public int sendcount { get; set; }

		public int send_true_count { get; set; }

		public int send_false_count { get; set; }

		public string openname { get; set; }

		public string operatorname { get; set; }

		public string mediaid { get; set; }

		/// <summary>
		/// Separate from mediaid; setting one leaves the other unchanged.
		/// </summary>
		public string meida_id { get; set; }

		public DummyCloudTaskItem()
		{
		}
	}
}
