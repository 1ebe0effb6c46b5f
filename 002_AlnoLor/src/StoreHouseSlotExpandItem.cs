/*
 * Shows the price of the next stock slot and buys it. refresh looks up the slot config whose index
 * equals the unlocked slot count, e.g. index 3 when three slots are unlocked. It shows the cost
 * view for a priced config and the free view otherwise, and runs again on every slot unlock event.
 * OnClickAddStockSlot checks and removes the price, logs it and asks StoreHouseManager to add the
 * slot.
 */
using UnityEngine;

public class StoreHouseSlotExpandItem : MonoBehaviour
{
	public GameObject free;
	public GameObject cost;
	public UILabel countText;
	public UISprite itemSp;
	StoreHouseManager.StockSlotConfig config;

	void Start()
	{
		StoreHouseManager.OnStoreHouseStockSlotUnlock += StoreHouseManager_OnStoreHouseStockSlotUnlock;
		refresh ();
    }

	public void OnDestroy()
	{
		StoreHouseManager.OnStoreHouseStockSlotUnlock -= StoreHouseManager_OnStoreHouseStockSlotUnlock;
    }

	void StoreHouseManager_OnStoreHouseStockSlotUnlock (int obj)
	{
		refresh ();
	}

	void refresh ()
	{
        // config is cached here and reused by OnClickAddStockSlot.
        config = MarketConfManager.instance.marketStockSlotConfig.Find(f => (f.index == StoreHouseManager.StockUnlockCount));

        if(config != null && !config.isFree)
        {
			cost.SetActive (true);
			free.SetActive (false);

			countText.text = "x" + config.unlockCount;
            itemSp.spriteName = config.unlockItem;
        }
        else
        {
			cost.SetActive (false);
			free.SetActive (true);
        }
	}

    public void OnClickAddStockSlot()
    {
		// No config for the next index: every slot there can be (StockMaxCount) is bought.
		if (config == null) {
			return;
		}

		if (InventoryHelper.Currency.GetCount (config.unlockItem) < config.unlockCount) {
			SVEngineNotifications.RaiseNeedMorePremiumCurrency ("AddStockSlot","AddStockSlot",config.unlockCount,null, false,config.unlockItem);
			return;
		}

		InventoryHelper.Currency.Remove(config.unlockItem, config.unlockCount);

		int keyLost = 0;
		int coinLost = 0;
		if (config.unlockItem == "key") {
			keyLost = config.unlockCount;
		} else if (config.unlockItem == "coin") {
			coinLost = config.unlockCount;
		}
		// The log carries 70000 plus the config index and the slot count after this purchase, e.g.
		// index 3 logs 70003 and 4.
		LogAnalyticsManager.instance.SendPurchaseQueueLog(70000 + config.index, StoreHouseManager.StockUnlockCount + 1, keyLost, coinLost);

        StoreHouseManager.AddStockSlot();
    }
}
