using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace SybeTec.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitConfig()
        {
			JObject config = new JObject();
            config.Add("AppTitle", GetSessionKey());
            config.Add("AccountID", Config.AccountID);
            config.Add("OperatorID", Config.OperatorID);
            config.Add("OperatorName", Config.OperatorName);
            config.Add("GroupID", Config.GroupID);
            config.Add("ServerURL", Config.ServerURL);
            config.Add("UploadURL", JToken.FromObject(GetUploadUrl()));
            config.Add("AvatarURL", JToken.FromObject(GetAvatarUrl()));
            config.Add("Generalnum", Config.Generalnum);
            config.Add("GeneralIds", Config.GeneralIds);
            config.Add("Seatnum", Config.Seatnum);
            config.Add("Avatar", Config.Avatar);
            config.Add("SendShortCut", Config.UserSetting.SendShortCut);
            config.Add("UserSetting", JToken.FromObject(Config.UserSetting));
            RoleItem role = SybeTec.Code.OperatorCacheManager.GetCacheModel<RoleItem>(string.Concat("roleid=", Config.RoleID), "");
            config.Add("RoleItem", role == null ? "" : EscapeScript(JsonConvert.SerializeObject(role)));
            config.Add("AccountPermission", Config.AccountPermission.ToString());
            config.Add("Version", JToken.FromObject(GetAppVersion()));
            config.Add("ClientIP", GetLocalAddress());
            config.Add("OperatorList", JToken.FromObject(SybeTec.Code.OperatorCacheManager.GetOperators()));
            config.Add("GeneralItems", JToken.FromObject(SybeTec.Code.OperatorCacheManager.GetCacheList<GeneralItem>(null, "")));
            config.Add("DataAccessAppID", Config.DataAccessAppID);
            config.Add("DataAccessAppSecret", Config.DataAccessAppSecret);
            config.Add("DataAccessCustomURL", Config.DataAccessCustomURL);
            config.Add("DataAccessTokenURL", Config.DataAccessTokenURL);
            config.Add("DataAccessOrderGetURL", Config.DataAccessOrderGetURL);
            config.Add("DataAccessWorkOrderPushUrl", Config.DataAccessWorkOrderPushUrl);

            string json = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.None);
            this.ExecuteJavascript(string.Concat("InitConfig(", json, ");"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<long, SimpleOperatorItem> GetChatGroups()
        {
            Dictionary<long, SimpleOperatorItem> dictionary = null;
            dictionary = new Dictionary<long, SimpleOperatorItem> { };
            SimpleOperatorItem cachedItem;
            SimpleOperatorItem myselfitem = SybeTec.Code.OperatorCacheManager.GetCacheModel<SimpleOperatorItem>(string.Concat("operatorid=", Config.OperatorID), "");
            dictionary.Add(Config.OperatorID, new SimpleOperatorItem()
            {
                operatorname = Config.OperatorName,
                status = Config.LoginStatus,
                sessionid = myselfitem.sessionid
            });
            if (!string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects))
            {
                string[] friends = Config.UserSetting.FriendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (friends.Length > 0)
                {
                    int parseId; ;
                    foreach (string friend in friends)
                    {
                        parseId = CheckData.Check_Int(friend);
                        if (parseId > 0 && !dictionary.ContainsKey(parseId))
                        {
                            if (string.Compare(parseId.ToString(), Config.RobotID) == 0)
                            {
                                dictionary.Add(parseId, new SimpleOperatorItem()
                                {
                                    operatorname = Config.RobotName,
                                    status = 1
                                });
                            }
                            else
                            {
                                cachedItem = SybeTec.Code.OperatorCacheManager.GetCacheModel<SimpleOperatorItem>(string.Concat("operatorid=", parseId), "");
                                if (cachedItem != null)
                                {
                                    dictionary.Add(parseId, cachedItem);
                                }
                            }
                        }
                    }
                }
            }
            return dictionary;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshChatList()
        {
            InvokeOnUi(new Action(this.RenderChatList), null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SysShutDown_Handler()
        {
            try
            {
                SysShutDown = true;
                StopTimer(synchTimer);
                this.CloseFormium();
                StopMessageListener();
                StopHeartbeat();
                ReleaseResources();
                ReleaseHotKey(primaryHotKey);
                ReleaseHotKey(secondaryHotKey);
                this.SaveSession(GetSessionKey());
                SetNotifyIconMenu(notifyIcon, null);
                SetFlashTray(TrayStatus.Offline);
            }
            catch (Exception ex)
            {
                MsgHelper.ShowMessage(string.Concat("--关闭客户端异常:", ex.ToString()));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RefreshOperatorPanel()
        {
            InvokeOnUi(new Action(this.RenderOperatorPanel), null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSynchDataError(object sender, SynchDataErrorEventArgs e)
        {
            try
            {
                if (SysShutDown)
                {
                    return;
                }
                SysShutDown_Handler();
                MsgHelper.ShowMessage(string.Concat("--同步数据失败:", e.Error));
                SetConnected(false);
                string message = string.Empty;
                string command = GetErrorCommand();
                if (e.Error.IndexOf("登录已失效") == 0)
                {
                    message = GetExpiredMessage();
                }
                else if (e.Error.IndexOf("已在其它地方登录") == 0)
                {
                    message = GetReplacedMessage();
                }
                else if (e.Error.IndexOf("账号已停用") == 0)
                {
                    message = GetDisabledMessage();
                }
                else if (e.Error.IndexOf("客服已停用") == 0)
                {
                    message = GetDisabledMessage();
                }
                else if (e.Error.IndexOf("网络连接失败") == 0)
                {
                    message = GetConnectionMessage();
                }
                else if (e.Error.IndexOf("连接服务器发生异常") == 0)
                {
                    message = SynchData.Instance.CatchError(e.Error);
                }
                else if (e.Error.IndexOf("服务器异常") == 0)
                {
                    message = SynchData.Instance.CatchError(e.Error);
                }
                else if (e.Error.IndexOf("上传文件发生异常!") == 0)
                {
                    message = GetBusyMessage();
                }
                else
                {
                    message = SynchData.Instance.CatchError(e.Error);
                }
                Send_ToPage(this, new { command = command, data = message });
            }
            catch (Exception ex)
            {
                MsgHelper.ShowMessage(string.Concat("--同步数据失败:", ex.ToString()));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSynchDataSuccess(object sender, SynchDataSuccessEventArgs e)
        {
            if (e.data == null)
            {
                return;
            }
            try
            {
                JObject jObject = new JObject();
                jObject.Add("servertime", new DateTime(SynchData.ServerTicks).ToString("yyyy-MM-dd HH:mm:ss"));
                this.ExecuteJavascript(string.Concat("synchdata(", JsonConvert.SerializeObject(jObject, Newtonsoft.Json.Formatting.None), ");"));
                InvokeOnUi(() =>
                {
                    this.HandleSynchMsg(e.data);
                }, null, null);
            }
            catch (Exception ex)
            {
                MsgHelper.ShowMessage(string.Concat("--处理同步数据失败:", ex.ToString()));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateOperatorItem(MessageItem m)
        {
            try
            {
                JObject jobject = JsonConvert.DeserializeObject<JObject>(UnescapeMessage(m.content));
                bool e = jobject != null;
                if (e)
                {
                    string operatorValue = jobject["generalid"].ToString();
                    string generalIds = jobject["generalids"].ToString();
                    string generalNum = jobject["generalnum"].ToString();
                    Dictionary<string, object> dict1 = new Dictionary<string, object>();
                    dict1["generalid"] = operatorValue;
                    if (!string.IsNullOrEmpty(generalIds))
                    {
                        dict1["generalids"] = generalIds;
                        Config.GeneralIds = generalIds;
                    }
                    dict1["generalnum"] = generalNum;
                    SybeTec.Code.OperatorCacheManager.UpdateCacheModel<OperatorItem>(dict1, string.Concat("OperatorID='", m.sender, "'"));
                    Config.Generalnum = generalNum;

                    this.Chromium.ExecuteJavascript(string.Concat("UpdateOperatorInfo(", JsonConvert.SerializeObject(jobject, Newtonsoft.Json.Formatting.None), ");"));
                }
            }
            catch (Exception ex)
            {
                MsgHelper.ShowMessage(string.Concat("--更新坐席信息失败:", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitInvoke()
        {
            InvokeOnUi(() =>
            {
                #region 窗口置顶操作
                if (Config.UserSetting.MainTopMost == 1)
                {
                    this.TopMost = true;
                }
                else
                {
                    this.TopMost = false;
                }
                #endregion
            }, null, null);
        }
    }
}
