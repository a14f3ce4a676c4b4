/*
 * Plain data record for one general-situation row with an id, name, number and remark, plus
 * creation and deletion fields.
 */
using System;

namespace SybeTec.Code.Models
{
	//通用情况表;
	public class GeneralItem
	{
		//id
		public Int64 generalid
		{
			get;
			set;
		}

		//通用情况名称
		public string generalname
		{
			get;
			set;
		}

		//编号
		public string generalnum
		{
			get;
			set;
		}

		public string remark
		{
			get;
			set;
		}

		public DateTime createtime
		{
			get;
			set;
		}

		public int isdel
		{
			get;
			set;
		}

		/// <summary>
		/// Defaults: createtime gets the local current time from DateTime.Now, not UTC, and isdel
		/// starts at 0.
		/// </summary>
		public GeneralItem()
		{
			createtime = DateTime.Now;
			isdel = 0;
		}
	}
}
