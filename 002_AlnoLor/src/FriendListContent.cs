/*
 * Shows the player's friend list as a grid of cells. Enabling the view marks tab 0 as active and
 * asks the server for friends. The reply rebuilds the shared FriendSystemManager.FriendList, and
 * the grid is then rebuilt from that list. Deleting a friend elsewhere rebuilds the grid from the
 * cached list without a new request.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class FriendListContent : GridItemCreator<FriendSystemCell, MarketFriend>
{
    public UILabel friendCountText;

    public void OnEnable()
    {
        // Cells read this value while they are set up, so it must be set before the grid is built.
        FriendSystemPanel.ActiveTabel = 0;

        CustomRequest.Instance.GetFriendList(Dispose_GetFriendsList);
    }

    public void Start()
    {
        FriendSystemManager.OnDeleteFriend += DeleteFriendCallback;
    }

    void OnDestroy()
    {
        FriendSystemManager.OnDeleteFriend -= DeleteFriendCallback;
    }

    protected override IEnumerator<MarketFriend> createIenumerator()
    {
        if (FriendSystemManager.FriendList.Count > 0)
        {
            foreach (MarketFriend item in FriendSystemManager.FriendList)
            {
                yield return item;
            }
        }

        // The count label is written only after the last friend has been yielded, so it updates
        // once the grid's enumeration runs to completion. With 12 friends and a limit of 40 it
        // reads "12|40".
        if (friendCountText != null)
        {
            friendCountText.text = FriendSystemManager.FriendList.Count + "|" + FriendSystemManager.frienCountLimit;
        }

	}

    void DeleteFriendCallback()
    {
        CreateGrid(true);
    }

    /// <summary>
    /// The list changes only when the transport state is 1 and the JSON status is 1; any other
    /// reply leaves the list and grid as they were. The list is cleared before it is refilled, so
    /// it holds exactly the server's answer.
    /// </summary>
    public void Dispose_GetFriendsList(int state, string msg, string resultStr)
    {
        if (1 == state)
        {
            var resultDataStatus = (int)JsonMapper.ToObject(resultStr)["status"];

            if (1 != resultDataStatus)
            {
                return;
            }

            string resultData = JsonMapper.ToObject(resultStr)["data"]["friend"].ToJson();

            List<FriendNew> frendData = JsonMapper.ToObject<List<FriendNew>>(resultData);

            FriendSystemManager.FriendList.Clear();

            for (int i = 0; i < frendData.Count; i++)
            {
                MarketFriend mf = new MarketFriend();

                mf.birthday = frendData[i].birthday;
                mf.gender = frendData[i].gender;
                mf.headIcon = frendData[i].icon;
                mf.isNpc = frendData[i].isNpc;
                mf.marketLevel = frendData[i].level;
                mf.name = frendData[i].name;
                mf.parkState = frendData[i].freeParkLot;
                mf.relation = MarketFriendRelation.Friend;
                // joyId is converted to the numeric uid that lookups such as isFriend compare
                // against.
                mf.uid = Convert.ToUInt64(frendData[i].joyId) ;
                // For NPC entries, the name, level, icon and birthday from the reply are replaced
                // with local values.
                if (mf.isNpc)
                {
                    mf.initNpcInfo();
                }

                FriendSystemManager.FriendList.Add(mf);
            }

            CreateGrid(true);
        }
    }
}
