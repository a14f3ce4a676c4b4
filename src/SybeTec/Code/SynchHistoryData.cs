/*
 * Downloads one month of history data at a time from the account's file-stream handler on a
 * background worker, then moves to the next month until the requested range is covered. The static
 * Start stores the range on the shared instance and launches the worker. DoWork runs a stage loop
 * that goes from history files to the edit, operator and reply logs. A 256-byte header on each
 * response picks the next stage, and the payload is decompressed and saved through HistoryData
 * along with per-month resume marks. The completion handler releases the named mutex, counts
 * failures and starts the next month while the success flag still holds.
 */
namespace SybeTec.Code
{
    using SybeTec.Code.Common;
    using SybeTec.Code.Data;
    using SybeTec.Code.Models;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Holds the shared sync state. The public fields are read and written by both the caller and
    /// the worker thread.
    /// </summary>
    public class SynchHistoryData
    {
        /// <summary>
        /// Created on first access through Instance and reused for every later call to the static
        /// Start.
        /// </summary>
        private static SynchHistoryData instance = null;
        /// <summary>
        /// Named mutex keyed by account id. It lets DoWork tell whether a mutex of that name
        /// already exists before downloading.
        /// </summary>
        private Mutex mutexHolder = null;
        private BackgroundWorker m_bgworker;
        public DateTime BeginTime;
        /// <summary>
        /// Checked on each loop pass inside DoWork. It is the way to interrupt a run that has
        /// already started, and Stop sets it.
        /// </summary>
        public bool Cancel;
        public bool CanAutoDownload;
        public DateTime EndTime;
        /// <summary>
        /// Snapshot of the mark item's file number and read line, taken when a history-stage
        /// request is built.
        /// </summary>
        public int BeginFileNumber;
        public int BeginFileReadLine;
        /// <summary>
        /// Month label used only in progress messages.
        /// </summary>
        public string DataMonthStr;
        /// <summary>
        /// Counts runs that end in an "error" result. It is reset by an "ok" or "cancel" result,
        /// and failure is reported only once it exceeds 5.
        /// </summary>
        private int mErrorCount;
        /// <summary>
        /// Total of history files on the server, taken from header field 4 the first time it is
        /// non-zero in a run. Progress shows this plus 3 as the grand total.
        /// </summary>
        public int ServerMaxFileNumber;
        public int CurrentFileNumber;
        private string strMutex = string.Empty;
        /// <summary>
        /// True after the private Start and false after Stop. It gates automatic continuation to
        /// the next month after a successful run.
        /// </summary>
        private bool success;
        /// <summary>
        /// Created fresh in every run; it reads and saves resume marks and received data for the
        /// month.
        /// </summary>
        private HistoryData m_History;
        /// <summary>
        /// First day of the month being synced. It is derived from BeginTime, and its ticks are
        /// posted to the server.
        /// </summary>
        private DateTime m_DataMonth;

        /// <summary>
        /// Progress reporting is needed for the ReportProgress calls in DoWork, and cancellation
        /// support is needed for CancelAsync in Stop.
        /// </summary>
        public SynchHistoryData()
        {
            this.m_bgworker = new BackgroundWorker();
            this.m_bgworker.WorkerReportsProgress = true;
            this.m_bgworker.WorkerSupportsCancellation = true;
            this.m_bgworker.DoWork += new DoWorkEventHandler(this.m_bgworker_DoWork);
            this.m_bgworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.m_bgworker_RunWorkerCompleted);
            this.m_bgworker.ProgressChanged += new ProgressChangedEventHandler(this.bgw_downmessage_ProgressChanged);
        }

        /// <summary>
        /// ReportProgress raises this on the worker's synchronization context. Only string states
        /// are forwarded, and every call in DoWork passes one.
        /// </summary>
        private void bgw_downmessage_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                AppGlobal.HistoryDownProgress(e.ProgressPercentage, e.UserState as string);
            }
        }

        public static SynchHistoryData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SynchHistoryData();
                }
                return instance;
            }
        }

        /// <summary>
        /// Result convention read by the completion handler: {"ok",""} on finishing,
        /// {"error",message} on any failure, {"cancel"} when the Cancel flag was seen, and {"1",""}
        /// when the named mutex already existed. Exceptions are caught and turned into an error
        /// result, so they do not surface as e.Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_bgworker_DoWork(object sender, DoWorkEventArgs e)
        {
            HttpHelper helper = null;
            BackgroundWorker worker = sender as BackgroundWorker;
            StreamReader NetStream = null;
            try
            {
                // Setting e.Cancel makes the completion handler see Cancelled and return without
                // reading e.Result.
                if ((this.BeginTime == DateTime.MinValue) || (this.EndTime == DateTime.MinValue))
                {
                    e.Cancel = true;
                    return;
                }
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // A Cancel set before the run starts is consumed here and reported as "cancel"
                // without any network traffic.
                if (this.Cancel)
                {
                    this.Cancel = false;
                    e.Result = new object[] { "cancel" };
                    return;
                }
                bool createdNew = false;
                // A handle left over from an earlier run is closed before a mutex with the same
                // name is requested.
                if (this.mutexHolder != null)
                {
                    this.mutexHolder.Close();
                    this.mutexHolder = null;
                }
                this.mutexHolder = new Mutex(false, this.strMutex, out createdNew);
                // createdNew is false when a mutex with this account's name already exists. The
                // run then ends with "1", which the completion handler ignores.
                if (!createdNew)
                {
                    e.Result = new object[] { "1", "" };
                    return;
                }
                this.m_DataMonth = this.BeginTime;
                if (this.m_DataMonth == DateTime.MinValue)
                {
                    this.m_DataMonth = this.EndTime;
                }
                // Normalises to day 1 of the month, so day 17 of a month becomes day 1 of the same
                // month. This is the key for the mark item and the posted datamonth.
                this.m_DataMonth = new DateTime(this.m_DataMonth.Year, this.m_DataMonth.Month, 1);
                this.DataMonthStr = this.m_DataMonth.ToString("yyyy年MM月");
                this.ServerMaxFileNumber = 0;
                this.CurrentFileNumber = 0;
                this.BeginFileNumber = 0;
                this.BeginFileReadLine = 0;
                string postzt = string.Empty;
                // Stage sequence: beginfilehistory, possibly repeated per file, then
                // beginfileeditlog, beginfileoperatorlog, beginfilereplylog, and finally "end",
                // which stops the loop.
                postzt = "beginfilehistory";
                this.m_History = new HistoryData();
                while (string.Compare(postzt, "end") != 0)
                {
                    if (this.Cancel)
                    {
                        e.Result = new object[] { "cancel" };
                        return;
                    }
                    // The first pass builds one helper that is reused for every later request in
                    // this run.
                    if (helper == null)
                    {
                        helper = new HttpHelper {
                            PostMode = 2
                        };
                        helper.HandleCookies = false;
                        helper.KeepAlive = true;
                        helper.Timeout = 60;
                    }
                    else
                    {
                        helper.AddPostKey("post", "");
                    }
                    // The previous response stream must be closed before the next request replaces
                    // it.
                    if (NetStream != null)
                    {
                        NetStream.Close();
                        NetStream = null;
                    }
                    helper.AddPostKey("zt", postzt);
                    helper.AddPostKey("accountid", Config.AccountID.ToString());
                    helper.AddPostKey("operatorid", Config.OperatorID.ToString());
                    helper.AddPostKey("sid", Config.SID.ToString());
                    helper.AddPostKey("datamonth", this.m_DataMonth.Ticks.ToString());
                    // The mark item holds separate read-line and byte-position resume points for
                    // the history files and each of the three logs. Without it the run cannot
                    // continue.
                    HistorySynMarkItem markItem = this.m_History.GetHistorySynMarkItem(this.m_DataMonth);
                    if (markItem == null)
                    {
                        e.Result = new object[] { "error", LanguageManager.GetLangBykey("s21558") };
                        return;
                    }
                    // Only the history stage also sends the file number, so the server can resume
                    // inside a particular file.
                    if (postzt.StartsWith("beginfilehistory"))
                    {
                        this.BeginFileNumber = markItem.historynumber;
                        this.BeginFileReadLine = markItem.historyreadline;
                        helper.AddPostKey("readline", markItem.historyreadline.ToString());
                        helper.AddPostKey("readposition", markItem.historyticks.ToString());
                        helper.AddPostKey("currentfilenumber", markItem.historynumber.ToString());
                    }
                    else if (string.Compare(postzt, "beginfileeditlog") == 0)
                    {
                        helper.AddPostKey("readline", markItem.editlogreadline.ToString());
                        helper.AddPostKey("readposition", markItem.editlogticks.ToString());
                    }
                    else if (string.Compare(postzt, "beginfileoperatorlog") == 0)
                    {
                        helper.AddPostKey("readline", markItem.operatorlogreadline.ToString());
                        helper.AddPostKey("readposition", markItem.operatorlogticks.ToString());
                    }
                    else if (string.Compare(postzt, "beginfilereplylog") == 0)
                    {
                        helper.AddPostKey("readline", markItem.replylogreadline.ToString());
                        helper.AddPostKey("readposition", markItem.replylogticks.ToString());
                    }
                    string urlStr = Config.ServerURL + "mdko/mdkfilestream.ashx?accountid=" + Config.AccountID;
                    NetStream = helper.GetUrlStream(urlStr);
                    if (helper.Error)
                    {
                        e.Result = new object[] { "error", helper.ErrorMsg };
                        return;
                    }
                    string state = string.Empty;
                    if (NetStream != null)
                    {
                        // The first 0x100 bytes are a NUL-padded UTF-8 header of pipe-separated
                        // fields. Everything after them on the same stream is the payload.
                        byte[] header = new BinaryReader(NetStream.BaseStream).ReadBytes(0x100);
                        string headerText = Encoding.UTF8.GetString(header).Replace("\0", "");
                        if (string.IsNullOrEmpty(headerText))
                        {
                            e.Result = new object[] { "error", "非法的访问url" };
                            return;
                        }
                        string[] strArray = headerText.Split(new char[] { '|' });
                        if (strArray.Length < 1)
                        {
                            e.Result = new object[] { "error", "返回数据错误" };
                            return;
                        }
                        // The first field is the server state. The states below choose the next
                        // stage no matter which stage made the request: "end" goes to the edit
                        // log, "error" and "nofiledata" bump the counter and jump to the operator
                        // log or reply log, and "waitdownload" ends the loop.
                        state = strArray[0];
                        if (string.Compare(state, "end") == 0)
                        {
                            postzt = "beginfileeditlog";
                        }
                        else if (string.Compare(state, "error") == 0)
                        {
                            this.CurrentFileNumber++;
                            postzt = "beginfileoperatorlog";
                        }
                        else if (string.Compare(state, "nofiledata") == 0)
                        {
                            this.CurrentFileNumber++;
                            postzt = "beginfilereplylog";
                        }
                        else if (string.Compare(state, "waitdownload") == 0)
                        {
                            postzt = "end";
                        }
                        else if (string.Compare(state, "okdata") == 0)
                        {
                            if (postzt.StartsWith("beginfilehistory"))
                            {
                                this.CurrentFileNumber = CheckData.Check_Int(strArray[2]);
                                if (this.ServerMaxFileNumber == 0)
                                {
                                    this.ServerMaxFileNumber = CheckData.Check_Int(strArray[4]);
                                }
                                // For example, fields 3 and 5 save a mark at file 3 with line and
                                // position reset to zero, then request history again. File 5 of 5
                                // moves on to the edit log.
                                if (this.CurrentFileNumber < this.ServerMaxFileNumber)
                                {
                                    markItem.historynumber = this.CurrentFileNumber;
                                    markItem.historyreadline = 0;
                                    markItem.historyticks = 0L;
                                    this.m_History.UpdateHistorySynMarkItem(markItem);
                                    postzt = "beginfilehistory";
                                }
                                else
                                {
                                    postzt = "beginfileeditlog";
                                }
                            }
                            else
                            {
                                e.Result = new object[] { "error", "数据错误,接收的对帐单数据，其标志不正确" };
                                return;
                            }
                        }
                        else if (string.Compare(state, "ok") == 0)
                        {
                            // For "ok", field 1 is the zip flag (1 means zipped), and field 2 is a
                            // length stored as the stage's new read position. In the history
                            // stage, fields 3 and 4 also give the file number and file total.
                            bool zip = CheckData.Check_Int(strArray[1]) == 1;
                            long length = CheckData.Check_Long(strArray[2]);
                            if (postzt.StartsWith("beginfilehistory"))
                            {
                                this.CurrentFileNumber = CheckData.Check_Int(strArray[3]);
                                if (this.ServerMaxFileNumber == 0)
                                {
                                    this.ServerMaxFileNumber = CheckData.Check_Int(strArray[4]);
                                }
                            }
                            MemoryStream sOutStream = new MemoryStream();
                            MemoryStream destination = new MemoryStream();
                            try
                            {
                                byte[] buffer;
                                int read;
                                int bufferSize = 0x400;
                                buffer = new byte[bufferSize];
                                // The whole remaining payload is copied into memory in 1024-byte
                                // chunks before decompression, so ZipHelper gets a complete
                                // seekable stream.
                                read = NetStream.BaseStream.Read(buffer, 0, bufferSize);
                                while (read > 0)
                                {
                                    destination.Write(buffer, 0, read);
                                    read = NetStream.BaseStream.Read(buffer, 0, bufferSize);
                                }
                                destination.Position = 0L;
                                // The zip flag picks UnZip; otherwise Decompress is used. In both
                                // cases the output lands in sOutStream, which is rewound before it
                                // is saved.
                                if (zip)
                                {
                                    ZipHelper.UnZip(destination, sOutStream);
                                }
                                else
                                {
                                    ZipHelper.Decompress(destination, sOutStream);
                                }
                                destination.Close();
                            }
                            finally
                            {
                                if (destination != null)
                                {
                                    destination.Dispose();
                                }
                            }
                            sOutStream.Position = 0L;
                            if (postzt.StartsWith("beginfilehistory"))
                            {
                                // Progress shows the grand total first and then the current count.
                                // With 5 server files it reads "8 /n", because each of the three
                                // log stages adds one to the count.
                                worker.ReportProgress(0, string.Format("{0}历史通讯文件\r\n{1} /{2}", this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                // When the file number changed, the read line restarts at 0, since
                                // the old line belongs to a different file.
                                if (markItem.historynumber != this.CurrentFileNumber)
                                {
                                    markItem.historyreadline = 0;
                                }
                                markItem.historynumber = this.CurrentFileNumber;
                                markItem.historyticks = length;
                                this.m_History.SaveHistoryData(sOutStream, markItem, zip);
                                sOutStream.Close();
                                // History requests repeat until the current file reaches the
                                // server total. A total of 0 goes straight to the logs.
                                if ((this.ServerMaxFileNumber == 0) || (this.CurrentFileNumber >= this.ServerMaxFileNumber))
                                {
                                    postzt = "beginfileeditlog";
                                }
                                else
                                {
                                    postzt = "beginfilehistory";
                                }
                            }
                            else if (string.Compare(postzt, "beginfileeditlog") == 0)
                            {
                                // Each log stage adds one to the count, saves its data and new
                                // position through HistoryData, and chains edit log, then operator
                                // log, then reply log.
                                this.CurrentFileNumber++;
                                worker.ReportProgress(0, string.Format("{0}历史通讯文件\r\n{1} /{2}", this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                markItem.editlogticks = length;
                                this.m_History.SaveEditLogData(sOutStream, markItem);
                                sOutStream.Close();
                                postzt = "beginfileoperatorlog";
                            }
                            else if (string.Compare(postzt, "beginfileoperatorlog") == 0)
                            {
                                this.CurrentFileNumber++;
                                worker.ReportProgress(0, string.Format("{0}历史通讯文件\r\n{1} /{2}", this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                markItem.operatorlogticks = length;
                                this.m_History.SaveOperatorLogData(sOutStream, markItem);
                                sOutStream.Close();
                                postzt = "beginfilereplylog";
                            }
                            else if (string.Compare(postzt, "beginfilereplylog") == 0)
                            {
                                this.CurrentFileNumber++;
                                worker.ReportProgress(0, string.Format("{0}历史通讯文件\r\n{1} /{2}", this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                markItem.replylogticks = length;
                                this.m_History.SaveReplyLogData(sOutStream, markItem);
                                sOutStream.Close();
                                // Only the reply-log stage, or a "waitdownload" state, sets "end",
                                // which makes the loop exit with an ok result.
                                postzt = "end";
                            }
                        }
                        else
                        {
                            // Any other state string is passed back as the error message.
                            e.Result = new object[] { "error", state };
                            return;
                        }
                        continue;
                    }
                    // Reached only when GetUrlStream returned no stream without setting the
                    // helper's error flag.
                    e.Result = new object[] { "error", "获取文件数据失败,无返回" };
                    return;
                }
                e.Result = new object[] { "ok", "" };
            }
            catch (Exception exception)
            {
                e.Result = new object[] { "error", exception.Message };
            }
            finally
            {
                // Runs on every exit path, including early returns, so the last response stream is
                // closed.
                if (NetStream != null)
                {
                    NetStream.Close();
                    NetStream = null;
                }
            }
        }

        /// <summary>
        /// The mutex is released first so that a run started from here can create it again. Only an
        /// "ok" result advances BeginTime; other results stop the chain without restarting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_bgworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (this.mutexHolder != null)
                {
                    this.mutexHolder.Close();
                    this.mutexHolder = null;
                }
                if (e.Cancelled)
                {
                    return;
                }
                // Reached only for exceptions that escaped DoWork's own catch, for example inside
                // its finally block.
                if (e.Error != null)
                {
                    AppGlobal.HistoryDownFail(e.Error.ToString());
                    LogHelper.Log(LanguageManager.GetLangBykey("s21378") + e.Error.ToString());
                    return;
                }
                object[] result = (object[]) e.Result;
                // Error results do not retry here. They only add to the counter, and failure is
                // reported and logged once the sixth consecutive error arrives.
                if (result[0].ToString().StartsWith("error"))
                {
                    this.mErrorCount++;
                    if (!result[0].ToString().StartsWith("error") || (this.mErrorCount > 5))
                    {
                        AppGlobal.HistoryDownFail(result[1].ToString());
                        LogHelper.Log(LanguageManager.GetLangBykey("s21378") + result[1].ToString());
                    }
                    return;
                }
                // A run cancelled through the flag resets the counter and the flag so that a later
                // Start begins clean.
                if (string.Compare(result[0].ToString(), "cancel") == 0)
                {
                    this.mErrorCount = 0;
                    this.Cancel = false;
                    this.HistorySynCompleted();
                    return;
                }
                // The named mutex already existed, so this run did nothing and reports nothing.
                if (string.Compare(result[0].ToString(), "1") == 0)
                {
                    return;
                }
                if (string.Compare(result[0].ToString(), "ok") != 0)
                {
                    return;
                }
                this.mErrorCount = 0;
                if ((this.BeginTime != DateTime.MinValue) && (this.EndTime != DateTime.MinValue))
                {
                    // BeginTime is compared with EndTime by year and month only. For example, a
                    // November run advancing to December with EndTime in January of the next year
                    // is not past the end, so the next month is started.
                    this.BeginTime = this.BeginTime.AddMonths(1);
                    if ((this.BeginTime.Year > this.EndTime.Year) || ((this.BeginTime.Year == this.EndTime.Year) && (this.BeginTime.Month > this.EndTime.Month)))
                    {
                        AppGlobal.HistoryDownCompleted();
                    }
                    else if (this.success)
                    {
                        this.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log(LanguageManager.GetLangBykey("s21378") + exception.ToString());
            }
        }

        private void HistorySynCompleted()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Start()
        {
            // A call while the worker is busy returns without starting another run.
            if (!this.m_bgworker.IsBusy)
            {
                if (Config.AccountID <= 0L)
                {
                    LogHelper.Log(LanguageManager.GetLangBykey("s21312"));
                    return;
                }
                // The mutex name is the account id, so one name is shared by every run for that
                // account.
                this.strMutex = Config.AccountID.ToString();
                this.Cancel = false;
                this.success = true;
                this.m_bgworker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Sets the range on the shared instance before starting. The instance Start does not
        /// launch a new run while the worker is busy.
        /// </summary>
        public static void Start(DateTime begin, DateTime end)
        {
            Instance.BeginTime = begin;
            Instance.EndTime = end;
            Instance.Start();
        }

        /// <summary>
        /// The Cancel flag is what stops a loop already in progress. CancelAsync only sets
        /// CancellationPending, which DoWork checks once before the loop. Clearing success prevents
        /// the next month from starting.
        /// </summary>
        public void Stop()
        {
            this.Cancel = true;
            if (this.m_bgworker.IsBusy)
            {
                this.m_bgworker.CancelAsync();
            }
            this.success = false;
        }
    }
}
