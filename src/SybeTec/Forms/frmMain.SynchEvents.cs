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
            config.Add("str_2718", GetSessionKey());
            config.Add("str_2080", Config.AccountID);
            config.Add("str_2130", Config.OperatorID);
            config.Add("str_2102", Config.OperatorName);
            config.Add("str_3840", Config.GroupID);
            config.Add("str_3858", Config.ServerURL);
            config.Add("str_3880", JToken.FromObject(GetAppVersion()));
            config.Add("str_3902", GetComputerName());
            config.Add("str_7908", Config.Generalnum);
            config.Add("str_7932", Config.GeneralIds);
            config.Add("str_7956", Config.Seatnum);
            config.Add("str_3924", Config.Avatar);
            config.Add("str_7974", Config.UserSetting.SendShortCut);
            config.Add("str_3948", JToken.FromObject(Config.UserSetting));
            RoleItem role = SybeTec.Code.OperatorCacheManager.GetCacheModel<RoleItem>(string.Concat("str_3974", Config.RoleID), "");
            config.Add("str_3992", role == null ? "" : EscapeScript(JsonConvert.SerializeObject(role)));
            config.Add("str_4018", Config.AccountPermission.ToString());
            config.Add("str_3000", GetMachineCode());
            config.Add("str_8002", GetLocalAddress());
            config.Add("str_8026", JToken.FromObject(SybeTec.Code.OperatorCacheManager.GetOperators()));
            config.Add("str_4646", JToken.FromObject(SybeTec.Code.OperatorCacheManager.GetCacheList<GeneralItem>(null, "")));
            config.Add("str_8054", Config.DataAccessAppID);
            config.Add("str_8088", Config.DataAccessAppSecret);
            config.Add("str_8130", Config.DataAccessCustomURL);
            config.Add("str_8172", Config.DataAccessTokenURL);
            config.Add("str_8212", Config.DataAccessOrderGetURL);
            config.Add("str_8258", Config.DataAccessWorkOrderPushUrl);

            string json = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.None);
            this.ExecuteJavascript(string.Concat("str_8314", json, "str_500"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<long, SimpleOperatorItem> GetChatGroups()
        {
            Dictionary<long, SimpleOperatorItem> dictionary = new Dictionary<long, SimpleOperatorItem> { };
            SimpleOperatorItem cachedItem;
            SimpleOperatorItem myselfitem = SybeTec.Code.OperatorCacheManager.GetCacheModel<SimpleOperatorItem>(string.Concat("str_8354", Config.OperatorID), "");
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
                    int parseId;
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
                                cachedItem = SybeTec.Code.OperatorCacheManager.GetCacheModel<SimpleOperatorItem>(string.Concat("str_8354", parseId), "");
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
                MsgHelper.ShowMessage(string.Concat("str_8380", ex.ToString()));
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
                MsgHelper.ShowMessage(string.Concat("str_8422", e.Error));
                SetConnected(false);
                string message = string.Empty;
                string command = GetErrorCommand();
                if (e.Error.IndexOf("str_8478") == 0)
                {
                    message = GetExpiredMessage();
                }
                else if (e.Error.IndexOf("str_8502") == 0)
                {
                    message = GetReplacedMessage();
                }
                else if (e.Error.IndexOf("str_8524") == 0)
                {
                    message = GetDisabledMessage();
                }
                else if (e.Error.IndexOf("str_8554") == 0)
                {
                    message = GetDisabledMessage();
                }
                else if (e.Error.IndexOf("str_8584") == 0)
                {
                    message = GetConnectionMessage();
                }
                else if (e.Error.IndexOf("str_8612") == 0)
                {
                    message = SynchData.Instance.CatchError(e.Error);
                }
                else if (e.Error.IndexOf("str_8636") == 0)
                {
                    message = SynchData.Instance.CatchError(e.Error);
                }
                else if (e.Error.IndexOf("str_8664") == 0)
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
                MsgHelper.ShowMessage(string.Concat("str_8422", ex.ToString()));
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
                jObject.Add("str_8754", new DateTime(SynchData.ServerTicks).ToString("str_1874"));
                this.ExecuteJavascript(string.Concat("synchdata(", JsonConvert.SerializeObject(jObject, Newtonsoft.Json.Formatting.None), ");"));
                InvokeOnUi(() =>
                {
                    this.HandleSynchMsg(e.data);
                }, null, null);
            }
            catch (Exception ex)
            {
                MsgHelper.ShowMessage(string.Concat("str_8820", ex.ToString()));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateOperatorItem(MessageItem m)
        {
            try
            {
                JObject jobject = JsonConvert.DeserializeObject<JObject>(UnescapeMessage(m.content));
                if (jobject != null)
                {
                    string operatorValue = jobject["str_8880"].ToString();
                    string generalIds = jobject["str_8902"].ToString();
                    string generalNum = jobject["str_8926"].ToString();
                    Dictionary<string, object> dict1 = new Dictionary<string, object>();
                    dict1["str_8880"] = operatorValue;
                    if (!string.IsNullOrEmpty(generalIds))
                    {
                        dict1["str_8902"] = generalIds;
                        Config.GeneralIds = generalIds;
                    }
                    dict1["str_8926"] = generalNum;
                    SybeTec.Code.OperatorCacheManager.UpdateCacheModel<OperatorItem>(dict1, string.Concat("str_8950", m.sender, "str_382"));
                    Config.Generalnum = generalNum;

                    this.Chromium.ExecuteJavascript(string.Concat("str_8978", JsonConvert.SerializeObject(jobject, Newtonsoft.Json.Formatting.None), "str_500"));
                }
            }
            catch (Exception ex)
            {
                MsgHelper.ShowMessage(string.Concat("str_9030", ex.ToString()));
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
