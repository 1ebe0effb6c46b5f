using System.Collections.Generic;

namespace URankModule
{
    /// <summary>A leaderboard as the rank module answers it: the text, the player's own row and the rows.</summary>
    public class CommonRankData
    {
        public string data;
        public CommonRankItem myRank;
        public List<CommonRankItem> ranks;
    }
}
