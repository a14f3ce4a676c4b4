// Stand-in for the NanUI/ChromiumFX browser: JSProperty, the base of everything a JSObject can hold (objects and functions).
namespace Chromium.WebBrowser.Base
{
    /// <summary>A member of a <c>JSObject</c> as the page sees it: an object or a function.</summary>
    public abstract class JSProperty
    {
        internal JSProperty()
        {
        }

        internal abstract bool IsFunction { get; }
    }
}
