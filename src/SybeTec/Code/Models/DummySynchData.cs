using System.Collections.Generic;

namespace SybeTec.Code.Models
{
    /// <summary>
    /// 一次同步取回的会话和消息
    /// </summary>
    public class DummySynchData
    {
        public List<DummySessionItem> sessions { get; set; }

        public List<MessageItem> msgs { get; set; }
    }
}
