using System.ComponentModel;
using SybeTec.Code.JSObjects;

namespace SybeTec.Forms
{
    public partial class frmBatchOutbound
    {
        private IContainer components = null;

        public frmBatchOutbound()
        {
            InitializeComponent();
            GlobalObject.AddFunction("showDevTools").Execute += ShowDevTools_Execute;
            GlobalObject.Add("JsBatchOutCallObject", new JsBatchOutCallObject(this));
            LoadHandler.OnLoadEnd += frmBatchOutbound_JSLoadEnd;
        }
    }
}
