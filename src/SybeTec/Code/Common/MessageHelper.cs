namespace SybeTec.Code.Common
{
    /// <summary>
    /// 请求失败时给页面的提示文字
    /// </summary>
    public static partial class MessageHelper
    {
        /// <summary>
        /// 查询失败或者登录已失效
        /// </summary>
        public static string GetErrorMessage()
        {
            return "查询失败，请稍后重试或重新登录！";
        }
    }
}
