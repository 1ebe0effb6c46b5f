/*
 * Drives one cell of the supermarket goods grid and a small goods-upgrade dialog. SetUp must run
 * first: it stores the good's config, works out whether the good is licensed and fills names,
 * icons, restock time and price totals. Start then reads those values to pick one of three button
 * states (restock or pick-up, buy a license, or locked), and subscribes to storehouse count
 * changes and to a static license event. OnClick routes a tap to a tutorial grant, a status toast,
 * restocking from storage, the storehouse panel, the gift dialog or a paid license. Update
 * animates restock progress and a sale countdown, and RefreshCount keeps the storage badge in step
 * with StoreHouseManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;
 
/// <summary>
/// Cell for one MarketGoodConf. With a shelf set it shows shelf restock data; with shelf null it
/// falls back to the storehouse stock count.
/// </summary>
public class MarketGoodItem: GridItemCreatorCellBase<MarketGoodConf> {
    public UILabel desc;
    public UISprite icon;
    /// <summary>
    /// Extra sprites that SetUp gives the same localized icon name as the main icon.
    /// </summary>
    public UISprite[] icons;
    public UILabel authorize;
    public UILabel retockTime;
    public UILabel lblRewardPrise;
    public UILabel retockNum;
    public UILabel sellTotalPrice;
    public UILabel retockTotalPrice;
    /// <summary>
    /// May be null. SetUp then takes the restock count from StoreHouseManager.StockCount and hides
    /// the hot-sell badge, and Start and Update skip their shelf-only steps.
    /// </summary>
    public MarketShelf shelf;
    public MarketGoodConf cur_conf;
    /// <summary>
    /// Shelf-side data for this good, set only when SetUp receives an offer. OnClick reads it
    /// without a null check, so taps assume it was given.
    /// </summary>
    private MarketShelfGoodData cur_offer;
    public GameObject jiesuo;

    public GameObject shouquan;
    public GameObject giftShouquan;
    public GameObject jinhuo;
    public GameObject tihuo;
    public GameObject jinhuoProgress;
    public UISprite jinhuoProcess;
    public GameObject hotsellGo;
    public GameObject lizi;
    public UILabel StorageCountText;
    public GameObject DeleteEnableBtn;
    public GameObject DeleteDisableBtn;
    public UILabel limitTimeTips;

    public UnityEngine.GameObject btn_JinHuo;
    /// <summary>
    /// Copied from the config in Start so Update knows whether to refresh the countdown label.
    /// </summary>
    private bool isEpicGoods;
    /// <summary>
    /// Starts true. Start clears it once the good is licensed or needs no license, or once the
    /// license button is offered. RefreshCount uses it to decide whether to show the lock badge.
    /// </summary>
    protected bool isLock = true;

    /// <summary>
    /// 原始拥有量
    /// </summary>
    protected bool isShowStorage = true;

    /// <summary>
    /// Set by SetUp from the shelf goods data, by a tutorial tap in OnClick, or by OnAuthorize when
    /// a license is bought.
    /// </summary>
    protected bool isAuthorize = false;

    /// <summary>
    /// Seconds since the countdown label was last refreshed; Update resets it after about 0.5 s.
    /// </summary>
    private float timer;
    public GameObject StorageItem;
    public GameObject LockItem;

    /// <summary>
    /// Label colour for licensed goods, as RGB 0–255 values divided by 255; 41/255 gives about
    /// 0.16.
    /// </summary>
    public Color Color0 = new Color(41f / 255, 212f / 255, 0);
    /// <summary>
    /// Grey label colour for goods that are not licensed.
    /// </summary>
    public Color Color1 = new Color(169f / 255, 169f / 255, 169f / 255);


    /// <summary>
    /// Reads cur_conf directly, so SetUp must already have run on this cell. Handlers added here
    /// are removed in OnDestroy.
    /// </summary>
    protected virtual void Start() {
        StoreHouseManager.OnStoreHouseStorageCountChange += StoreHouseManager_OnStoreHouseStorageCountChange;
        OnAuthorizeEvt += MarketGoodItem_OnAuthorizeEvt;

        // During the on-rails tutorial, press and drag are no longer forwarded, so the grid cannot
        // be scrolled away from the guided button.
        if (FTUEManager.IsOnRails() && this.GetComponent<UIForwardEvents>() != null)
        {
            this.GetComponent<UIForwardEvents>().onPress = false;
            this.GetComponent<UIForwardEvents>().onDrag = false;
        }
        if (cur_conf.IsEpicGoods)
        {
            isEpicGoods = true;
            if (EpicGiftManager.instance.IsEnd)
            {
                this.limitTimeTips.text = LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftTimeEnd");
            }
            else
            {
                // Writes the remaining sale time once here; Update refreshes it about every half
                // second after that.
                this.limitTimeTips.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftSellTime"), SVTime.SecondsAsFormattedStringShort((int)SVTime.CountDownTime(EpicGiftManager.EndTime), GameCenter.Instance.GameLanguage));
            }
        }
        else
        {
            this.limitTimeTips.text = string.Empty;
        }

        // Stock in the storehouse only counts while this cell has a shelf.
        bool isStoreSelect = shelf != null &&StoreHouseManager.IsHaveStorage(cur_conf);
        // First state: the good can be restocked or picked up. This holds when storage is shown
        // and has stock, or when the good is licensed or needs no license.
        if ((isStoreSelect && isShowStorage) || (isAuthorize || !cur_conf.needAuthorize))
        {
            // With stored units the pick-up button replaces the restock button; tihuo may be
            // missing on some prefabs, hence the null checks.
            if (isStoreSelect)
            {
                if (tihuo !=null)
                {
                    tihuo.SetActive(true);
                }
                jinhuo.SetActive(false);
            }
            else
            {
                jinhuo.SetActive(true);
                if (tihuo != null)
                {
                    tihuo.SetActive(false);
                }
            }
            jiesuo.SetActive(false);
            shouquan.SetActive(false);
            giftShouquan.SetActive(false);
            if (cur_offer != null)
            {
                // If this good is the one the shelf is restocking right now, show the progress bar
                // instead of the restock button.
                if (cur_offer.id == shelf.shelfOffer.cur_goodId && shelf.shelfOffer.state == MarketShelfState.Restock)
                {
                    jinhuo.SetActive(false);
                    jinhuoProgress.SetActive(true);
                }

                // Stock alone does not license the good. The offer is unlocked only when a license
                // is present or not needed.
                if (isAuthorize || !cur_conf.needAuthorize)
                {
                    cur_offer.isLock = false;
                    cur_offer.authorize = true;
                }
            }
            // A storage-only good keeps isLock true, so RefreshCount can still show the lock badge
            // once its stock runs out.
            if (isAuthorize || !cur_conf.needAuthorize)
            {
                isLock = false;
            }
        }
        else if (cur_conf.unlockPrise <= DalsaVan.Singleton<SuperMarketMgr>.Instance.mPrise && !isAuthorize && cur_conf.needAuthorize)
        {
            jiesuo.SetActive(false);

            if (cur_conf.IsEpicGoods)
            {
                giftShouquan.SetActive(true);
                shouquan.SetActive(false);
            }
            else
            {
                giftShouquan.SetActive(false);
                shouquan.SetActive(true);
                // Looks up the price label and currency icon by child name on the license button.
                // A missing child would make GetComponent fail.
                UILabel authorizeValue = shouquan.transform.Find("Label_number").GetComponent<UILabel>();
                UISprite authorizeIcon = shouquan.transform.Find("Icon_number").GetComponent<UISprite>();
                // Shows the coin price or the diamond price and a matching "coin" or "key" sprite,
                // depending on authorizeByCoin.
                authorizeValue.text = cur_conf.authorizeByCoin ? cur_conf.authorizeCoin.ToString() : cur_conf.authorizeDiamond.ToString();
                authorizeIcon.spriteName = cur_conf.authorizeByCoin ? "coin" : "key";
            }


            jinhuo.SetActive(false);
            if (tihuo != null)
            {
                tihuo.SetActive(false);
            }

            // Reaching the threshold unlocks the good even before it is licensed, so OnClick takes
            // the purchase path instead of the locked toast.
            if (cur_offer != null)
            {
                cur_offer.isLock = false;
            }
            isLock = false;
        }
        else
        {
            jiesuo.SetActive(true);
            shouquan.SetActive(false);
            giftShouquan.SetActive(false);
            jinhuo.SetActive(false);
            if (tihuo != null)
            {
                tihuo.SetActive(false);
            }
            UILabel multipleValue = jiesuo.transform.Find("Label_mul").GetComponent<UILabel>();
            UISprite multipleIcon = jiesuo.transform.Find("icon").GetComponent<UISprite>();
            // The level is split into bands of five, each with its own sprite, and the label shows
            // the position inside the band. For example 7 gives "X2" with the second sprite and 23
            // gives "X3" with the fifth. Above 25 no branch matches and the label keeps its
            // previous text.
            int multiple = MarketConfManager.instance.GetPriseLevel(cur_conf.unlockPrise);
            if (multiple <= 5)
            {
                multipleValue.text = "X" + multiple;
                multipleIcon.spriteName = "hongxin";
            }
            else if (multiple <= 10)
            {
                multipleValue.text = "X" + (multiple - 5);
                multipleIcon.spriteName = "zuanshi";
            }
            else if (multiple <= 15)
            {
                multipleValue.text = "X" + (multiple - 10);
                multipleIcon.spriteName = "yinguang";
            }
            else if (multiple <= 20)
            {
                multipleValue.text = "X" + (multiple - 15);
                multipleIcon.spriteName = "huangguan";
            }
            else if (multiple <= 25)
            {
                multipleValue.text = "X" + (multiple - 20);
                multipleIcon.spriteName = "ziguan";
            }
        }

        // Runs after isLock is final, because RefreshCount reads it to choose between the lock
        // badge and the storage count.
        RefreshCount();
    }

    /// <summary>
    /// 授权信息
    /// </summary>
    /// <param name="obj"></param>
    private void MarketGoodItem_OnAuthorizeEvt(MarketGoodConf obj)
    {
        // The event is static and goes to every live cell, so only cells showing the same good id
        // react.
        if (obj.id == this.cur_conf.id)
        {
            OnAuthorize();
        }
    }


	/// <summary>
	/// The event is static and would keep references to destroyed cells, so both handlers added in
	/// Start are removed here.
	/// </summary>
	protected virtual void OnDestroy()
	{
		StoreHouseManager.OnStoreHouseStorageCountChange -= StoreHouseManager_OnStoreHouseStorageCountChange;
		OnAuthorizeEvt -= MarketGoodItem_OnAuthorizeEvt;
	}

    /// <summary>
    /// 防止切换语言
    /// </summary>
    public void SetUp(MarketGoodConf conf, MarketShelfGoodData _offer = null) {
		// A shelf goods entry for this id that is already licensed means the good is licensed. The
		// passed offer is marked too, so the two stay consistent.
		MarketShelfGoodData list = SuperMarketMgr.Instance.shelfGoodsDatas.Find((MarketShelfGoodData v) => {
			const bool authorize = true;
			return v.id == conf.id && v.authorize == authorize;
		});

		if (list != null) {
			if (_offer != null) {
				_offer.authorize = true;
			}
			isAuthorize = true;
		}

        cur_conf = conf;
        desc.text = cur_conf.NameForCureentLanguage();
        // Appends the icon name to the GameObject name. The tutorial check below compares against
        // the name with this suffix, so this line must run first.
        name += cur_conf.icon;
        // Button names carry the icon so tutorial guides can find the button for a particular
        // good.
        jinhuo.name = "btn_JinHuo_" + cur_conf.icon;
		tihuo.name = "btn_TiHuo_" + cur_conf.icon;
        shouquan.name = "btn_ShouQuan_" + cur_conf.icon;
        // In the tutorial, the cell the restock panel last recorded as clicked gets a fixed guide
        // name on its restock button.
        if (FTUEManager.IsOnRails() && btn_JinHuo != null && MarketRestockPanel.Instance != null && MarketRestockPanel.Instance.CurClickRestoreGood != null && cur_conf == MarketRestockPanel.Instance.CurClickRestoreGood.cur_conf)
        {
            btn_JinHuo.name = "btn_JinHuo_Guide";
        }
        icon.spriteName = cur_conf.IconForCurrentLanguage();

        foreach (var item in icons) {
            item.spriteName = cur_conf.IconForCurrentLanguage();
        }

		// hack 不设置atlas sprite会变形
		try {
			icon.transform.localScale = new Vector3(icon.GetAtlasSprite().outer.width, icon.GetAtlasSprite().outer.height, 1);
		} catch (Exception ex) {
			LtLog.Info(ex.Message);
		}
		
        if (_offer != null) {
            cur_offer = _offer;
            // The shelf's current level data is fetched here, but only restockNum from the shelf
            // config is stored on the offer.
            List<goodsData> goodsDatas = MarketConfManager.instance.GetShelfLevelDataByIdLevel(shelf.shelfOffer.id, (int)shelf.shelfOffer.level).goodData;
            // 假设进货个数是一致的
            cur_offer.totalNum = shelf.shelfConf.restockNum;
        }


        //第一次授权
		if (!MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_04") && gameObject.name.Equals("shangping(Clone)binggan")) {
			if (cur_offer != null) {
				cur_offer.authorize = false;
			}

			isAuthorize = false;
		}

        bool isStoreSelect = shelf != null && StoreHouseManager.IsHaveStorage(cur_conf);
        // Storage only affects the label when this cell shows storage; the same rule drives
        // Start's first state.
        isStoreSelect = isStoreSelect && isShowStorage;

        // The label shows licensed in green in the same cases that Start treats as restockable.
        if (isStoreSelect || isAuthorize || !cur_conf.needAuthorize)
        {
            authorize.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZAuthorizeText");
            authorize.color = Color0;
        }
        else
        {
            authorize.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZUnAuthorizeText");
            authorize.color = Color1;
        }

        //加成效果
        int rate = MarketSkillManager.Instance.GetRate(SkillEffectType.JinhuoShijian);
        // Shortens the restock time by the skill rate as a percentage. For example 600 s with rate
        // 20 gives 600 × 0.8 = 480 s. Convert.ToInt32 rounds any fraction to the nearest whole
        // second.
        string restockTimeText = SVTime.SecondsAsFormattedStringNew(System.Convert.ToInt32(cur_conf.timeConsuming * (1f - rate / 100f)), GameCenter.Instance.GameLanguage);
        retockTime.text = restockTimeText;

        int num = 0;
        if (shelf != null) {
            num = shelf.shelfConf.restockNum;
            // The hot-sell badge appears only while the shelf is in HotSell and is selling this
            // very good.
            hotsellGo.SetActive(shelf.ShelfState() == MarketShelfState.HotSell && shelf.shelfOffer.cur_goodId == cur_conf.id);
        } else {
            num = StoreHouseManager.StockCount;
            hotsellGo.SetActive(false);
        }
        retockNum.text = num.ToString();

        // Totals are per-unit values times num. For example num 10 and restockPrice 2.5 give 25.
        retockTotalPrice.text = System.Convert.ToInt32(num * cur_conf.restockPrice).ToString();

        if (cur_offer != null) {
            // Copies the config price onto the offer, so both branches show the same total.
            cur_offer.sellingPrice = cur_conf.sellPrice;
            sellTotalPrice.text = (num * cur_offer.sellingPrice).ToString();
        } else {
            sellTotalPrice.text = (num * cur_conf.sellPrice).ToString();
        }

        lblRewardPrise.text = (num * conf.rewardPrise).ToString();


    }

    private void OnClickBtn() {
        OnClick();
    }


    /// <summary>
    /// Static, so one license purchase notifies every live cell. Each handler filters by conf id,
    /// so only cells showing the same good react, including the one that was clicked. The purchase
    /// grants its FistAuthGoodsCount units once, here, however many cells show the good (the
    /// storehouse menu is open over the restock panel).
    /// </summary>
    private static event Action<MarketGoodConf> OnAuthorizeEvt;

    /// <summary>
    /// Adds the license units before firing the event, so RefreshCount inside each OnAuthorize
    /// already sees them.
    /// </summary>
    protected void RaiseAuthorize()
    {
        StoreHouseManager.addToStorage(cur_conf, GlobalConfigSingleton.config.FistAuthGoodsCount);
        if (OnAuthorizeEvt != null)
        {
            OnAuthorizeEvt(cur_conf);
        }
    }


    protected virtual void OnClick()
    {
        // Storage is checked before any units are added below. In the tutorial branch,
        // isStoreSelect therefore still reflects the stock from before the 20-unit grant.
        bool isStoreSelect = shelf != null && StoreHouseManager.IsHaveStorage(cur_conf);
        bool isStoreShow = isStoreSelect && isShowStorage;


        // Records this cell so SetUp can rename its restock button during the tutorial.
        MarketRestockPanel.Instance.CurClickRestoreGood = this;
        // Tutorial grant for one fixed good id: it licenses the good locally and adds 20 units.
        // RaiseAuthorize is not used, so other cells are not notified and no currency is charged.
        if (FTUEManager.IsOnRails() && cur_conf.id.Equals(3001) && !cur_offer.authorize)
        {
            if (InfoToaster.Instance == null)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("GoodsUnLocked"), 1.5f);
            }

            cur_offer.authorize = true;

            cur_offer.isLock = false;

            jiesuo.SetActive(false);
            shouquan.SetActive(false);
            giftShouquan.SetActive(false);
            jinhuo.SetActive(true);
            authorize.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZAuthorizeText");

            isAuthorize = true;
            authorize.color = Color0;
            StartCoroutine(playLiziEffect());
            StoreHouseManager.addToStorage(cur_conf, 20);

            if (isStoreSelect)
            {
                if (tihuo != null)
                {
                    tihuo.SetActive(true);
                }
                jinhuo.SetActive(false);
            }
            else
            {
                jinhuo.SetActive(true);
                if (tihuo != null)
                {
                    tihuo.SetActive(false);
                }
            }

            
            RefreshCount();

        }
        else if (cur_offer.isLock && !isStoreShow)
        {
            if (InfoToaster.Instance == null)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("GoodsUnLockedLevelNeed"), 1.5f);
            }
            return;
        }
        else
        {
            // Licensed goods, or goods with visible stock, act according to the shelf state. A
            // good needing a license falls through to the gift dialog or the purchase branch.
            if (cur_offer.authorize || (isStoreShow))
            {
                // Restocking or selling on the shelf only shows a toast; nothing changes.
                if (shelf.shelfOffer.state == MarketShelfState.Restock)
                {
                    if (InfoToaster.Instance == null)
                    {
                        MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZRestocking"), shelf.cur_GoodsConf.NameForCureentLanguage()), 1.5f);
                    }
                }
                else if (shelf.shelfOffer.state == MarketShelfState.Restock)
                {
                    if (InfoToaster.Instance == null)
                    {
                        MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZRestock"), 1.5f);
                    }
                }
                else if (shelf.shelfOffer.state == MarketShelfState.OnSell)
                {
                    if (InfoToaster.Instance == null)
                    {
                        MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZSelling"), shelf.cur_GoodsConf.NameForCureentLanguage()), 1.5f);
                    }
                }
                else if (isStoreSelect)
                { 
                    int actCount = StoreHouseManager.removeFromStorage(cur_conf, cur_offer.totalNum);
                    shelf.RestockFromStorage(cur_conf, cur_offer, actCount);
                    MarketRestockPanel.Instance.Close();

                    MainTask nowTaskJJ = MainTaskManager.instance.GetCurMainTaskByKind((int)MainTaskType.SellGoods);
                    // Counts toward the current sell-goods main task only when that task's name,
                    // read as an integer, equals this good's id.
                    if (nowTaskJJ != null && System.Convert.ToInt32(nowTaskJJ.taskName) == this.cur_conf.id)
                    {
                        MainTaskManager.instance.setTaskGoodsShangjia(this.cur_conf.id, 1);
                    }
                    EpicGiftManager.instance.RecordTask((int)EpicTaskType.GOODS_INIT);
                    EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.超市上货);
                    
                    SVGameManager.Instance.SaveUserBlob(true);
                }
                else
                {
                    // If neither storehouse tutorial quest is done, the first one starts and the
                    // pick-up button is renamed so the guide can point at it.
                    var quest1 = SVQuestManager.Instance.GetQuest("QST_FTUE_StorageHouse_1");
                    var quest2 = SVQuestManager.Instance.GetQuest("QST_FTUE_StorageHouse_2");
                    if (!MarketGuideManager.IsQuestCompleted(quest1) && !MarketGuideManager.IsQuestCompleted(quest2))
                    {
                        SuperMarket.Instance._quest = quest1;
                        LocalMonitor.cur_quest = quest1;
                        MarketGuideManager.StartQuest(quest1);

                        tihuo.name = "btn_tihuo_Guide";

                    } 

                    // Without stock, the tap opens the storehouse panel for this good.
                    StoreHouseManager.ShowStoreHousePanel(cur_conf);
                }
            }
            else if (cur_conf.IsEpicGoods)
            {
                // Gift goods are licensed through the gift dialog, so the restock panel is closed
                // behind it.
                EpicGiftManager.ShowDialog();
                if (MarketRestockPanel.Instance.gameObject != null)
                {
                    SVUIManager.Instance.CloseDialog(MarketRestockPanel.Instance.gameObject, false);
                }
            }
            else
            {
                // The currency key is "coin" or "key", the same choice Start uses for the price
                // shown on the license button.
                var authorizeConsume = cur_conf.authorizeByCoin ? "coin" : "key";
                var authorizeValue = cur_conf.authorizeByCoin ? cur_conf.authorizeCoin : cur_conf.authorizeDiamond;
                // If funds are short, a request for more of that currency is raised and nothing is
                // deducted.
                if (InventoryHelper.Currency.GetCount(authorizeConsume) < authorizeValue)
                {
                    SVEngineNotifications.RaiseNeedMorePremiumCurrency("GoodsPrise", "GoodsPrise", authorizeValue, null, false, authorizeConsume);
                    return;
                }
                InventoryHelper.Currency.Remove(authorizeConsume, authorizeValue, string.Empty);
                int keyCost = 0;
                int coinCost = 0;
                // Splits the cost into key and coin amounts for the analytics call, which takes
                // them as separate arguments.
                if (authorizeConsume == "key")
                {
                    keyCost = authorizeValue;
                }
                else if (authorizeConsume == "coin")
                {
                    coinCost = authorizeValue;
                }
                LogAnalyticsManager.instance.SendGoodsLog(20000 + cur_conf.id, 1, keyCost, coinCost, 0);

                SuperMarketMgr.Instance.SaveConsumeLog(ConsumeType.Authorize, authorizeValue, 1, authorizeConsume);

                if (authorizeConsume.Equals("coin"))
                {
                    GameCenter.Instance.SendPageTypeLog(2, ((int)MenuUrlType.market).ToString(), "商品授权：" + cur_conf.name + ",花费" + authorizeValue + "金币");
                }
                else
                {
                    GameCenter.Instance.SendPageTypeLog(2, ((int)MenuUrlType.market).ToString(), "商品授权：" + cur_conf.name + ",花费" + authorizeValue + "现金");
                }
                // Marks every shelf goods entry for this id, so SetUp's licence lookup finds one
                // from now on.
                var listGood = SuperMarketMgr.Instance.shelfGoodsDatas.FindAll((MarketShelfGoodData v) => {
                    return v.id == cur_conf.id;
                   
                });
                listGood.ForEach(i => { i.authorize = this; });

                // Adds the license units and notifies the cells of this good; after that the
                // progress is saved and sent.
                RaiseAuthorize();

                SVGameManager.Instance.SaveUserBlob(true);

                SocialNet.SendUserInfo();

            }
        }
    }

    /// <summary>
    /// Applies a newly bought license (its units are already in storage). It switches the cell to
    /// the JinHuo state and shows the license popup. Every cell of the good runs this once per event.
    /// </summary>
    private void OnAuthorize()
    {
        isAuthorize = true;
        // Refreshes the storehouse panel only if it is open, because it may be shown above the
        // restock panel.
        if (StoreHousePanel.instance != null)
        {
            StoreHousePanel.instance.RefreshStorageCount();
        }
        authorize.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZAuthorizeText");
        authorize.color = Color0;

        jiesuo.SetActive(false);
        shouquan.SetActive(false);
        giftShouquan.SetActive(false);
        jinhuo.SetActive(true);
        StartCoroutine(playLiziEffect());

        // Shows the shared HUD popup with the localized license-success text for this good.
        MarketHud.Instance.LevelUpShow.SetActive(true);
        MarketHud.Instance.LevelUpShow.GetComponent<MarketLevelUpShow>().SetUp(TrucksEffectType.ShouQuan, string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZlicenseSuccess"), cur_conf.NameForCureentLanguage()));
        RefreshCount();
    }

    /// <summary>
    /// Restock progress runs only for a licensed shelf cell whose time label is visible.
    /// </summary>
    private void Update() {
        if (shelf != null && isAuthorize && retockTime.gameObject.activeSelf) {
            if (shelf.ShelfState() == MarketShelfState.Restock) {
                float _percent = 0;
                // GetRestockRemainTime returns the label text and gives a progress fraction
                // through _percent.
                string time = shelf.GetRestockRemainTime(out _percent);

                // While below 1 the fraction fills the bar. At 1 or more the restock is finished,
                // the shelf is told and the restock button returns.
                if (_percent < 1f) {
                    jinhuoProcess.fillAmount = _percent;
                    retockTime.text = time;
                } else {
                    retockTime.text = "进货结束";
                    shelf.RestockComplete();
                    jinhuoProgress.SetActive(false);
                    jinhuo.SetActive(true);
                }
            }
        }
        if (isEpicGoods)
        {
            timer += Time.deltaTime;
            // Refreshes about every 0.5 s instead of every frame. The reset to 0 drops the extra
            // time, so the interval can run slightly over half a second.
            if (timer > 0.5f)
            {
                timer = 0;
                if (!EpicGiftManager.instance.IsEnd)
                {
                    this.limitTimeTips.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftSellTime"), SVTime.SecondsAsFormattedStringShort((int)SVTime.CountDownTime(EpicGiftManager.EndTime), GameCenter.Instance.GameLanguage));
                }
                else
                {
                    this.limitTimeTips.text = LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftTimeEnd");
                }
            }
        }
    }

    protected IEnumerator playLiziEffect() {
        // Plays the particle system with its children, then after two seconds calls Play again
        // without them.
        lizi.GetComponent<ParticleSystem>().Play(true);
        yield return new WaitForSeconds(2f);
        lizi.GetComponent<ParticleSystem>().Play(false);
    }

    /// <summary>
    /// Storage changes arrive for all goods, so only changes for this good's id trigger a refresh.
    /// </summary>
    private void StoreHouseManager_OnStoreHouseStorageCountChange(StoreHouseManager.StoreHouseGoods arg1, int arg2) {
        if (arg1.GoodsId == cur_conf.id) {
            RefreshCount();
        }
    }

    /// <summary>
    /// Chooses between the lock badge and the storage count, and turns the delete button on or off
    /// based on stock.
    /// </summary>
    protected void RefreshCount() {
        int count = StoreHouseManager.HaveStorageCount(cur_conf);
        // An empty stock shows the lock badge only while the good is locked or unlicensed. A
        // licensed good shows a count of 0 instead.
        if (count <= 0 && isShowStorage) {
            if (isLock || !isAuthorize) {
                if (StorageItem != null) {
                    StorageItem.SetActive(false);
                }
                if (LockItem != null) {
                    LockItem.SetActive(true);
                }
                return;
            }
        }
        if (StorageItem != null) {
            StorageItem.SetActive(true);
        }
        if (LockItem != null) {
            LockItem.SetActive(false);
        }
        if (StorageCountText != null) {
            StorageCountText.text = count.ToString();
        }

        // Deleting is allowed only with stock above zero, and only when both button variants exist
        // on the prefab.
        if (count > 0)
        {
            if (DeleteEnableBtn != null && DeleteDisableBtn != null)
            {
                DeleteEnableBtn.SetActive(true);
                DeleteDisableBtn.SetActive(false);
            }
        }
        else
        {
            if (DeleteEnableBtn != null && DeleteDisableBtn != null)
            {
                DeleteEnableBtn.SetActive(false);
                DeleteDisableBtn.SetActive(true);
            }
        }
    }
}

/// <summary>
/// Dialog comparing a good's current level with the next one, by icon, sell price and stars, and
/// charging the upgrade cost.
/// </summary>
public class MarketGoodsUpGradeDetails : MonoBehaviour
{
    private MarketGoodConf goodsConf;
    private Action upgradeCallback;
    public GoodsUpgradeInfo CurrentInfo;
    public GoodsUpgradeInfo NextInfo;
    public UILabel lblCost;

    /// <summary>
    /// A null config leaves the dialog unchanged. The callback runs only after a successful payment
    /// in OnUpGrade.
    /// </summary>
    public void SetUp(MarketGoodConf conf, Action callback = null)
    {
        if (conf == null)
        {
            return;
        }

        this.goodsConf = conf;
        this.upgradeCallback = callback;
        updateMsg();
    }

    private void updateMsg()
    {
        if (lblCost != null)
        {
            lblCost.text = this.goodsConf.upgradeCost.amount.ToString();
        }

        UISpriteExtensions.SetSprite(CurrentInfo.icon, goodsConf.IconForCurrentLanguage());

        if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
        {
            // The next-level icon is set only below level 3; from level 3 on it keeps its previous
            // sprite. Chinese uses iconStr, other languages use iconUSStr.
            if (goodsConf.level < 3)
            {
                string iconStr = string.Empty;
                // Picks the entry at the current level, which is the next level's icon because
                // levels count from 1. For example "a|b|c" at level 1 gives "b". A shorter list
                // falls back to entry 0.
                string[] iconstrData = goodsConf.iconStr.Split('|');
                if (iconstrData.Length > goodsConf.level)
                {
                    iconStr = iconstrData[goodsConf.level];
                }
                else
                    iconStr = iconstrData[0];
                UISpriteExtensions.SetSprite(NextInfo.icon, iconStr);
            }
        }
        else
        {
            if (goodsConf.level < 3)
            {
                string iconStr = string.Empty;
                string[] iconstrData = goodsConf.iconUSStr.Split('|');
                if (iconstrData.Length > goodsConf.level)
                {
                    iconStr = iconstrData[goodsConf.level];
                }
                else
                    iconStr = iconstrData[0];
                UISpriteExtensions.SetSprite(NextInfo.icon, iconStr);
            }
        }
        
        CurrentInfo.lblSellPrice.text = goodsConf.sellPrice.ToString();
        int nextPrice = 0;
        // The next price is the entry at the current level, or 0 when the list is too short. For
        // example "10|20|30" at level 1 gives 20, and at level 3 gives 0.
        string[] nextpricedata = goodsConf.sellPriceStr.Split('|');
        if (nextpricedata.Length > goodsConf.level)
        {
            nextPrice = Convert.ToInt32(nextpricedata[goodsConf.level]);
        }
        NextInfo.lblSellPrice.text = nextPrice.ToString();

        if (CurrentInfo.stars != null && CurrentInfo.stars.Length > 0)
        {
            // Lights the first level stars. For example level 2 with five stars shows two here and
            // three in the next row below.
            for (int i = 0; i < CurrentInfo.stars.Length; i++)
            {
                if (goodsConf.level > i)
                {
                    // Each star object must have children named "Show" and "Hide".
                    CurrentInfo.stars[i].transform.Find("Show").gameObject.SetActive(true);
                    CurrentInfo.stars[i].transform.Find("Hide").gameObject.SetActive(false);
                }
                else
                {
                    CurrentInfo.stars[i].transform.Find("Show").gameObject.SetActive(false);
                    CurrentInfo.stars[i].transform.Find("Hide").gameObject.SetActive(true);
                }
            }
        }

        if (NextInfo.stars != null && NextInfo.stars.Length > 0)
        {
            for (int i = 0; i < NextInfo.stars.Length; i++)
            {
                // The next row lights one more star than the current level.
                if (goodsConf.level + 1 > i)
                {
                    NextInfo.stars[i].transform.Find("Show").gameObject.SetActive(true);
                    NextInfo.stars[i].transform.Find("Hide").gameObject.SetActive(false);
                }
                else
                {
                    NextInfo.stars[i].transform.Find("Show").gameObject.SetActive(false);
                    NextInfo.stars[i].transform.Find("Hide").gameObject.SetActive(true);
                }
            }
        }
    }

    private void OnUpGrade()
    { 
        Currency.Item currency = goodsConf.upgradeCost;
        // Checks the balance before removing the cost. If funds are short, only a toast naming the
        // currency appears and the dialog stays open.
        if (InventoryHelper.Currency.GetCount(currency.key) >= currency.amount)
        {
            InventoryHelper.Currency.Remove(currency.key, currency.amount, "GoodsUpGrade");
            if (this.upgradeCallback != null)
            {
                // The caller's callback runs after payment and before the log and the close.
                this.upgradeCallback();
            }
            int keyCost = 0;
            int coinCost = 0;
            int worth = 0;
            // Splits the cost for analytics: coin and key go into their own arguments and "YJ_A"
            // goes into worth. Any other key is logged as zero.
            if (currency.key == "coin")
            {
                coinCost = currency.amount;
            }
            else if (currency.key == "key")
            {
                keyCost = currency.amount;
            }
            else if (currency.key == "YJ_A")
            {
                worth = currency.amount;
            }
            LogAnalyticsManager.instance.SendGoodsLog(20000 + goodsConf.id , goodsConf.level + 1, keyCost, coinCost, worth);
            OnClose();
        }
        else
        {
			MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZXNotEnouth"), LanguageConfManager.Instance.GetLanguageStrByKey(currency.key)), 1.5f);
        }
    }

    private void OnClose()
    {
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }


}

/// <summary>
/// Serializable so the dialog's current and next panels can be assigned in the Unity inspector.
/// </summary>
[Serializable]
public class GoodsUpgradeInfo
{
    public UISprite icon;
    public UILabel lblSellPrice;
    public GameObject[] stars;
}
