namespace SybeTec.Code
{
    /// <summary>
    /// 客服状态 1-上线 2-忙碌 3-隐身 4-离开
    /// </summary>
    public enum EnumOperatorStatus
    {
        offline = 0,
        online = 1,
        busy = 2,
        hide = 3,
        leave = 4,
        talking = 5,
        temp = 6
    }

    /// <summary>
    /// 托盘图标状态
    /// </summary>
    public enum TrayStatus
    {
        Online,
        Busy,
        Leave,
        Hide,
        Offline
    }

    /// <summary>
    /// 字典类别，unknown表示不限类别
    /// </summary>
    public enum EnumDictionaryKind
    {
        unknown = 0,
        MedicalBoxColor = 1,
        BinColor = 2
    }

    /// <summary>
    /// 操作员权限（按位组合）
    /// </summary>
    [System.Flags]
    public enum EnumOperatorPermission : long
    {
        chat = 1,
        history = 2,
        report = 4,
        crm = 8,
        outbound = 16,
        batchoutbound = 32,
        sms = 64,
        setting = 128,
        operators = 256,
        workorder = 512,
        knowledge = 1024,
        all = 2147483647
    }

    /// <summary>
    /// 账号权限（按位组合）
    /// </summary>
    [System.Flags]
    public enum EnumAccountPermission : long
    {
        chat = 1,
        call = 2,
        crm = 4,
        sms = 8,
        report = 16,
        workorder = 32,
        robot = 64,
        all = 2147483647
    }

    public delegate void SynchCompletedHandler();
    public delegate void HistorySyncCompletedHandler();
    public delegate void HistorySyncFailHandler(object data);
    public delegate void HistorySyncProgressHandler(int percent, string data);
    public delegate void NetworkErrorHandler(int count, string msg);
    public delegate void UntreatedNotifyHandler(int count1, int count2);
    public delegate void OnSynchDataSuccessHandler(object sender, SynchDataSuccessEventArgs e);
    public delegate void OnSynchDataErrorHandler(object sender, SynchDataErrorEventArgs e);

    /// <summary>
    /// 提醒声音
    /// </summary>
    public enum RemindKind
    {
        Remind1 = 1,
        Remind2 = 2,
        NewWait = 3,
        NewChat = 4
    }

    /// <summary>
    /// 设置参数的语言
    /// </summary>
    public enum EnumLng
    {
        none = 0
    }

    /// <summary>
    /// 同步消息的类型（0为普通会话消息，其它取100以后的值，不与消息内容类型重叠）
    /// </summary>
    public enum EnumMsgType
    {
        unknown = 0,
        clearsession = 101,
        updbaseinfo = 102,
        updsessioninfo = 103,
        startcall = 104,
        callstatuschange = 105,
        operatorgeneralid = 106,
        operatorstatuschange = 107,
        operatorsessionchange = 108,
        systemmsg = 109
    }

    /// <summary>
    /// 缓存实体类型
    /// </summary>
    public enum EnumModelType
    {
        Session,
        Operator
    }

    public static class EnumModelTypeExtensions
    {
        /// <summary>
        /// 按实体类型查询缓存的条件前缀（后接编号）
        /// </summary>
        public static string ToFieldString(this EnumModelType type)
        {
            return type == EnumModelType.Session ? "sessionid=" : "operatorid=";
        }
    }
}
