using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SybeTec.Forms
{
    /// <summary>
    /// 窗口系统菜单中的"开发者工具"项：点击时窗口收到MessageId(WM_SYSCOMMAND)，wParam为CommandId
    /// </summary>
    internal static class DevToolsMenu
    {
        public const int MessageId = 274;
        public const int CommandId = 1;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        public static void Attach(Form form)
        {
            //只有Windows窗口有系统菜单
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            IntPtr menu = GetSystemMenu(form.Handle, false);
            AppendMenu(menu, 2048, 0, string.Empty);
            AppendMenu(menu, 0, CommandId, "开发者工具");
        }
    }
}
