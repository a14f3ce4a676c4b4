// Stand-in for the NanUI/ChromiumFX browser: the load, drag and context-menu handlers that carry the browser's events.
using System;
using Chromium.Event;

namespace Chromium.WebBrowser.Event
{
#pragma warning disable CS0067 // drag and context-menu events exist but are never raised
    /// <summary>Page-load events: OnLoadEnd is raised once, when the window is first shown.</summary>
    public sealed class LoadHandler
    {
        internal LoadHandler()
        {
        }

        public event EventHandler<CfxOnLoadEndEventArgs> OnLoadEnd;

        internal void RaiseLoadEnd(CfxOnLoadEndEventArgs e)
        {
            OnLoadEnd?.Invoke(this, e);
        }
    }

    /// <summary>Drag events (never raised here).</summary>
    public sealed class DragHandler
    {
        internal DragHandler()
        {
        }

        public event EventHandler<CfxOnDragEnterEventArgs> OnDragEnter;
    }

    /// <summary>Context-menu events (never raised here).</summary>
    public sealed class ContextMenuHandler
    {
        internal ContextMenuHandler()
        {
        }

        public event EventHandler<CfxOnBeforeContextMenuEventArgs> OnBeforeContextMenu;

        public event EventHandler<CfxOnContextMenuCommandEventArgs> OnContextMenuCommand;
    }
}
