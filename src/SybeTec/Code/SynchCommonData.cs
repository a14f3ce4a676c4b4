/*
 * Polls a server on a Windows Forms timer and copies dictionary, CRM, work-order and history data
 * into local stores. It also offers one-off fetches for sessions, messages, cloud tasks and
 * pending-state counts. StartSyn arms the 3-second timer, and each tick compares a shared static
 * start time per data kind against its interval. When a kind is due, the tick launches a
 * background worker, and that worker writes the start time itself once it begins. StopSyn sets a
 * flag that every worker checks on entry. Each download builds a parameter dictionary, calls
 * RequestCommon.HttpGetData, treats the literal reply "error" as failure, and otherwise reads the
 * success, message and custom fields of a JSON object.
 */
using System;
using System.Collections.Generic;
using SybeTec.Code.Models;
using SybeTec.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SybeTec.Code.Data;
using System.Windows.Forms;
using System.Threading;

namespace SybeTec.Code
{
    public class SynchCommonData
    {
        /// <summary>
        /// TimerPoll adds the interval to each start-time field and runs that sync once the sum is
        /// earlier than now, so DateTime.MinValue means the sync is due on the next tick.
        /// </summary>
        private static DateTime m_startSynchWOTime = DateTime.MinValue;//启动同步待办的时间
        private static DateTime m_startSynchCRMTime = DateTime.MinValue;//启动同步CRM的时间
        private static DateTime m_startSynchDictionaryTime = DateTime.MinValue;//启动同步字典的时间
        private static DateTime m_startSynchHistoryTime = DateTime.MinValue;//启动同步历史数据的时间
        /// <summary>
        /// Checked only at the entry of each worker and of SynchHistory. Paging recursion re-enters
        /// those methods, so a stop takes effect between pages, but a download already in progress
        /// still finishes.
        /// </summary>
        private static bool m_bStopThead = false;//停止线程求乘
        /// <summary>
        /// A Windows Forms timer raises Tick through the UI message loop, so TimerPoll runs on the
        /// UI thread; dictionary, CRM and work-order work is moved onto separate threads from
        /// there.
        /// </summary>
        private static System.Windows.Forms.Timer m_timer;//轮询计时器
        /// <summary>
        /// The timer is created disabled with a 3000 ms interval, so no polling happens until
        /// StartSyn enables it.
        /// </summary>
        static SynchCommonData()
        {
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 3000;
            m_timer.Tick += TimerPoll;
        }

        private static void TimerPoll(object sender, EventArgs e)
        {
            try
            {
                // Captured once so all four due-checks in this tick compare against the same
                // instant.
                DateTime dtNow = DateTime.Now;
                //字典数据：10分钟
                DateTime dtDictionary = m_startSynchDictionaryTime.AddMinutes(10);
                // Right after StartSyn this field is MinValue, and MinValue plus 10 minutes is
                // always in the past, so the dictionary syncs on the first tick.
                if (dtDictionary < dtNow)
                {
                    SynchDictionary();
                }

                //待办数据：5分钟
                if (m_startSynchWOTime.AddMinutes(5) < dtNow)
                {
                    SynchWorkOrder();
                }

                //CRM数据：5分钟
                if (m_startSynchCRMTime.AddMinutes(5) < dtNow)
                {
                    SynchCRM();
                }

                //历史数据：5分钟
                DateTime dtHistory = m_startSynchHistoryTime.AddMinutes(5);
                // History also needs the AutoSynchHistory setting to equal 1. It is called
                // directly on this thread rather than through a new thread.
                if (dtHistory < dtNow && SybeTec.Properties.Settings.Default.AutoSynchHistory == 1)
                {
                    SynchHistory();
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while launching workers or inside SynchHistory are logged
                // here, and the timer keeps ticking; exceptions inside the worker threads are
                // caught by those threads.
                LogHelper.Log("轮询服务器，出现错误请检查网络连接:" + ex.ToString());
            }
        }

        /// <summary>
        /// 开启线程访问服务器
        /// </summary>
        public static void StartSyn()
        {
            // The dictionary is made due on the first tick (within about 3 seconds), while the
            // other three are set to now, so their first run comes about 5 minutes after StartSyn.
            m_startSynchDictionaryTime = DateTime.MinValue;
            m_startSynchHistoryTime = m_startSynchWOTime = m_startSynchCRMTime = DateTime.Now;
            m_timer.Enabled = true;
            m_bStopThead = false;
        }
        /// <summary>
        /// 暂停线程
        /// </summary>
        public static void StopSyn()
        {
            // The flag is set before the timer is stopped. Threads already running see it only
            // when they next enter their method.
            m_bStopThead = true;
            m_timer.Enabled = false;
            // Resetting to MinValue makes every interval due again. TempSynchCRM would pass its
            // time check after this, but the CRM worker returns at once while the flag is set.
            m_startSynchHistoryTime = m_startSynchWOTime = m_startSynchCRMTime = m_startSynchDictionaryTime = DateTime.MinValue;
        }

        /// <summary>
        /// 同步字典数据
        /// </summary>
        public static void SynchDictionary()
        {
            // Each call starts a new background thread, which does not keep the process alive on
            // exit. Only the timestamps pace repeated calls; nothing here prevents overlapping
            // runs.
            Thread runThread = new Thread(SynchDictionaryThread);
            runThread.IsBackground = true;
            runThread.Start();
        }

        private static void SynchDictionaryThread()
        {
            try
            {
                // Pages of 800. When a page comes back full, the method sleeps one second and
                // calls itself on the same thread. DownLoadDictionaryData rereads the local max
                // ticks, so the next page continues from what was just stored. Example: 2000 new
                // items give pages of 800, 800 and 400, and the cache reload runs only after the
                // 400 page.
                if (m_bStopThead)
                    return;
                // Set again on every page, because the recursive call passes through here.
                m_startSynchDictionaryTime = DateTime.Now;
                int pageCount = 800;
                List<DictionaryItem> items = DownLoadDictionaryData(pageCount);
                // A null or empty page updates nothing and also skips the cache reload and the
                // DictionaryComplete call for that call.
                if (items != null && items.Count > 0)
                {
                    DictionaryData data = new DictionaryData();
                    data.UpdateLocalDictionary(items);
                    if (items.Count >= pageCount)
                    {
                        Thread.Sleep(1000);
                        SynchDictionaryThread();
                        return;
                    }
                    // Reached only on the final, partial page, so the cache and navigation reload
                    // once per full sync rather than once per page.
                    SettingCacheManager.ReloadCahce<DictionaryItem>();
                    AppGlobal.DictionaryComplete();//导航重载字典数据
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步字典数据出现异常:" + ex.ToString());
            }
        }

        /// <summary>
        /// 下载意向订单字典数据
        /// </summary>
        public static List<DictionaryItem> DownLoadDictionaryData(int maxcount)
        {
            List<DictionaryItem> result = null;
            DictionaryData data = new DictionaryData();
            // When the local store reports -1, no request is sent and null is returned.
            long ticks = data.GetMaxTicks();
            if (ticks == -1)
                return result ;
            // The v parameter carries the current ticks, which makes each request URL distinct.
            string url = Config.ServerURL + "/WebApi/Client/DownLoadDictionaryData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            //searchkey=关键词&ticks=上次时间的刻度数&maxcount=一般为5000
            dic.Add("ticks", ticks.ToString());
            dic.Add("maxcount", maxcount.ToString());
            string postResult = RequestCommon.HttpGetData(url, "searchkey", dic);
            // Only an exact, case-sensitive "error" counts as transport failure. Any other text
            // goes to the JSON parser, and this method has no try block, so parse exceptions reach
            // the caller.
            if (string.Compare("error", postResult) != 0)
            {
                // This reply is parsed as plain JSON, while the CRM, session and work-order
                // replies go through GZipUtil.DecompressString first.
                JObject obj = JsonConvert.DeserializeObject(postResult) as JObject;
                bool haserror = !CheckData.Check_Bool(obj["success"]);
                if (haserror)
                {
                    // A server-reported failure is logged and leaves the result null, which the
                    // worker treats the same as an empty page.
                    LogHelper.Log("获取字典数据失败:" + CheckData.Check_String(obj["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<List<DictionaryItem>>(obj["custom"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 同步啊CRM
        /// </summary>
        public static void SynchCRM()
        {
            Thread runThread = new Thread(SynchCRMThread);
            runThread.IsBackground = true;
            runThread.Start();
        }

        /// <summary>
        /// Pages of up to 2000 rows for each of two lists. Another round runs if either list comes
        /// back full. Example: 2000 tags and 50 customers still trigger another call, and that call
        /// rereads both tag and customer ticks from the local store.
        /// </summary>
        private static void SynchCRMThread()
        {
            try
            {
                if (m_bStopThead)
                    return;
                m_startSynchCRMTime = DateTime.Now;//启动同步CRM的时间
                int maxcount = 2000;
                CRMContent content = DownLoadCrmData(maxcount);
                // A null result (transport error, server failure) ends this run without touching
                // local data.
                if (content == null)
                    return;
                CRMData data = new CRMData();
                // Both lists are passed as received, either of which may be null. The needMore
                // check below guards against null before counting.
                data.UpdateLocalData(content.CustomTagList, content.CustomList);
                bool needMore = (content.CustomTagList != null && content.CustomTagList.Count >= maxcount)
                    || (content.CustomList != null && content.CustomList.Count >= maxcount);
                if (needMore)
                {
                    Thread.Sleep(1000);
                    SynchCRMThread();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步CRM数据出现异常:" + ex.ToString());
            }
        }

        public static void TempSynchCRM()
        {
            // On-demand CRM sync is allowed only once more than 4 minutes have passed since the
            // last CRM start. Example: a start at 10:00:00 means calls before 10:04:00 are
            // ignored, and later ones start a sync even before the timer's 5-minute mark.
            bool canTemp = DateTime.Now > m_startSynchCRMTime.AddMinutes(4);
            if (!canTemp)
                return;
            SynchCRM();
        }

        /// <summary>
        /// 下载CRM数据
        /// </summary>
        public static CRMContent DownLoadCrmData(int maxcount)
        {
            CRMContent result = null;
            string url = Config.ServerURL + "/WebApi/Client/DownLoadCrmData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            //searchkey=关键词&ticks=上次时间的刻度数&maxcount=一般为5000
            CRMData data = new CRMData();
            // Tag and customer data carry separate tick cursors, so each list resumes from its own
            // latest local change.
            long tagticks = data.GetTagMaxTicks();
            long ticks = data.GetMaxTicks();
            dic.Add("tagticks", tagticks.ToString());
            dic.Add("ticks", ticks.ToString());
            dic.Add("maxcount", maxcount.ToString());
            dic.Add("operatorid", Config.OperatorID.ToString());
            string postResult = RequestCommon.HttpGetData(url, "searchkey", dic);
            if (string.Compare("error", postResult) != 0)
            {
                // The reply is a compressed string that is expanded before JSON parsing.
                JObject obj = JsonConvert.DeserializeObject(SybeTec.Code.Common.GZipUtil.DecompressString(postResult)) as JObject;
                bool haserror = !CheckData.Check_Bool(obj["success"]);
                if (haserror)
                {
                    LogHelper.Log("获取张贴标签和顾客信息失败:" + CheckData.Check_String(obj["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<CRMContent>(obj["custom"].ToString());//如果没有找到就返回为空
                }
            }
            return result;
        }

        /// <summary>
        /// 同步会话数据
        /// </summary>
        public static List<DummySessionItem> SynchSessions(long beginticks, long endticks, int maxcount)
        {
            // Returns the server list directly and writes nothing locally. There is no try block,
            // so network, decompression and parse exceptions propagate to the caller.
            List<DummySessionItem> result = null;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("beginticks", beginticks.ToString());
            dic.Add("endticks", endticks.ToString());
            dic.Add("maxcount", maxcount.ToString());
            dic.Add("operatorid", Config.OperatorID.ToString());
            string url = Config.ServerURL + "/WebApi/Client/SessionData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            // SynchSessions, SynchMsgs and GetSession share the same SessionData URL. They differ
            // only in the second argument passed to HttpGetData and in the parameters sent.
            string postResult = RequestCommon.HttpGetData(url, "sessions", dic);
            if (string.Compare("error", postResult) != 0)
            {
                JObject obj = JsonConvert.DeserializeObject(SybeTec.Code.Common.GZipUtil.DecompressString(postResult)) as JObject;
                bool haserror = !CheckData.Check_Bool(obj["success"]);
                if (haserror)
                {
                    LogHelper.Log("同步会话数据失败:" + CheckData.Check_String(obj["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<List<DummySessionItem>>(obj["custom"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 同步消息数据
        /// </summary>
        public static List<MessageItem> SynchMsgs(long beginticks, long endticks, int maxcount)
        {
            List<MessageItem> result = null;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("beginticks", beginticks.ToString());
            dic.Add("endticks", endticks.ToString());
            dic.Add("maxcount", maxcount.ToString());
            dic.Add("operatorid", Config.OperatorID.ToString());
            string url = Config.ServerURL + "/WebApi/Client/SessionData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            // Same window parameters as SynchSessions, with a different second argument for
            // HttpGetData. The reply is deserialized as message items.
            string postResult = RequestCommon.HttpGetData(url, "msgs", dic);
            if (string.Compare("error", postResult) != 0)
            {
                JObject obj = JsonConvert.DeserializeObject(SybeTec.Code.Common.GZipUtil.DecompressString(postResult)) as JObject;
                bool haserror = !CheckData.Check_Bool(obj["success"]);
                if (haserror)
                {
                    LogHelper.Log("同步消息数据失败:" + CheckData.Check_String(obj["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<List<MessageItem>>(obj["custom"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 获取单个会话
        /// </summary>
        public static DummySessionItem GetSession(long sessionid)
        {
            DummySessionItem result = null;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Only the session id and operator id are sent. The reply's custom field is read as a
            // single session object rather than a list.
            dic.Add("sessionid", sessionid.ToString());
            dic.Add("operatorid", Config.OperatorID.ToString());
            string url = Config.ServerURL + "/WebApi/Client/SessionData/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            string postResult = RequestCommon.HttpGetData(url, "session", dic);
            if (string.Compare("error", postResult) != 0)
            {
                JObject obj = JsonConvert.DeserializeObject(SybeTec.Code.Common.GZipUtil.DecompressString(postResult)) as JObject;
                bool haserror = !CheckData.Check_Bool(obj["success"]);
                if (haserror)
                {
                    LogHelper.Log("获取会话数据失败:" + CheckData.Check_String(obj["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<DummySessionItem>(obj["custom"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 下载待办数据
        /// </summary>
        public static void SynchWorkOrder()
        {
            Thread runThread = new Thread(SynchWorkOrderThread);
            runThread.IsBackground = true;
            runThread.Start();
        }

        /// <summary>
        /// Pages of 1000. Unlike the dictionary and CRM workers, a full page schedules the next
        /// page on a new thread after a 3-second sleep, then continues here to send the
        /// notification. Counts are therefore refreshed after every successfully stored page.
        /// </summary>
        private static void SynchWorkOrderThread()
        {
            try
            {
                if (m_bStopThead)
                    return;
                m_startSynchWOTime = DateTime.Now;
                //先获取最近待办订单
                int maxcount = 1000;
                List<WorkOrderItem> items = DownLoadWorkOrders(maxcount);
                if (items != null && items.Count > 0)
                {
                    WorkOrderData data = new WorkOrderData();
                    // Paging and notification happen only when the local update reports success; a
                    // failed write ends the run silently.
                    bool success = data.UpdateLocalData(items);
                    if (success)
                    {
                        if (items.Count >= maxcount)
                        {
                            Thread.Sleep(3000);
                            SynchWorkOrder();
                        }
                        //从本地库里获取最新的待办数据，通知ICON显示相应的小红旗个数
                        int count1 = data.GetUntreatedCount(Config.OperatorID);
                        int count2 = data.GetUntreatedCount(0);
                        AppGlobal.UntreatedWONotify(count1, count2);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步待办数据出现异常:" + ex.ToString());
            }
        }

        /// <summary>
        /// 下载代办数据
        /// </summary>
        public static List<WorkOrderItem> DownLoadWorkOrders(int maxcount = 1000)
        {
            List<WorkOrderItem> result = null;
            string url = Config.ServerURL + "/WebApi/Client/DownLoadWorkOrders/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            //searchkey=关键词&ticks=上次时间的刻度数&maxcount=一般为5000
            WorkOrderData data = new WorkOrderData();
            // The highest tick already stored locally is sent so the server returns only rows
            // changed after it.
            long ticks = data.GetMaxTicks();
            dic.Add("ticks", ticks.ToString());
            dic.Add("maxcount", maxcount.ToString());
            dic.Add("operatorid", Config.OperatorID.ToString());
            string postResult = RequestCommon.HttpGetData(url, "searchkey", dic);
            if (string.Compare("error", postResult) != 0)
            {
                JObject obj = JsonConvert.DeserializeObject(SybeTec.Code.Common.GZipUtil.DecompressString(postResult)) as JObject;
                bool haserror = !CheckData.Check_Bool(obj["success"]);
                if (haserror)
                {
                    LogHelper.Log("下载待办数据出现错误:" + CheckData.Check_String(obj["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<List<WorkOrderItem>>(obj["custom"].ToString());//如果没有找到就返回为空
                }
            }
            return result;
        }

        /// <summary>
        /// 下载历史成交数据
        /// </summary>
        public static void SynchHistory()
        {
            // Runs synchronously on the caller's thread; from TimerPoll that is the UI thread.
            try
            {
                if (m_bStopThead)
                    return;
                m_startSynchHistoryTime = DateTime.Now;
                // The requested window always covers the last 24 hours. Example: a run at 12:00
                // asks for 12:00 one day earlier through now.
                DateTime dtBegin = DateTime.Now.AddDays(-1);
                SynchHistoryData.Start(dtBegin, DateTime.Now);
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步历史数据出现异常:" + ex.ToString());
            }
        }
        
        /// <summary>
        /// 读取外挂公式数据
        /// </summary>
        /// <param name="token"></param>
        /// <param name="appid"></param>
        /// <param name="openid"></param>
        /// <param name="apptype"></param>
        public static List<DummyCloudTaskItem> GetCloudTask(string token,string appid,string openid,int apptype,int kind,ref bool success)
        {
            // success is false on entry and becomes true only when the server reports success. A
            // null return with success false distinguishes a failure from a successful empty
            // result. All exceptions are caught and logged here.
            List<DummyCloudTaskItem> result = null;
            success = false;
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("token", token);
                dic.Add("appid", appid);
                dic.Add("openid", openid);
                dic.Add("apptype", apptype.ToString());
                dic.Add("kind",kind.ToString());
                // The host comes from Config.MPHost with a fixed http scheme, not from
                // Config.ServerURL, and the reply is parsed without decompression.
                string url = "http://" + Config.MPHost + "/WebApi/Mobile/GetCloudTask/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
                string postResult = RequestCommon.HttpGetData(url, "searchkey", dic);
                if (string.Compare("error", postResult) != 0)
                {
                    JObject obj = JsonConvert.DeserializeObject(postResult) as JObject;
                    bool haserror = !CheckData.Check_Bool(obj["success"]);
                    if (!haserror)
                    {
                        result = JsonConvert.DeserializeObject<List<DummyCloudTaskItem>>(obj["custom"].ToString());//如果没有找到就返回为空
                        success = true;
                    }
                    else
                    {
                        LogHelper.Log("获取外挂公式任务失败:" + CheckData.Check_String(obj["message"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取外挂公式任务出现异常:" + ex.ToString());
            }
            return result;
        }


        public static StateSynchItem CheckAllState()
        {
            // Returns null on the "error" reply, on a server-reported failure, or on any
            // exception. Otherwise the three counts come from the custom object.
            StateSynchItem item = null;
            try
            {
                string url = Config.ServerURL + "/WebApi/Client/ChecHandleState/" + Config.AccountID + "?v=" + DateTime.Now.Ticks;
                // No parameters are sent; the account ID in the URL is the only input.
                string postResult = RequestCommon.HttpGetData(url, "searchkey", null);
                if (string.Compare("error", postResult) != 0)
                {
                    JObject obj = JsonConvert.DeserializeObject(postResult) as JObject;
                    bool haserror = !CheckData.Check_Bool(obj["success"]);
                    if (haserror)
                    {
                        LogHelper.Log("检查待办处理状态出现异常:" + CheckData.Check_String(obj["message"]));
                    }
                    else
                    {
                        item = new StateSynchItem();
                        item.untreatedlm = CheckData.Check_Int(obj["custom"]["untreatedlm"]);
                        item.untreatedwo = CheckData.Check_Int(obj["custom"]["untreatedwo"]);
                        item.untreatedawo = CheckData.Check_Int(obj["custom"]["untreatedawo"]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("检查待办处理状态出现异常:" + ex.ToString());
            }
            return item;
        }
    }
}
