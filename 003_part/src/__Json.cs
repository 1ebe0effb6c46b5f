/// <summary>The SDK's JSON reader and writer; hands on to MiniJSON.</summary>
public static class __Json
{
    public static string Serialize(object obj)
    {
        return MiniJSON.Json.Serialize(obj);
    }

    public static object Deserialize(string json)
    {
        return MiniJSON.Json.Deserialize(json);
    }
}
