/*
 * Client-side record of one player as listed in the friend views, filled from JSON replies or read
 * directly from a binary stream. Lists sort with NPCs favoured and higher levels first.
 */
using System;
using LTNet;

public class MarketFriend : IComparable<MarketFriend>
{
    /// <summary>
    /// 是否是npc
    /// </summary>
    public bool isNpc = false;

    public string name = string.Empty;

    public ulong uid = 0;

    public int gender = 0;

    public int headIcon = 0;

    public int marketLevel = 0;

    public string questMsg = string.Empty;

    public byte parkState;

    public string birthday = string.Empty;

    public MarketFriendRelation relation;

    public MarketFriend()
    {

    }

    public MarketFriend(string na, int lv)
    {
        this.name = na;
        this.marketLevel = lv;
        this.relation = MarketFriendRelation.Friend;
    }

    /// <summary>
    /// Field order matches the stream: 64-bit id, gender byte, name, icon, level, then the NPC flag
    /// byte. Callers read any fields that follow.
    /// </summary>
    public MarketFriend(DataStream reader)
    {
        this.uid = (ulong)reader.ReadInt64();
        this.gender = reader.ReadByte();
        this.name = reader.ReadString16();
		this.headIcon = reader.ReadInt32();
        this.marketLevel = reader.ReadInt32();
        this.isNpc = (reader.ReadByte() == 1);

        if (isNpc)
        {
            initNpcInfo();
        }
    }

    internal void initNpcInfo()
    {
        name = LanguageConfManager.Instance.GetLanguageStrByKey("NpcName");

        marketLevel = 20;
        headIcon = 0;

        birthday = "1992-10-1";
    }

    /// <summary>
    /// Returns other minus this, so higher-ranked entries sort first, and an NPC adds 10. For a
    /// player at level 5 against an NPC at level 20, the result is 10 + 20 - 5 = 25, so the NPC
    /// comes first. A player above level 30 still outranks an NPC set to level 20.
    /// </summary>
    int IComparable<MarketFriend>.CompareTo(MarketFriend other)
    {
        return ((other.isNpc ? 10 : 0) - (this.isNpc ? 10 : 0) + other.marketLevel - this.marketLevel);
    }
}
