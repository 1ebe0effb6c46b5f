using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 货架: one shelf of the market. Its saved state is a MarketShelfData in SuperMarketMgr (made on
/// first use), the goods on it a MarketShelfGoodData; buyers take units from it, the player
/// restocks, hot-sells, clears and upgrades it through the shelf popup.
/// </summary>
public class MarketShelf : MonoBehaviour
{
    public int shelfId;
    public MarketShelfType Kind = MarketShelfType.Drink;
    public MarketWaypoint wayPoint;
    public Transform shanXingPos;
    public UILabel goodsNumLabel;
    public UISprite goodsSprite;

    [HideInInspector]
    public MarketGuitarPick cur_emptyPick;
    [HideInInspector]
    public GameObject cur_HotsellQipao;
    [HideInInspector]
    public GameObject cur_HotsellEffect;

    const string OperationPrefab = "prefab_res/Resources/supermarket/MarketShelfOpreration";
    const string RestockPanelPrefab = "prefab_res/Resources/supermarket/MarketRestockPanel";
    const string HotSellPrefab = "prefab_res/Resources/supermarket/MarketHotSellItem";
    const string UpgradePanelPrefab = "prefab_res/Resources/supermarket/MarketUpgradepanel";
    const string HotsellQipaoPrefab = "prefab_res/Resources/supermarket/HotsellQipao";
    const string HotsellEffectPrefab = "prefab_res/Resources/supermarket/HotsellEffect";

    MarketShelfData _shelfOffer;

    /// <summary>The shelf's saved state; in a friend's market the friend's copy.</summary>
    public MarketShelfData shelfOffer
    {
        get
        {
            List<MarketShelfData> datas = MarketHud.isVisitMode ? SuperMarketMgr.Instance.someoneShelfDatas : SuperMarketMgr.Instance.shelfDatas;
            if (_shelfOffer == null || !datas.Contains(_shelfOffer))
            {
                _shelfOffer = datas.Find(v => v.id == shelfId);
                if (_shelfOffer == null)
                {
                    _shelfOffer = new MarketShelfData(shelfId, (int)Kind);
                    datas.Add(_shelfOffer);
                }
            }
            return _shelfOffer;
        }
    }

    /// <summary>The goods on the shelf, null when empty.</summary>
    public MarketShelfGoodData cur_GoodsOffer
    {
        get
        {
            if (shelfOffer.cur_goodId == -1) return null;
            List<MarketShelfGoodData> datas = MarketHud.isVisitMode ? SuperMarketMgr.Instance.someoneShelfGoodsDatas : SuperMarketMgr.Instance.shelfGoodsDatas;
            return datas.Find(v => v.id == shelfOffer.cur_goodId && v.shelfId == shelfId);
        }
    }

    public MarketGoodConf cur_GoodsConf
    {
        get { return shelfOffer.cur_goodId == -1 ? null : MarketConfManager.instance.GetGoodDataById(shelfOffer.cur_goodId); }
    }

    /// <summary>The shelf's level row: capacity, hot-sell time, upgrade cost.</summary>
    public MarketShelfLevelConf shelfConf
    {
        get { return MarketConfManager.instance.GetShelfLevelDataByIdLevel(shelfId, (int)shelfOffer.level); }
    }

    void Start()
    {
        RefreshGoodsNum();
        if (MarketDecorationSetting.Instance != null) MarketDecorationSetting.Instance.MarketDecorateShelfChange(transform, (int)Kind, shelfOffer.type);
    }

    /// <summary>Timers run out while the market shows: the hot sale ends, an upgrade raises the shelf.</summary>
    void Update()
    {
        if (MarketHud.isVisitMode) return;
        if (shelfOffer.state == MarketShelfState.HotSell) ShelfState();
        UpgradeComplete();
    }

    /// <summary>The state, moved on when its timer has run out.</summary>
    public MarketShelfState ShelfState()
    {
        MarketShelfData data = shelfOffer;
        if (data.state == MarketShelfState.HotSell && data.hotSellEndTime > 0 && SVTime.CurrentUnix() >= data.hotSellEndTime)
        {
            data.state = MarketShelfState.OnSell;
            data.hotSellEndTime = 0;
            DestroyHotsell();
        }
        if (data.state == MarketShelfState.Restock && data.restockEndTime > 0 && SVTime.CurrentUnix() >= data.restockEndTime)
        {
            data.state = MarketShelfState.RestockEnd;
        }
        return data.state;
    }

    public void RefreshGoodsNum()
    {
        MarketShelfGoodData offer = cur_GoodsOffer;
        int num = offer == null ? 0 : offer.remainNum;
        if (goodsNumLabel != null) goodsNumLabel.text = num.ToString();
        if (goodsSprite != null)
        {
            MarketGoodConf conf = cur_GoodsConf;
            goodsSprite.gameObject.SetActive(num > 0 && conf != null);
            if (num > 0 && conf != null) goodsSprite.spriteName = conf.shelfIcon;
        }
    }

    /// <summary>Brings timers saved while away up to date: ended restocks complete, hot-sell markers return.</summary>
    public void RefreshUpgradeOrRestokTime()
    {
        MarketShelfState state = ShelfState();
        if (state == MarketShelfState.RestockEnd)
        {
            RestockComplete();
        }
        else if (state == MarketShelfState.HotSell && cur_HotsellQipao == null)
        {
            ShowHotsellQipao();
            ShowHotsellEffect();
        }
        RefreshGoodsNum();
    }

    /// <summary>One unit leaves the shelf; the last one empties it for restocking.</summary>
    public void SellOne()
    {
        MarketShelfGoodData offer = cur_GoodsOffer;
        offer.remainNum -= 1;
        if (offer.remainNum <= 0)
        {
            offer.remainNum = 0;
            offer.sellingPrice = 0;
            shelfOffer.state = MarketShelfState.NONE;
            shelfOffer.cur_goodId = -1;
            DestroyHotsell();
            MarketNotifications.RaiseGoodssellout();
        }
        RefreshGoodsNum();
    }

    #region 进货
    /// <summary>Pays for count units of conf in the stock confirm dialog, then calls back.</summary>
    public static void Restock(MarketGoodConf conf, Action callback, int count)
    {
        StoreHouseManager.ShowStockConfirmDialog(conf, callback, count);
    }

    /// <summary>Puts count units from the storehouse on the shelf at once.</summary>
    public void RestockFromStorage(MarketGoodConf conf, MarketShelfGoodData offer, int count)
    {
        if (offer == null) offer = NewOffer(conf);
        offer.authorize = true;
        offer.isLock = false;
        offer.totalNum = count;
        offer.remainNum = count;
        offer.sellingPrice = conf.sellPrice;
        offer.restockEndTime = 0;
        shelfOffer.cur_goodId = conf.id;
        shelfOffer.state = count > 0 ? MarketShelfState.OnSell : MarketShelfState.NONE;
        shelfOffer.restockEndTime = 0;
        RefreshGoodsNum();
        MarketNotifications.RaiseMarketShelfRestockEnd(this);
    }

    MarketShelfGoodData NewOffer(MarketGoodConf conf)
    {
        MarketShelfGoodData offer = SuperMarketMgr.GetGoodData2ShelfData(conf.id, shelfId);
        if (offer == null)
        {
            offer = new MarketShelfGoodData();
            offer.id = conf.id;
            offer.shelfId = shelfId;
            SuperMarketMgr.Instance.shelfGoodsDatas.Add(offer);
        }
        return offer;
    }

    /// <summary>Remaining restock time as text; percent is the part done (1 when over).</summary>
    public string GetRestockRemainTime(out float percent)
    {
        long remain = shelfOffer.restockEndTime - SVTime.CurrentUnix();
        MarketGoodConf conf = cur_GoodsConf;
        int total = conf == null ? 0 : conf.timeConsuming;
        percent = total <= 0 || remain <= 0 ? 1f : 1f - (float)remain / total;
        return SVTime.SecondsAsFormattedString((int)Math.Max(0, remain));
    }

    /// <summary>A timed restock is over: the shelf fills to its total and goes on sale.</summary>
    public void RestockComplete()
    {
        MarketShelfGoodData offer = cur_GoodsOffer;
        if (offer != null)
        {
            offer.remainNum = offer.totalNum;
            offer.restockEndTime = 0;
        }
        shelfOffer.state = MarketShelfState.OnSell;
        shelfOffer.restockEndTime = 0;
        RefreshGoodsNum();
        MarketNotifications.RaiseMarketShelfRestockEnd(this);
    }

    /// <summary>A good of this shelf's kind that the storehouse holds, or null.</summary>
    public MarketGoodConf GetGoodsHaveStorage()
    {
        return MarketConfManager.instance.GetGoodsDatasByKind(shelfOffer.kind).Find(v => StoreHouseManager.IsHaveStorage(v));
    }
    #endregion

    #region 清仓 热卖 升级
    /// <summary>清货: the units left go back to the storehouse, if they fit, and the shelf empties.</summary>
    public void Clearance()
    {
        MarketShelfGoodData offer = cur_GoodsOffer;
        if (offer == null) return;
        if (!StoreHouseManager.RaiseClearGoods(this, cur_GoodsConf, offer))
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("StockStorehouseFull"), 1.5f);
            return;
        }
        offer.remainNum = 0;
        offer.sellingPrice = 0;
        shelfOffer.state = MarketShelfState.NONE;
        shelfOffer.cur_goodId = -1;
        shelfOffer.hotSellEndTime = 0;
        DestroyHotsell();
        RefreshGoodsNum();
    }

    public void ShowHotsellQipao()
    {
        if (cur_HotsellQipao != null || shanXingPos == null) return;
        GameObject prefab = Resources.Load<GameObject>(HotsellQipaoPrefab);
        if (prefab != null) cur_HotsellQipao = NGUITools.AddChild(shanXingPos.gameObject, prefab);
    }

    public void ShowHotsellEffect()
    {
        if (cur_HotsellEffect != null) return;
        GameObject prefab = Resources.Load<GameObject>(HotsellEffectPrefab);
        if (prefab != null) cur_HotsellEffect = NGUITools.AddChild(gameObject, prefab);
    }

    void DestroyHotsell()
    {
        if (cur_HotsellQipao != null) Destroy(cur_HotsellQipao);
        if (cur_HotsellEffect != null) Destroy(cur_HotsellEffect);
    }

    /// <summary>A next level exists in the table and the shelf is not busy restocking or upgrading.</summary>
    public bool CanUpGrade()
    {
        MarketShelfState state = ShelfState();
        if (state == MarketShelfState.Restock || shelfOffer.upgradeEndTime > 0) return false;
        return MarketConfManager.instance.GetShelfLevelDataByIdLevel(shelfId, (int)shelfOffer.level + 1) != null;
    }
    #endregion

    /// <summary>Tapping the shelf opens its popup: restock, hot-sell or upgrade.</summary>
    void OnClick()
    {
        MarketDecorationSetting setting = MarketDecorationSetting.Instance;
        // 换主题: in edit mode a chosen skin of this shelf's kind goes onto the shelf.
        if (!MarketHud.isVisitMode && SuperMarket.Instance != null && SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate
            && setting != null && setting.m_tShelveDecorateConf != null && setting.m_tShelveDecorateConf.kind == (int)Kind && setting.SwitchShelfSkin(this))
        {
            shelfOffer.type = setting.m_tShelveDecorateConf.id;
            setting.MarketDecorateShelfChange(transform, (int)Kind, shelfOffer.type);
        }
        if (MarketHud.isVisitMode || SuperMarket.Instance == null || SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate) return;
        MarketNotifications.RaisePlayerControl();
        GameObject prefab = Resources.Load<GameObject>(OperationPrefab);
        if (prefab == null) return;
        // One popup at a time (its Instance is the latest): the one open on a shelf makes way.
        if (MarketShelfOpreration.Instance != null) Destroy(MarketShelfOpreration.Instance.gameObject);
        MarketShelfOpreration op = NGUITools.AddChild(shanXingPos != null ? shanXingPos.gameObject : gameObject, prefab).GetComponent<MarketShelfOpreration>();
        op.restock = OpenRestockPanel;
        // The first restock quest guides no upgrade: there the popup's Upgrade does nothing (MarketUpgradepanel).
        if (!MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_04")) op.upgrade = OpenUpgradePanel;
        op.hotSell = OpenHotSell;
    }

    void OpenRestockPanel()
    {
        GameObject go = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(RestockPanelPrefab));
        go.GetComponent<MarketRestockPanel>().SetUp(this);
    }

    void OpenUpgradePanel()
    {
        if (!CanUpGrade())
        {
            long remain = shelfOffer.upgradeEndTime - SVTime.CurrentUnix();
            MarketTools.ShowMarketToaster(shelfOffer.upgradeEndTime > 0
                ? string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZShelfUpgrading"), SVTime.SecondsAsFormattedString((int)Math.Max(0, remain)))
                : LanguageConfManager.Instance.GetLanguageStrByKey("ZShelfLevelMaxTips"), 1.5f);
            return;
        }
        GameObject go = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(UpgradePanelPrefab));
        MarketUpgradepanel panel = go.GetComponent<MarketUpgradepanel>();
        panel.onOk = () =>
        {
            if (Upgrade()) SVUIManager.Instance.CloseDialog(go);
        };
        panel.onCancle = () => SVUIManager.Instance.CloseDialog(go);
        panel.Init(this);
    }

    /// <summary>
    /// 升级: pays the level's cost ("currency|amount") and starts the level's upgrade time; when it
    /// ends (UpgradeComplete) the shelf rises one level, to its next capacity.
    /// </summary>
    public bool Upgrade()
    {
        if (!CanUpGrade()) return false;
        string[] cost = shelfConf.upgradeCostItem.Split('|');
        int amount = Convert.ToInt32(cost[1]);
        if (InventoryHelper.Currency.GetCount(cost[0]) < amount)
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, amount, null, false, cost[0]);
            return false;
        }
        InventoryHelper.Currency.Remove(cost[0], amount);
        shelfOffer.upgradeEndTime = SVTime.CurrentUnix() + shelfConf.upgradeTime;
        SVGameManager.Instance.SaveUserBlob();
        return true;
    }

    void UpgradeComplete()
    {
        if (shelfOffer.upgradeEndTime <= 0 || SVTime.CurrentUnix() < shelfOffer.upgradeEndTime) return;
        shelfOffer.upgradeEndTime = 0;
        shelfOffer.level++;
        MarketNotifications.RaiseMarketShelveLevelUp(Kind, shelfOffer.level);
        RefreshGoodsNum();
        SVGameManager.Instance.SaveUserBlob();
    }

    void OpenHotSell()
    {
        MarketGoodConf conf = cur_GoodsConf;
        if (conf == null) return;
        GameObject prefab = Resources.Load<GameObject>(HotSellPrefab);
        if (prefab == null) return;
        GameObject go = NGUITools.AddChild(shanXingPos != null ? shanXingPos.gameObject : gameObject, prefab);
        go.GetComponent<MarketHotSellItem>().SetUp(this, conf);
    }
}

/// <summary>货架提示: the pick shown over an empty shelf (MarketHud.AddGuitarPick2Shelf).</summary>
public class MarketGuitarPick : MonoBehaviour
{
    public UILabel Tip;
    public UISprite Icon;
    public MarketShelf cur_shelf;

    public void SetItemIcon(string spriteName)
    {
        if (Icon != null) Icon.spriteName = spriteName;
    }

    void OnClick()
    {
        if (cur_shelf != null) StoreHouseManager.ShowStoreHousePanel(cur_shelf.GetGoodsHaveStorage());
    }
}
