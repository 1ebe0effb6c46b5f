/*
 * Holds one pushed message (source id, target id, type, content, read state) and converts it to
 * and from a '#'-separated text line. ToString writes all five fields. Parse reads them back,
 * returning null on fewer than four items or an unparsable id or type.
 */
using System;

/// <summary>
/// 接收的平台推送消息
/// </summary>
public class FmMessage
{
    public const int MSG_TYPE_FRIEND = 1;
    public const int MSG_TYPE_CHAT = 2;
    public const int MSG_TYPE_MONEY_TREE = 3;
    public const int MSG_TYPE_SYSTEM_REWARD = 4;
    public const int MSG_TYPE_FAMILY_APPLY = 5;
    public const int MSG_TYPE_FAMILY_INVITE = 6;
    public const int MSG_TYPE_FAMILY_SELFEXIT = 7;
    public const int MSG_TYPE_FAMILY_FORCEEXIT = 8;
    public const int MSG_TYPE_FAMILY_PROMOTION = 9;
    public const int MSG_TYPE_FAMILY_DEMOTION = 10;
    /// <summary>
    /// Unlike the int constants above, these two are static byte fields, so they can be reassigned
    /// and cannot serve as switch case labels.
    /// </summary>
    public static byte MSG_TYPE_RANK = 11;
    public static byte MSG_TYPE_FAMILY_INVITE_RESULT = 12;

    public const string SPLIT_CH = "#";
    public const string CONTENT_SPLIT_CH = "|";

    public ulong srcId;
    public ulong dstId;
    public byte type;
    public string content;
    //0表示为读，1表示已读。
    public ulong msgState;

    public FmMessage()
    {
    }

    public FmMessage(ulong srcId, ulong dstId, byte type, string content)
    {
        this.srcId = srcId;
        this.dstId = dstId;
        this.type = type;
        this.content = content;
        this.msgState = 0;
    }

    /// <summary>
    /// Declared with new, so it hides object.ToString. Only calls through an FmMessage-typed
    /// reference use this format; string concatenation or calls through object get the default.
    /// </summary>
    public new string ToString()
    {
        return srcId + SPLIT_CH + dstId + SPLIT_CH + type + SPLIT_CH + content + SPLIT_CH + this.msgState;
    }

    public static FmMessage Parse(string str)
    {
        // A "#" inside content splits it into extra items; those items are joined back into content
        // and the state is read from the last item.
        string[] items = str.Split(SPLIT_CH.ToCharArray());
        if (items.Length < 4)
        {
            return null;
        }

        int i = 0;
        FmMessage msg = new FmMessage();
        if (!ulong.TryParse(items[i++], out msg.srcId))
        {
            return null;
        }

        if (!ulong.TryParse(items[i++], out msg.dstId))
        {
            return null;
        }

        if (!byte.TryParse(items[i++], out msg.type))
        {
            return null;
        }

        // Example: "1#2#2#a#b#1" splits into 6 items, so content joins items 3 and 4 into "a#b"
        // and msgState is parsed from "1". With exactly 4 items, content is items[3] and msgState
        // stays 0.
        msg.content = items.Length >= 5 ? string.Join(SPLIT_CH, items, i, items.Length - i - 1) : items[i];
        i = items.Length - 1;
        if (items.Length >= 5)
        {
            if (!ulong.TryParse(items[i++], out msg.msgState))
            {
                return null;
            }
        }

        return msg;
    }
}
