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
}
