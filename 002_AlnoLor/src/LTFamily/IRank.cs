/*
 * Row types for the ranking lists. Each class carries one list's fields: a rank position, a player
 * or family identity, and the ranked value. IRank's type property tells code holding an IRank
 * which class to cast to. The classes set nothing themselves, so whoever builds a row fills type
 * and the fields.
 */
namespace LTFamily
{
    /// <summary>
    /// One row of a ranking list; the type says which of the rank classes it is.
    /// </summary>
    public interface IRank
    {
        RankType type { get; set; }
    }

    public class FamilyRank : IRank
    {
        public RankType type { get; set; }
        /// <summary>
        /// The rank stays -1 unless the builder sets it; every row class uses the same default.
        /// </summary>
        public int familyRank = -1;
        public string familyName = string.Empty;
        public int familyLevel;
        public int familygongxian;
        public string familyLeaderName = string.Empty;
    }

    public class FarmRank : IRank
    {
        public RankType type { get; set; }
        /// <summary>
        /// Player rows keep the same -1 default rank and empty name until filled.
        /// </summary>
        public int playerRank = -1;
        public ulong playerId;
        public string playerName = string.Empty;
        public int playerLevel;
    }

    public class FamilyPersonGongxianRank : IRank
    {
        public RankType type { get; set; }
        public int playerRank = -1;
        public ulong playerId;
        public string playerName = string.Empty;
        public int playerGongxian;
    }

    public class FamilyPersonRedPackRank : IRank
    {
        public RankType type { get; set; }
        public int playerRank = -1;
        public ulong playerId;
        public string playerName = string.Empty;
        public int playerRedPack;
    }

    public class MarketRank : IRank
    {
        public RankType type { get; set; }
        public int playerRank = -1;
        public ulong playerId;
        public string playerName = string.Empty;
        public int marketPrise;
    }

    public class MarketSellRank : IRank
    {
        public RankType type { get; set; }
        public int playerRank = -1;
        public ulong playerId;
        public string playerName = string.Empty;
        public int marketSell;
    }
}
