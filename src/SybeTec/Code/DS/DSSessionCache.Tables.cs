using System;
using System.Collections.Generic;
using System.Data;
using SybeTec.Code.Common;
using SybeTec.Code.Models;

namespace SybeTec.Code.DS
{
    /// <summary>
    /// 会话缓存：会话、消息、转接记录、转接会话和云任务五张表
    /// </summary>
    public partial class DSSessionCache
    {
        public ChatSessionDataTable ChatSession { get; } = new ChatSessionDataTable();
        public ChatMessageDataTable ChatMessage { get; } = new ChatMessageDataTable();
        public ChatTrackDataTable ChatTrack { get; } = new ChatTrackDataTable();
        public TransferSessionDataTable TransferSession { get; } = new TransferSessionDataTable();
        public CloudTaskDataTable CloudTask { get; } = new CloudTaskDataTable();

        public DSSessionCache()
        {
            DataSetName = "DSSessionCache";
            Tables.Add(ChatSession);
            Tables.Add(ChatMessage);
            Tables.Add(ChatTrack);
            Tables.Add(TransferSession);
            Tables.Add(CloudTask);
        }

        public partial class ChatSessionDataTable
        {
            private DataColumn wLZrD6o6Ec, PU7rkOLCu6, tYLrhdCw3p, GeXrS2KrZr, tnMrva47on, e9CrKWak4y, QqQrPm1yv3, TDUr3ne2ow, kIfrT20fE8, Nkkrpb7Xkl,
                D9urdiWSvT, bqgr8WIP5E, ghSrwT3nNv, MImrUTob7o, pHurZwSnDZ, fmgrGi0hS0, uqZr1UPIcE, eiBr0cjnR7, yQSrnBJ6dn, x7DrrxpXO9, Ud5rCvip6F,
                RWsrMU1xec, C4BrfdHvbq, polrEK4OuV, sZ5rH3uOCk, gxEro6qCvK, UfVrYEc068, QW4r9cbH1q, zbJrjsuDWH, yvIrmgq3Ws, SgCrLFTdEV, KhTrxY38WX,
                jDVrWMs3lN, MZ2rIMcVqw, XbsrAjRAas, Rlvr7VNEVm, pXFrtB45Bx, Cj9reLDLXW, oB4rXOeAbI, bSFr6JLyW6, kICrbWpavQ, Ancr56Aydt, vA8rgxlBXM,
                Ygers75WL0, qIlrVLOwHe, Ls5rRhEE9j, lyur4O5aCx, N7mriSi30b, ivBrOqhvND, qXSrqEO2ji, LPqru9s3jx, yiDrzJBvZG, P7KCNh52Gx, mtnCJiUgOT;

            private DataColumn columnsessionid, columnvisitorid, columnvisitorname, columntelphone, columnprovince, columncity, columnisp,
                columncalltimes, columncallingtimes, columncalledtimes, columnsex, columnemail, columnremark, columngroupid, columnoperatorid,
                columntags, columnlastoperatorid, columncreatetime, columnfirstaccessmode, columnfirstcalltime, columnlastcalltime, columnticks,
                columnseatnum, columngeneralnum, columnstartmode, columnendmode, columnrecordefileurl, columntotaltime, columnivrtime, columndir,
                columncallstatus, columnsessionticks, columnendtime, columnoperatorids, columnwechat, columnqq, columncategory, columnnotes,
                columndescription, columnintention, columnarea, columnedittime, columnansCode, columnstarttime, columncallway, columncreator,
                columnresponsestatus, columnoutcallmode, columnisivr, columncompanyname, columnseatanswertime, columnseathanguptime,
                columnuseranswertime, columnuserhanguptime;

            public ChatSessionDataTable()
            {
                TableName = "ChatSession";
                BeginInit();
                InitClass();
                EndInit();
                InitVars();
                Columns.Add("totalwaittime", typeof(int));
                Columns.Add("waitstarttime", typeof(long));
            }

            /// <summary>
            /// 设计器中加密列名的占位替身：不解码，每个密文都返回同一个占位（空字符串）
            /// </summary>
            static string Cl3I8GFq0(string key)
            {
                return string.Empty;
            }

            static object bHeR3BsSRiNB0GKAmYLv(int id)
            {
                return StringTable.Get(id);
            }

            protected override Type GetRowType()
            {
                return typeof(ChatSessionRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ChatSessionRow(builder);
            }
        }

        public class ChatSessionRow : DataRow
        {
            internal ChatSessionRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        public delegate void ChatSessionRowChangeEventHandler(object sender, ChatSessionRowChangeEvent e);

        public class ChatSessionRowChangeEvent : EventArgs
        {
            public ChatSessionRowChangeEvent(ChatSessionRow row, DataRowAction action)
            {
                Row = row;
                Action = action;
            }

            public ChatSessionRow Row { get; }
            public DataRowAction Action { get; }
        }

        public class ChatMessageDataTable : DataTable
        {
            public ChatMessageDataTable() : base("ChatMessage")
            {
                DSOperatorCache.AddModelColumns(this, "msgid", typeof(MessageItem));
            }
        }

        /// <summary>
        /// 转接记录（一个会话可有多条，按ticks排序）
        /// </summary>
        public class ChatTrackDataTable : DataTable
        {
            public ChatTrackDataTable() : base("ChatTrack")
            {
                DSOperatorCache.AddModelColumns(this, "sessionid", typeof(TransferItem));
                PrimaryKey = null;
                Columns.Add("ticks", typeof(long));
            }
        }

        /// <summary>
        /// 转接会话（每个会话一行，transcount为转接次数）
        /// </summary>
        public class TransferSessionDataTable : DataTable
        {
            public TransferSessionDataTable() : base("TransferSession")
            {
                DSOperatorCache.AddModelColumns(this, "sessionid", typeof(TransferItem));
                Columns.Add("transcount", typeof(int));
            }

            public DataRow FindBysessionid(long sessionid)
            {
                return Rows.Find(sessionid);
            }
        }

        public partial class CloudTaskDataTable
        {
            internal DataColumn appnameColumn, otherColumn, sendcountColumn, send_true_countColumn, send_false_countColumn, opennameColumn, operatornameColumn;

            public CloudTaskDataTable()
            {
                TableName = "CloudTask";
                InitializeColumns(this);
            }

            internal void InitClass()
            {
                DSOperatorCache.AddModelColumns(this, "id", typeof(DummyCloudTaskItem));
                appnameColumn = Columns["appname"];
                otherColumn = Columns["other"];
                sendcountColumn = Columns["sendcount"];
                send_true_countColumn = Columns["send_true_count"];
                send_false_countColumn = Columns["send_false_count"];
                opennameColumn = Columns["openname"];
                operatornameColumn = Columns["operatorname"];
            }

            public CloudTaskRow FindByid(string id)
            {
                return (CloudTaskRow)Rows.Find(id);
            }

            protected override Type GetRowType()
            {
                return typeof(CloudTaskRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CloudTaskRow(builder);
            }
        }

        public partial class CloudTaskRow
        {
            internal CloudTaskRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        public delegate void CloudTaskRowChangeEventHandler(object sender, CloudTaskRowChangeEvent e);

        public class CloudTaskRowChangeEvent : EventArgs
        {
            public CloudTaskRowChangeEvent(CloudTaskRow row, DataRowAction action)
            {
                Row = row;
                Action = action;
            }

            public CloudTaskRow Row { get; }
            public DataRowAction Action { get; }
        }
    }
}
