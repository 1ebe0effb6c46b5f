/*
 * Shows an upgrade hint on TipObj, refreshed at Start and on each AlertManagerUpdate notification
 * until the object is destroyed. Below prise level 7 the hint is always hidden.
 */
using UnityEngine;
using DalsaVan;

public class MarketJzUpTipAlert : MonoBehaviour
{
    public GameObject TipObj;

    void Start()
    {
        updateMsg();
        SVEngineNotifications.AlertManagerUpdate += updateMsg;
    }


    private void updateMsg()
    {
        if (TipObj != null)
        {
            if (SuperMarketMgr.Instance.curPriseLevel < 7)
            {
                TipObj.SetActive(false);
                return;
            }


            TipObj.SetActive(Alert());
        }

    }

    /// <summary>
    /// 计算最高等级店铺和等级房子 是不是都达到上限
    /// </summary>
    /// <returns></returns>
    private bool Alert()
    {
        bool _flag = false;
        // When every shop and every house is at max level the hint is off; otherwise it shows
        // exactly when ViewShopHouse is false.
        if (SuperMarketMgr.Instance.ShopsMaxLevel() && SuperMarketMgr.Instance.HousesMaxLevel())
        {
            _flag = false;
        }
        else
        {
            _flag = !MarketTools.ViewShopHouse;
        }

        return _flag;

    }

    void OnDestroy()
    {
        SVEngineNotifications.AlertManagerUpdate -= updateMsg;
    }

    void SVEngineNotifications_InventoryCurrencyChangedEvent(string reason, string currency, int amount)
    {
        if (currency == "coin")
        {
            TipObj.SetActive(recalculate());
            return;
        }



    }

    /// <summary>
    /// 计算可升级的资源
    /// </summary>
    /// <returns></returns>
    private static bool recalculate()
    {
        // Returns true as soon as the coin count covers the current upgrade cost of any shop or
        // house. With 500 coins and a shop costing 400, it returns before any house is checked.
        if (SuperMarketMgr.Instance.curPriseLevel < 7)
        {
            return false;
        }

        var nowCount = InventoryHelper.Currency.GetCount("coin");

        foreach (var item in SuperMarketMgr.Instance.shopDatas)
        {
            if (item.CurShopConf != null && nowCount >= item.CurShopConf.upgradeConsume.amount)
            {
                return true;
            }
        }

        foreach (var item in SuperMarketMgr.Instance.houseDatas)
        {
            if (item.CurHouseConf != null && nowCount >= item.CurHouseConf.upGradeCost.amount)
            {
                return true;
            }
        }

        return false;
    }
}
