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

        internal static string Tangram_RequestFailed { get { return "请求失败，请稍后重试！"; } }
        internal static string Tangram_ErrorCode1 { get { return "短信余额不足！"; } }
        internal static string Tangram_ErrorCode2 { get { return "任务当前状态不能进行此操作！"; } }
        internal static string Tangram_ErrorCode3 { get { return "参数错误！"; } }
        internal static string Tangram_SaveSuccess { get { return "保存成功！"; } }
        internal static string Tangram_OperateSuccess { get { return "操作成功！"; } }
        internal static Icon System_Setting { get { return BlankIcon(); } }
        internal static string SaveSuccess { get { return "保存成功！"; } }
        internal static string SoundFileFilter { get { return "声音文件(*.wav)|*.wav"; } }
        internal static string SoundFileTooLarge { get { return "声音文件不能超过1M！"; } }
        internal static string ExcelFileFilter { get { return "Excel文件(*.xls;*.xlsx)|*.xls;*.xlsx"; } }
        internal static string LoadFailed { get { return "加载失败"; } }
        internal static string SaveFailed { get { return "保存失败"; } }
        internal static string ImportFileEmpty { get { return "导入的文件没有数据"; } }
        internal static string ImportFileFormatError { get { return "导入的文件格式不正确"; } }
        internal static string ImportFileFailed { get { return "导入文件失败"; } }
        internal static Image GetMenuImageA() { return new Bitmap(16, 16); }
        internal static Image GetMenuImageB() { return new Bitmap(16, 16); }
        internal static Image GetMenuImageC() { return new Bitmap(16, 16); }
        internal static Image GetMenuImageD() { return new Bitmap(16, 16); }
    }
}
