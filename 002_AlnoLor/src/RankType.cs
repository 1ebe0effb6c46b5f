/// <summary>
/// Ranking lists. The value is the type byte of RankingResponse, the "type" of a rank reward
/// message ("type|rank") and the index of the rank tip texts; market lists go to the HTTP rank
/// view as 0 and 1 instead.
/// </summary>
public enum RankType
{
    FAMILYLEVEL = 0,
    FARMLEVEL = 1,
    FAMILYPERSONCONTRIBUTTION = 2,
    FAMILYREDPACK = 3,
    MARKETLEVEL = 4,
    MARKETSELL = 5,
    TAONIU = 6,
    COINTREE = 7,
}
