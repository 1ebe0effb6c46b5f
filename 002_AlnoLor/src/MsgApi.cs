using System;

/// <summary>
/// World chat over the web: post a message to a chat, read the chat's messages.
/// </summary>
public class MsgApi : WebApi
{
    public static readonly MsgApi Instance = new MsgApi();

    public void SendMsgMarket(string chatId, string data, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Msg_SendWorldMsg, callback, "chat_id", chatId, "data", data);
    }

    public void ReceiveMsg(string chatId, string level, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Msg_ReceiveWorldMsg, callback, "chat_id", chatId, "level", level);
    }
}
