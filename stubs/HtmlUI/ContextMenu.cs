// Stand-in for the NanUI/ChromiumFX browser: the context-menu model, parameters and flag enums.
using System;
using System.Collections.Generic;

namespace Chromium
{
    [Flags]
    public enum CfxContextMenuEditStateFlags
    {
        None = 0,
        CanUndo = 1,
        CanCut = 2,
        CanCopy = 4,
        CanPaste = 8,
        CanDelete = 16,
        CanSelectAll = 32,
    }

    [Flags]
    public enum CfxContextMenuTypeFlags
    {
        None = 0,
        Editable = 1,
    }

    public enum CfxContextMenuMediaType
    {
        None = 0,
    }

    /// <summary>Command ids of the standard edit commands.</summary>
    public enum CfxMenuId
    {
        Undo = 1,
        Cut,
        Copy,
        Paste,
        Delete,
        SelectAll,
    }

    /// <summary>What was right-clicked.</summary>
    public sealed class CfxContextMenuParams
    {
        public CfxContextMenuParams(CfxContextMenuEditStateFlags editStateFlags, CfxContextMenuTypeFlags typeFlags, CfxContextMenuMediaType mediaType)
        {
            EditStateFlags = editStateFlags;
            TypeFlags = typeFlags;
            MediaType = mediaType;
        }

        public CfxContextMenuEditStateFlags EditStateFlags { get; }

        public CfxContextMenuTypeFlags TypeFlags { get; }

        public CfxContextMenuMediaType MediaType { get; }
    }

    /// <summary>The items of a context menu (command id and label; a separator has id 0 and no label).</summary>
    public sealed class CfxMenuModel
    {
        private readonly List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

        public int Count => items.Count;

        public bool Clear()
        {
            items.Clear();
            return true;
        }

        public bool AddItem(int commandId, string label)
        {
            items.Add(new KeyValuePair<int, string>(commandId, label));
            return true;
        }

        public bool AddSeparator()
        {
            items.Add(new KeyValuePair<int, string>(0, null));
            return true;
        }
    }
}
