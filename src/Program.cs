using System;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Forms;

namespace SybeTec
{
    static class Program
    {
        /// <summary>
        /// 启动：登录（带授权参数 did code aid 时授权登录）成功后运行主窗口
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length >= 3)
            {
                Config.Auth_Did = args[0];
                Config.Auth_Code = args[1];
                Config.Auth_Aid = CheckData.Check_Long(args[2]);
            }
            frmMain main = new frmMain();
            if (!main.GetLogin())
            {
                return;
            }
            Application.Run(main);
        }

        /// <summary>
        /// 程序名称
        /// </summary>
        public static string AppTitle
        {
            get { return AppResource.AppTitle; }
        }
    }
}
