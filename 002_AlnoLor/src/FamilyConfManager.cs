using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Family and ranking configuration: the ranking rewards and the tip shown over each list.
/// </summary>
public class FamilyConfManager : MonoBehaviour
{
    public static FamilyConfManager instance;

    public TextAsset familyConfData;

    private List<LTFamily.RankBonusConf> rankingGifts = new List<LTFamily.RankBonusConf>();

    void Awake()
    {
        instance = this;
        XMLNode xNode = new XMLParser().Parse(familyConfData.text);
        XMLNodeList nodeList = xNode.GetNodeList("familyConf>0>rankingGift");
        for (int i = 0; i < nodeList.Count; i++)
        {
            rankingGifts.Add(LTFamily.RankBonusConf.Load(nodeList[i] as XMLNode));
        }
    }

    /// <summary>
    /// The reward row of the list whose place range holds the rank.
    /// </summary>
    public LTFamily.RankBonusConf getRankingGiftConf(int type, int rank)
    {
        return rankingGifts.Find(v => v.type == type && rank >= v.minRank && rank <= v.maxRank);
    }

    /// <summary>
    /// Language key of the tip over a list, by RankType value.
    /// </summary>
    public string GetRankTipLocalizationKey(int type)
    {
        return "RankTip_" + type;
    }

    public string GetRankTipByType(int type)
    {
        return LanguageConfManager.Instance.GetLanguageStrByKey(GetRankTipLocalizationKey(type));
    }
}
