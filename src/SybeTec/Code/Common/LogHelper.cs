using System;
using System.IO;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 日志：按天写入程序目录下的Log文件夹
    /// </summary>
    public static class LogHelper
    {
        static readonly object locker = new object();

        public static void Log(string message)
        {
            try
            {
                lock (locker)
                {
                    string dir = Config.AppStartPath + "Log" + Path.DirectorySeparatorChar;
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(dir + DateTime.Now.ToString("yyyyMMdd") + ".log", DateTime.Now.ToString("HH:mm:ss.fff ") + message + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
