using UnityEngine;

public class StarNpcUnlockEnabledTip : MonoBehaviour
{
	public GameObject _alertBadge;

	/// <summary>
	/// The badge is hidden below prise level 3; otherwise it shows until the star NPC view has been
	/// seen.
	/// </summary>
	void AutoUpdate()
	{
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
    }

	void Start ()
	{
		AutoUpdate();
		// The handler is removed in OnDestroy.
		SVEngineNotifications.AlertManagerUpdate += AutoUpdate;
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
