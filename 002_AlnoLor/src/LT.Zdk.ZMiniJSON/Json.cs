namespace LT.Zdk.ZMiniJSON
{
    /// <summary>The SDK's JSON reader; hands on to MiniJSON.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return MiniJSON.Json.Deserialize(json);
        }
    }
}
