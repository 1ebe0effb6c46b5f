/*
 * Shows one shop row in the upgrade panel and handles its unlock, upgrade and star-improve
 * purchases. SetUp binds the shop data and the parent panel, and updateMsg fills name, level,
 * icon, cost, stars, income, progress, buttons and lock text from the current config. updateMsg
 * runs again whenever an upgrade event for the same shop id arrives. Every button goes through
 * ShopUpGradePay, which is free during the shops quest step and otherwise checks and deducts the
 * cost before running the callback that changes curLevel. Unlock and star improvement close the
 * parent and move the camera to the shop first; a plain upgrade raises its event at once.
 */
using UnityEngine;
using DalsaVan;
using System;
using LitJson;
using System.Collections.Generic;

public class MarketShopUpGradeItem : MonoBehaviour
{
    /// <summary>
    /// 商铺数据
    /// </summary>
    private MarketShopData shopData;

    private MarketJzUpGradePanel parent;

    public GameObject[] Stars;

    /// <summary>
    /// 名称
    /// </summary>
    public UILabel lblName;

    /// <summary>
    /// 等级
    /// </summary>
    public UILabel lblLevel;

    /// <summary>
    /// 图标
    /// </summary>
    public UISprite icon;

    public UISprite iconCost;
    public GameObject objIncome;

    public UILabel lblIncomeCoin;
    public UILabel lblIncomeYJ;

    /// <summary>
    /// 升级费用
    /// </summary>
    public UILabel lblCost;

    /// <summary>
    /// 等级进度条
    /// </summary>
    public UISlider Progress;

    /// <summary>
    /// 未解锁描述
    /// </summary>
    public GameObject objLockDesc;
    public UILabel lblLockDesc;

    /// <summary>
    /// 解锁按钮
    /// </summary>
    public GameObject btnUnlock;

    /// <summary>
    /// 升级按钮
    /// </summary>
    public GameObject btnUpGrade;

    /// <summary>
    /// 升星按钮
    /// </summary>
    public GameObject btnStarImprove;

    public ParticleSystem ParticleEffect;
    public GameObject MaxLevelObj;

    /// <summary>
    /// Null until the first refresh records the icon's scale as it was at that point.
    /// </summary>
    private Vector3? iconBaseScale;
    #region unity methods
    void Start()
    {
        // Registered in Start, so events raised before this row's first frame are not seen.
        MarketNotifications.MarketShopUpGrade += MarketShopUpGradeCallback;
    }

    void OnDestroy()
    {
        MarketNotifications.MarketShopUpGrade -= MarketShopUpGradeCallback;
    }
    #endregion

    #region common API
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="data"></param>
    public void SetUp(MarketShopData marketShopData, MarketJzUpGradePanel parent)
    {
        // A null record keeps any earlier binding.
        if (marketShopData == null)
        {
            return;
        }

        //保存参数
        this.shopData = marketShopData;
        this.parent = parent;

        updateMsg();
    }

    /// <summary>
    /// 刷新信息
    /// </summary>
    private void updateMsg()
    {
        MarketShopConf conf = shopData.CurShopConf;
        // A missing current config leaves every field as it was.
        if (conf == null)
            return;

        lblName.text = LanguageConfManager.Instance.GetLanguageStrByKey(conf.name);


        // Hidden at config level 0, although the text is still filled in.
        lblLevel.gameObject.SetActive(!(conf.level == 0));
        lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZLevel"), conf.level);
        
        

        UISpriteExtensions.SetSprite(icon, conf.icon, false, true);
        // The scale is applied to the icon's original scale each time the row refreshes, and
        // that happens on every matching upgrade event.
        if (iconBaseScale == null) iconBaseScale = icon.transform.localScale;
        icon.transform.localScale = iconBaseScale.Value * conf.iconScale;

        setUpGradeCost();

        setStar();
        setIncome();
        setProgress();
        setButton();
        setLockDesc();
    }


    private void setUpGradeCost()
    {
        // While the shops quest runs, its step shows a free unlock at level 0 and a free upgrade at
        // level 1, with no cost icon. This matches ShopUpGradePay, which charges nothing for it.
        if (IsQuestStep)
        {
            if (shopData.curLevel.Equals(0))
            {
                lblCost.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZFreeUnlock");
            }
            else if (shopData.curLevel.Equals(1))
            {
                lblCost.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZFreeUpGrade");
            }

            iconCost.gameObject.SetActive(false);
        }
        else
        {
            // Outside the quest step, the amount, sprite and atlas all come from upgradeConsume,
            // with the atlas looked up by sprite name.
            lblCost.text = shopData.CurShopConf.upgradeConsume.amount.ToString();
            iconCost.gameObject.SetActive(true);
            iconCost.spriteName = shopData.CurShopConf.upgradeConsume.Icon;
            iconCost.atlas = SVUIManager.Instance.GetAtlasForSpriteName(shopData.CurShopConf.upgradeConsume.Icon);
        }
    }

    private void setStar()
    {
        int star = shopData.CurShopConf.star;

        // Star 0 hides every slot. Otherwise a slot shows its Show child when its index is below
        // star and its Hide child otherwise, so star 2 with three slots gives Show, Show, Hide.
        // Every slot needs both child objects.
        if (star.Equals(0))
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive(true);
                Stars[i].transform.Find("Show").gameObject.SetActive(i < star);
                Stars[i].transform.Find("Hide").gameObject.SetActive(i >= star);
            }
        }
    }

    private void setIncome()
    {
        if (shopData.CurShopConf.star > 0)
        {
            objIncome.SetActive(true);
            // Coins per hour come from integer periods per hour times currency: an outputTime of
            // 600 and currency 50 give 6 × 50 = 300. An outputTime above 3600 shows 0, and
            // outputTime must not be 0.
            lblIncomeCoin.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZShopCoinDesc"), (3600 / shopData.CurShopConf.outputTime) * (shopData.CurShopConf.currency));

            lblIncomeYJ.text = LanguageConfManager.Instance.GetLanguageStrByKey("ZShopYJDesc");
        }
        else
        {
            objIncome.SetActive(false);
        }




    }

    /// <summary>
    /// 设置升级进度条
    /// </summary>
    private void setProgress()
    {
        // Hidden at level 0. A negative value from the manager leaves the slider where it was.
        if (shopData.curLevel == 0)
        {
            Progress.gameObject.SetActive(false);
        }
        else
        {
            Progress.gameObject.SetActive(true);

            float progress = SuperMarketMgr.Instance.GetShopUpGradeProgress(shopData);
            if (progress >= 0)
            {
                Progress.sliderValue = progress;
            }
        }
    }
    private void setButton()
    {
        // At level 0 only the unlock button shows.
        if (shopData.curLevel == 0)
        {
            MaxLevelObj.SetActive(false);

            btnUnlock.SetActive(true);
            btnUpGrade.SetActive(false);
            btnStarImprove.SetActive(false);

            
        }
        else
        {
            btnUnlock.SetActive(false);
            // The plain upgrade button shows when the next config keeps the same star count. When
            // the next level gains a star, the star button shows and leads to OnStarImprove.
            // NextShopConf must exist here, even at max level.
            if (shopData.CurShopConf.star == shopData.NextShopConf.star)
            {
                btnUpGrade.SetActive(true);
                btnStarImprove.SetActive(false);
            }
            else
            {
                btnUpGrade.SetActive(false);
                btnStarImprove.SetActive(true);
            }

            // At or above maxLevel, every button hides behind the max-level marker, overriding the
            // choice above.
            if (shopData.CurShopConf.level >= shopData.CurShopConf.maxLevel)
            {
                MaxLevelObj.SetActive(true);
                btnUnlock.SetActive(false);
                btnUpGrade.SetActive(false);
                btnStarImprove.SetActive(false);
            }
            else
            {
                MaxLevelObj.SetActive(false);
            }
        }

        // Each button is renamed after the shop category, for example unlock_X for category X.
        string btnTag = ((ShopCategory)(shopData.category)).ToString();
        btnUnlock.name = string.Format("unlock_{0}", btnTag);
        btnUpGrade.name = string.Format("upGrade_{0}", btnTag);
        btnStarImprove.name = string.Format("improve_{0}", btnTag);

    }

    private void setLockDesc()
    {
        // The lock description shows only while the current config has no star.
        if (shopData.CurShopConf.star > 0)
        {
            objLockDesc.SetActive(false);
        }
        else
        {
            objLockDesc.SetActive(true);
            lblLockDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey(shopData.CurShopConf.desc);
        }
    }
    #endregion

    #region button click
    void OnUnlock()
    {
        // After payment the level is set to exactly 1 and the panel closes. If the shop object
        // exists, the camera moves to its level-1 model, and when the move ends the Unlock event
        // starts MarketShopControl's unlock sequence. Employee visit data is then cleared and work
        // info is requested three seconds later.
        ShopUpGradePay(shopData.CurShopConf, () => {
            shopData.curLevel = 1;

            //打开相机的动画
            parent.Close();
            GameObject go = MarketShopsManager.Instance.GetMarketShop(shopData.id);

            if (go != null)
            {
                var shop = go.GetComponent<MarketShopControl>();
                SuperMarket.Instance.CameraFollow(shop.build_lv_1, 0.8f, false, () => {
                    MarketNotifications.RaiseMarketShopUpGrade(shopData, JzUpgradeType.Unlock);

                    if (EmployeeManager.Instance != null) EmployeeManager.Instance.VisitClear();
                    CoroutineHelper.StartYieldWaitSecondsCallback(3.0f, () => { 
                        CustomRequest.Instance.GetWorkInfo(SocialNet.UserID.ToString(), DisposeGetWorkInfo);
                    });
                }, true, SVUIManager.Instance.HudCamera.orthographicSize, 1.5f);
            }

            // The save and send run straight after the camera move starts, and they run even when
            // no shop object is found.
            SVGameManager.Instance.SaveUserBlob(true, false);
            MarketDataManager.Instance.SendData();
        });

    }
    /// <summary>
    /// Handles the work-info reply. Each entry in data.works becomes a ShopWorkInfo with its
    /// numeric strings parsed, and the list and data.friendId go to EmployeeManager. In visit mode
    /// it stops there; otherwise the workAward fields are read as well.
    /// </summary>
    public void DisposeGetWorkInfo(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
            if (status == 1)
            {
                JsonData workinfo = LitJson.JsonMapper.ToObject(resultStr)["data"]["works"];
                // A missing works node is read as an empty list.
                string workJsonStr = workinfo == null ? "[]" : workinfo.ToJson();
                List<Work> works = LitJson.JsonMapper.ToObject<List<Work>>(workJsonStr);
                List<ShopWorkInfo> shopWorkInfo = new List<ShopWorkInfo>();
                foreach (Work work in works)
                {
                    // EndTime is measured in milliseconds from now: an endTime of 5000 at server
                    // time 4400 gives 600000.
                    ShopWorkInfo tmp = new ShopWorkInfo()
                    {
                        EndTime = (work.endTime - SVTime.ServerTimeUnix()) * 1000,
                        CoinAddition = int.Parse(work.coinUp),
                        CoinAward = int.Parse(work.coin),
                        PointAddition = int.Parse(work.spUp),
                        PointAward = int.Parse(work.sp),
                        WorkerUid = long.Parse(work.uid),
                        WorkerName = work.name,
                        WorkerFace = work.face,
                        WorkerLevel = work.level,
                        WorkerBirthday = work.birthday,
                        ShopId = int.Parse(work.id),
                        WorkTime = int.Parse(work.time),
                    };
                    shopWorkInfo.Add(tmp);
                }
                long friendId = long.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["friendId"]);
                EmployeeManager.Instance.EmployeeInit(shopWorkInfo, friendId);
                EmployeeNetAssist.isConnect = true;

                //自己的超市不需要自己的奖励
                if (MarketHud.isVisitMode)return;

                SelfWorkInfo selfWorkInfo = new SelfWorkInfo();
                // Any exception while reading workAward, such as a missing node or an unparsable
                // number, falls back to FriendId 0, ShopId 0 and EndTime −1.
                try
                {
                    selfWorkInfo.FriendId = long.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["workAward"]["workFriends"]);
                    selfWorkInfo.ShopId = int.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["workAward"]["shopId"]);
                    var workOut = LitJson.JsonMapper.ToObject(resultStr)["data"]["workAward"]["workTime"].ToJson();
                    long workOutTime = long.Parse(workOut);
                    // The remaining time is counted in milliseconds from a local clock whose epoch
                    // is built as 1970-01-01 00:00 and converted to local time.
                    selfWorkInfo.EndTime = (long)(workOutTime - (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds) * 1000;
                }
                catch (Exception )
                {
                    selfWorkInfo.FriendId = 0;
                    selfWorkInfo.ShopId = 0;
                    selfWorkInfo.EndTime = -1;
                }
                EmployeeManager.Instance.UpdateAward(selfWorkInfo);
            }
        }
    }

    void PlayEffect()
    {
        SVSoundManager.Instance.PlaySoundEvent("starNpcUpgrade");

        if (ParticleEffect != null)
            ParticleEffect.Play(true);
    }

    /// <summary>
    /// 升级
    /// </summary>
    void OnUpGrade()
    {
        // Nothing happens once curLevel reaches the config's maxLevel.
        if (shopData.curLevel >= shopData.CurShopConf.maxLevel)
            return;
        ShopUpGradePay(shopData.CurShopConf, () =>
        {
            // A plain upgrade raises its event at once, then plays sound and particles, saves, and
            // sends user info.
            shopData.curLevel++;
            MarketNotifications.RaiseMarketShopUpGrade(shopData, JzUpgradeType.Upgrade);
            PlayEffect();
            SVGameManager.Instance.SaveUserBlob(true, false);
            SocialNet.SendUserInfo();
        });
    }


    void OnStarImprove()
    {
        if (shopData.curLevel >= shopData.CurShopConf.maxLevel)
            return;
        ShopUpGradePay(shopData.CurShopConf, () =>
        {
            // The Star event is raised only when the camera reaches the shop. If no shop object is
            // found, the level still rises but no event is raised.
            shopData.curLevel++;

            //打开相机的动画
            parent.Close();
            GameObject go = MarketShopsManager.Instance.GetMarketShop(shopData.id);

            if (go != null)
            {
                var shop = go.GetComponent<MarketShopControl>();
                SuperMarket.Instance.CameraFollow(shop.build_lv_1, 0.8f, false, () =>MarketNotifications.RaiseMarketShopUpGrade(shopData, JzUpgradeType.Star), true, SVUIManager.Instance.HudCamera.orthographicSize, 1.5f);
            }
        });
    }

    void MarketShopUpGradeCallback(MarketShopData data, JzUpgradeType type)
    {
        // Only events for the same shop id refresh this row.
        if (data.id.Equals(shopData.id))
        {
            updateMsg();
        }
    }
    #endregion

    #region private
    /// <summary>The shops quest's own step (MarketGuideManager.IsQuestRunning): a shop's unlock or first upgrade.</summary>
    bool IsQuestStep
    {
        // A shop at level 2 or above pays the normal cost even while the quest runs.
        get { return MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_Shops") && shopData.curLevel <= 1; }
    }

    private void ShopUpGradePay(MarketShopConf conf, Action payCallback = null)
    {
        // The shops quest's step is free, and the callback runs at once.
        if (IsQuestStep)
        {
            if (payCallback != null)
            {
                payCallback();
                payCallback = null;
            }
            return;
        }
        Currency.Item cost = conf.upgradeConsume;
        // With enough currency, the amount is removed, counted in SuperMarketMgr, and the callback
        // runs. Otherwise a need-more-currency notification is raised for that key and amount, and
        // the callback never runs.
        if (InventoryHelper.Currency.GetCount(cost.key) >= cost.amount)
        {
            InventoryHelper.Currency.Remove(cost.key, cost.amount, "ShopUpGrade");
            SuperMarketMgr.Instance.CountForShopUpgrade(cost.key, cost.amount);

            // 统计升级或者升星后总共花费的钥匙和金币
            int keyCount = 0;
            int coinCount = 0;
            // When the level being bought is a multiple of ten, ten levels of key and coin spend
            // are totalled from conf.level + 1 − 10 and logged under 40000 plus the shop id.
            // Buying level 20 from 19 queries from 10.
            if ((conf.level + 1) % 10 == 0)
            {
                keyCount = MarketConfManager.instance.GetMarketShopConsumForLevel(conf.category, conf.level + 1 - 10, 10, "key");
                coinCount = MarketConfManager.instance.GetMarketShopConsumForLevel(conf.category, conf.level + 1 - 10, 10, "coin");

                LogAnalyticsManager.instance.SendHousesAndShopsLog(40000 + this.shopData.id, conf.level + 1, keyCount, coinCount);
            }

            if (payCallback != null)
            {
                payCallback();
                payCallback = null;
            }
        }
        else
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, cost.amount, null, false, cost.key);
        }
    }
    #endregion

}
