using System;
using SybeTec.Code;
using SybeTec.Code.Common;

namespace SybeTec.Forms
{
    /// <summary>
    /// 客户端状态和坐席状态修改后的重新显示
    /// </summary>
    public partial class frmMain
    {
        /// <summary>
        /// 客户端状态已在服务器上修改：按新状态显示托盘图标和页面状态
        /// </summary>
        private void Reload_ClientStatus()
        {
            UpdateStatus();
        }

        /// <summary>
        /// 坐席状态修改后重新显示当前状态（失败时即恢复原状态）
        /// </summary>
        private void Reload_OperatorStatus(bool success)
        {
            if (!success)
            {
                LogHelper.Log("--设置坐席状态失败");
            }
            UpdateStatus();
        }
    }
}
