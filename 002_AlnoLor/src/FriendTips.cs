/*
 * Keeps a friend alert badge showing pending invite requests plus award messages. Start subscribes
 * to three update events and OnDestroy removes them, and each event simply recomputes the badge.
 */
using UnityEngine;

public class FriendTips : MonoBehaviour
{
	public GameObject _alertBadge;

	public UILabel lblAlert;

	// Use this for initialization
	void Start ()
	{
		_alertBadge.SetActive(false);
		FriendSystemManager.OnInviteDatasUpdate += InviteDatasUpdateCallback;
		SVEngineNotifications.AlertManagerUpdate += AlertUpdateCallback;
		AwardNetAssist.ReceiveAwardMessage += ReceiveAwarkMessageCallback;
		updateMsg();
	}

	private void InviteDatasUpdateCallback()
	{
		updateMsg();
	}

	private void AlertUpdateCallback()
	{
		updateMsg();
	}

	private void ReceiveAwarkMessageCallback(System.Collections.Generic.List<MessageAwardInfo> list)
	{
		updateMsg();
	}

	private void updateMsg ()
	{
		// Below curPriseLevel 7 the badge stays hidden whatever the counts are.
		if(DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 7) {
			_alertBadge.SetActive(false);
			return;
		}

		int num = FriendInviteAlert() + SystemMsgAlert();

		// A zero total hides the badge instead of showing 0.
		if (num > 0)
		{
			_alertBadge.SetActive(true);
			lblAlert.text = num.ToString();
		}
		else
		{
			_alertBadge.SetActive(false);
		}

	}

	private int FriendInviteAlert()
	{
		int num = 0;
		num = FriendSystemManager.InviteRequestList.Count;

		return num;
	}

	private int SystemMsgAlert()
	{
		int num = 0;
		num = AwardNetAssist.MsgNums;
		
		return num;
	}

	private void OnDestroy()
	{
		FriendSystemManager.OnInviteDatasUpdate -= InviteDatasUpdateCallback;
		SVEngineNotifications.AlertManagerUpdate -= AlertUpdateCallback;
		AwardNetAssist.ReceiveAwardMessage -= ReceiveAwarkMessageCallback;
	}
}
