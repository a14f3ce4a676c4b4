using System;
using System.Linq;
using System.Windows.Forms;
using Chromium;
using Newtonsoft.Json;
using SybeTec.Code;
using SybeTec.Code.Common;

namespace SybeTec.Forms
{
    public partial class frmMain
    {
        private bool _flagLayoutLoaded;
        private SynchData _synch_data;
        private bool SysShutDown;
        private CfxFrame listenerFrame;

        /// <summary>
        /// 接收消息的页面框架
        /// </summary>
        private void SetListener(CfxFrame frame, bool listen)
        {
            listenerFrame = listen ? frame : null;
        }

        private void InitializeData()
        {
            if (Config.SettingManage != null)
            {
                Config.UserSetting = Config.SettingManage.GetSettingItem();
            }
            SessionCacheManager.Clear();
            Synch_Data();
        }

        private void InitializeEvents()
        {
            AppGlobal.OnNetworkError -= NetworkError;
            AppGlobal.OnNetworkError += NetworkError;
        }

        private void InitializeServices()
        {
            Config.SetProxy();
        }

        private void NetworkError(int count, string msg)
        {
            LogHelper.Log("--网络异常(" + count + "):" + msg);
        }

        private void OnSynchCompleted()
        {
            ShowMenu();
        }

        /// <summary>
        /// 在界面线程上异步执行
        /// </summary>
        private void Asynch(Action action)
        {
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(action);
            }
        }

        /// <summary>
        /// 退出登录时隐藏主窗口
        /// </summary>
        private void ShowFlash()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ShowFlash));
                return;
            }
            this.Hide();
            notifyIcon.Visible = false;
            this.Text = string.Empty;
        }

        /// <summary>
        /// 重新登录：成功后恢复主窗口，取消则退出程序
        /// </summary>
        private void ShowLoginPage()
        {
            if (_synch_data != null)
            {
                _synch_data.Stop();
            }
            OperatorCacheManager.Clear();
            SettingCacheManager.ResetSMSAccessToken();
            SessionCacheManager.Clear();
            if (GetLogin())
            {
                notifyIcon.Visible = true;
                frmMain_Load(this, EventArgs.Empty);
                ShowWindow(false);
                InitConfig();
            }
            else
            {
                SysShutDown = true;
                Application.Exit();
            }
        }

        private void SetFlashTray(TrayStatus status)
        {
            switch (status)
            {
                case TrayStatus.Busy: notifyIcon.Icon = Properties.Resources.Busy; break;
                case TrayStatus.Leave: notifyIcon.Icon = Properties.Resources.Leave; break;
                case TrayStatus.Hide: notifyIcon.Icon = Properties.Resources.Hide; break;
                case TrayStatus.Offline: notifyIcon.Icon = Properties.Resources.Offline; break;
                default: notifyIcon.Icon = Properties.Resources.Online; break;
            }
        }

        /// <summary>
        /// 调用页面函数，参数按JSON传入
        /// </summary>
        private string JSCall(string name, params object[] args)
        {
            string script = name + "(" + string.Join(",", args.Select(a => JsonConvert.SerializeObject(a))) + ");";
            return this.ExecuteJavascript(script).ToString();
        }
    }
}
