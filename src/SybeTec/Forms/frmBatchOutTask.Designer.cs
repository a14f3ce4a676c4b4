using System.ComponentModel;

namespace SybeTec.Forms
{
    public partial class frmBatchOutTask
    {
        private IContainer components = null;
    }
}
