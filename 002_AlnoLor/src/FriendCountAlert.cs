/*
 * Shows a badge counting pending friend invites, refreshed on each static invite-update event and
 * once at wake.
 */
using UnityEngine;

public class FriendCountAlert : MonoBehaviour 
{	
	public GameObject alert;
	public UILabel lblAlertNum;

	public void Awake () 
	{
		alert.SetActive(false);		
		FriendSystemManager.OnInviteDatasUpdate += FriendSystemManager_OnInviteDatasUpdate;
		FriendSystemManager_OnInviteDatasUpdate();
	}
	public void OnDestroy()
	{
		// The event is static, so without this the destroyed component would stay subscribed.
		FriendSystemManager.OnInviteDatasUpdate -= FriendSystemManager_OnInviteDatasUpdate;
	}
	private void FriendSystemManager_OnInviteDatasUpdate()
	{
		if(alert != null && lblAlertNum != null)
		{
			int count = FriendSystemManager.InviteRequestList.Count;
			if(count > 0)
			{
				alert.SetActive(true);
				lblAlertNum.text = count.ToString();
			}
			else
			{
				alert.SetActive(false);
			}
		}
	}

   
}
