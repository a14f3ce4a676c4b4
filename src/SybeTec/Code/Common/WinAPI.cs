using System;
using System.Linq;
using System.Windows.Forms;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 窗口查找：按标题在本程序打开的窗口中查找
    /// </summary>
    public static class WinAPI
    {
        public static int FindWindow(string className, string title)
        {
            Form form = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => !f.IsDisposed && f.IsHandleCreated && f.Text == title);
            return form == null ? 0 : form.Handle.ToInt32();
        }
    }
}
