using System.ComponentModel;

namespace SybeTec.Forms
{
    public partial class frmOutbound
    {
        private IContainer components = null;

        public frmOutbound()
        {
            InitializeComponent();
            this.GlobalObject.AddFunction("ShowDevTools").Execute += Global_V8HandlerExec;
            this.LoadHandler.OnLoadEnd += CfxOnLoadEnd;
        }
    }
}
