using System.Collections.Generic;
using UnityEngine;

namespace LTFamily
{
    /// <summary>
    /// Reward of one ranking list for a range of places (rankingGift rows of the family config).
    /// </summary>
    public class RankBonusConf
    {
        public int type;
        public int minRank;
        public int maxRank;
        public List<Currency.Item> bonus;

        public static RankBonusConf Load(XMLNode node)
        {
            RankBonusConf conf = new RankBonusConf();
            conf.type = System.Convert.ToInt32(node.GetValue("@type"));
            conf.minRank = System.Convert.ToInt32(node.GetValue("@minRank"));
            conf.maxRank = System.Convert.ToInt32(node.GetValue("@maxRank"));
            conf.bonus = Currency.Item.LoadList(node.GetValue("@bonus"));
            return conf;
        }
    }

    /// <summary>
    /// Family and ranking configuration: the ranking rewards and the tip shown over each list.
    /// </summary>
    public class FamilyConfManager : MonoBehaviour
    {
        public static FamilyConfManager instance;

        public TextAsset familyConfData;

        private List<RankBonusConf> rankingGifts = new List<RankBonusConf>();

        void Awake()
        {
            instance = this;
            XMLNode xNode = new XMLParser().Parse(familyConfData.text);
            XMLNodeList nodeList = xNode.GetNodeList("familyConf>0>rankingGift");
            for (int i = 0; i < nodeList.Count; i++)
            {
                rankingGifts.Add(RankBonusConf.Load(nodeList[i] as XMLNode));
            }
        }

        /// <summary>
        /// The reward row of the list whose place range holds the rank.
        /// </summary>
        public RankBonusConf getRankingGiftConf(int type, int rank)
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
}
