/*
 * Shows or hides the alert object depending on whether the market can be upgraded now. Alert needs
 * a market level below 10, a praise tier at or above the tier the next level's praise requires,
 * and enough of the next level's upgrade currency. The check runs in Start and again on praise,
 * level-up and coin or key currency events, and OnDestroy removes the same three handlers.
 */
using UnityEngine;
using DalsaVan;

public class MarketUpLevelAleat : MonoBehaviour
{
	public GameObject alert;

	void Start()
	{
		updateMsg ();
		MarketNotifications.MarketPraise += UpdateAleat;
		MarketNotifications.MarketLevelUp += OnlevelUp;
		SVEngineNotifications.InventoryCurrencyChangedEvent += this.SVEngineNotifications_InventoryCurrencyChangedEvent;
	}

	void SVEngineNotifications_InventoryCurrencyChangedEvent (string reason, string currency, int amount)
	{
		// Changes to any currency other than coin or key do not trigger a recheck.
		if(currency == "coin" || currency == "key"){
			updateMsg();
		}
	}
	void OnlevelUp  (MarketLevel level)
	{
		updateMsg ();
	}

	void UpdateAleat (int value)
	{
		updateMsg ();
	}

	bool albePay()
	{
		// Reads the upgrade cost from the config of level mMarketLevel + 1, e.g. level 3 reads the
		// upgradeItems of level 4.
		Currency.Item curent_amout = MarketConfManager.instance.GetMarketLevelConf ((MarketLevel)((int)Singleton<SuperMarketMgr>.Instance.mMarketLevel + 1)).upgradeItems;
		if (InventoryHelper.Currency.GetCount(curent_amout.key) >= curent_amout.amount) {
			return true;
		} else {
			return false;
		}
	}

	public bool Alert ()
	{
		bool isalert = false;
		// At level 10 or above, the next-level config is never read and the alert stays off.
		if ((int)Singleton<SuperMarketMgr>.Instance.mMarketLevel < 10) {
			int praiseCount = MarketConfManager.instance.GetPriseByLevel ((MarketLevel)((int)Singleton<SuperMarketMgr>.Instance.mMarketLevel+1));
			int praiseLevel = MarketConfManager.instance.GetPriseLevel(praiseCount);
			if (MarketConfManager.instance.GetPriseLevel (Singleton<SuperMarketMgr>.Instance.mPrise) >= praiseLevel && albePay ()) {
				isalert = true;
			}
		}
		return isalert;
	}

	void updateMsg ()
	{
		alert.SetActive (Alert ());
	}

	void OnDestroy()
	{
		MarketNotifications.MarketLevelUp -= OnlevelUp;
		MarketNotifications.MarketPraise -= UpdateAleat;
		SVEngineNotifications.InventoryCurrencyChangedEvent -= this.SVEngineNotifications_InventoryCurrencyChangedEvent;
	}
}
