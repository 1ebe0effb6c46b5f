/// <summary>
/// Plain data for one month-card reward: week number, weekday, item key and count.
/// </summary>
public class MonthCardRewardItem
{
    public int weekCount;
    public int weekDay;
    public string rewardItemKey;
    public int rewardItemCount;

}
