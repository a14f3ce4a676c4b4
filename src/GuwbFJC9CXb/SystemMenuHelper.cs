using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SybeTec.Forms
{
    /// <summary>
    /// 窗口系统菜单中的"开发者工具"项：点击时窗口收到WM_SYSCOMMAND，wParam为IDM_DEVTOOLS
    /// （同BRISATOR.SystemMenuHelper的AddSystemMenuItem/WmSysCommand/MenuItemId）
    /// </summary>
    internal static class SystemMenuHelper
    {
        public const int WM_SYSCOMMAND = 274;
        public const int IDM_DEVTOOLS = 1;
        const int MF_STRING = 0;
        const int MF_SEPARATOR = 2048;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        public static void AppendDevToolsMenu(Form form)
        {
            //只有Windows窗口有系统菜单
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            IntPtr menu = GetSystemMenu(form.Handle, false);
            AppendMenu(menu, MF_SEPARATOR, 0, string.Empty);
            AppendMenu(menu, MF_STRING, IDM_DEVTOOLS, "开发者工具");
        }
    }
}
