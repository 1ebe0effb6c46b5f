using System;

/// <summary>
/// The market rankings: report the player's praise (type 1) and money (type 2), view a ranking.
/// </summary>
public class RankApi : WebApi
{
    public static readonly RankApi Instance = new RankApi();

    public void UpdateMarket(string market, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Rank_UpdateMarketLevel, callback, "market", market);
    }

    public void UpdateMarketMoney(string money, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Rank_UpdateMarketMoney, callback, "money", money);
    }

    public void RankView(string type, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Rank_RankView, callback, "type", type);
    }
}
