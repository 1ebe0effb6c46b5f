/*
 * Holds one leaderboard row, set directly by the rank code or filled by Parse from a JSON
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace URankModule
{
    /// <summary>One row of a leaderboard: place (-1 when unranked), score and player.</summary>
    public class CommonRankItem
    {
        public int rankNum = -1;
        public float score;
        public string uid;
        public string name;

        public void Parse(Dictionary<string, object> json)
        {
            // All four keys must be present, since the dictionary indexer throws on a missing key.
            rankNum = Convert.ToInt32(json["rank"]);
            score = Convert.ToSingle(json["score"]);
            uid = Convert.ToString(json["uid"]);
            name = Convert.ToString(json["name"]);
        }
    }
}
