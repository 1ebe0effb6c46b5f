/// <summary>
/// Page ids of the show-page analytics log for pages opened by the daily work screens.
/// </summary>
public enum PageType
{
    DailyMission = 1100,
}
