/*
 * Pushes chat session state from this form into two embedded browser frames by serializing data to
 * JSON and calling JavaScript functions inside them. SyncSessions sends pending session and
 * operator updates to the "chatsession" list frame. If the selected session is among the modified
 * ones, it also sends that session, the current operator and the last seven days of history for
 * its phone number to "chatmain". It then calls HandleSessionLog. SyncAllSessions and
 * SyncSessionMember send the full list, the current chat and a message's session plus operator.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Chromium.Event;
using LogHelper = SybeTec.Code.Common.LogHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using SybeTec.Code.Data;
using System.Web.Security;
using Chromium;

namespace SybeTec.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 同步会话数据
        /// </summary>
        private void SyncSessions()
        {
            // 更新会话列表
            if (updatesessions != null || updateoperators != null)
            {
                JObject data = new JObject();
                // A missing list is added as JSON null, so the script receives both keys even when
                // only one list changed.
                data.Add("updatesessions", (updatesessions != null) ? JToken.FromObject(updatesessions) : null);
                data.Add("updateoperators", (updateoperators != null) ? JToken.FromObject(updateoperators) : null);
                // The serialized JSON is pasted in directly as the argument of the JavaScript
                // call, so the script receives an object literal rather than a string.
                this.Chromium.Browser.GetFrame("chatsession").ExecuteJavaScript("OnLoadSessionsJSON(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
            }

            string selected_sessionid = CheckData.Check_String(AppGlobal.SelectedSessionid);

            // 仅允许修改已打开的会话
            if (string.IsNullOrEmpty(selected_sessionid) == false && modifysessions != null && modifysessions.Contains(selected_sessionid))
            {
                // A null result means the session is not cached, and then nothing is sent to the
                // "chatmain" frame for it.
                var scacheModel = SessionCacheManager.GetCacheModel<SessionItem>(SessionCacheManager.sessionItemPrefix + selected_sessionid, "");
                bool existsselected = scacheModel != null;
                if (existsselected)
                {
                    JObject sessiondata = new JObject();
                    sessiondata.Add("sessionid", JToken.FromObject(scacheModel));

                    // 客服信息
                    var operatorModel = OperatorCacheManager.GetCacheModel<OperatorItem>(KeyConst.OperatorModelKey + Config.OperatorID, "");
                    sessiondata.Add("operatorid", operatorModel == null ? null : JToken.FromObject(operatorModel));

                    // 加载历史会话
                    DateTime starttime = DateTime.Now.AddDays(-7);
                    DateTime endtime = DateTime.Now;
                    string telphone = scacheModel.telphone;
                    var historyData = new HistoryData().GetHistoryData(starttime,
                                       endtime, string.Format("WHERE [usertel]='{0}' and [ActualTime]>='{1:yyyy-MM-dd HH:mm:ss}' and [ActualTime]<='{2:yyyy-MM-dd HH:mm:ss}'", (telphone + "").Replace("'", "''"), starttime, endtime), "", 60000, 0);
                    sessiondata.Add("historylist", (historyData != null) ? JToken.FromObject(historyData) : null);
                    this.Chromium.Browser.GetFrame("chatmain").ExecuteJavaScript("OnLoadSessionLogJSON(" + JsonConvert.SerializeObject(sessiondata, Formatting.None, Consts.DateTimeConverter) + ")");
                }
            }

            // Runs on every call, even when nothing was sent to either frame above.
            HandleSessionLog(chatremind, waitremind);
        }

        /// <summary>
        /// 同步所有会话
        /// </summary>
        private void SyncAllSessions()
        {
            // An empty list sends nothing, so the frame keeps whatever list it last received.
            if (allsessions.Count > 0)
            {
                // Unlike the other calls, no date converter is passed here, so dates use the
                // default serializer format.
                this.Chromium.Browser.GetFrame("chatsession").ExecuteJavaScript("OnLoadGetUserlistJSON(" + JsonConvert.SerializeObject(allsessions, Formatting.None) + ")");
            }

            if (chatsession != null)
            {
                this.Chromium.Browser.GetFrame("chatmain").ExecuteJavaScript("OnLoadGetCurrentUserJSON(" + JsonConvert.SerializeObject(chatsession, Formatting.None) + ")");
            }
        }

        /// <summary>
        /// 同步消息所属会话及客服信息
        /// </summary>
        private void SyncSessionMember(MessageItem msg)
        {
            // msg must not be null, since its sessionid is read directly to build the cache key.
            var scacheModel = SessionCacheManager.GetCacheModel<SessionItem>(SessionCacheManager.sessionItemPrefix + msg.sessionid, "");
            bool existsselected = scacheModel != null;
            if (existsselected)
            {
                JObject memberdata = new JObject();
                memberdata.Add("sessionid", JToken.FromObject(scacheModel));

                // 客服信息
                var operatorModel = OperatorCacheManager.GetCacheModel<OperatorItem>(KeyConst.OperatorModelKey + Config.OperatorID, "");
                memberdata.Add("operatorid", operatorModel == null ? null : JToken.FromObject(operatorModel));
                this.Chromium.Browser.GetFrame("chatmain").ExecuteJavaScript("OnLoadSessionMemberJSON(" + JsonConvert.SerializeObject(memberdata, Formatting.None, Consts.DateTimeConverter) + ")");
            }
        }
    }
}
