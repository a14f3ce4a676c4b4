using System.Drawing;
using System.IO;

namespace SybeTec.Properties
{
    /// <summary>
    /// 程序资源：界面文字，以及图片和图标（空白占位图）
    /// </summary>
    internal static class Resources
    {
        internal static string MainTitleFormat { get { return "{0}|{1}|{2}"; } }
        internal static string TrayTextFormat { get { return "{0}\n账号:{1}\n客服:{2}"; } }
        internal static string HideWindow { get { return "隐藏窗口"; } }
        internal static string ShowWindow { get { return "显示窗口"; } }

        internal static Icon Online { get { return BlankIcon(); } }
        internal static Icon Busy { get { return BlankIcon(); } }
        internal static Icon Leave { get { return BlankIcon(); } }
        internal static Icon Offline { get { return BlankIcon(); } }
        internal static Icon Hide { get { return BlankIcon(); } }

        internal static Image LoginSplash()
        {
            return new Bitmap(364, 452);
        }

        /// <summary>
        /// 16x16的空白图标
        /// </summary>
        internal static Icon BlankIcon()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write((short)0); w.Write((short)1); w.Write((short)1);
                w.Write((byte)16); w.Write((byte)16); w.Write((byte)0); w.Write((byte)0);
                w.Write((short)1); w.Write((short)32); w.Write(40 + 16 * 16 * 4 + 16 * 4); w.Write(22);
                w.Write(40); w.Write(16); w.Write(32); w.Write((short)1); w.Write((short)32);
                w.Write(0); w.Write(16 * 16 * 4); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                w.Write(new byte[16 * 16 * 4 + 16 * 4]);
                ms.Position = 0;
                return new Icon(ms);
            }
        }

        internal static Image GetMenuImageA() { return new Bitmap(16, 16); }
        internal static Image GetMenuImageB() { return new Bitmap(16, 16); }
        internal static Image GetMenuImageC() { return new Bitmap(16, 16); }
        internal static Image GetMenuImageD() { return new Bitmap(16, 16); }
    }
}
