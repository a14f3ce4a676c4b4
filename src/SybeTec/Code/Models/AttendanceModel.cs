using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 坐席考勤统计（在线、离开、忙碌时长，单位秒；str开头的为格式化后的时长）
    /// </summary>
    public class CustomerAttendance
    {
        public String operatorname { get; set; }
        public long operatorid { get; set; }
        public double onlinetime { get; set; }
        public String stronlinetime { get; set; }
        public double leavetime { get; set; }
        public String strleavetime { get; set; }
        public double busytime { get; set; }
        public String strbusytime { get; set; }
    }

    /// <summary>
    /// 坐席考勤明细：一段状态（开始时间、状态、持续秒数、登录IP及其所在地）
    /// </summary>
    public class AttendanceDetail
    {
        public String operatorname { get; set; }
        public DateTime acttime { get; set; }
        public int status { get; set; }
        public double times { get; set; }
        public String ip { get; set; }
        public String iplocation { get; set; }
    }
}
