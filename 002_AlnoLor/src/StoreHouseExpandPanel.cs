/*
 * Shows the warehouse capacity upgrade dialog and carries out the upgrade. Init fills in the
 * current and next level numbers. Unless the storehouse is at its top level, it also fills in the
 * current and next capacity and the price, both taken from level configs. OnClickExpand checks the
 * player's balance of the price item and removes it. It then raises the storage level, logs the
 * spend, closes the dialog, attaches a success toaster to the dialog's close callback and saves
 * the user data. Start and OnDestroy pair a HUD disperse tween with its reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreHouseExpandPanel : MonoBehaviour
{
	public UnityEngine.GameObject MaxTip;
    public UnityEngine.GameObject ExpandTip;

    public UILabel anountText;
    public UILabel nextAmountText;
    public UILabel unlockItemCount;
    public UISprite unlockItemSprite;

    public UILabel LvText;
    public UILabel NextLvText;

	// Use this for initialization
	public void Start () {
        Init();
        MarketHudTween.RaiseTween(HUDTweenType.disperse);
	}

    public void OnDestroy()
    {
		// The HUD reset is skipped while any other dialog is still open, so the HUD stays
		// dispersed for it.
		if (!SVUIManager.Instance.AnyOpenDialogs()) {
			MarketHudTween.RaiseReset (HUDTweenType.disperse);
		} 
    }
    public void OnClickExpand() {
       // The price comes from the current level's config, read before StorageLevelAdd raises the
       // level.
       var config =  StoreHouseManager.GetStorageConfigForLevel(-1);

	   if (InventoryHelper.Currency.GetCount (config.unlockItem) < config.unlockCount) {
			
		   SVEngineNotifications.RaiseNeedMorePremiumCurrency ("StoreHouseExpand","StoreHouseExpand",config.unlockCount,null, false,config.unlockItem);
			return;
		}

	   	InventoryHelper.Currency.Remove(config.unlockItem, config.unlockCount,"");

       StoreHouseManager.StorageLevelAdd();

		int keyLost = 0;
		int coinLost = 0;
		// Only key and coin are split out for the log; any other unlock item logs zero for both.
		if (config.unlockItem == "key") {
			keyLost = config.unlockCount;
		} else if (config.unlockItem == "coin") {
			coinLost = config.unlockCount;
		}
		// This runs after StorageLevelAdd, so the logged capacity is the new level's.
		LogAnalyticsManager.instance.SendWarehouseLog(61000, StoreHouseManager.GetStorageCountForLevel(-1), keyLost, coinLost);
		

        OnClickCancel();

        SVDialog dialog = this.gameObject.GetComponent<SVDialog>();
        // The toaster is tied to the dialog's close callback instead of being shown directly here.
        dialog.CloseDelegate += () =>
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("StockExpandSuccess"), 1.5f);
        };

        SVGameManager.Instance.SaveUserBlob(true, false);
		SocialNet.SendUserInfo ();
    }
    public void OnClickCancel() {
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }

    public void Init() {

        bool isMax = StoreHouseManager.isMaxLevel;

        // storageLevel is shown one-based: at storageLevel 0 the labels read 1 and 2.
        if (LvText != null) LvText.text = (StoreHouseManager.storageLevel+1).ToString();
        if (NextLvText != null) NextLvText.text = (StoreHouseManager.storageLevel + 2).ToString();

        // At max level only MaxTip shows, and no level config is read at all.
        if (isMax) {
            MaxTip.SetActive(true);
            ExpandTip.SetActive(false);
            return;
        }

        MaxTip.SetActive(false);
        ExpandTip.SetActive(true);

        // -1 requests the current level's config, the same call OnClickExpand uses for the price;
        // the next level is requested by explicit index.
        var config = StoreHouseManager.GetStorageConfigForLevel(-1);
        var next = StoreHouseManager.GetStorageConfigForLevel(StoreHouseManager.storageLevel+1);

        anountText.text = config.storage.ToString();
        nextAmountText.text = next.storage.ToString();
        unlockItemSprite.spriteName = config.unlockItem;
        unlockItemCount.text = config.unlockCount.ToString();
    }
}
