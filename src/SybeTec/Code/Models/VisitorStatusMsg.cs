using System.Data.SQLite;
using System.Windows.Forms;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// A default instance has groupid 0, which reads as the avatar-click case rather than a list
    /// status change.
    /// </summary>
    public class VisitorStatusMsg
    {
        /// <summary>
        /// 客服状态 1在线服务 2 小休 3暂离 4忙碌 5离线 6会话保留
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 操作人员id
        /// </summary>
        public long operatorid { get; set; }

        /// <summary>
        /// 操作人员名称
        /// </summary>
        public string operatorname { get; set; }

        /// <summary>
        /// 访客组ID（0通过点击访客头像发来；非0列表访客状态变更  如果上下线状态不变，则是当前访客的分组id变更 ）
        /// </summary>
        public long groupid { get; set; }

    }
}
