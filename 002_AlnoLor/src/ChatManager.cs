using System.Collections.Generic;

/// <summary>
/// Keeps the chat the server delivers: the world chat of the player's group and the messages sent
/// to the player, oldest first, for the chat windows to show.
/// </summary>
public class ChatManager
{
    private static ChatManager instance;

    public static ChatManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChatManager();
            }
            return instance;
        }
    }

    // The world-chat group the server put the player in; world messages go to this group.
    public string GroupId = string.Empty;
    public readonly List<ChatMsg> worldChats = new List<ChatMsg>();
    public readonly List<ChatMsg> chats = new List<ChatMsg>();

    public void AddChat(ChatMsg msg)
    {
        chats.Add(msg);
    }

    /// <summary>
    /// A message of the history (isCache) that is already held is not added twice.
    /// </summary>
    public void AddWorldChat(ChatMsg msg, bool isCache = false, bool silent = false)
    {
        if (isCache && worldChats.Exists(m => m.srcUserId == msg.srcUserId && m.date == msg.date && m.msg == msg.msg))
        {
            return;
        }
        worldChats.Add(msg);
    }

    public void ClearChatData()
    {
        worldChats.Clear();
    }
}
