// Stand-in for the NanUI/ChromiumFX browser: CfxBrowser and CfxFrame, the page's browser and its frames.
using System.Collections.Concurrent;
using Chromium.WebBrowser;

namespace Chromium
{
    /// <summary>The page's browser: a main frame and named frames, all writing to the same script log.</summary>
    public sealed class CfxBrowser
    {
        private readonly BrowserCore core;
        private readonly ConcurrentDictionary<string, CfxFrame> frames = new ConcurrentDictionary<string, CfxFrame>();

        internal CfxBrowser(BrowserCore core)
        {
            this.core = core;
            MainFrame = new CfxFrame(core, "main", true);
        }

        public CfxFrame MainFrame { get; }

        /// <summary>The frame of that name; "" (or "main") is the main frame.</summary>
        public CfxFrame GetFrame(string name)
        {
            if (string.IsNullOrEmpty(name) || name == MainFrame.Name) return MainFrame;
            return frames.GetOrAdd(name, n => new CfxFrame(core, n, false));
        }

        /// <summary>Runs a script on the page (as BrowserCore.ExecuteJavascript).</summary>
        public bool ExecuteJavascript(string code)
        {
            return core.ExecuteJavascript(code);
        }
    }

    /// <summary>A frame of the page; its scripts are logged as "[name] code".</summary>
    public sealed class CfxFrame
    {
        private readonly BrowserCore core;

        internal CfxFrame(BrowserCore core, string name, bool isMain)
        {
            this.core = core;
            Name = name;
            IsMain = isMain;
        }

        public string Name { get; }

        public bool IsMain { get; }

        public void ExecuteJavaScript(string code)
        {
            core.RecordFrameScript(this, code);
        }
    }
}
