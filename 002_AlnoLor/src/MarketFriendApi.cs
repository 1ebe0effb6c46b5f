/*
 * Posts the friend-related HTTP endpoints through WebApi.Post, one method per endpoint. The other
 * player's id always goes out as fJoyId, and the reply is passed to the caller's callback. Nothing
 * is stored or checked here, and every value is sent as a string.
 */
using System;

/// <summary>
/// Friends: the list, recommendations, invites and their answers, search, visit, delete.
/// </summary>
public class MarketFriendApi : WebApi
{
    /// <summary>
    /// One shared instance; the class keeps no state of its own.
    /// </summary>
    public static readonly MarketFriendApi Instance = new MarketFriendApi();

    public void FriendList(Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Friend_GetFriendList, callback);
    }

    public void FriendRecommend(Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Friend_GetRecommendPlayers, callback);
    }

    public void FriendInvite(Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Friend_GetFriendsInviteList, callback);
    }

    public void AddFriend(string fId, string content, Action<int, string, string> callback)
    {
        // The message text is sent exactly as given.
        Post(HttpRequestSuffix.Friend_SendFriendRequest, callback, "fJoyId", fId, "content", content);
    }

    /// <summary>
    /// type 1 accepts, 0 refuses; without fId it answers every invite.
    /// </summary>
    public void FriendInviteResult(string fId, string type, Action<int, string, string> callback)
    {
        // type is passed through unchecked.
        Post(HttpRequestSuffix.Friend_HandleFriendRequest, callback, "fJoyId", fId, "type", type);
    }

    public void FriendSearch(string fId, Action<int, string, string> callback)
    {
        Post(HttpRequestSuffix.Friend_SearchFriend, callback, "fJoyId", fId);
    }

    public void FriendVisit(string fId, string isNpc, Action<int, string, string> callback)
    {
        // isNpc is a string flag, sent exactly as given.
        Post(HttpRequestSuffix.Friend_VisitFriend, callback, "fJoyId", fId, "isNpc", isNpc);
    }

    public void DelFriend(string fId, Action<int, string, string> callback)
    {
        // Only the friend's id is sent; the caller handles the reply.
        Post(HttpRequestSuffix.Friend_DeleteFriend, callback, "fJoyId", fId);
    }
}
