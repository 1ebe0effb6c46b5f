/*
 * Search tab of the friend panel. Enabling it marks tab 2 as active and loads recommended players;
 * a numeric search replaces these with the one player the server finds. Both successful replies
 * rewrite FriendSystemManager.SearchTempList and rebuild the grid, whose enumerator yields that
 * list. The grid therefore shows whichever successful answer came last.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class FriendSearchContent : GridItemCreator<FriendSystemCell, MarketFriend>
{
	public UIInput input;

    public void OnEnable()
    {
        // Cells read this value to show their add-friend area instead of the invite buttons.
        FriendSystemPanel.ActiveTabel = 2;

        OnRecommend();
    }

    public void OnRecommend()
    {
        CustomRequest.Instance.GetRecommendPlayers(DisposeGetRecommendPlayers);
    }

    public void OnSearch()
    {
        long num = 0;
		// Only text that parses as a long goes further. For example, "12345" passes, while "abc"
		// or an empty box shows the invalid-ID toast.
		if (long.TryParse(input.text, out num))
        {
            ulong uNum = (ulong)num;

            // Searching for oneself or for a current friend is stopped locally, before any
            // request, using the cached FriendList.
            if (uNum == SocialNet.UserID)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("NotAddSelf"), 1.5f);
                return;
            }

            if (isFriend(uNum))
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("isFriendTip"),1.5f);
                return;
            }
		    
            // The parsed number is sent, not the raw text, so input such as "007" goes out as "7".
            CustomRequest.Instance.SearchFriend(num.ToString(), DisposeSearchFriend);
        }
        else
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("InvalidInputID"), 1.5f);
        }
    
    }

    /// <summary>
    /// Expects data.friend to be a single object, unlike the recommend reply, which holds an array.
    /// A JSON status other than 1 leaves the previous results on screen. A failed transport state
    /// shows the not-found toast.
    /// </summary>
    public void DisposeSearchFriend(int state, string msg, string resultStr)
    {
        if (1 == state)
        {

            var resultDataStatus = (int)JsonMapper.ToObject(resultStr)["status"];

		    if (1 != resultDataStatus)
		    {
			    return;
		    }

            string resultData = JsonMapper.ToObject(resultStr)["data"]["friend"].ToJson();

            FriendNew frend = JsonMapper.ToObject<FriendNew>(resultData);

            // The single result replaces whatever was listed before, recommendations included.
            FriendSystemManager.SearchTempList.Clear();

            MarketFriend mf = new MarketFriend();

            mf.birthday = frend.birthday;
            mf.gender = frend.gender;
            mf.headIcon = frend.icon;
            mf.isNpc = frend.isNpc;
            mf.marketLevel = frend.level;
            mf.name = frend.name;
            mf.parkState = frend.freeParkLot;
            mf.relation = MarketFriendRelation.Friend;
            mf.uid = frend.joyId;

            FriendSystemManager.SearchTempList.Add(mf);

            CreateGrid(true);
        }
        else
        {
            //抱歉未找到该玩家

            ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("CanNotFindFriend"));
        }
    
    }
    /// <summary>
    /// Linear scan by uid over the cached friend list, so it is only as current as the last time
    /// FriendList was filled.
    /// </summary>
    public bool isFriend(ulong uid)
    {
        foreach (MarketFriend item in FriendSystemManager.FriendList)
        {
            if (item.uid == uid)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Yields nothing when the list is empty, which leaves an empty grid.
    /// </summary>
    protected override IEnumerator<MarketFriend> createIenumerator()
    {
        if (FriendSystemManager.SearchTempList.Count > 0)
        {
            foreach (MarketFriend item in FriendSystemManager.SearchTempList)
            {
                yield return item;
            }
        }

    }

    /// <summary>
    /// Handled like the search reply, but data.friend is an array and every entry is added. An
    /// empty array clears the results.
    /// </summary>
    public void DisposeGetRecommendPlayers(int state, string msg, string resultStr)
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

            FriendSystemManager.SearchTempList.Clear();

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
                mf.uid = frendData[i].joyId;

                FriendSystemManager.SearchTempList.Add(mf);
            }

            CreateGrid(true);
        }
    }
}
