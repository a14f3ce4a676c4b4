using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using System.Windows.Forms;
using static SybeTec.Code.Config;

namespace SybeTec.Forms
{
    public partial class frmMain : Formium
    {
        private void HandleQueueResult(string result)
        {
            try
            {
                #region 显示会话
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }
                var resultList = result.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (resultList.Length == 0)
                {
                    return;
                }
                var allsessions = new List<SessionItem>();
                var cacheItems = new Dictionary<string, object>();
                SessionItem chatsession = null;
                for (var i = 0; i < resultList.Length; i++)
                {
                    var sessionInfo = SessionCacheManager.GetCacheModel<SessionItem>(KeyConst.SessionModelKey + resultList[i] + "'", "");
                    if (sessionInfo == null || sessionInfo.totalwaittime == 0)
                    {
                        continue;
                    }
                    sessionInfo.totalwaittime = 0;
                    cacheItems["totalwaittime"] = sessionInfo.totalwaittime;
                    SessionCacheManager.UpdateCacheModel<SessionItem>(cacheItems, KeyConst.SessionModelKey + sessionInfo.sessionid + "'");
                    allsessions.Add(sessionInfo);
                    var isOpenCurrentSession = string.Compare(sessionInfo.sessionid, AppGlobal.SelectedSessionid.ToString()) == 0;
                    if (isOpenCurrentSession)
                    {
                        chatsession = sessionInfo;
                    }
                }

                Invoke(new Action(() => ShowSessions(allsessions, chatsession)));

                #endregion

            }
            catch (Exception ex)
            {
                LogHelper.Log("处理队列消息失败：" + ex.ToString());
            }
        }

        private void HandleSessionLog(List<string> newSessionIDs, List<string> waitSessionIDs)
        {
            try
            {
                if (newSessionIDs.Count == 0 && waitSessionIDs.Count == 0) { return; }

                StringBuilder sb = new StringBuilder();
                if (UserSetting.NewChatRemind == 1 && newSessionIDs.Count > 0 && UserSetting.NewChatTip == 1)
                {
                    sb.Append(string.Format(ResourcesHelper.GetString("主面板.您有{0}个新会话"), newSessionIDs.Count) + "\n");
                }
                if (UserSetting.NewWaitRemind == 1 && waitSessionIDs.Count > 0 && UserSetting.NewWaitTip == 1)
                {
                    sb.Append(string.Format(ResourcesHelper.GetString("主面板.您有{0}个新等待"), waitSessionIDs.Count) + "\n");
                }
                if (sb.Length > 0)
                {
                    notifyIcon.ShowBalloonTip(1000, AppResource.AppTitle, sb.ToString(), ToolTipIcon.Info);
                }

                var path = string.Empty;
                if (UserSetting.NewChatRemind == 1 && newSessionIDs.Count > 0)
                {
                    if (UserSetting.NewChatSound == 1)
                    {
                        path = Path.Combine(Config.SoundDir, "NewChat.wav");
                        if (File.Exists(path))
                        {
                            SoundPlayer.PlaySoundFile(path);
                        }
                    }
                    if (UserSetting.NewChatPop == 1)
                    {
                        RecoverWindow();
                    }
                    else if (UserSetting.NewChatTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }


                if (UserSetting.NewWaitRemind == 1 && waitSessionIDs.Count > 0)
                {
                    if (UserSetting.NewWaitSound == 1)
                    {
                        path = Path.Combine(Config.SoundDir, "NewWait.wav");
                        if (File.Exists(path))
                        {
                            SoundPlayer.PlaySoundFile(path);
                        }
                    }
                    if (UserSetting.NewWaitPop == 1)
                    {
                        RecoverWindow();
                    }
                    else if (UserSetting.NewWaitTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                if ((newSessionIDs.Count > 0 || waitSessionIDs.Count > 0) && (!IsShowing()))
                {
                    notifyIcon.Tag = 1;
                }
                if (this.Visible && (newSessionIDs.Count > 0 || waitSessionIDs.Count > 0))
                {
                    WinAPI.FlashWindow(this.Handle, true);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("处理会话记录消息失败：" + ex.ToString());
            }
        }

        private bool IsFormActive()
        {
            var index = -1;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i].Name == "frmMain" || Application.OpenForms[i].Name == "FORM_NAME_2")
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return false;
            }

            return WinAPI.GetActiveWindow() == Application.OpenForms[index].Handle;
        }


        private bool HasModalForm(Form form)
        {
            if (form.Modal)
            {
                return true;
            }

            var found = false;
            if (form.OwnedForms.Length != 0)
            {
                for (int i = 0; i < form.OwnedForms.Length; i++)
                {
                    found = HasModalForm(form.OwnedForms[i]);
                    if (found)
                    {
                        break;
                    }
                }
            }

            return found;
        }



        private void RecoverWindow()
        {
            SetShowState(true);
            if (Visible && HasModalForm(this) && ContainsFocus)
            {
                return;
            }

            this.Visible = true;
            if (!Visible)
            {
                return;
            }

            if (!IsFormActive())
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Maximized;
                }
                Show();

                try
                {
                    var hwnd = WinAPI.FindWindow(null, string.Format("{0}|{1}|{2}", AppResource.AppTitle, Config.AccountID, Config.OperatorName));
                    if (hwnd != 0)
                    {
                        WinAPI.SetForegroundWindow(hwnd);
                    }
                }
                catch { }

                if (!Focused)
                {
                    Activate();
                }
                BringToFront();
            }
        }

        private string UpdateSessionWaitTime(MessageItem msg)
        {
            string sessionId;
            try
            {
                var content = JsonConvert.DeserializeObject<JObject>(msg.content);
                if (content != null)
                {
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>
                    {
                        { "totalwaittime", (int)content["totalwaittime"] },
                        { "waitstarttime", (long)content["waitstarttime"] }
                    }, KeyConst.SessionModelKey + msg.sessionid + "'");
                    sessionId = msg.sessionid;
                }
                else
                {
                    sessionId = string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新会话信息失败：" + ex.ToString());
                sessionId = string.Empty;
            }
            return sessionId;
        }

        private void UpdateSessionInfo(MessageItem msg)
        {
            try
            {
                var content = JsonConvert.DeserializeObject<JObject>(msg.content);
                if (content != null)
                {
                    content = JsonConvert.DeserializeObject<JObject>(content["session"].ToString());
                    if (content == null)
                    {
                        return;
                    }
                    var cacheItems = new Dictionary<string, object>();
                    foreach (var item in content)
                    {
                        cacheItems[item.Key] = item.Value;
                    }
                    SessionCacheManager.UpdateCacheModel<SessionItem>(cacheItems, KeyConst.SessionModelKey + msg.sessionid + "'");
                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }
                    Invoke(new Action(() => RefreshSession(msg)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新会话信息失败：" + ex.ToString());
            }
        }

        private long UpdateOperatorStatus(MessageItem msg)
        {
            long operatorId = 0L;
            try
            {
                var cacheItems = new Dictionary<string, object>();
                cacheItems.Add("status", CheckData.Check_Int(msg.content));
                operatorId = Convert.ToInt64(msg.sender);
                OperatorCacheManager.UpdateCacheModel<OperatorItem>(cacheItems, KeyConst.OperatorModelKey + operatorId);
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新坐席状态失败：" + ex.ToString());
            }
            return operatorId;
        }



    }



}
