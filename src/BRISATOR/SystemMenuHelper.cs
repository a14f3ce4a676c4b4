using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BRISATOR
{
	internal static class SystemMenuHelper
	{
		[DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr GetSystemMenu(IntPtr p0, bool p1);

		[DllImport("user32.dll", EntryPoint = "AppendMenu", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool AppendMenu(IntPtr p0, int p1, int p2, string p3);

		[DllImport("user32.dll", EntryPoint = "InsertMenu", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool InsertMenu(IntPtr p0, int p1, int p2, int p3, string p4);

		public static int WmSysCommand;

		public static int MfString;

		public static int MfSeparator;

		public static int MenuItemId;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddSystemMenuItem(object a)
		{
			//只有Windows窗口有系统菜单（user32）
			if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
			IntPtr intPtr = SystemMenuHelper.GetSystemMenu(SystemMenuHelper.GetHandle(a), false);
			AppendMenu(intPtr, SystemMenuHelper.MfSeparator, 0, string.Empty);
			AppendMenu(intPtr, SystemMenuHelper.MfString, SystemMenuHelper.MenuItemId, (string)SystemMenuHelper.GetString(14684));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SystemMenuHelper()
		{
			SystemMenuHelper.InitializeRuntime();
			SystemMenuHelper.WmSysCommand = 274;
			SystemMenuHelper.MfString = 0;
			SystemMenuHelper.MfSeparator = 2048;
			SystemMenuHelper.MenuItemId = 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IntPtr GetHandle(object a)
		{
			return ((Control)a).Handle;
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
