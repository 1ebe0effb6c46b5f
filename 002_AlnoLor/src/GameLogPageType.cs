/// <summary>
/// Page ids of the show-page analytics log for the celebrity screens.
/// </summary>
public enum GameLogPageType
{
    MarketStarPageShow = 1110,
}
