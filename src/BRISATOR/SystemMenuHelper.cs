/*
 * Adds a separator and one text item to the bottom of a WinForms window's system menu through
 * user32 calls, using flag and ID values that the static constructor sets before any member is
 * used.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BRISATOR
{
	internal static class SystemMenuHelper
	{
		[DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("user32.dll", EntryPoint = "AppendMenu", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

		[DllImport("user32.dll", EntryPoint = "InsertMenu", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool InsertMenu(IntPtr hMenu, int uPosition, int uFlags, int uIDNewItem, string lpNewItem);

		/// <summary>
		/// This is the Win32 message sent when a system menu item is chosen, and the chosen item's
		/// ID arrives in wParam.
		/// </summary>
		public static int WmSysCommand;

		public static int MfString;

		public static int MfSeparator;

		public static int MenuItemId;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddSystemMenuItem(object form)
		{
			//只有Windows窗口有系统菜单（user32）
			if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
			// Passing false returns the window's own editable menu rather than restoring the
			// default one.
			IntPtr intPtr = SystemMenuHelper.GetSystemMenu(SystemMenuHelper.GetHandle(form), false);
			// A separator needs no ID or text, so 0 and an empty string are passed.
			AppendMenu(intPtr, SystemMenuHelper.MfSeparator, 0, string.Empty);
			AppendMenu(intPtr, SystemMenuHelper.MfString, SystemMenuHelper.MenuItemId, (string)SystemMenuHelper.GetString(14684));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SystemMenuHelper()
		{
			SystemMenuHelper.InitializeRuntime();
			SystemMenuHelper.WmSysCommand = 274;
			SystemMenuHelper.MfString = 0;
			// 2048 is the Win32 MF_SEPARATOR flag, and MfString 0 adds a plain text item.
			SystemMenuHelper.MfSeparator = 2048;
			SystemMenuHelper.MenuItemId = 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IntPtr GetHandle(object control)
		{
			// Reading Handle creates the window handle if it does not exist yet, and the cast
			// throws for any object that is not a Control.
			return ((Control)control).Handle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetString(int a)
		{
			return GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			tYFK7Nxr8nlOuVkwax.iFQx7DL6IvrOvl8ABg.sYXKZLjzafCnn();
		}
	}
}
