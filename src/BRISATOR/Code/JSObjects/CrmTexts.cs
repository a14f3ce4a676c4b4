namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 客户记录保存/读取的提示文字
    /// </summary>
    public static class Prompts
    {
        public static string SucceededText() { return "保存成功"; }
        //服务器返回state=152：没有权限，请求被拒绝
        public static string RejectedText() { return "没有权限，操作被拒绝"; }
        public static string FailedText() { return "操作失败"; }
    }

    /// <summary>
    /// CRM服务器请求的提示文字
    /// </summary>
    public static class CrmMessages
    {
        public static string GetSuccessMessage() { return "操作成功"; }
        //服务器返回content=exists：记录已存在
        public static string GetContentMatchedMessage() { return "记录已存在"; }
        public static string GetFailMessage() { return "操作失败"; }
    }
}

namespace syZ7LKBQ11IID0v6vc
{
    /// <summary>
    /// CRM查询回调的公共文字（原资源SharedResources.CommonStrings）
    /// </summary>
    public static class W0yXIRlskPmVjqlpXB
    {
        //执行失败
        public static string suNIaKQme() { return "执行失败"; }
        //执行成功
        public static string IKye4w7mo() { return "执行成功"; }
        //请求失败
        public static string b95x6tNEv() { return "请求失败"; }
    }
}
