/*
 * Pushes data from the form into pages in its embedded Chromium browser by running JavaScript
 * functions in named frames. SendJson2NY gathers the operator, the selected session and that
 * session's last seven days of history on a background task. It then queues a call to
 * getFENSALIXJson in the "callback" frame on the form's thread. FENSALIXOperatorStateJson2NY
 * parses the JSON list held in htmls and passes it to getOperatorState in the "state" frame,
 * reselecting the current session when its id is in that list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Forms
{
    /// <summary>
    /// 主页
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 发送操作员数据给web页面
        /// </summary>
        private void SendJson2NY()
        {
            // The session id is read before the task starts, so the background work uses the
            // selection made at call time.
            var sessionid = AppGlobal.SelectedSessionid;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var data = new JObject();
                    var session = SessionCacheManager.GetCacheModel<SessionItem>(KeyConst.SessionModelKey + sessionid + "'", "");
                    var op = OperatorCacheManager.GetCacheModel<OperatorItem>(KeyConst.OperatorModelKey + Config.OperatorID, "");
                    var now = DateTime.Now;
                    // The window covers the last seven days: at 10:00 on the 8th it runs from
                    // 10:00 on the 1st. end is read again, so it is slightly later than now.
                    var before = now.AddDays(-7);
                    var end = DateTime.Now;
                    var phone = (session == null ? null : session.telphone) + "";
                    // Single quotes in the phone are doubled to keep it inside the SQL literal.
                    // With no session, history stays null.
                    var history = session == null ? null : new HistoryData().GetHistoryData(before, end, string.Format("WHERE [usertel]='{0}' and [ActualTime]>='{1:yyyy-MM-dd HH:mm:ss}' and [ActualTime]<='{2:yyyy-MM-dd HH:mm:ss}'", phone.Replace("'", "''"), before, end), "", 60000, 0);
                    data.Add("vid", op == null ? null : JToken.FromObject(op));
                    data.Add("sid", session == null ? null : JToken.FromObject(session));
                    data.Add("history", history == null ? null : JToken.FromObject(history));
                    this.BeginInvoke(new Action(() =>
                    {
                        var json = JsonConvert.SerializeObject(data, Formatting.None, SybeTec.Code.Consts.DateTimeConverter);
                        // The JSON text is wrapped as a single-quoted JavaScript string, so the
                        // page receives one string argument.
                        this.Chromium.Browser.GetFrame("callback").ExecuteJavaScript("getFENSALIXJson(" + JsonConvert.ToString(json, '\'') + ")");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(ex.ToString());
                }
            });
        }

        /// <summary>
        /// 发送操作员状态数据给web页面
        /// </summary>
        private void FENSALIXOperatorStateJson2NY()
        {
            try
            {
                // htmls must hold a JSON array of strings; a parse failure is logged by the catch
                // below.
                var vids = JsonConvert.DeserializeObject<List<string>>(htmls.ToString());
                this.BeginInvoke(new Action(() =>
                {
                    this.Chromium.Browser.GetFrame("state").ExecuteJavaScript("getOperatorState(" + JsonConvert.ToString(JsonConvert.SerializeObject(vids, Formatting.None), '\'') + ")");
                    if (!string.IsNullOrEmpty(AppGlobal.SelectedSessionid) && vids.IndexOf(AppGlobal.SelectedSessionid) > -1)
                    {
                        this.Chromium.Browser.GetFrame("callback").ExecuteJavaScript("selectSession(" + JsonConvert.ToString(AppGlobal.SelectedSessionid, '\'') + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.ToString());
            }
        }
    }
}
