using UnityEngine;

/// <summary>
/// 工厂: the goods of the factory dialog (GoodsUpGradeDialog) that can be upgraded, licensed or free
/// ones with a next price in the table, one copy of cellPrefab each. Picking one hands it to the
/// dialog's MarketGoodsUpGradeDetails, whose paid upgrade raises the good's level.
/// </summary>
public class MarketGoodsUpGradeList : MonoBehaviour
{
    public MarketGoodsUpGradeDetails details;
    public GameObject grid;
    public GameObject cellPrefab;
    public GameObject upgradeButton;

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
    }

    /// <summary>The factory opened with the HUD dispersed (MarketFactoryControl.OnFactory); its close brings the HUD back, as the market's other panels do.</summary>
    void OnDestroy()
    {
        if (SVUIManager.Instance != null && !SVUIManager.Instance.AnyOpenDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    void Pick(MarketGoodConf conf)
    {
        details.SetUp(conf, () =>
        {
            conf.level++;
            MarketNotifications.RaiseGoodsUpGrade(conf);
            SVGameManager.Instance.SaveUserBlob();
        });
    }
}
