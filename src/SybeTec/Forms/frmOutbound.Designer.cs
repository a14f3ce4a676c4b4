using System.ComponentModel;
using SybeTec.Code.JSObjects;

namespace SybeTec.Forms
{
    public partial class frmOutbound
    {
        private IContainer components = null;

        public frmOutbound()
        {
            InitializeComponent();
            this.GlobalObject.Add("JsOutCallObject", new JsOutCallObject(this));
            this.GlobalObject.AddFunction("ShowDevTools").Execute += ShowDevTools_Execute;
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
        }
    }
}
