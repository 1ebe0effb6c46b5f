using UnityEngine;

/// <summary>
/// 工厂: the goods of the factory dialog (GoodsUpGradeDialog) that can be upgraded, licensed or free
/// ones with a next price in the table, one copy of cellPrefab each. Picking one hands it to the
/// dialog's MarketGoodsUpGradeDetails, whose paid upgrade starts the good's timed upgrade (MarketGoodsUpGradeData, saved):
/// its time shows, and while it runs its time left without the upgrade button; the factory raises the level when it ends.
/// </summary>
public class MarketGoodsUpGradeList : MonoBehaviour
{
    public MarketGoodsUpGradeDetails details;
    public GameObject grid;
    public GameObject cellPrefab;
    public GameObject upgradeButton;
    public UILabel timeLabel;
    MarketGoodConf picked;

    void Start()
    {
        MarketGoodConf first = null;
        foreach (MarketGoodConf conf in MarketConfManager.instance.markeGoods)
        {
            if (conf.needAuthorize && !SuperMarketMgr.Instance.isGoodsAuthorize(conf.id)) continue;
            if (conf.sellPriceStr.Split('|').Length <= conf.level) continue;
            GameObject cell = NGUITools.AddChild(grid, cellPrefab);
            cell.SetActive(true);
            cell.name = conf.icon;
            cell.GetComponentInChildren<UILabel>().text = conf.NameForCureentLanguage() + " " + string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZLevel"), conf.level);
            MarketGoodConf picked = conf;
            UIEventListener.Get(cell).onClick = go => Pick(picked);
            if (first == null) first = conf;
        }
        grid.GetComponent<UIGrid>().Reposition();
        upgradeButton.SetActive(first != null);
        Pick(first);
        MarketNotifications.GoodsUpGrade += Pick;
    }

    void Update()
    {
        if (picked == null) return;
        MarketGoodsUpGradeData running = SuperMarketMgr.Instance.goodsUpGradeDatas.Find(v => v.id == picked.id && v.upGradeState > picked.level);
        // An upgrade that ends while the dialog is open may leave the good at its last level.
        upgradeButton.SetActive(running == null && picked.sellPriceStr.Split('|').Length > picked.level);
        timeLabel.text = SVTime.SecondsAsFormattedStringShort(running == null ? picked.upgradeTime : (int)(running.upGradeEndTime - SVTime.CurrentUnix()), GameCenter.Instance.GameLanguage);
    }

    /// <summary>The factory opened with the HUD dispersed (MarketFactoryControl.OnFactory); its close brings the HUD back, as the market's other panels do.</summary>
    void OnDestroy()
    {
        MarketNotifications.GoodsUpGrade -= Pick;
        if (SVUIManager.Instance != null && !SVUIManager.Instance.AnyOpenDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    void Pick(MarketGoodConf conf)
    {
        picked = conf;
        details.SetUp(conf, () =>
        {
            MarketGoodsUpGradeData data = SuperMarketMgr.Instance.goodsUpGradeDatas.Find(v => v.id == conf.id);
            if (data == null) SuperMarketMgr.Instance.goodsUpGradeDatas.Add(data = new MarketGoodsUpGradeData(conf.id, 0, 0));
            // The state is the level it reaches (the level itself is kept on the device, MarketGoodConf.level).
            data.upGradeState = conf.level + 1;
            data.upGradeEndTime = SVTime.CurrentUnix() + conf.upgradeTime;
            SVGameManager.Instance.SaveUserBlob();
        });
    }
}
