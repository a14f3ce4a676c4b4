/*
 * Main operator window, hosted in a Chromium-based Formium form, that ties the tray icon, the
 * login status and the embedded page together. On load it maximizes, draws the status, sets the
 * title and tray text, then starts the data sync, the services and two timers. When the main frame
 * finishes loading, the page-side config and chat list are set up, and a listener is attached
 * before each resource load. Status lives in Config.LoginStatus: ShowMenu turns it into a tray
 * icon and a page radio call, and ChangeStatus pushes a new status to the tray, the client and the
 * page. Closing hides the window or logs out rather than exiting unless SysShutDown is true.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeTec.Code;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using Net.HtmlUI;

namespace SybeTec.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Setting true clears notifyIcon.Tag and redraws the tray icon and page radio through
        /// UpdateStatus; setting false only stores the flag. ShowWindow sets it true on every show,
        /// and closing sets it false when hiding to the tray.
        /// </summary>
        private bool _flag_frmLayoutLoaded
        {
            get
            {
                return _flagLayoutLoaded;
            }
            set
            {
                _flagLayoutLoaded = value;
                if (_flagLayoutLoaded)
                {
                    notifyIcon.Tag = null;
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Runs for every frame that finishes loading, but only the main frame triggers setup.
        /// inited is set after InitConfig, so if InitConfig throws, inited stays unset and the chat
        /// list is not refreshed.
        /// </summary>
        private void LoadEvent(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                if (e.Frame.IsMain)
                {
                    InitConfig();
                    inited = true;
                    RefreshChatList();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("frmMain.LoadEvent：" + ex.ToString());
            }
        }

        private void LoadResourceEvent(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
           
            try
            {
                // Runs before every resource request, so SetListener may be called many times for
                // the same frame.
                SetListener(e.Frame, true);
            }
            catch (Exception ex)
            {

                Console.WriteLine("frmMain.LoadResourceEvent：" + ex.ToString());
            }
        }


        private void frmMain_Load(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;

            UpdateStatus();

            // Title and tray text both come from resource format strings filled with the account
            // ID and operator name.
            this.Text = string.Format(Properties.Resources.MainTitleFormat, AppResource.AppTitle, Config.AccountID, Config.OperatorName);
            notifyIcon.Text = string.Format(Properties.Resources.TrayTextFormat, Application.ProductVersion, Config.AccountID, Config.OperatorName);

            SyncClientCache();

            if (CommonHelper.GetClientMode() == "")
            {
                notifyIcon.Visible = false;
            }
        }

        /// <summary>
        /// 检查是否登录
        /// </summary>
        /// <returns></returns>
        internal bool GetLogin()
        {
            // OAuth is used only when both auth strings are non-blank and Auth_Aid is nonzero.
            // Otherwise the password login dialog opens. The result is true only when the chosen
            // dialog returns OK.
            if (!string.IsNullOrWhiteSpace(SybeTec.Code.Config.Auth_Did)
                && !string.IsNullOrWhiteSpace(SybeTec.Code.Config.Auth_Code)
                && SybeTec.Code.Config.Auth_Aid != 0)
            {
                frmOAuth frmOAuth = new frmOAuth();
                return frmOAuth.ShowDialog(this) == DialogResult.OK;
            }
            frmLogin frmLogin = new frmLogin();
            return frmLogin.ShowDialog(this) == DialogResult.OK;
        }

        /// <summary>
        /// 还原状态
        /// </summary>
        private void UpdateStatus()
        {
            ShowMenu();
        }

        /// <summary>
        /// 根据当前状态设置托盘图标和菜单
        /// </summary>
        private void ShowMenu()
        {
            try
            {
                // Any value without its own branch, including talking and temp, falls through to
                // the Online icon.
                EnumOperatorStatus status = (EnumOperatorStatus)SybeTec.Code.Config.LoginStatus;
                if (status == EnumOperatorStatus.online)
                {
                    notifyIcon.Icon = Properties.Resources.Online;
                }
                else if (status == EnumOperatorStatus.busy)
                {
                    notifyIcon.Icon = Properties.Resources.Busy;
                }
                else if (status == EnumOperatorStatus.leave)
                {
                    notifyIcon.Icon = Properties.Resources.Leave;
                }
                else if (status == EnumOperatorStatus.offline)
                {
                    notifyIcon.Icon = Properties.Resources.Offline;
                }
                else if (status == EnumOperatorStatus.hide)
                {
                    notifyIcon.Icon = Properties.Resources.Hide;
                }
                else
                {
                    notifyIcon.Icon = Properties.Resources.Online;
                }
                // 根据当前状态设置选中的菜单项
                CommonHelper.ExecuteWebBrowerJS(this, string.Concat(new object[]
			    {
				    "ChangeRadio(",
				    (int)status,
				    ",",
				    SybeTec.Code.Config.OperatorID,
				    ");"
			    }));
            }
            catch (Exception ex)
            {
                Console.WriteLine("" + ex.ToString());
            }
        }

        /// <summary>
        /// 同步本地数据
        /// </summary>
        private void SyncClientCache()
        {
            try
            {
                // The SynchData instance and its success and error handlers are created only on
                // the first call.
                if (_synch_data == null)
                {
                    _synch_data = new SynchData();
                    _synch_data.RegistEvent(new OnSynchDataSuccessHandler(OnSynchDataSuccess));
                    _synch_data.RegistErrorEvent(new OnSynchDataErrorHandler(OnSynchDataError));
                }
                // Data, events and services are initialized before SignalR and the common sync
                // start.
                InitializeData();
                InitializeEvents();
                InitializeServices();
                Signalr_Temp.Start();
                SynchCommonData.StartSyn();
                // Clearing SysShutDown makes frmMain_Closing hide the window or log out instead of
                // letting the app exit.
                SysShutDown = false;
                SynchData.RegistCompletedEvent(new SynchCompletedHandler(SynchCompleted));
                // The patch-version timer fires every 120000 ms (2 minutes), and the sync timer
                // every 500 ms.
                timerPatchVersion.Interval = 120000;
                timerPatchVersion.Start();
                timerSynch.Interval = 500;
                timerSynch.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine("" + ex.ToString());
            }
        }

        private void SynchCompleted()
        {
            // OnSynchCompleted is not called directly but goes through Asynch, the same wrapper
            // used for logout and status changes.
            Asynch(new Action(OnSynchCompleted));
        }

        private void frmMain_Closing(object sender, FormClosingEventArgs e)
        {
            if (!SysShutDown)
            {
                if (CommonHelper.GetClientMode() == "")
                {
                    CommonHelper.ExecuteWebBrowerJS(this, string.Concat(new string[]
                    {
                        "",
                        CommonHelper.GetSeatId(),
                        "",
                        CommonHelper.GetSessionId(),
                        ""
                    }));
                    e.Cancel = true;
                    return;
                }
                // When CloseDotExit is false, closing returns to operator login and the form stays
                // open.
                if (!SybeTec.Code.Config.UserSetting.CloseDotExit)
                {
                    //返回操作员登录窗口
                    Logout();
                    e.Cancel = true;
                    return;
                }
                // A window that is already hidden is allowed to close without being cancelled.
                if (!this.Visible)
                {
                    return;
                }
                //最小化托盘-坐席窗体
                WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = false;
                _flag_frmLayoutLoaded = false;
                e.Cancel = true;
                return;
            }
            // When shutting down, a close from any other cause calls Application.Exit so the whole
            // app ends. A close that Application.Exit itself caused is skipped, so Exit is not
            // called again.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                Application.Exit();
            }
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The entry for the current status is disabled so it cannot be chosen again. Offline
            // has no item handled here.
            menuItemShow.Text = this.Visible ? Properties.Resources.HideWindow : Properties.Resources.ShowWindow;
            EnumOperatorStatus status = (EnumOperatorStatus)SybeTec.Code.Config.LoginStatus;
            menuItemOnline.Enabled = !(status == EnumOperatorStatus.online);
            menuItemBusy.Enabled = !(status == EnumOperatorStatus.busy);
            menuItemLeave.Enabled = !(status == EnumOperatorStatus.leave);
            menuItemHide.Enabled = !(status == EnumOperatorStatus.hide);
        }

        private void frmMain_MouseClick(object sender, MouseEventArgs e)
        {
            // Any button except the right one always shows the window, never toggles it.
            if (e.Button != MouseButtons.Right)
            {
                ShowWindow(false);
            }
        }

        /// <summary>
        /// With toggle true, a visible window is minimized and removed from the taskbar. Otherwise,
        /// and whenever toggle is false, the window is shown maximized, not at its previous size.
        /// </summary>
        private void ShowWindow(bool toggle = false)
        {
            try
            {
                if (toggle)
                {
                    if (this.Visible)
                    {
                        this.WindowState = FormWindowState.Minimized;
                        this.ShowInTaskbar = false;
                    }
                    else
                    {
                        this.ShowInTaskbar = true;
                        if (this.WindowState == FormWindowState.Minimized)
                        {
                            this.WindowState = FormWindowState.Maximized;
                        }
                        this.Show();
                        this.Activate();
                        _flag_frmLayoutLoaded = true;
                    }
                }
                else
                {
                    if (!this.Visible)
                    {
                        this.ShowInTaskbar = true;
                    }
                    if (this.WindowState == FormWindowState.Minimized)
                    {
                        this.WindowState = FormWindowState.Maximized;
                    }
                    this.Show();
                    this.Activate();
                    _flag_frmLayoutLoaded = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("" + ex.ToString());
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public void Logout()
        {
            // ShowFlash runs right away, and the login page is shown through Asynch.
            ShowFlash();
            Asynch(delegate()
            {
                ShowLoginPage();
            });
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        public void Exit()
        {
            try
            {
                // The shutdown handler runs before Application.Exit starts closing forms, whose
                // Closing handler checks SysShutDown.
                SysShutDown_Handler();
                Application.Exit();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception:frmMain.Exit" + ex.ToString());
            }
        }

        public void ChangeStatus(EnumOperatorStatus status)
        {
            this.Asynch(delegate ()
            {
                // talking shares the Busy tray state and temp shares Leave. Any status not listed
                // returns early, so neither Set_ClientStatus nor the page call runs.
                switch (status)
                {
                    case EnumOperatorStatus.talking:
                    case EnumOperatorStatus.busy:
                        SetFlashTray(TrayStatus.Busy);
                        break;

                    case EnumOperatorStatus.temp:
                    case EnumOperatorStatus.leave:
                        SetFlashTray(TrayStatus.Leave);
                        break;

                    case EnumOperatorStatus.hide:
                        SetFlashTray(TrayStatus.Hide);
                        break;

                    case EnumOperatorStatus.online:
                        SetFlashTray(TrayStatus.Online);
                        break;

                    case EnumOperatorStatus.offline:
                        SetFlashTray(TrayStatus.Offline);
                        break;
                    default:
                        return;
                }

                Set_ClientStatus(status);

                // Sends the status as an int together with the account ID to the page's cetstatus
                // function, and logs the string it returns.
                String result = this.JSCall("cetstatus", new object[] { (int)status, Config.AccountID });
                Console.WriteLine("frmMain.ChangeStatus-result:" + result);
            });

        }

        public void ChangeAutoCall(int status)
        {
            Asynch(delegate()
            {
                // Passes the auto-answer setting through unchanged as an int.
                JSCall("SetAutoCall", status);//设置坐席自动接听
            });
        }
    }
}
