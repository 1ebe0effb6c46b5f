/*
 * Keeps one lazily created chat message for the player. Each read refreshes its sender id, name,
 * level and face from the current player, so callers always see current sender fields while
 * sharing the same object.
 */
using DalsaVan;
using UnityEngine;

/// <summary>
/// The player's own outgoing chat message, its sender fields kept to the current player.
/// </summary>
public class NewChatManager
{
    private static NewChatManager instance;

    public static NewChatManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NewChatManager();
            }
            return instance;
        }
    }

    private readonly ChatMsg mPlayerChatMsg = new ChatMsg();

    public ChatMsg playerChatMsg
    {
        get
        {
            mPlayerChatMsg.srcUserId = SocialNet.UserID;
            mPlayerChatMsg.srcName = GameRegister.getPlayerName();
            mPlayerChatMsg.srcLevel = Singleton<SuperMarketMgr>.Instance.curPriseLevel;
            // The face falls back to 14 when no icon id is stored.
            mPlayerChatMsg.srcFace = PlayerPrefs.GetInt("LtIconId", 14);
            return mPlayerChatMsg;
        }
    }
}
