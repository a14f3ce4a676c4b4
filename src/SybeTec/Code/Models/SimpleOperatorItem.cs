/*
 * Carries one operator's details as plain public get-set properties with no logic; a new instance
 * has null strings, zero numbers and DateTime.MinValue for freestarttime.
 */
using System;

namespace SybeTec.Code.Models
{
	public class SimpleOperatorItem
	{
		public long operatorid { get; set; }

		public string operatorname { get; set; }

		public string friendlyname { get; set; }

		public string signature { get; set; }

		public long groupid { get; set; }

		public string avatar { get; set; }

		public int sex { get; set; }

		public int status { get; set; }

		public string sessionid { get; set; }

		public int isautocall { get; set; }

		public DateTime freestarttime { get; set; }

		public SimpleOperatorItem()
		{
		}
	}
}
