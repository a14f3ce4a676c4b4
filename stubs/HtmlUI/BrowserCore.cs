// Stand-in for the NanUI/ChromiumFX browser: BrowserCore, the browser behind a Formium (scripts, frames, JS objects, dialogs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.WebBrowser.Base;
using Chromium.WebBrowser.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Chromium.WebBrowser
{
    /// <summary>The browser of a <see cref="Formium"/>: every script run on it goes to the form's script log.</summary>
    public class BrowserCore
    {
        private readonly Formium form;

        internal BrowserCore(Formium form)
        {
            this.form = form;
            Browser = new CfxBrowser(this);
            GlobalObject = new JSObject();
            GlobalObject.Register(this);
        }

        /// <summary>The page's browser: its frames.</summary>
        public CfxBrowser Browser { get; }

        /// <summary>The page's window object: what is added here the page can call.</summary>
        public JSObject GlobalObject { get; }

        /// <summary>Context-menu events (never raised here: there is no page to right-click).</summary>
        public ContextMenuHandler ContextMenuHandler { get; } = new ContextMenuHandler();

        /// <summary>Runs a script on the page (records it in the script log).</summary>
        public bool ExecuteJavascript(string code)
        {
            form.RecordScript(code);
            return true;
        }

        public void ShowDevTools()
        {
            form.RecordScript("[devtools]");
        }

        public void ShowDevTools(object owner)
        {
            ShowDevTools();
        }

        /// <summary>Shows the dialog owned by the form, on the form's thread.</summary>
        public DialogResult ShowSaveFileDialog(SaveFileDialog dialog)
        {
            if (form.InvokeRequired)
                return (DialogResult)form.Invoke(new Func<DialogResult>(() => dialog.ShowDialog(form)));
            return dialog.ShowDialog(form);
        }

        /// <summary>Calls the function at a dotted path from GlobalObject, as the page would, on the calling thread.</summary>
        internal object CallFunction(string path, string jsonArguments)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            JArray arguments = ParseArguments(jsonArguments);
            JSProperty member = GlobalObject;
            foreach (string name in path.Trim().Split('.'))
            {
                member = (member as JSObject)?.GetMember(name.Trim());
                if (member == null)
                    throw new KeyNotFoundException("No function is registered at '" + path + "' ('" + name.Trim() + "' not found).");
            }
            if (member is JSFunction function) return function.Invoke(arguments);
            if (member is JSNativeFunction native) return native.Invoke(arguments);
            throw new InvalidOperationException("'" + path + "' is an object, not a function.");
        }

        private static JArray ParseArguments(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new JArray();
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                if (JToken.ReadFrom(reader) is JArray arguments && !reader.Read()) return arguments;
            }
            throw new ArgumentException("The arguments must be one JSON array, e.g. [{\"a\":1}, 5].", nameof(json));
        }

        internal void RecordFrameScript(CfxFrame frame, string code)
        {
            form.RecordScript("[" + frame.Name + "] " + code);
        }
    }
}
