/// <summary>
/// Answer to a friend request (CustomRequest.HandleFriendRequest type): refuse, accept, or
/// accept every pending request.
/// </summary>
public enum FriendHandleTypes
{
    refuse = 0,
    accept = 1,
    handleAll = 2,
}

/// <summary>
/// Tabs of the friend panel, as FriendSystemPanel.ActiveTabel holds them.
/// </summary>
public enum FriendSystemTabIndex
{
    FriendTabel = 0,
    InviteTabel = 1,
    SearchTabel = 2,
}

/// <summary>
/// How a listed player stands to the player.
/// </summary>
public enum MarketFriendRelation
{
    Friend,
}
