using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 【来源访客卡片-备注明细】
    /// </summary>
    public class WorkOrderSourceItem
    {
        /// <summary>
        /// Every new item gets placeholder values here. Object initializers or deserializers that
        /// set id or ticks afterwards replace them.
        /// </summary>
        public WorkOrderSourceItem()
        {
            // Until the server-side table id is assigned, every new item carries id 1. Unsaved
            // items therefore cannot be told apart by id, only by ticks.
            this.id = 1;
            // Ticks are 100-nanosecond units of local time, so one second adds 10,000,000. When
            // duplicates are collapsed by this indexed value, a later-created item wins with the
            // larger number. Items created within the same clock resolution can share a value.
            // Because DateTime.Now is local rather than UTC, a clock or time-zone change can make
            // a newer item's ticks smaller than an older one's.
            this.ticks = DateTime.Now.Ticks;
        }

        /// <summary>
        /// 数据ID【取服务器端数据表对应ID】
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 时间戳（该字段做索引，保留去重后的最新值）
        /// </summary>
        public long ticks { get; set; }

        /// <summary>
        /// 访客主帐号
        /// </summary>
        public string visitorname { get; set; }

        /// <summary>
        /// 访客ID
        /// </summary>
        public string visitorid { get; set; }

        /// <summary>
        /// Session的ID
        /// </summary>
        public long sessionid { get; set; }

        /// <summary>
        /// 访客的nginx的IP地址
        /// </summary>
        public string ip { get; set; }

        /// <summary>
        /// IP属地
        /// </summary>
        public string iplocation { get; set; }

        /// <summary>
        /// 来源页面
        /// </summary>
        public string pagerefer { get; set; }

        /// <summary>
        /// 访客当前浏览的页面标题
        /// </summary>
        public string pagetitle { get; set; }

        /// <summary>
        /// 访客当前浏览的页面地址
        /// </summary>
        public string pageurl { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime sessionstarttime { get; set; }

        /// <summary>
        /// 首次访问时间
        /// </summary>
        public DateTime firstvisittime { get; set; }

        /// <summary>
        /// 最近到访时间
        /// </summary>
        public DateTime lastvisittime { get; set; }

        /// <summary>
        /// 最后操作坐席ID
        /// </summary>
        public Int32 lastoperatorid { get; set; }

        /// <summary>
        /// 来访次数
        /// </summary>
        public Int32 visittimes { get; set; }

        /// <summary>
        /// 到访页数
        /// </summary>
        public Int32 visitpages { get; set; }

        /// <summary>
        /// 站点名称
        /// </summary>
        public string sitename { get; set; }

        /// <summary>
        /// 时区
        /// </summary>
        public string timezone { get; set; }

        /// <summary>
        /// 访客的User-Agent
        /// </summary>
        public string useragent { get; set; }

        /// <summary>
        /// 操作系统
        /// </summary>
        public string os { get; set; }

        /// <summary>
        /// 浏览器
        /// </summary>
        public string browser { get; set; }

        /// <summary>
        /// 屏幕分辨率（位深）
        /// </summary>
        public string screenbitdepth { get; set; }

        /// <summary>
        /// 屏幕分辨率（高x宽）
        /// </summary>
        public string resolution { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public string lng { get; set; }

        /// <summary>
        /// 小程序 appid
        /// </summary>
        public string appid { get; set; }

        /// <summary>
        /// 小程序 openid
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 小程序 apptype
        /// </summary>
        public Int32 apptype { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string appname { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public Int32 sex { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string province { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string city { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string avatar { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 当前访问页面数量
        /// </summary>
        public int currentvisitpages = 0;
    }
}
