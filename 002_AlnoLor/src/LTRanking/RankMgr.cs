using System.Collections.Generic;
using DalsaVan;
using LTFamily;

namespace LTRanking
{
    /// <summary>
    /// Cache of the ranking lists and of the player's own row in each, filled by RankingResponse
    /// and RanklistPanel and read when the panel draws.
    /// </summary>
    public class RankMgr : Singleton<RankMgr>
    {
        /// <summary>
        /// Whether a list is open this season; a closed one carries the seconds until it opens.
        /// </summary>
        public class RankValid
        {
            public bool valid = true;
            public int time;
        }

        public Dictionary<RankType, List<IRank>> mRankList = new Dictionary<RankType, List<IRank>>();
        public Dictionary<RankType, RankValid> mRankValid = new Dictionary<RankType, RankValid>();

        public FamilyRank mSelfFamilyRank = new FamilyRank();
        public FarmRank mSelfFarmRank = new FarmRank();
        public FamilyPersonGongxianRank mSelfFamilygongxianRank = new FamilyPersonGongxianRank();
        public FamilyPersonRedPackRank mSelfFamilyRedPackRank = new FamilyPersonRedPackRank();
        public MarketRank mSelfMarketRank = new MarketRank();
        public MarketSellRank mSelfMarketSellRank = new MarketSellRank();

        /// <summary>
        /// Rank reward messages not yet seen; opening the ranking panel clears it.
        /// </summary>
        public int unreadNum;

        public RankMgr()
        {
            foreach (RankType type in System.Enum.GetValues(typeof(RankType)))
            {
                mRankList[type] = new List<IRank>();
                mRankValid[type] = new RankValid();
            }
        }

        public List<IRank> GetrankById(RankType type)
        {
            List<IRank> list;
            mRankList.TryGetValue(type, out list);
            return list;
        }
    }
}
