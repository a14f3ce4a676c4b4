/*
 * Model for a login token: each new instance gets a fresh GUID string as its token, stamps its
 * local creation time and sets a default lifetime.
 */
using System;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 登录用的token
    /// </summary>
    public class TokenItem
    {
        //用来登录的token
        public string token { get; set; }
        private int _kind;
        public int kind { get { return _kind; } set { _kind = value; } }
        //token生成的时间
        public DateTime createtime { get; set; }
        //多久过期，默认2个小时
        public long expires_in { get; set; }

        /// <summary>
        /// 构造函数，实现初始化
        /// </summary>
        public TokenItem()
        {
            this.token = Guid.NewGuid().ToString("");
            this.createtime = DateTime.Now;
            // 1000 * 60 * 60 * 2 = 7,200,000, which is two hours counted in milliseconds.
            this.expires_in = 1000*60 * 60 * 2;
        }
    }
}
