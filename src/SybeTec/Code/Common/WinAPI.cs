using System;
using System.Linq;
using System.Runtime.InteropServices;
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

        public const int WM_KEYDOWN = 0x0100;
        //SC_MINIMIZE
        public const int WINDOW_MINSIZE = 0xF020;
        //打开开发者工具的按键(F12)
        public const int DevToolsKey = (int)Keys.F12;

        /// <summary>
        /// 按键消息先交给窗口，窗口收到开发者工具键时打开开发者工具
        /// </summary>
        public static void RegisterDevToolsKey(Form form)
        {
            form.KeyPreview = true;
        }

        /// <summary>
        /// 设置窗口图标为程序图标
        /// </summary>
        public static void SetFormIcon(Form form)
        {
            form.Icon = AppResource.Logo();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FlashWindow")]
        static extern bool User32FlashWindow(IntPtr hwnd, bool invert);

        /// <summary>
        /// 闪烁窗口标题提醒（没有user32时不闪烁）
        /// </summary>
        public static bool FlashWindow(IntPtr hwnd, bool invert)
        {
            try
            {
                return User32FlashWindow(hwnd, invert);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static IntPtr GetActiveWindow()
        {
            Form form = Form.ActiveForm;
            return form == null ? IntPtr.Zero : form.Handle;
        }

        public static bool SetForegroundWindow(int hwnd)
        {
            Form form = Control.FromHandle(new IntPtr(hwnd)) as Form;
            if (form == null) return false;
            form.Activate();
            return true;
        }
    }
}
