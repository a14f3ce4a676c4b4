/*
 * Defines the CRM customer data model: CustomItem holds one customer's record, and CRMContent
 * carries a list of customers together with a list of tag items. CustomItem groups its properties
 * into four sections: source-channel identifiers, personal and visit details, record bookkeeping,
 * and contact text. Neither class contains logic beyond holding values.
 */
using System;
using System.Collections.Generic;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// All members are plain auto-properties with no validation. Unset strings stay null, unset
    /// numbers stay 0 and unset DateTime values stay DateTime.MinValue, so a 0 in channel, sex or
    /// isdel can't be told apart from "never assigned".
    /// </summary>
    public class CustomItem
    {
        // 用户编号
        public string customid { get; set; }
        /** CustomSource **/
        // 来源渠道，对应字典表：SystemData
        public int channel { get; set; }
        // 来源渠道备注
        public string channelnote { get; set; }
        // 网站拓客ID
        public string webid { get; set; }
        // 公众号客户openid
        public string oaid { get; set; }
        // 公众号ID
        public string oamark { get; set; }
        // 小程序客户ID
        public string appid { get; set; }
        // 小程序ID
        public string appmark { get; set; }
        // 微信号ID
        public string wxid { get; set; }
        // 微信客户UIN
        public string wxuin { get; set; }
        /** CustomProperty **/
        // 姓名
        public string name { get; set; }
        // 年龄
        public int age { get; set; }
        // 性别，0-未知，1-男，2-女
        public int sex { get; set; }
        // 手机号
        public string tel { get; set; }
        // QQ号
        public string qq { get; set; }
        // 微信号
        public string weixin { get; set; }
        // 微博号
        public string weibo { get; set; }
        // 地址
        public string address { get; set; }
        // 邮箱
        public string email { get; set; }
        // 备注
        public string remark { get; set; }
        // 公司
        public string company { get; set; }
        // 所使用的操作系统
        public string os { get; set; }
        // 所使用的浏览器
        public string browser { get; set; }
        // 访问页面链接
        public string pageurl { get; set; }
        // 访问页面标题
        public string pagetitle { get; set; }
        // 访问页面来源链接
        public string pagerefer { get; set; }
        // 搜索关键词
        public string searchkey { get; set; }
        // 所在国家
        public string country { get; set; }
        // 所在省
        public string province { get; set; }
        // 所在城市
        public string city { get; set; }
        /** CustomInfo **/
        // 创建时间
        public DateTime createtime { get; set; }
        // 修改时间
        public DateTime updatetime { get; set; }
        // 最后修改人，对应用户表：Member
        public long modifier { get; set; }
        // 所属人，对应用户表：Member
        public long owner { get; set; }
        // 共享记录
        public string shares { get; set; }
        // 0:否，1:是
        public int isdel { get; set; }
        // 所属群ID
        public long groupid { get; set; }
        /// <summary>
        /// Held as a single plain string; this class does no splitting or checking of its contents.
        /// </summary>
        public string tags { get; set; }
        // 设置成0则该值由服务器自动生成
        public long ticks { get; set; }
        /** other **/
        // 联系信息
        public string contact { get; set; }
    }
    /// <summary>
    /// Holds the two lists side by side; nothing here links a customer to its tag items.
    /// </summary>
    public class CRMContent
    {
        /// <summary>
        /// Public writable field, so a caller can still set it to null after construction.
        /// </summary>
        public List<CustomItem> CustomList;
        public List<CustomTagItem> CustomTagList;
        /// <summary>
        /// Both lists start empty rather than null, so a fresh instance can be appended to or
        /// iterated right away.
        /// </summary>
        public CRMContent()
        {
            CustomList = new List<CustomItem>();
            CustomTagList = new List<CustomTagItem>();
        }
    }
}
