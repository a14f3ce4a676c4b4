/*
 * Handlers for the embedded Chromium browser's context menu events. Before a menu shows, its
 * default entries are cleared and rebuilt from the clicked element's type and edit-state flags,
 * using built-in menu ids with localized labels. When a command is chosen, the other handler
 * receives its id. Both catch any exception and log it behind a resource-based prefix, so errors
 * stay inside the handler instead of propagating into the browser callback.
 */
using Chromium;
using Chromium.Event;
using SybeTec.Res;
using System;

namespace SybeTec.Code
{
    public class CustomMenuHandler
    {
        /// <summary>
        /// 处理自定义的菜单事件
        /// </summary>
        public static void ContextMenuHandler_OnContextMenuCommand(object sender, CfxOnContextMenuCommandEventArgs e)
        {
            try
            {
                bool isDefault = e.CommandId == 1;
                if (isDefault)
                {
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is appended to the localized
                // prefix.
                SybeTec.Code.Common.LogHelper.Log(Res.Res.MenuHandlerError + ex.ToString());
            }
        }

        /// <summary>
        /// 处理浏览器菜单事件
        /// </summary>
        public static void ContextMenuHandler_OnBeforeContextMenu(object sender, CfxOnBeforeContextMenuEventArgs e)
        {
            try
            {
                // Removes the browser's default entries, so the menu holds only the items added
                // below.
                e.Model.Clear();

                #region 添加参数
                CfxContextMenuEditStateFlags flags = e.Params.EditStateFlags;
                CfxContextMenuTypeFlags typeFlag = e.Params.TypeFlags;
                CfxContextMenuMediaType mediaType = e.Params.MediaType;
                #endregion

                // The Editable type flag marks an input or editable area. Undo and select-all
                // require it, while cut, copy, paste and delete check only their own edit-state
                // flags.
                bool isEditable = (typeFlag & CfxContextMenuTypeFlags.Editable) > 0;

                #region 撤消

                bool canUndo = isEditable && (flags & CfxContextMenuEditStateFlags.CanUndo) > 0;
                if (canUndo)
                {
                    e.Model.AddItem((int)CfxMenuId.Undo, Res.Res.MenuUndo);
                    e.Model.AddSeparator();
                }
                #endregion

                #region 剪切

                bool canCut = (flags & CfxContextMenuEditStateFlags.CanCut) > 0;
                if (canCut)
                {
                    e.Model.AddItem((int)CfxMenuId.Cut, Res.Res.MenuCut);
                }
                #endregion

                #region 复制

                bool canCopy = (flags & CfxContextMenuEditStateFlags.CanCopy) > 0;
                if (canCopy)
                {
                    e.Model.AddItem((int)CfxMenuId.Copy, Res.Res.MenuCopy);
                }
                #endregion

                #region 粘贴

                bool canPaste = (flags & CfxContextMenuEditStateFlags.CanPaste) > 0;
                if (canPaste)
                {
                    e.Model.AddItem((int)CfxMenuId.Paste, Res.Res.MenuPaste);
                }
                #endregion

                #region 删除

                bool canDelete = (flags & CfxContextMenuEditStateFlags.CanDelete) > 0;
                if (canDelete)
                {
                    e.Model.AddItem((int)CfxMenuId.Delete, Res.Res.MenuDelete);
                }
                #endregion

                #region 全选

                bool canSelectAll = isEditable && (flags & CfxContextMenuEditStateFlags.CanSelectAll) > 0;
                if (canSelectAll)
                {
                    // Avoids a leading separator: when no earlier item was added, select-all
                    // appears alone.
                    if (e.Model.Count > 0)
                    {
                        e.Model.AddSeparator();
                    }
                    e.Model.AddItem((int)CfxMenuId.SelectAll, Res.Res.MenuSelectAll);
                }
                #endregion
            }
            catch (Exception ex)
            {
                SybeTec.Code.Common.LogHelper.Log(Res.Res.MenuHandlerOnBeforeError + ex.ToString());
            }
        }

    }
}
