using System.Collections.Generic;
using LTFamily;
using LTNet;
using UnityEngine;

/// <summary>
/// The chat window's world tab and the red packets handed out in world chat. The server pushes
/// the packets (UI modules 0x31 to 0x36); they are kept here by uuid whether or not the window
/// is open.
/// </summary>
public class WorldChatScript : MonoBehaviour
{
    public static WorldChatScript instance;

    public static List<string> redPackets = new List<string>();

    /// <summary>
    /// Size of the packet last asked about (module 0x35).
    /// </summary>
    public static int redPacketSize;

    /// <summary>
    /// Id of the packet the player last opened (module 50).
    /// </summary>
    public static byte clickedRedPacket;

    public TabSelect worldTab;
    public UILabel enterShowLabel;

    void Awake()
    {
        instance = this;
    }

    public bool IsWorldChatActive()
    {
        return worldTab.content.activeSelf;
    }

    public void Select()
    {
        worldTab.Select();
    }

    /// <summary>
    /// One new packet: its uuid.
    /// </summary>
    public static void SGotRedPacket(DataStream reader)
    {
        string uuid = reader.ReadString16();
        if (!redPackets.Contains(uuid))
        {
            redPackets.Add(uuid);
        }
    }

    /// <summary>
    /// All open packets: a count byte, then that many uuids.
    /// </summary>
    public static void SList(DataStream reader)
    {
        redPackets.Clear();
        int count = reader.ReadByte();
        for (int i = 0; i < count; i++)
        {
            redPackets.Add(reader.ReadString16());
        }
    }

    public static void SClickRedPacket(byte packetId)
    {
        clickedRedPacket = packetId;
    }

    public static void SRPOver(string uuid)
    {
        redPackets.Remove(uuid);
    }

    public static void SRPSize(int rid)
    {
        redPacketSize = rid;
    }

    public static void SEnterShow(string user, string show)
    {
        if (instance != null)
        {
            instance.enterShowLabel.text = user;
            instance.enterShowLabel.gameObject.SetActive(true);
        }
    }
}

/// <summary>
/// The opened red packet: which one the server let the player open, and whether the packet list
/// changed since it was drawn.
/// </summary>
public class OpenRedPacket : MonoBehaviour
{
    public static byte openedPacket;
    public static bool listChanged;

    public static void SOpen(byte packetId)
    {
        openedPacket = packetId;
    }

    public static void SList()
    {
        listChanged = true;
    }
}

/// <summary>
/// A private chat row; the server answers a request for the partner's profile with module 0x30.
/// </summary>
public class PrivateChatItemScript : MonoBehaviour
{
    public class UserInfo
    {
        public long icon;
        public long vip;
        public bool sex;
    }

    public static Dictionary<long, UserInfo> userInfos = new Dictionary<long, UserInfo>();

    public static void SGotUserInfo(long puid, long icon, long vip, bool sex)
    {
        userInfos[puid] = new UserInfo { icon = icon, vip = vip, sex = sex };
    }
}
