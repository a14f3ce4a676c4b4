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

    public delegate void SynchCompletedHandler();
    public delegate void HistorySyncCompletedHandler();
    public delegate void HistorySyncFailHandler(object data);
    public delegate void HistorySyncProgressHandler(int percent, string data);
    public delegate void NetworkErrorHandler(int count, string msg);
    public delegate void UntreatedNotifyHandler(int count1, int count2);
    public delegate void OnSynchDataSuccessHandler(object sender, SynchDataSuccessEventArgs e);
    public delegate void OnSynchDataErrorHandler(object sender, SynchDataErrorEventArgs e);
}
