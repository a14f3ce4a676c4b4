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
    /// 隐藏文字的占位替身（原资源SharedResources.CommonStrings）：不解码，每个成员都返回同一个占位（空字符串）
    /// </summary>
    public static class W0yXIRlskPmVjqlpXB
    {
        public static string suNIaKQme() { return string.Empty; }
        public static string IKye4w7mo() { return string.Empty; }
        public static string b95x6tNEv() { return string.Empty; }
    }
}
