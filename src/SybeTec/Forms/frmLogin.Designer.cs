using System.ComponentModel;
using Chromium.Event;
using SybeTec.Code;
using SybeTec.Code.JSObjects;
using SybeTec.Code.Models;

namespace SybeTec.Forms
{
    public partial class frmLogin
    {
        private IContainer components = null;
        private SettingItem settingItem;
        private bool isCancel;

        public frmLogin()
        {
            InitializeComponent();
            this.GlobalObject.Add("JsLoginObject", new JsLoginObject(this));
        }

        private void ContextMenu_OnBeforeContextMenu(object sender, CfxOnBeforeContextMenuEventArgs e)
        {
            CustomMenuHandler.ContextMenuHandler_OnBeforeContextMenu(sender, e);
        }

        private void ContextMenu_OnContextMenuCommand(object sender, CfxOnContextMenuCommandEventArgs e)
        {
            CustomMenuHandler.ContextMenuHandler_OnContextMenuCommand(sender, e);
        }
    }
}
