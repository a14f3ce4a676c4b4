namespace SybeTec.Code
{
    /// <summary>
    /// 缓存查询条件的前缀
    /// </summary>
    public static class KeyConst
    {
        public const string SessionModelKey = "sessionid='";
        public const string OperatorModelKey = "operatorid=";
    }
}
