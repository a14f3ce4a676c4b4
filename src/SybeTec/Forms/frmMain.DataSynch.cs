/*
 * Pulls chat-group, session and message data from SessionCacheManager and SynchCommonData and
 * pushes it into the embedded browser page. It builds JSON and runs script through
 * ExecuteJavascript inside Asynch callbacks. Synch_Data pages sessions and then messages up to
 * Config.LoginTicks into the cache, records the highest ticks in SynchData, and sends every cached
 * session to GXSSynchSessions. ClearTimeSession removes cached sessions older than a computed
 * cutoff and passes the returned ids to script. Each method catches any exception and logs it
 * instead of rethrowing.
 */
using System;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.Common;
using System.Data.SQLite;
using SybeTec.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using Chromium;
using Chromium.WebBrowser;
using System.Web;
using NetDimension.WinForm;
using Net.HtmlUI;

namespace SybeTec.Forms
{
    public partial class frmMain : Formium
    {
        private void ExtJsSynchGroupChatData()
        {
            try
            {
                // Each chat group becomes one item holding its key, encoded operator name, status
                // and encoded session id. A null group list stores null under the same key, so the
                // script always receives that key.
                JObject o;
                var data = new JObject();
                var chatgroups = GetChatGroups();
                if (chatgroups != null)
                {
                    var j_items = new JArray();
                    foreach (var c in chatgroups)
                    {
                        o = new JObject();
                        o.Add(JVal(5810), c.Key);
                        o.Add(JVal(10484), Encode(c.Value.operatorname));
                        o.Add(JVal(9406), c.Value.status);
                        o.Add(JVal(9510), Encode(c.Value.sessionid));
                        j_items.Add(o);
                    }
                    data.Add(JVal(10536), j_items);
                }
                else
                {
                    data.Add(JVal(10536), null);
                }

                // The empty session id is passed straight to GetCacheList as the lookup key.
                string session_id = "";
                var messagelist = SessionCacheManager.GetCacheList<SessionItem>(session_id, JVal(10614));
                data.Add(JVal(10642), messagelist == null ? null : Encode(messagelist));

                // The data is serialized without indentation and formatted into a script template
                // before it runs in the page.
                this.Asynch(() =>
                {
                    //同步群组数据
                    this.ExecuteJavascript(string.Format(JVal(10610), JObject.FromObject(data).ToString(Formatting.None)));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(JVal(10662) + ex.ToString());
            }
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        private void Synch_Data()
        {
            try
            {
                // Pages hold up to 1000 rows, and each next page starts at the ticks of the last
                // row received. A page shorter than count ends the loop. For example, 2500
                // sessions arrive as 1000, 1000 and then 500. With exactly 1000 sessions, the
                // second call returns an empty page and the while condition stops.
                var count = 1000;
                var start = 0L;
                var end = Config.LoginTicks;
                var sessions = SynchCommonData.SynchSessions(start, end, count);
                while (sessions != null && sessions.Count > 0)
                {
                    foreach (var s in sessions)
                    {
                        SessionCacheManager.AddCacheModel(s);
                    }
                    if (sessions.Count == count)
                    {
                        start = sessions[sessions.Count - 1].ticks;
                        sessions = SynchCommonData.SynchSessions(start, end, count);
                    }
                    else
                    {
                        break;
                    }
                }

                // The message pass repeats the same paging over the same window, from 0 up to the
                // login ticks.
                start = 0L;
                end = Config.LoginTicks;
                var messages = SynchCommonData.SynchMsgs(start, end, count);
                while (messages != null && messages.Count > 0)
                {
                    foreach (var m in messages)
                    {
                        SessionCacheManager.AddCacheModel(m);
                    }
                    if (messages.Count == count)
                    {
                        start = messages[messages.Count - 1].ticks;
                        messages = SynchCommonData.SynchMsgs(start, end, count);
                    }
                    else
                    {
                        break;
                    }
                }
                // The stored high-water marks come from the cache after both passes, not from the
                // pages received.
                SynchData.STicks = SessionCacheManager.GetMaxTicks<DummySessionItem>(null);
                SynchData.MTicks = SessionCacheManager.GetMaxTicks<MessageItem>(null);

                var allsessions = SessionCacheManager.GetCacheList<SessionItem>(null, "");
                // Script is only posted once the form is initialized and not yet disposed.
                if (inited && !this.IsDisposed)
                {
                    this.Asynch(() =>
                    {
                        var sdata = new JObject();
                        if (allsessions != null && allsessions.Count > 0)
                        {
                            sdata.Add("list", Encode(allsessions));
                        }
                        else
                        {
                            sdata.Add("list", null);
                        }
                        this.ExecuteJavascript("GXSSynchSessions(" + JObject.FromObject(sdata).ToString(Formatting.None) + ",'synchsessions');");
                    });
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log(JVal(10714) + ex.ToString());
            }
        }

        private void ClearTimeSession()
        {
            try
            {
                var value = Properties.Settings.Default.SessionTimeoutMinutes < 15 ? 30 : Properties.Settings.Default.SessionTimeoutMinutes;
                var maxsessioncount = SessionCacheManager.GetCacheCount<SessionItem>("");
                // More than 6000 cached sessions forces a 30-minute cutoff, whatever the
                // ClearTimeoutSessions setting says.
                if (maxsessioncount > 6000)
                {
                    value = 30;
                }
                else
                {
                    // Otherwise cleanup runs only when the setting equals 1.
                    if (Properties.Settings.Default.ClearTimeoutSessions != 1)
                    {
                        return;
                    }
                    // The configured minutes are floored at 15, so a setting of 10 gives 15 and 45
                    // stays 45.
                    value = Properties.Settings.Default.SessionTimeoutMinutes < 15 ? 15 : Properties.Settings.Default.SessionTimeoutMinutes;
                }

                var current = DateTime.Now;
                // The cutoff is now minus the chosen minutes, so 45 minutes at 12:00 gives 11:15.
                var min = current.AddMinutes(-value);
                var vids = SessionCacheManager.ClearTimeoutSessions(min);
                // When no ids come back, no script call is made.
                if (vids.Count == 0) return;
                this.Asynch(() =>
                {
                    this.ExecuteJavascript(String.Format(JVal(10766), JArray.FromObject(vids).ToString()));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(JVal(10766) + ex.ToString());
            }
        }
    }
}
