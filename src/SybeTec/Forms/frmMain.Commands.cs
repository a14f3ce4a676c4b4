/*
 * Handles part of the main window's work: it turns URL-encoded JSON messages into updates of the
 * operator and session caches, maps menu and button clicks to status changes, logout and suspend,
 * builds GET URLs for the main and SMS servers, and opens secondary forms. The message handlers
 * decode the content, gather fields into dictionaries, and pass them to a cache manager under a
 * key made from a prefix plus an id. Session-change and suspend work is started through delegate
 * BeginInvoke, so those handlers return without waiting for it.
 */
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;

namespace SybeTec.Forms
{
    public partial class frmMain : Formium
    {
        #region custom

        /// <summary>
        /// checkdata
        /// </summary>
        /// <param name="balanceitem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Tuple<string, List<long>> ParseBalanceMessage(MessageItem balanceitem)
        {
            // Any exception, malformed JSON included, is logged and falls through to return null,
            // the same result as content that parses to nothing.
            try
            {
                // The content is URL-decoded before parsing, and a JSON null gives a null JObject.
                JObject rev = JsonConvert.DeserializeObject<JObject>(HttpUtility.UrlDecode(balanceitem.content));
                if(rev == null)
                {
                    return null;
                }

                List<long> operatorids = new List<long>();
                // The operator field holds a JSON array stored as a string, so Check_String turns
                // it into text and it is parsed a second time.
                List<JObject> opertors = JsonConvert.DeserializeObject<List<JObject>>(CheckData.Check_String(rev[Strings.Operator]));
                long operatorid = 0;
                string status = string.Empty;
                string userstatus = string.Empty;
                if(opertors != null && opertors.Count > 0)
                {
                    foreach(JObject o in opertors)
                    {
                        status = CheckData.Check_String(o[Strings.Status]);
                        operatorid = CheckData.Check_Long(o[Strings.Operatorid]);
                        Dictionary<string,object> dic = new Dictionary<string,object>();
                        dic[Strings.Status] = status;
                        dic[Strings.Operatorid] = operatorid;
                        // Userstatus is read and cached only when status is empty. Otherwise the
                        // dictionary holds just status and operatorid.
                        if(String.IsNullOrEmpty(status))
                        {
                            userstatus = CheckData.Check_String(o[Strings.Userstatus]);
                            dic[Strings.Userstatus] = userstatus;
                        }
                        // Duplicates are kept out of the returned list but still update the cache.
                        // For example, two entries with id 7 give the list [7] and two cache
                        // updates for key OperatorModelKey + 7.
                        if(!operatorids.Contains(operatorid))
                        {
                            operatorids.Add(operatorid);
                        }
                        OperatorCacheManager.UpdateCacheModel<OperatorItem>(dic,KeyConst.OperatorModelKey + operatorid);
                    }
                }
                // History is also a string-encoded object. It replaces rev, so the operator data
                // above is no longer reachable through it.
                rev = JsonConvert.DeserializeObject<JObject>(CheckData.Check_String(rev[Strings.History]));
                if(rev != null)
                {
                    Dictionary<string,object> dic = new Dictionary<string,object>();
                    // Every top-level history property is copied as its raw JToken value.
                    foreach(KeyValuePair<string, JToken> kvp in rev)
                    {
                        dic[kvp.Key] = kvp.Value;
                    }
                    // The session key is built from SESSION_KEY_PREFIX, the message's sessionid,
                    // and SESSION_KEY_SUFFIX.
                    SessionCacheManager.UpdateCacheModel<SessionItem>(dic,Strings.SESSION_KEY_PREFIX + balanceitem.sessionid + Strings.SESSION_KEY_SUFFIX);
                }
                // Returns the message's session id with the distinct operator ids in first-seen
                // order. The list is empty when no operators were sent.
                return Tuple.Create(balanceitem.sessionid, operatorids);
            }
            catch(Exception ex)
            {
                LogHelper.Log(Strings.CODE_CHECKDATA_ERROR + ex.ToString());
            }
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tsmiOnline_Click(object sender,EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.online);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tsmiOffline_Click(object sender, EventArgs e)
        {
            // The Offline item sets the status to leave.
            ChangeStatus(EnumOperatorStatus.leave);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tsmiBusy_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.busy);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tsmiInvisible_Click(object sender, EventArgs e)
        {
            // The Invisible item sets the status to hide.
            ChangeStatus(EnumOperatorStatus.hide);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnLogout_Click(object sender, EventArgs e)
        {
                // Logout passes true to DoLogout, while Quit passes false.
                DoLogout(true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnQuit_Click(object sender, EventArgs e)
        {
            try
            {
                DoLogout(false);
                // Runs only after DoLogout returns without throwing. An error from either call is
                // logged by the catch below.
                this.ExecuteFunction("NonVerifcation");
            }
            catch (Exception ex)
            {
                LogHelper.Log("" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AfterSessionChanged(string sessionid)
        {
            try
            {
                // The sessionid argument is not used. SendJson2NY is started asynchronously with
                // no callback, so the catch handles only failures to start it.
                new Action(() => SendJson2NY()).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("ex:" + ex.ToString());
            }
        }


        /// <summary>
        /// 处理会话历史缓存
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUpdateSessionCacheHistory(MessageItem msg)
        {
            JObject rev=JsonConvert.DeserializeObject<JObject>(HttpUtility.UrlDecode(msg.content));
            if (rev == null)
                return;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            Dictionary<string, object> dic1 = new Dictionary<string, object>();
            // The content must carry SessionId. There is no try block here, so a missing key
            // throws to the caller.
            string sessionid = rev["SessionId"].ToString();
            foreach (var item in rev)
            {
                if (string.Compare(item.Key, "SessionId") == 0)
                    continue;
                // Keys listed in datacolums go into dic and all others into dic1. Both are written
                // to the same session entry in two separate updates.
                if (System.Array.IndexOf(datacolums, item.Key) >= 0)
                {
                    dic[item.Key] = item.Value;
                    continue;
                }
                dic1[item.Key] = item.Value;
            }
            // Session keys end with an apostrophe. Nothing is written unless a cached session
            // already exists for that key.
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(KeyConst.SessionModelKey + sessionid + "'", "");
            if (session == null)
            {
                return;
            }
            if (dic.Count > 0)
            {
                SessionCacheManager.UpdateCacheModel<SessionItem>(dic, KeyConst.SessionModelKey + sessionid + "'");
            }
            if (dic1.Count > 0)
            {
                // This second update uses the cached session's own sessionid, not the id parsed
                // from the content.
                SessionCacheManager.UpdateCacheModel<SessionItem>(dic1, KeyConst.SessionModelKey + session.sessionid + "'");
            }
        }

        /// <summary>
        /// 处理会话昵称缓存
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUpdateSessionCacheInfo(MessageItem msg)
        {
            JObject rev = JsonConvert.DeserializeObject<JObject>(HttpUtility.UrlDecode(msg.content));
            if (rev == null)
                return;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (var item in rev)
            {
                if (string.Compare(item.Key, "SessionId") != 0)
                    dic[item.Key] = item.Value;
            }
            // The lookup uses msg.sessionid. The SessionId inside the content was left out of dic
            // and is not used for the key.
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(KeyConst.SessionModelKey + msg.sessionid + "'", "");
            if (session == null)
            {
                return;
            }
            if (dic.Count > 0)
            {
                SessionCacheManager.UpdateCacheModel<SessionItem>(dic, KeyConst.SessionModelKey + session.sessionid + "'");
            }
        }


        #region Http接口


        #region Session接口

        /// <summary>
        /// http接口
        /// </summary>
        /// <param name="api"></param>
        /// <param name="act"></param>
        /// <param name="dicdata"></param>
        /// <returns>Ajax错误返回null;系统错误如无法连接服务器抛异常,返回message//返回json</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SybeTecHttpRequest(string api, string act, Dictionary<string, string> dicdata)
        {
            // Adds account, operator and sid from Config to the query. __t is the current tick
            // count, so the URL differs on every call. The query values are joined as they are.
            string url = Config.ServerURL + "/" + api + "?__accountid=" + Config.AccountID + "&__t=" + DateTime.Now.Ticks + "&__operatorid=" + Config.OperatorID + "&__sid=" + Config.SID;
            return RequestCommon.HttpGet(url, act, dicdata, "");
        }

        #endregion

        #region Sms接口

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SybeTecSmsHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
        {
            // Nothing is sent without an SMS access token, and the method returns an empty string
            // instead.
            TokenItem token = SettingCacheManager.GetSMSAccessToken(true);
            if(token == null)
            {
                return "";
            }
            // SMS requests send the token in the query in place of the operator id and sid.
            string url = Config.SMSHost + "/" + api + "?__accountid=" + Config.AccountID + "&__t=" + DateTime.Now.Ticks+"&token="+token.token;
            return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
        }

        #endregion


        #endregion

        /// <summary>
        /// The Show methods without "Owned" open their form through OpenForm with no owner.
        /// </summary>
        public void ShowHistory()
        {
            SybeTec.Code.Common.FormHelper.OpenForm<SybeTec.Forms.frmHistory>();
        }

        public void ShowSetting()
        {
            SybeTec.Code.Common.FormHelper.OpenForm<SybeTec.Forms.frmSetting>();
        }

        public void ShowOutbound()
        {
            SybeTec.Code.Common.FormHelper.OpenForm<frmOutbound>();
        }

        public void ShowCrm()
        {
            SybeTec.Code.Common.FormHelper.OpenForm<SybeTec.Forms.frmCrm>();
        }

        public void ShowReport()
        {
            SybeTec.Code.Common.FormHelper.OpenForm<SybeTec.Forms.frmReport>();
        }

        public void ShowPersonalSetting()
        {
            // OpenOwnedForm passes this window as the owner of the opened form.
            SybeTec.Code.Common.FormHelper.OpenOwnedForm<SybeTec.Forms.frmPersonalSetting>(this);
        }

        public void ShowSms()
        {
            SybeTec.Code.Common.FormHelper.OpenOwnedForm<SybeTec.Forms.frmSms>(this);
        }

        public void ShowBatchOutbound()
        {
            SybeTec.Code.Common.FormHelper.OpenOwnedForm<SybeTec.Forms.frmBatchOutbound>(this);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tsmiSuspend_Click(object sender, EventArgs e)
        {
            try
            {
                // The catch here logs only failures that happen while starting the suspend.
                StartSuspend();
            }
            catch (Exception ex)
            {
                LogHelper.Log("" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartSuspend()
        {
            // DoSuspend runs asynchronously with no callback or EndInvoke, so this method does not
            // see exceptions thrown inside it.
            new Action(DoSuspend).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only on an explicit dispose, before
            // base.Dispose releases the form itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
