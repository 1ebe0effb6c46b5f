using System;
using LitJson;
using LTNet;

/// <summary>
/// One chat message: the sender's id, name, level and face, the text, and when it was sent.
/// On the socket it travels as one String16 holding its JSON, the same form Parse reads.
/// </summary>
public class ChatMsg : IData
{
    public ulong srcUserId;
    public string srcName = string.Empty;
    public int srcLevel;
    public int srcFace;
    public string srcIcon = string.Empty;
    public int vip;
    public string msg = string.Empty;
    public DateTime date;

    /// <summary>
    /// Null when the text is not a chat message.
    /// </summary>
    public static ChatMsg Parse(string json)
    {
        try
        {
            return JsonMapper.ToObject<ChatMsg>(json);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void Serialize(DataStream writer)
    {
        writer.WriteString16(JsonMapper.ToJson(this));
    }

    public void Deserialize(DataStream reader)
    {
        ChatMsg m = JsonMapper.ToObject<ChatMsg>(reader.ReadString16());
        srcUserId = m.srcUserId;
        srcName = m.srcName;
        srcLevel = m.srcLevel;
        srcFace = m.srcFace;
        srcIcon = m.srcIcon;
        vip = m.vip;
        msg = m.msg;
        date = m.date;
    }
}
