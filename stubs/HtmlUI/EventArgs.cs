// Stand-in for the NanUI/ChromiumFX browser: the browser event arguments (load end, resource load, context menu, drag).
using System;

namespace Chromium.Event
{
    public class CfxOnLoadEndEventArgs : EventArgs
    {
        public CfxOnLoadEndEventArgs(CfxFrame frame)
        {
            Frame = frame;
        }

        public CfxFrame Frame { get; }
    }

    public class CfxOnBeforeResourceLoadEventArgs : EventArgs
    {
        public CfxOnBeforeResourceLoadEventArgs(CfxFrame frame)
        {
            Frame = frame;
        }

        public CfxFrame Frame { get; }
    }

    public class CfxOnBeforeContextMenuEventArgs : EventArgs
    {
        public CfxOnBeforeContextMenuEventArgs(CfxContextMenuParams menuParams)
        {
            Params = menuParams;
        }

        public CfxContextMenuParams Params { get; }

        public CfxMenuModel Model { get; } = new CfxMenuModel();
    }

    public class CfxOnContextMenuCommandEventArgs : EventArgs
    {
        public CfxOnContextMenuCommandEventArgs(int commandId)
        {
            CommandId = commandId;
        }

        public int CommandId { get; }
    }

    public class CfxOnDragEnterEventArgs : EventArgs
    {
        /// <summary>True when the handler cancels the drag.</summary>
        public bool ReturnValue { get; private set; }

        public void SetReturnValue(bool value)
        {
            ReturnValue = value;
        }
    }
}
