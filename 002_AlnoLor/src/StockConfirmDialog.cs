/*
 * Confirmation dialog for restocking a market good: SetUp works out the price and restock time,
 * and OnConfirm charges the coins and runs the caller's callback. The restock time uses the same
 * speed-up skill rate as the order StockProgress creates, so the shown duration matches the timer.
 * StoreHouseManager.ShowStockConfirmDialog opens the prefab and calls SetUp through instance,
 * which Awake sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StockConfirmDialog : MonoBehaviour
{

    public UILabel DescTexttitle;
    public UILabel DescTextdis;
    public UISprite CostIcon;
    public UISprite ItemSp;

    public GameObject[] timeBlock;
    public UILabel initTime0;
    public UILabel initTime1;
    public UILabel time;

    private MarketGoodConf _good;

    public UILabel CostCount;

    public static StockConfirmDialog instance;

    int coin;
    System.Action conformCallback;

    public void Awake()
    {
        instance = this;
    }

    public void SetUp(MarketGoodConf good, int number, System.Action conformCallback)
    {
        _good = good;
        this.conformCallback = conformCallback;
        // Rounded to the nearest whole coin, e.g. 3 × 12.5 = 37.5 gives 38 (Convert rounds half to
        // even). The storehouse guide's order is free.
        coin = MarketGuideManager.IsQuestRunning("QST_FTUE_StorageHouse_1") ? 0 : Convert.ToInt32(number * good.restockPrice);

        string g = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StockConfirmDesc"));
        DescTexttitle.text = g;

        string desc = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StockConfirmDesc1"), number, good.NameForCureentLanguage());
        DescTextdis.text = desc;
        CostCount.text = coin.ToString();

        ItemSp.atlas = SVUIManager.Instance.GetAtlasForSpriteName(good.IconForCurrentLanguage());
        ItemSp.spriteName = good.IconForCurrentLanguage();

        //计算时间
        int speedUpRate = MarketSkillManager.Instance.GetRate(SkillEffectType.JinhuoShijian);

        // The first block is shown when there is no speed-up and the second when there is one; a
        // non-empty array needs both entries.
        if (timeBlock.Length > 0)
        {
            timeBlock[0].SetActive(speedUpRate == 0);
            timeBlock[1].SetActive(speedUpRate != 0);
        }

        // Reduced time, e.g. 600 seconds at a 25 percent rate gives 600 × 0.75 = 450; both base
        // labels show the full 600.
        string timeDesc = SVTime.SecondsAsFormattedStringNew(Convert.ToInt32(good.timeConsuming * (1f - speedUpRate / 100f)), GameCenter.Instance.GameLanguage);
        string initTimeDes = SVTime.SecondsAsFormattedStringNew(Convert.ToInt32(good.timeConsuming), GameCenter.Instance.GameLanguage);
        initTime0.text = initTimeDes;
        initTime1.text = initTimeDes;
        time.text = timeDesc;
    }

    public void OnConfirm()
    {
        // The dialog closes on both branches; with too few coins only the shortage notice opens,
        // and neither coins nor callback are touched.
        OnClose();
        if (InventoryHelper.Currency.GetCount("coin") < coin)
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency("", "", coin, null, isBenefit: false, item: "coin");
            return;
        }
        else
        {
            //点击确认购买按钮
            GameCenter.Instance.SendPageTypeLog(2, ((int)eClickLogType.StockChonfirmBtn).ToString(), "确认进货", string.Empty);//市场_确认进货
            // Coins are taken before the callback, so the order it starts is already paid for.
            InventoryHelper.Currency.Remove("coin", coin);
            LogAnalyticsManager.instance.SendPurchaseLog(20000 + _good.id, 15, _good.level, 0, coin);
            conformCallback();
        }
    }

    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
