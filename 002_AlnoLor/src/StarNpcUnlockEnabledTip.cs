/*
 * Shows an alert badge for star NPCs once the praise level reaches 3 and MarketTools.ViewStarNpc
 * is false. It re-checks on start and on three notifications.
 */
using UnityEngine;

public class StarNpcUnlockEnabledTip : MonoBehaviour
{
	public GameObject _alertBadge;

	void AutoUpdate()
	{
		// Below praise level 3 the badge stays hidden, whatever ViewStarNpc says.
		if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 3)
		{
			_alertBadge.SetActive(false);
			return;
		}
		_alertBadge.SetActive(!MarketTools.ViewStarNpc);
	}

    void OnDestroy()
    {
        SVEngineNotifications.AlertManagerUpdate -= AutoUpdate;
        MarketStarNpcManager.OnNpcUnlockedEvent -= MarketStarNpcManager_OnNpcUnlockedEvent;
        MarketNotifications.MarketPraise -= PriseChange;
    }

	void Start ()
	{
		AutoUpdate();
		// The handlers are removed in OnDestroy. The praise comes with the save, after this Start.
		SVEngineNotifications.AlertManagerUpdate += AutoUpdate;
		MarketStarNpcManager.OnNpcUnlockedEvent += MarketStarNpcManager_OnNpcUnlockedEvent;
		MarketNotifications.MarketPraise += PriseChange;
	}

	void MarketStarNpcManager_OnNpcUnlockedEvent()
	{
		AutoUpdate();
	}
	
	void PriseChange(int value)
	{
		AutoUpdate();
	}
}
