using Newtonsoft.Json.Converters;

namespace SybeTec.Code
{
    public class Consts
    {
        public static IsoDateTimeConverter DateTimeConverter = new IsoDateTimeConverter() { DateTimeFormat = Res.Res.YYYY_MM_DD };

        //设置窗口中操作员列表所在的框架
        public const string FRAMENAMEMAIN = "mainFrame";
        //操作员头像的下载路径（后接账号ID）
        public const string ServiceOperatorImgDownloadUri = "upload/avatar/";
    }
}
