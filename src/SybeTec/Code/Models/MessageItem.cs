using System;
using SybeTec.Code.Common;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 消息
    /// </summary>
    public class MessageItem
    {
        /// <summary>
        /// 必填
        /// 创建时间 DateTime
        /// </summary>
        public DateTime createtime { get; set; }

        /// <summary>
        /// 必填
        /// 消息ID
        /// </summary>
        public string msgid { get; set; }

        /// <summary>
        /// 必填
        /// 客户端消息ID 如果是发送的消息（自己生成）
        /// </summary>
        public string clientmsgid { get; set; }

        /// <summary>
        /// 必填
        /// 消息正文（需要process处理）
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 必填
        /// 消息类型 界面直接显示的消息类型，如果有其它非c2c.go中定义的类型时，不要使用该类型
        /// 0 文本消息
        /// 7 文本+图像混合消息
        /// 1 图像消息
        /// 2 截屏消息
        /// 3 文件消息
        /// 4 界面推送页面
        /// 5 链接
        /// 8 其他消息（已经解析好data）
        /// 9 设置用户自定义通适资料请求,该消息不作为插入消息使用,只作为获取指定数据时的判断变量
        /// 10 设置用户自定义通适资料响应,该消息不作为插入消息使用,只作为获取指定数据时的判断变量
        /// 11 获取用户自定义通适资料请求,该消息不作为插入消息使用,只作为获取指定数据时的判断变量
        /// 12 删除用户自定义通适资料消息,该消息不可发送给访客端
        /// 13 获取指定用户自定义通适资料响应,该消息不可发送给访客端
        /// 14 存储全局消息记录，该消息不可发送给访客端
        /// //信息不返回给前端
        /// 20 发送给访客端申请的消息
        /// 21 接收访客端申请结果的消息
        /// 22 发送给访客端的自定义通适资料
        /// 23 接收访客端的自定义通适资料
        /// 24 发送访客端给出的密码
        /// 100 发送给客服端访客端的“访客正在输入消息”的状态
        /// 
        /// ConstContentType.TXT_MSG 0
        /// ConstContentType.HB_IMAGE_TEXT 7
        /// ConstContentType.IMAGE 1
        /// ConstContentType. COPYSCREEN 2
        /// ConstContentType.FILE 3
        /// ConstContentType.PUSHPAGE 4
        /// ConstContentType.PUSHLINK 5
        /// ConstContentType.OTHER 8
        /// ConstContentType.CUST_INFO_SET_REQ 9
        /// ConstContentType.CUST_INFO_SET_RSP 10
        /// ConstContentType.CUST_INFO_GET_REQ 11
        /// ConstContentType.CUST_INFO_DEL_REQ 12
        /// ConstContentType.CUST_INFO_GET_RSP 13
        /// ConstContentType.PROCESS_SETMSG 14
        /// ConstContentType.CUST_INFO_APPLY 20
        /// ConstContentType.CUST_INFO_RESULT 21
        /// ConstContentType.SENDCUSTINFORESULT 22
        /// ConstContentType.GIVESENDCUSTINFO 23
        /// ConstContentType.PASSWORDSENDCUSTINFO 24
        /// ConstContentType.VISITORINPUTTINGSTATUS 100
        /// </summary>
        public int msgtype { get; set; }

        /// <summary>
        /// 必填
        /// 内容类型 1 文本 2 HTML
        /// </summary>
        public int contenttype { get; set; }

        /// <summary>
        /// 必填
        /// 时间戳
        /// </summary>
        public long ticks { get; set; }

        /// <summary>
        /// 必填
        /// 会话ID
        /// </summary>
        public string sessionid { get; set; }

        public string other { get; set; }

        /// <summary>
        /// 必填
        /// 消息自定义数据，存取某些特殊信息，可以为空值
        /// </summary>
        public string appdata { get; set; }

        /// <summary>
        /// 必填
        /// 消息发送者，访客设备唯一标识符+企业编号，目前做用不大了
        /// </summary>
        public string sender { get; set; }

        /// <summary>
        /// 发送者名字
        /// </summary>
        public string sendername { get; set; }

        /// <summary>
        /// 必填
        /// 消息接收者 客服编号
        /// </summary>
        public string receiver { get; set; }

        /// <summary>
        /// 接收者名字
        /// </summary>
        public string receivername { get; set; }

        /// <summary>
        /// 必填
        /// 标志存储方式 1 站内内部 2 站内持久 3 站内历史 4 站内缓存  全局消息源使用，用来区分全局消息表中不存储及存储的消息而使用;0 插入Session消息表 1 插入历史表 2 不插入任何数据库（此时本地同样不接收此条消息，仅转发）
        /// </summary>
        public int temp { get; set; }

        /// <summary>
        /// Only the id and time fields are filled here. Every other field starts as null or 0, so
        /// an untouched msgtype reads as 0, a text message.
        /// </summary>
        public MessageItem()
        {
            createtime = DateTime.Now;
            // A second DateTime.Now read, so ticks can differ slightly from createtime. Ticks are
            // 100-nanosecond units of local time: one second is 10,000,000.
            ticks = DateTime.Now.Ticks;
            // Convert.ToChar(10) is a line feed, so every generated msgid ends with '\n'. Any
            // lookup or comparison against an id without that trailing character will not match.
            msgid = StringHelper.GetGuidLongString() + Convert.ToChar(10).ToString(); //防止个别设备接收时由于不够长截断 GCHAT_MSG: {"Result"
            // Starts equal to msgid, trailing line feed included, so a message whose client id is
            // never set still has a unique value there.
            clientmsgid = msgid;
        }
    }
}
