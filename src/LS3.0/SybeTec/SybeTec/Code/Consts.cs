using Newtonsoft.Json.Converters;

namespace SybeTec.Code
{
    public class Consts
    {
        public static IsoDateTimeConverter DateTimeConverter = new IsoDateTimeConverter() { DateTimeFormat = Res.Res.YYYY_MM_DD };

    }
}
