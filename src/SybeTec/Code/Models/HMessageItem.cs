/*
 * Plain data record for one exchanged or logged message, tied to a row of another table through
 * pid. It carries sender and receiver ids and names, content and its types, and a deletion flag.
 * Every field is a settable auto-property with no checks.
 */
using System;

namespace SybeTec.Code.Models
{
	//数据交互表
	public class HMessageItem
	{
		public Int64 id
		{
			get;
			set;
		}

		//与之关联的数据表id
		public Int64 pid
		{
			get;
			set;
		}

		//消息唯一id 
		public string msgid
		{
			get;
			set;
		}

		//通知内容 
		public string content
		{
			get;
			set;
		}

		//消息类型 
		public int msgtype
		{
			get;
			set;
		}

		//数据类型               
		public int contenttype
		{
			get;
			set;
		}

		//生成日志的时间
		public DateTime createtime
		{
			get;
			set;
		}

		//sessionid 用于第三方传输userid获取sessionid,此字段非官方私聊接口使用,需自己判断传递使用;
		public string sessionid
		{
			get;
			set;
		}

		//额外参数
		public string other
		{
			get;
			set;
		}

		//发送者
		public string sender
		{
			get;
			set;
		}

		//发送者名称
		public string sendername
		{
			get;
			set;
		}

		//接收者
		public string receiver
		{
			get;
			set;
		}

		//接收者名称 如果是系统消息，为网方名称
		public string receivername
		{
			get;
			set;
		}

		//是否删除
		public int isdel
		{
			get;
			set;
		}

		//日志类型
		public int logtype
		{
			get;
			set;
		}

		/// <summary>
		/// The constructor sets nothing, so createtime stays DateTime.MinValue, numbers stay 0 and
		/// strings stay null until assigned.
		/// </summary>
		public HMessageItem()
		{
		}

	}
}
