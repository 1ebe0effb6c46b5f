using System;
using System.Collections.Generic;
using LTNet;

/// <summary>
/// Reads the server's award-mail notices: how many mails with awards wait for the player.
/// </summary>
public class AwardNetAssist
{
    // UI module with the count of waiting award mails, the answer to 0xA0978.
    public const ushort AWARD_MSG_NUMS = 680;

    public static int MsgNums;
    public static Action<List<MessageAwardInfo>> ReceiveAwardMessage;

    static internal bool HandleModule(ushort id, DataStream reader)
    {
        if (id != AWARD_MSG_NUMS)
        {
            return false;
        }
        MsgNums = reader.ReadInt32();
        return true;
    }
}
