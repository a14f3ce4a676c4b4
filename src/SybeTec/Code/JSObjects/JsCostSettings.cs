/*
 * Exposes a SaveCostRatio function to the settings page's JavaScript. The call hands its first
 * argument to a background worker, which posts it to an HTTP endpoint and parses the JSON reply.
 * The worker then switches back to the form's UI thread to run either a callback or a failure tip
 * in the "ContentPanel" frame.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 消费倍率设置类
    /// </summary>
    public class JsCostSettings : JSObject
    {
        /// <summary>
        /// Form whose HTTP helper and embedded browser the worker uses; set once in the
        /// constructor.
        /// </summary>
        private frmSetting MyFrm;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="frm"></param>
        internal JsCostSettings(frmSetting frm)
        {
            AddFunction("SaveCostRatio").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SaveCostRatio);
            MyFrm = frm;
        }

        /// <summary>
        /// 保存消费倍率数据和站点数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveCostRatio(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Delegate BeginInvoke runs the save on a thread-pool thread, so the V8 handler
            // returns at once and nothing is returned to JavaScript.
            new Action<string>(SaveCostRatioAsync).BeginInvoke(e.Arguments[0].ToString(), null, null);
        }

        private void SaveCostRatioAsync(string data)
        {
            try
            {
                bool success = false;
                JObject jData = null;

                // An empty reply skips parsing and leaves success false, so the failure tip is
                // shown.
                string jsonStr = MyFrm.SybeTecHttpRequest(System.Net.WebRequestMethods.Http.Post, "UpdateWebsiteCostApi", new System.Collections.Generic.Dictionary<string, string> { { "data", data } }, "");

                if (string.Compare("", jsonStr) != 0)
                {
                    jData = JsonConvert.DeserializeObject(jsonStr) as JObject;
                    if (!Common.CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                }

                // Skips UI work once the form is closed, because BeginInvoke on a disposed or
                // handle-less control throws.
                if (MyFrm.IsHandleCreated && !MyFrm.IsDisposed)
                {
                    MyFrm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The reply's data is serialized as a JSON literal and passed straight
                            // in as the callback's argument.
                            MyFrm.Chromium.Browser.GetFrame("ContentPanel").ExecuteJavaScript("saveCostRatioCallBack(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            MyFrm.Chromium.Browser.GetFrame("ContentPanel").ExecuteJavaScript("showTips('" + Global.getSaveFailedTips() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors, including a malformed reply, are only logged, so the page gets no
                // callback or tip.
                LogHelper.Log("JsCostSettings.cs-->SaveCostRatioAsync" + ex.ToString());
            }
        }
    }
}
