namespace UCommonModule
{
    /// <summary>The common module's JSON writer; hands on to MiniJSON.</summary>
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return MiniJSON.Json.Serialize(obj);
        }
    }
}
