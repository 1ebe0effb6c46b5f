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

    /// <summary>Rank messages are kept in the player's prefs until claimed, one FmMessage line each.</summary>
    const string RankMessagesKey = "RankMessages";
    readonly List<FmMessage> messages = new List<FmMessage>();

    /// <summary>The message and whether it is the last one of this batch.</summary>
    public event Action<FmMessage, bool> addMsgCall;

    public void Add(FmMessage msg)
    {
        if (msg.type == FmMessage.MSG_TYPE_RANK)
        {
            List<FmMessage> rankMessages = GetAllRankMessages();
            rankMessages.Add(msg);
            SaveRankMessages(rankMessages);
        }
        else messages.Add(msg);
        if (addMsgCall != null) addMsgCall(msg, true);
    }

    public void Remove(FmMessage msg)
    {
        List<FmMessage> rankMessages = GetAllRankMessages();
        int index = rankMessages.FindIndex(m => m.ToString() == msg.ToString());
        if (index >= 0)
        {
            rankMessages.RemoveAt(index);
            SaveRankMessages(rankMessages);
        }
        messages.Remove(msg);
    }

    public List<FmMessage> GetAllRankMessages()
    {
        List<FmMessage> rankMessages = new List<FmMessage>();
        foreach (string line in PlayerPrefs.GetString(RankMessagesKey).Split('\n'))
        {
            FmMessage msg = FmMessage.Parse(line);
            if (msg != null) rankMessages.Add(msg);
        }
        return rankMessages;
    }

    void SaveRankMessages(List<FmMessage> rankMessages)
    {
        PlayerPrefs.SetString(RankMessagesKey, string.Join("\n", rankMessages.ConvertAll(m => m.ToString()).ToArray()));
    }

    /// <summary>The rank type a rank message is for: the first field of "type|rank".</summary>
    public bool GetRankType(FmMessage msg, out int type)
    {
        type = 0;
        return msg.type == FmMessage.MSG_TYPE_RANK && int.TryParse(msg.content.Split('|')[0], out type);
    }

    public FmMessage GetRankMessageByType(RankType type)
    {
        foreach (FmMessage msg in GetAllRankMessages())
        {
            int rtype;
            if (GetRankType(msg, out rtype) && rtype == (int)type) return msg;
        }
        return null;
    }
}
