/*
 * Dialog that sends a friend request to one player. OpenPanel loads and opens the dialog prefab
 * and returns its component. Init must then be called to set the target and the success callback
 * before OnSend is used. The server's reply either runs that callback and closes the dialog, or
 * shows a toast chosen by the failure state.
 */
using UnityEngine;
using LitJson;

public class FriendQuestMessage : MonoBehaviour
{
    private MarketFriend marketFriend;

    private ulong targetUid = 0;

    public UIInput input;

    public UILabel lblAddMsg;

    private System.Action succcall;

    public GameObject btnVisit;

    /// <summary>
    /// Returns the FriendQuestMessage on the newly opened dialog, so callers can chain Init on it.
    /// </summary>
    public static FriendQuestMessage OpenPanel()
    {
        SVDialog questDialog = Resources.Load<SVDialog>("uiprefabfolder/FriendQuestMessage");
        return SVUIManager.Instance.OpenDialog(questDialog).GetComponent<FriendQuestMessage>();
    }

    public void Init(MarketFriend friend, System.Action succcall)
    {
        this.marketFriend = friend;

        // The uid is kept separately for the request and the visit check; the friend object itself
        // is still read later for its name and icon.
        this.targetUid = this.marketFriend.uid;

        this.succcall = succcall;

        input.text = LanguageConfManager.Instance.GetLanguageStrByKey("AddQuestMsg");

        lblAddMsg.text = LanguageConfManager.Instance.GetLanguageStrByKey("AddQuestMsg");

        btnVisit.SetActive(false);

        LogAnalyticsManager.instance.SendShowPageLog(1052);
    }

    public void OnSend() {
        // Init puts the localized prompt into this label, so the check passes unless the label has
        // been cleared since.
        if (string.IsNullOrEmpty(lblAddMsg.text))
        {

            ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("emptyInviteTextTip"));

            return;
        }

        CustomRequest.Instance.SendAddFriendMsg(targetUid.ToString(), DisposeSendAddFriendMsg);
    }

    public void OnClose()
    {
		SVUIManager.Instance.CloseDialog(gameObject);
    }

    /// <summary>
    /// 点击访问操作
    /// </summary>
    void OnVisit()
    {
        SuperMarket market = MarketHud.Instance.friend_Market;
        // Visiting the market already on screen is refused: this happens when a friend market
        // exists and its owner uid matches the target.
        if (market != null && targetUid == ParkSystemManager.Instance.FriendUid)
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("InOthersMarket"), 1.5f);
            return;
        }
        // The callback runs once the visit has loaded. It records the friend's name and icon for
        // the visited view, removes the previous friend market after 1.5 seconds, and closes both
        // this dialog and the friend panel.
        MarketVisitOthersManager.Instance.Visit(targetUid, VisitFocusArea.Parks, delegate ()
        {
            MarketVisitOthersManager.Instance.UpdateOthersInofDic(targetUid, new OthersInfo(marketFriend.name, marketFriend.headIcon));
            if (market != null)
                market.DestroyMarket(1.5f);

			OnClose();
            SVUIManager.Instance.CloseDialog(FriendSystemPanel.instance.gameObject);
        });
    }

    public void DisposeSendAddFriendMsg(int state, string msg, string resultStr)
    {
		// If the transport state is 1 but the JSON status is not 1, the method returns with no
		// toast; only status 1 counts as success.
		if (1 == state)
		{
			var resultDataStatus = (int)JsonMapper.ToObject(resultStr) ["status"];

			if (1 != resultDataStatus)
			{
				return;
			}

			LtLog.Error("OnSendSuccess" + targetUid);
            // The callback is invoked without a null check, so Init must have been given one.
            succcall();
            SVUIManager.Instance.CloseDialog(gameObject);
		}
		else
		{
			// States 24 and 25 share the friend-limit message; any state not listed falls through
			// to the generic failure text.
			switch(state)
			{
			//已经发送过好友请求了
			case 94:
				ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("S_WaitAgree"));
				break;
			
			case 25:
			case 24:
				ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("S_FriendNumLimit"));
				break;

			default:
				ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("OperateFail"));
				break;
			}
		}
    }
}
