/*
 * Lists pending friend invites in a grid. Each time it is enabled, it marks the invite tab as
 * active and requests the list from the server. A successful reply is parsed into
 * FriendSystemManager.InviteRequestList, and the grid is then rebuilt from that list. Accepting
 * all invites requests the list again on success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


public class FriendInviteContent : GridItemCreator<FriendSystemCell, MarketFriend>
{
    public static FriendInviteContent instance = null;
    public UILabel inviteCountText;
    public void OnEnable()
    {
        instance = this;
        FriendSystemPanel.ActiveTabel = (int)FriendSystemTabIndex.InviteTabel;
        UpdateDate();
    }
    public void UpdateDate()
    {
        CustomRequest.Instance.GetFriendsInviteList(DisposeGetFriendsInviteList);
    }

    public void Start()
    {

    }
    /// <summary>
    /// Yields each pending invite to the base grid builder. The count label is written only when
    /// enumeration runs past the last item, and an empty list shows 0.
    /// </summary>
    protected override IEnumerator<MarketFriend> createIenumerator()
    {
        if (FriendSystemManager.InviteRequestList.Count > 0)
        {
            foreach (MarketFriend item in FriendSystemManager.InviteRequestList)
            {
                yield return item;
            }
        }
        if (inviteCountText != null)
        {
            inviteCountText.text = FriendSystemManager.InviteRequestList.Count.ToString();
        }        
    }

    public void OnAllAccept()
    {
        CustomRequest.Instance.HandleFriendRequest(null, (int)FriendHandleTypes.handleAll, DisposeHandleFriendRequest);
    }
    public void DisposeHandleFriendRequest(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
                return;
            UpdateDate();
        }
    }

    public void DisposeGetFriendsInviteList(int state, string msg, string resultStr)
    {
        if (state == 1)            
        {
            if (!FriendSystemManager.ReadInviteList(resultStr))
                return;
            CreateGrid();
        }
    }

}
