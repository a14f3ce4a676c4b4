/*
 * Exposes seven named functions to page script through a Chromium JSObject, each forwarding a call
 * from the page to the matching frmMain method for a view. All functions are registered in the
 * constructor, and every handler captures the same form instance.
 */
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using SybeTec.Forms;
using SybeTec.Code.Common;
using Chromium.Remote.Event;

namespace SybeTec.Code.JSObjects
{
    public class JsMainTopObject: Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// The form passed here is the one every registered function acts on.
        /// </summary>
        internal JsMainTopObject(frmMain frm)
        {
            // The using block only scopes the local reference, and the handler is attached before
            // it ends.
            using (JSFunction func = this.AddFunction("ShowOutbound"))
            {
                // The sender and call arguments are ignored, so any arguments the script passes
                // are dropped and no return value is set.
                func.Execute += (s, d) =>
                {
                    frm.ShowOutbound();
                };
            }

            using (JSFunction func = this.AddFunction("ShowBatchOutbound"))
            {
                func.Execute += (s, d) =>
                {
                    frm.ShowBatchOutbound();
                };
            }

            using (JSFunction func = this.AddFunction("ShowCrm"))
            {
                func.Execute += (s, d) =>
                {
                    frm.ShowCrm();
                };
            }

            using (JSFunction func = this.AddFunction("ShowSms"))
            {
                func.Execute += (s, d) =>
                {
                    frm.ShowSms();
                };
            }


            using (JSFunction func = this.AddFunction("ShowReport"))
            {
                func.Execute += (s, d) =>
                {
                    frm.ShowReport();
                };
            }

            using (JSFunction func = this.AddFunction("ShowHistory"))
            {
                func.Execute += (s, d) =>
                {
                    frm.ShowHistory();
                };
            }

            // Follows the same pattern as the functions above.
            using (JSFunction func = this.AddFunction("ShowSetting"))
            {
                func.Execute += (s, d) =>
                {
                    frm.ShowSetting();
                };
            }
        }
    }
}
