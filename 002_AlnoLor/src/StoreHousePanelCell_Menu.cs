/*
 * One cell in the storehouse menu grid, built on MarketGoodItem with the storage display turned
 * off. A click moves through several cases. On-rails tutorial clicks on goods 3001 grant
 * authorisation for free, and locked goods are refused. Authorised goods get a restock, guarded by
 * event end, storage capacity and free stock slots. Unauthorised goods are charged the
 * authorisation price in coin or key; the charge is logged, matching shelf data is linked to this
 * cell, the authorise event is raised and the user data is saved. OnClickDelete opens the panel's
 * count selector to remove stored units.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoreHousePanelCell_Menu : MarketGoodItem {


	public GameObject SelectGuidEffect;

	protected override void Start ()
	{
		// The flag is cleared before base.Start runs, so the base setup already sees it off.
		isShowStorage = false;
		base.Start ();
	}
	public override void GridItemCellSetUp (MarketGoodConf item)
	{
		base.GridItemCellSetUp(item);
        SetUp(item);
	}

	public void OnClickStock(){
		StoreHouseManager.RaiseStockGoods (m_param);
	}

	protected override void OnClick(){

		// Goods 3001 is authorised for free while the first-time tutorial is on rails. The flags,
		// the lock, authorise and stock buttons, and the label all switch to the authorised state,
		// and the particle effect plays.
		if (FTUEManager.IsOnRails () && cur_conf.id.Equals(3001) && !isAuthorize) {
			if (InfoToaster.Instance == null)
				MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("GoodsUnLocked"), 1.5f);
			isAuthorize = true;
			isLock = false;
			jiesuo.SetActive(false);
			shouquan.SetActive(false);
			jinhuo.SetActive(true);
            authorize.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZAuthorizeText");
            authorize.color = new Color(41f / 255f, 212 / 255f, 0f / 255f);
			StartCoroutine (playLiziEffect ());

			return;
		}
		if(isLock){
            if (InfoToaster.Instance == null)
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("GoodsUnLockedLevelNeed"), 1.5f);
            return;
		}
		//授权
		if(isAuthorize){
			// Authorised epic goods cannot be restocked once the event has ended.
			if (cur_conf.IsEpicGoods && EpicGiftManager.instance.IsEnd) {
				MarketTools.ShowMarketToaster (LanguageConfManager.Instance.GetLanguageStrByKey ("活动结束"), 1.5f);
				return;
			}
			// Outside the storehouse quest's order, a restock is refused when stored items plus one
			// more batch would exceed capacity; the expand dialog is then offered.
			if (!MarketGuideManager.IsQuestRunning("QST_FTUE_StorageHouse_1") && StoreHouseManager.TotalItemCount + StoreHouseManager.StockCount > StoreHouseManager.GetStorageCountForLevel(-1)) {
				MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("StockStorehouseFull"), 1.5f);
				StoreHouseManager.ShowStoreHouseExpandPanel();
				return;
			}

            // Each active stock holds one slot. When all unlocked slots are busy, the slot expand
            // panel is offered, but only while more slots can still be bought.
            if(StoreHouseManager.StoreHouseStockList.Count >= StoreHouseManager.StockUnlockCount){
				MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("StockStoreSlotUsingFull"), 1.5f);
				if(StoreHouseManager.StockUnlockCount < StoreHouseManager.StockMaxCount){
                    StoreHouseManager.ShowStoreHouseStockExpandPanel();
				}
				return;
            }


            // StockCount is passed as the batch size, the same amount the capacity check above
            // added. On success the goods are recorded on the panel, the stock event is raised and
            // any open stock panel is closed.
            MarketShelf.Restock(cur_conf, () =>
            {
                StoreHousePanel.instance.stockGoodConf = cur_conf;
                StoreHouseManager.RaiseStockGoods(cur_conf);

                if (StoreHouseStockPanel.instance != null)
                {
                    SVUIManager.Instance.CloseDialog(StoreHouseStockPanel.instance.gameObject);
                }

            },StoreHouseManager.StockCount);
		}else{
            // Unauthorised epic goods are never charged here: the event dialog opens and the
            // storehouse panel closes.
            if (cur_conf.IsEpicGoods)
            {
				EpicGiftManager.ShowDialog();
                if (StoreHousePanel.instance.gameObject != null)
                {
                    SVUIManager.Instance.CloseDialog(StoreHousePanel.instance.gameObject);
                }
                return;
            }
			// authorizeByCoin picks both the currency and the price field: coin uses
			// authorizeCoin, and key uses authorizeDiamond.
			string costType = cur_conf.authorizeByCoin ? "coin" : "key";
			int cost = cur_conf.authorizeByCoin ? cur_conf.authorizeCoin : cur_conf.authorizeDiamond;

			if (InventoryHelper.Currency.GetCount (costType) < cost) {
				SVEngineNotifications.RaiseNeedMorePremiumCurrency ("GoodsPrise","GoodsPrise", cost, null, false,costType);
				return;
			}
			InventoryHelper.Currency.Remove(costType, cost);

			int keyLost = 0;
			int coinLost = 0;
			if (cur_conf.authorizeByCoin == false) {
				keyLost = cost;
			} else {
				coinLost = cost;
			}
			// The log id is 20000 plus the goods id, e.g. goods 3001 logs 23001.
			LogAnalyticsManager.instance.SendGoodsLog(20000 + cur_conf.id, cur_conf.level, keyLost, coinLost, 0);

			if (costType.Equals ("coin")) {
				GameCenter.Instance.SendPageTypeLog (
					(int)GameCenter.GamePage.DetailPage, 
					((int)GameCenter.Action.ShouQuan).ToString(), 
					"商品授权："+cur_conf.name+",花费" + cost + "金币" , "");
			} else {
				GameCenter.Instance.SendPageTypeLog (
					(int)GameCenter.GamePage.DetailPage, 
					((int)GameCenter.Action.ShouQuan).ToString(), 
					"商品授权："+cur_conf.name+",花费" + cost + "现金" , "");
			}
			// Every shelf entry with this goods id gets this cell as its authorize value.
			var datas = DalsaVan.Singleton<SuperMarketMgr>.Instance.shelfGoodsDatas.FindAll (v => v.id == cur_conf.id);
			datas.ForEach (i => {
				i.authorize = this;
			});
			RaiseAuthorize();

            SVGameManager.Instance.SaveUserBlob(true, false);
			SocialNet.SendUserInfo ();

		}
	}
    public void OnClickDelete()
    {
        var countselector = StoreHousePanel.instance.CountSelector;
        // The selector is placed at this cell's position in the selector parent's local space, and
        // its maximum is the stored count of m_param. The count the player chooses is removed from
        // storage.
        countselector.ShowCountSelector(count => {
            StoreHouseManager.removeFromStorage(this.m_param, count);
        }, countselector.transform.parent.InverseTransformPoint(this.transform.position), StoreHouseManager.HaveStorageCount(m_param), m_param.NameForCureentLanguage());

    }


    internal void ShowSelectEffect()
    {
        if (SelectGuidEffect != null)
        {
            SelectGuidEffect.SetActive(true);
        }
    }
}
