using System.Collections.Generic;

namespace LTFamily
{
    /// <summary>
    /// The player's own family as FamilyInfoResponse reads it.
    /// </summary>
    public class FamilyInfo
    {
        public int familyRank;
        public int id;
        public ulong leaderId;
        public List<ulong> secondLeaders;
        public string name = string.Empty;
        public int level;
        public int memberAmount;
        public int memberAmountLimit;
        public string leaderName = string.Empty;
        public int prosperity;
        public List<string> familyNews = new List<string>();
    }

    /// <summary>
    /// One family of the family list (FamilyGetListResponse).
    /// </summary>
    public class FamilyItem
    {
        public int ranking;
        public int id;
        public string name = string.Empty;
        public int level;
        public int memberAmount;
        public int memberAmountLimit;
        public ulong creatorId;
    }

    /// <summary>
    /// One member of the player's family (FamilyMemberInfoResponse).
    /// </summary>
    public class FamilyMember
    {
        public ulong id;
        public int faceIcon;
        public string name = string.Empty;
        public int vip;
        public int level;
        public int job;
        public int prosperity;
        public int timeLastLogin;
    }

    /// <summary>
    /// One family task: members submit numPersubmit at a time until currentNum reaches sumNum.
    /// </summary>
    public class FamilyTask
    {
        public int taskType;
        public int currentNum;
        public int sumNum;
        public int numPersubmit;
        public string desc = string.Empty;
    }

    /// <summary>
    /// A family red packet: who sent it, how much it holds and who has claimed from it.
    /// </summary>
    public class FamilyRedPack
    {
        public int type;
        public ulong joyId;
        public string name = string.Empty;
        public int headIcon;
        public int maxNum;
        public int maxGold;
        public int curLingqu;
        public List<FamilyRedRole> redRoles;
    }

    /// <summary>
    /// One claim from a red packet.
    /// </summary>
    public class FamilyRedRole
    {
        public ulong joyId;
        public string name = string.Empty;
        public int faceIcon;
        public int gold;
    }
}
