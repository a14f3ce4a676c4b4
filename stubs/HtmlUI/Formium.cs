// Stand-in for the NanUI/ChromiumFX browser: Formium and WinFormium, the windows that host a page (here a script log and an input line).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using NetDimension.WinForm;
using Newtonsoft.Json;

namespace Net.HtmlUI
{
    /// <summary>
    /// A window hosting a page. In place of the page it shows a read-only log of every script the C# side runs, and
    /// one input line where a call such as <c>fo.Login({"AccountID":10000})</c> + Enter calls the registered function
    /// at that path as the page would (on a background thread) and logs its return value.
    /// </summary>
    public class Formium : ModernUIForm
    {
        private readonly object logSync = new object();
        private readonly List<string> scriptLog = new List<string>();
        private readonly List<string> windowLines = new List<string>();
        private readonly TextBox logBox;
        private readonly TextBox inputBox;
        private int shownLines;
        private bool loaded;

        public Formium()
        {
            Chromium = new BrowserCore(this);
            logBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            inputBox = new TextBox { Dock = DockStyle.Bottom };
            inputBox.KeyDown += InputBox_KeyDown;
            Controls.Add(logBox);
            Controls.Add(inputBox);
        }

        /// <summary>The browser.</summary>
        public BrowserCore Chromium { get; }

        /// <summary>The page's browser (its frames).</summary>
        public CfxBrowser Browser => Chromium.Browser;

        /// <summary>The page's window object (same as Chromium.GlobalObject).</summary>
        public JSObject GlobalObject => Chromium.GlobalObject;

        public LoadHandler LoadHandler { get; } = new LoadHandler();

        public DragHandler DragHandler { get; } = new DragHandler();

        public Image SplashImage { get; set; }

        public ImageLayout SplashImageLayout { get; set; }

        /// <summary>Every script run on this window's page so far, in order (a snapshot; safe from any thread).</summary>
        public IReadOnlyList<string> ScriptLog
        {
            get
            {
                lock (logSync) return scriptLog.ToArray();
            }
        }

        /// <summary>Runs a script on the page (records it in the script log).</summary>
        public bool ExecuteJavascript(string code)
        {
            return Chromium.ExecuteJavascript(code);
        }

        public void ShowDevTools()
        {
            Chromium.ShowDevTools();
        }

        public void ShowDevTools(object owner)
        {
            Chromium.ShowDevTools(owner);
        }

        /// <summary>
        /// Calls the function registered at the dotted <paramref name="path"/> (from GlobalObject) with the arguments
        /// of the JSON array <paramref name="jsonArguments"/>, on the calling thread, as the page would; returns what
        /// the function returned (the CfrV8Value set with SetReturnValue, or the delegate's return value), or null.
        /// </summary>
        /// <remarks>The call reaches the handler on the window's thread: under Mono a window may only be made on the
        /// thread that runs the windows, and handlers open dialogs and forms.</remarks>
        public object CallFunction(string path, string jsonArguments)
        {
            if (OffWindowThread && IsHandleCreated && !IsDisposed)
            {
                return Invoke(new Func<object>(() => Chromium.CallFunction(path, jsonArguments)));
            }
            return Chromium.CallFunction(path, jsonArguments);
        }

        internal void RecordScript(string script)
        {
            lock (logSync)
            {
                scriptLog.Add(script);
                windowLines.Add(script);
            }
            ShowLines();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            windowThread = Thread.CurrentThread;
            base.OnHandleCreated(e);
            FlushLines();
        }

        // The thread that runs this window (Mono's InvokeRequired does not always tell).
        private Thread windowThread;

        private bool OffWindowThread
        {
            get { return InvokeRequired || (windowThread != null && windowThread != Thread.CurrentThread); }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            inputBox.Select();
            if (loaded) return;
            loaded = true;
            LoadHandler.RaiseLoadEnd(new CfxOnLoadEndEventArgs(Browser.MainFrame));
        }

        private void Display(string line)
        {
            lock (logSync) windowLines.Add(line);
            ShowLines();
        }

        private void ShowLines()
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                if (OffWindowThread) BeginInvoke(new Action(FlushLines));
                else FlushLines();
            }
            catch (InvalidOperationException)
            {
                // The window was closed meanwhile.
            }
        }

        private void FlushLines()
        {
            string text;
            lock (logSync)
            {
                if (shownLines >= windowLines.Count) return;
                text = string.Join(Environment.NewLine, windowLines.Skip(shownLines)) + Environment.NewLine;
                shownLines = windowLines.Count;
            }
            if (logBox.IsDisposed) return;
            // Text, not AppendText: scrolling waits on the X server, which can hang under Mono
            logBox.Text += text;
        }

        private void InputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            e.Handled = true;
            e.SuppressKeyPress = true;
            string line = inputBox.Text.Trim().TrimEnd(';').Trim();
            inputBox.Clear();
            if (line.Length == 0) return;
            Display("> " + line);
            ThreadPool.QueueUserWorkItem(_ => RunTypedCall(line));
        }

        private void RunTypedCall(string line)
        {
            try
            {
                string path = line;
                string arguments = "[]";
                int open = line.IndexOf('(');
                if (open >= 0)
                {
                    int close = line.LastIndexOf(')');
                    if (close < open) throw new FormatException("Missing ')'.");
                    path = line.Substring(0, open);
                    arguments = "[" + line.Substring(open + 1, close - open - 1) + "]";
                }
                object result = CallFunction(path, arguments);
                Display("< " + (result == null ? "undefined" : result is CfrV8Value value ? value.ToJson() : JsonConvert.SerializeObject(result)));
            }
            catch (Exception ex)
            {
                Display("! " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }

    /// <summary>A <see cref="Formium"/> window (same behaviour).</summary>
    public class WinFormium : Formium
    {
    }
}
