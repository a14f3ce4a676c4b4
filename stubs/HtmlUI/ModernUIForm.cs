// Stand-in for the NanUI/ChromiumFX browser: ModernUIForm, the borderless-window base class of Formium.
using System.Windows.Forms;

namespace NetDimension.WinForm
{
    /// <summary>The window base of <c>Formium</c>; here a plain <see cref="Form"/>.</summary>
    public class ModernUIForm : Form
    {
    }
}
