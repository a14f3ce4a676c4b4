/*
 * Exposes two functions to JavaScript in the embedded browser and passes each call on to the main
 * form. jschat reads a session id from a JSON argument, clears the selected message and track
 * ticks, stores the id globally, then calls AfterSessionChanged. jsconnector only refreshes the
 * chat list. Both handlers log exceptions rather than rethrowing them.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SybeTec.Code.JSObjects
{
    public class JsMainLeftObject : JSObject
    {
        private SybeTec.Forms.frmMain frm_main;

        internal JsMainLeftObject(SybeTec.Forms.frmMain frm)
        {
            frm_main = frm;

            this.AddFunction("jschat").Execute += Jschat_Execute;
            //js调用c#前端的方法，方法格式：jsconnector.方法名
            this.AddFunction("jsconnector").Execute += Jsconnector_Execute;
        }



        private void Jsconnector_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frm_main.RefreshChatList();

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, and no return value is set for the script.
                Code.Common.LogHelper.Log("JsMainLeftObject_Execute1【" + ex.ToString());
            }
        }

        private void Jschat_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Calls without arguments do nothing; only the first argument is read, and it must
                // be JSON text for an object.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    string session_id = "";

                    if (jo == null)
                    {
                        return;
                    }

                    session_id = Code.Common.CheckData.Check_String(jo["SessionId"]);

                    // Both tick values are reset and the id is stored before AfterSessionChanged
                    // runs.
                    AppGlobal.CurrentSelectedMsgTicks = 0;
                    AppGlobal.CurrentSelectedTrackTicks = 0;

                    AppGlobal.SelectedSessionid = session_id;

                    frm_main.AfterSessionChanged(session_id);
                }


            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("JsMainLeftObject_Execute【" + ex.ToString());
            }
        }
    }
}
