using System;

/// <summary>
/// Shifts in friends' shops: a market's workers, starting and ending a shift.
/// </summary>
public class WorkApi : WebApi
{
    public static readonly WorkApi Instance = new WorkApi();

    public void WorkInfo(string friendId, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Emp_GetWorkInfo, callback, "friendId", friendId);
    }

    public void StartWorkFriend(string friendId, string shopId, string workTime, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Emp_StartWork, callback, "friendId", friendId, "shopId", shopId, "workTime", workTime);
    }

    /// <summary>
    /// worker "1": the player ends the own shift at friendId's market; "0": the player, owner of
    /// the market, ends the shift of worker friendId.
    /// </summary>
    public void EndWorkFriend(string friendId, string worker, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Emp_EndWork, callback, "friendId", friendId, "worker", worker);
    }
}
