using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SybeTec.Forms
{
    /// <summary>
    /// 开发者工具热键（Ctrl+F12）：按下时窗口收到WM_HOTKEY，wParam为DevToolsHotKeyID
    /// </summary>
    internal static class WindowHelper
    {
        public const int WM_HOTKEY = 0x0312;
        public const int DevToolsHotKeyID = 0x7F12;
        const int MOD_CONTROL = 0x0002;

        [DllImport("user32.dll")]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, Keys vk);

        public static void RegisterDevToolsHotKey(Form form)
        {
            //只有Windows有系统热键
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            RegisterHotKey(form.Handle, DevToolsHotKeyID, MOD_CONTROL, Keys.F12);
        }
    }
}
