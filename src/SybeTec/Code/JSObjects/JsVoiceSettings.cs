/*
 * Exposes GetVoice, UpdateVoice and DeleteVoice to page script through a JSObject bound to the
 * settings form, and handles each call with an HTTP request made through that form. Handlers
 * return at once: the request runs on a thread-pool delegate, and the reply text is parsed as a
 * JObject. The outcome is marshalled back to the form's UI thread with BeginInvoke and shown by
 * running script in the browser. UpdateVoice and DeleteVoice load voice data into the showVoice
 * function of the ContentPanel frame, while GetVoice sends a parameter and shows only a success or
 * error tip.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SybeTec.Code.Common;
using SybeTec.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    public class JsVoiceSettings:JSObject
    {
        /// <summary>
        /// The settings form supplies both the HTTP helper and the browser, and every handler and
        /// background callback shares it.
        /// </summary>
        private frmSetting form;
        internal JsVoiceSettings(frmSetting frm)
        {
            this.form = frm;
            // Each registered name is the identifier page script calls, and each is wired to its
            // own handler.
            this.AddFunction("GetVoice").Execute += new CfrV8HandlerExecuteEventHandler(this.OnGetVoice);
            this.AddFunction("UpdateVoice").Execute += new CfrV8HandlerExecuteEventHandler(this.OnUpdateVoice);
            this.AddFunction("DeleteVoice").Execute += new CfrV8HandlerExecuteEventHandler(this.OnDeleteVoice);
        }

        /// <summary>
        /// Ignores its arguments and starts LoadSpeakVoice through Action.BeginInvoke, so the V8
        /// callback returns without waiting for the request.
        /// </summary>
        private void OnUpdateVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(this.LoadSpeakVoice).BeginInvoke(null, null);
        }


        private void OnGetVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // If there is no first argument, nothing is sent and script gets no tip.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            string text = "";
                            try
                            {
                                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                                // The VOICE_PARAM token is re-serialized compactly as one string
                                // value, for example an argument of {"VOICE_PARAM":{"a":1}} sends
                                // VOICE_PARAM={"a":1}; a missing key serializes as null.
                                dictionary.Add("VOICE_PARAM", JsonConvert.SerializeObject(data["VOICE_PARAM"], Formatting.None));
                                text = this.form.SybeTecHttpRequest("GET", "GetVoice", dictionary, "");
                                bool success = false;
                                JObject jObject = null;
                                // A reply of exactly "0" skips parsing and counts as failure;
                                // otherwise success is set only when CheckData.Check_Bool returns
                                // false for the reply's success field.
                                if (string.Compare("0", text) != 0)
                                {
                                    jObject = (JsonConvert.DeserializeObject(text) as JObject);
                                    if (!CheckData.Check_Bool(jObject["success"]))
                                    {
                                        success = true;
                                    }
                                }
                                // Control.BeginInvoke needs a live window handle, so UI feedback
                                // is skipped when the form closed while the request ran.
                                if (this.form.IsHandleCreated && !this.form.IsDisposed)
                                {
                                    this.form.BeginInvoke(new Action(() =>
                                    {
                                        if (success)
                                        {
                                            this.form.Chromium.ExecuteJavascript("showSuccessTip('" + ClientMessages.GetVoiceSaveSucceeded() + "');");
                                        }
                                        else
                                        {
                                            this.form.Chromium.ExecuteJavascript("showErrorTip('" + ClientMessages.GetVoiceSaveFailed() + "');");
                                        }
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the background work, including a reply that is
                                // not a JSON object, is logged here and no tip is shown.
                                LogHelper.Log("调取配置声音异常1：" + ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors in parsing the argument, which happen on the calling thread
                // before the background action starts.
                LogHelper.Log("调取配置声音异常1：" + ex.ToString());
            }
        }

        /// <summary>
        /// Ignores its arguments and starts LoadReplyVoice in the background.
        /// </summary>
        private void OnDeleteVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(this.LoadReplyVoice).BeginInvoke(null, null);
        }

        private void LoadSpeakVoice()
        {
            string text = "";
            try
            {
                // No parameters are sent; the reply alone decides what is shown.
                text = this.form.SybeTecHttpRequest("GET", "配置讲话声音", null, "");
                bool success = false;
                JObject jData = null;
                if (string.Compare("0", text) != 0)
                {
                    jData = (JsonConvert.DeserializeObject(text) as JObject);
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                }
                if (this.form.IsHandleCreated && !this.form.IsDisposed)
                {
                    this.form.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // jData is captured by the closure, so the VOICE_DATA token is
                            // serialized compactly and passed as a literal to showVoice in the
                            // ContentPanel frame, while errors go to the top-level page.
                            this.form.Chromium.Browser.GetFrame("ContentPanel").ExecuteJavaScript("showVoice(" + JsonConvert.SerializeObject(jData["VOICE_DATA"], Formatting.None) + ");");
                        }
                        else
                        {
                            this.form.Chromium.ExecuteJavascript("showErrorTip('" + ClientMessages.GetVoiceLoadFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("调取配置声音异常3：" + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same flow as LoadSpeakVoice and differs only in the request name and the log
        /// message.
        /// </summary>
        private void LoadReplyVoice()
        {
            string text = "";
            try
            {
                text = this.form.SybeTecHttpRequest("GET", "配置回复声音", null, "");
                bool success = false;
                JObject jData = null;
                if (string.Compare("0", text) != 0)
                {
                    jData = (JsonConvert.DeserializeObject(text) as JObject);
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                }
                if (this.form.IsHandleCreated && !this.form.IsDisposed)
                {
                    this.form.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.form.Chromium.Browser.GetFrame("ContentPanel").ExecuteJavaScript("showVoice(" + JsonConvert.SerializeObject(jData["VOICE_DATA"], Formatting.None) + ");");
                        }
                        else
                        {
                            this.form.Chromium.ExecuteJavascript("showErrorTip('" + ClientMessages.GetVoiceLoadFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("调取配置声音异常2：" + ex.ToString());
            }
        }
    }
}
