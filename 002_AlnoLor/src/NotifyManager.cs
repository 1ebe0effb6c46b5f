using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Messages the server pushes that are not chat (rank rewards and the like).</summary>
public class NotifyManager
{
    static NotifyManager instance;
    public static NotifyManager Instance
    {
        get
        {
            if (instance == null) instance = new NotifyManager();
            return instance;
        }
    }

    readonly List<FmMessage> rankMessages = new List<FmMessage>();
    readonly List<FmMessage> messages = new List<FmMessage>();

    /// <summary>The message and whether it is the last one of this batch.</summary>
    public event Action<FmMessage, bool> addMsgCall;

    public void Add(FmMessage msg)
    {
        if (msg.type == FmMessage.MSG_TYPE_RANK) rankMessages.Add(msg);
        else messages.Add(msg);
        if (addMsgCall != null) addMsgCall(msg, true);
    }

    public void Remove(FmMessage msg)
    {
        rankMessages.Remove(msg);
        messages.Remove(msg);
    }

    public List<FmMessage> GetAllRankMessages()
    {
        return rankMessages;
    }

    /// <summary>The rank type a rank message is for: the first field of "type|rank".</summary>
    public bool GetRankType(FmMessage msg, out int type)
    {
        type = 0;
        return msg.type == FmMessage.MSG_TYPE_RANK && int.TryParse(msg.content.Split('|')[0], out type);
    }

    public FmMessage GetRankMessageByType(RankType type)
    {
        foreach (FmMessage msg in rankMessages)
        {
            int rtype;
            if (GetRankType(msg, out rtype) && rtype == (int)type) return msg;
        }
        return null;
    }
}
