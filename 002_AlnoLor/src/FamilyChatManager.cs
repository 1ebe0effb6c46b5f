using System.Collections.Generic;
using LTFamily;
using UnityEngine;

/// <summary>
/// The family chat history and the red packet it last announced (FamilyChatResponse).
/// </summary>
public class FamilyChatManager : MonoBehaviour
{
    public static FamilyChatManager Instance;

    public List<ChatMsg> mFamilyChats = new List<ChatMsg>();
    public byte mFamilyRedpackId;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A new message (not one of a history batch) also refreshes the open chat window.
    /// </summary>
    public void AddFamilyChat(ChatMsg msg, bool isNew)
    {
        mFamilyChats.Add(msg);
        if (isNew && FamilyChatScript.instance != null)
        {
            FamilyChatScript.instance.Refresh();
        }
    }
}
