/*
 * Shows a confirmation panel for unlocking one parking space. SetUp stores the Park and looks up
 * its ParkConf, and updateMsg shows that config's required market level and cost. OnUnlock
 * re-checks the unlock rules and the local balance, then asks the server. On success it rebuilds
 * the Park from the reply, replaces it in ParkSystemManager.SelfParks, charges and logs the
 * currency, destroys the panel and refreshes the owning MarketParkControl. The panel also destroys
 * itself on the next ClickNewOperation notification.
 */
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

public class MarketParkUnlockPanel : MonoBehaviour
{
    private Park parkData;
    private ParkConf parkConf;

    public UILabel lblCondition;
    public UISprite iconCost;
    public UILabel lblCost;

    private MarketParkControl marketParkControl;

    // Use this for initialization
    void Start()
    {
        MarketNotifications.ClickNewOperation += ClickNewOperationCallback;
    }

    private void ClickNewOperationCallback()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        MarketNotifications.ClickNewOperation -= ClickNewOperationCallback;
    }

    /// <summary>
    /// Leaves marketParkControl null, so a successful OnUnlock needs the two-argument overload.
    /// </summary>
    public void SetUp(Park park)
    {
        if (park != null)
        {
            parkData = park;
            parkConf = MarketConfManager.instance.GetParkConf(park.id, park.level);
            updateMsg();
        }
    }

    public void SetUp(Park park,MarketParkControl mpc)
    {
        if (park != null)
        {
            parkData = park;
            parkConf = MarketConfManager.instance.GetParkConf(park.id, park.level);
            marketParkControl = mpc;
            updateMsg();
        }
    }

    private void updateMsg()
    {
        lblCondition.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkUnlockCondition"), parkConf.upgradeMarketLevel);
        lblCost.text = parkConf.upgradeCurrency.amount.ToString();
        iconCost.SetSprite(parkConf.upgradeCurrency.Icon, true, false, true);
    }

    #region 点击

    private void OnUnlock()
    {
        //解锁停车位的条件
        if (!DalsaVan.Singleton<ParkSystemManager>.Instance.PrevParkUnlock(parkData.id))
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkUnlockTip_1"));
            return;
        }
        if ((int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel < parkConf.upgradeMarketLevel)
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkUnlockTip_2"));
            return;
        }

        // Currency is checked locally before the request but removed only after the server
        // confirms. Too little currency raises the need-more-currency notification with the
        // required amount and key.
        if (InventoryHelper.Currency.GetCount(parkConf.upgradeCurrency.key) >= parkConf.upgradeCurrency.amount)
        {
            CustomRequest.Instance.UnlockParkLot(parkData.id.ToString(), (int state, string msg, string resultStr) =>
            {
                if (state == 1)
                {
                    int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
                    if (status != 1)
                    {
                        return;
                    }

                    string spacesJson = LitJson.JsonMapper.ToObject(resultStr)["data"]["parkingLotList"].ToJson();
                    List<TruckSpace> spaceData = LitJson.JsonMapper.ToObject<List<TruckSpace>>(spacesJson);
                    // Takes the first entry of parkingLotList as the space just unlocked and
                    // rebuilds it as an unlocked level-1 park.
                    TruckSpace recentUnlock = spaceData[0];
                    Park unlockPark = new Park()
                    {
                        id = recentUnlock.id,
                        level = 1,
                        isUnlock = true,
                        carId = recentUnlock.carId
                    };

                    // Replaces the SelfParks entry with the same id. If none matches, the list is
                    // left unchanged.
                    for (int i = 0; i < DalsaVan.Singleton<ParkSystemManager>.Instance.SelfParks.Count; i++)
                    {
                        if (unlockPark.id == DalsaVan.Singleton<ParkSystemManager>.Instance.SelfParks[i].id)
                        {
                            DalsaVan.Singleton<ParkSystemManager>.Instance.SelfParks[i] = unlockPark;
                            break;
                        }
                    }

                    // The charge totals use a substring match, while the logged amounts below use
                    // exact keys. A key that contains but does not equal "coin" therefore adds to
                    // carParkChargeCoin yet logs zero coins.
                    if (parkConf.upgradeCurrency.key.Contains("coin"))
                    {
                        DalsaVan.Singleton<SuperMarketMgr>.Instance.carParkChargeCoin += parkConf.upgradeCurrency.amount;
                    }
                    else if (parkConf.upgradeCurrency.key.Contains("key"))
                    {
                        DalsaVan.Singleton<SuperMarketMgr>.Instance.carParkChargeKey += parkConf.upgradeCurrency.amount;
                    }
                    InventoryHelper.Currency.Remove(parkConf.upgradeCurrency.key, parkConf.upgradeCurrency.amount, "UnlockPark");
                    int consumekeyNum = 0;
                    int consumecoinNum = 0;
                    if (parkConf.upgradeCurrency.key == "key")
                    {
                        consumekeyNum = parkConf.upgradeCurrency.amount;
                    }
                    else if (parkConf.upgradeCurrency.key == "coin")
                    {
                        consumecoinNum = parkConf.upgradeCurrency.amount;
                    }
                    // The log id is 55000 plus the config id, so config 3 gives 55003, with level
                    // 1 for an unlock.
                    LogAnalyticsManager.instance.SendCarParkingLotLog(55000 + parkConf.id, 1, consumekeyNum, consumecoinNum);
                    MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkUnlockTip_3"));
                    // Destroy is deferred to the end of the frame, so the UpdatePark call that
                    // follows still runs.
                    Destroy(gameObject);
                    marketParkControl.UpdatePark(unlockPark);
                }
            });
        }
        else
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty,string.Empty,parkConf.upgradeCurrency.amount, null, false, parkConf.upgradeCurrency.key);
        }
    }

    #endregion
}
