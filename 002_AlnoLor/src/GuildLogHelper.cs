/// <summary>
/// Codes of the page-type log (GameCenter.SendPageTypeLog): the major type and, for the market,
/// the numbered first-advance steps.
/// </summary>
public class GuildLogHelper
{
    public enum MajorType
    {
        SuperMarket = 2,
    }

    public static class MarketFirstAdvanceType
    {
        /// <summary>
        /// House level-up; shop level-up is 18.
        /// </summary>
        public const int HouseLevel = 19;
    }
}
