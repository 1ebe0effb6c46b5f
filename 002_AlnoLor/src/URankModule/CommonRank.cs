using System;
using System.Collections.Generic;

namespace URankModule
{
    /// <summary>
    /// The SDK's leaderboards. The rank server is not reachable from here, so the boards are kept
    /// on this phone: each key holds the best score of each player that SetRanks sent.
    /// </summary>
    public class CommonRank
    {
        public static readonly CommonRank Instance = new CommonRank();

        Dictionary<string, Dictionary<string, float>> boards = new Dictionary<string, Dictionary<string, float>>();

        public void SetRanks(string key, float score, float score_ext, string black_ext_rules, Action<float, float, string> callback)
        {
            Dictionary<string, float> board;
            if (!boards.TryGetValue(key, out board))
            {
                board = new Dictionary<string, float>();
                boards.Add(key, board);
            }
            string uid = GMGSDK.user.getUid();
            float best;
            if (!board.TryGetValue(uid, out best) || score > best)
                board[uid] = score;
            if (callback != null)
                callback(score, score_ext, key);
        }

        /// <summary>The best limit rows of the board, highest score first, and the player's own row.</summary>
        public void GetRanks(string key, int limit, string black_ext_rules, Action<CommonRankData> callback)
        {
            Dictionary<string, float> board;
            boards.TryGetValue(key, out board);
            List<KeyValuePair<string, float>> rows = new List<KeyValuePair<string, float>>(board ?? new Dictionary<string, float>());
            rows.Sort((a, b) => b.Value.CompareTo(a.Value));

            string uid = GMGSDK.user.getUid();
            CommonRankData result = new CommonRankData();
            result.myRank = new CommonRankItem();
            result.myRank.uid = uid;
            result.ranks = new List<CommonRankItem>();
            for (int i = 0; i < rows.Count; i++)
            {
                CommonRankItem item = new CommonRankItem();
                item.rankNum = i + 1;
                item.uid = rows[i].Key;
                item.score = rows[i].Value;
                if (item.uid == uid)
                {
                    item.name = GMGSDK.user.getNickname();
                    result.myRank = item;
                }
                if (i < limit)
                    result.ranks.Add(item);
            }
            result.data = key + ": " + rows.Count + " rows";
            if (callback != null)
                callback(result);
        }
    }
}
