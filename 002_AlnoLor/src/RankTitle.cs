using LTFamily;
using UnityEngine;

/// <summary>
/// One row of the ranking list, and the player's own row at the bottom of the panel. The four
/// columns are place, name, id (family level for families) and score (leader for families).
/// </summary>
public class RankTitle : MonoBehaviour
{
    public int titleId;
    public RankType rantype;

    public UILabel tilePaiming;
    public UILabel tileJiazuming;
    public UILabel tileJiazudengji;
    public UILabel tileFanrongdu;

    /// <summary>
    /// Stars of the market level, shown in place of the score on the own market row.
    /// </summary>
    public GameObject market_level_obj;
    public GameObject[] market_level;

    public UIForwardEvents forwardEvents;

    public void Setup(IRank rank)
    {
        rantype = rank.type;
        if (rank is FamilyRank)
        {
            FamilyRank r = (FamilyRank)rank;
            Show(r.familyRank, r.familyName, r.familyLevel.ToString(), r.familyLeaderName);
        }
        else if (rank is FarmRank)
        {
            FarmRank r = (FarmRank)rank;
            Show(r.playerRank, r.playerName, r.playerId.ToString(), r.playerLevel.ToString());
        }
        else if (rank is FamilyPersonGongxianRank)
        {
            FamilyPersonGongxianRank r = (FamilyPersonGongxianRank)rank;
            Show(r.playerRank, r.playerName, r.playerId.ToString(), r.playerGongxian.ToString());
        }
        else if (rank is FamilyPersonRedPackRank)
        {
            FamilyPersonRedPackRank r = (FamilyPersonRedPackRank)rank;
            Show(r.playerRank, r.playerName, r.playerId.ToString(), r.playerRedPack.ToString());
        }
        else if (rank is MarketRank)
        {
            MarketRank r = (MarketRank)rank;
            Show(r.playerRank, r.playerName, r.playerId.ToString(), r.marketPrise.ToString());
        }
        else if (rank is MarketSellRank)
        {
            MarketSellRank r = (MarketSellRank)rank;
            Show(r.playerRank, r.playerName, r.playerId.ToString(), r.marketSell.ToString());
        }
    }

    /// <summary>
    /// A row of the platform ranking (GameCenter.GetRanksT).
    /// </summary>
    public void SetupNew(RankType type, URankModule.CommonRankItem item)
    {
        rantype = type;
        Show(item.rankNum, string.Empty, item.uid, item.score.ToString());
    }

    private void Show(int place, string name, string id, string score)
    {
        tilePaiming.text = place.ToString();
        tileJiazuming.text = name;
        tileJiazudengji.text = id;
        tileFanrongdu.text = score;
    }
}
