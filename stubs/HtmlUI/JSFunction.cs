// Stand-in for the NanUI/ChromiumFX browser: JSFunction, a function the page can call, whose calls arrive as Execute events.
using System;
using System.Linq;
using Chromium.Remote.Event;
using Chromium.WebBrowser.Base;
using Newtonsoft.Json.Linq;

namespace Chromium.Remote
{
    /// <summary>
    /// A function registered with <c>JSObject.AddFunction</c>. Each call from the page raises <see cref="Execute"/>
    /// on the calling thread. (It lives in Chromium.Remote so that every caller in src sees it.)
    /// </summary>
    public sealed class JSFunction : JSProperty, IDisposable
    {
        internal JSFunction()
        {
        }

        /// <summary>Raised for each call from the page.</summary>
        public event CfrV8HandlerExecuteEventHandler Execute;

        internal override bool IsFunction => true;

        /// <summary>Releases nothing: the function stays registered and callable.</summary>
        public void Dispose()
        {
        }

        internal CfrV8Value Invoke(JArray arguments)
        {
            var e = new CfrV8HandlerExecuteEventArgs(arguments.Select(a => new CfrV8Value(a)).ToArray());
            Execute?.Invoke(this, e);
            return e.ReturnValue;
        }
    }
}
