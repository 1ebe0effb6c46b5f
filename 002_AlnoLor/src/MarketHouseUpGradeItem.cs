using UnityEngine;

/// <summary>
/// 住宅升级条: a house's row in the building upgrade panel: its level and population now, and
/// the button that pays the current level's cost to leave it (level 0 → 1 opens the house),
/// hidden at the last level.
/// </summary>
public class MarketHouseUpGradeItem : MonoBehaviour
{
    public UILabel lblName;
    public UILabel lblLevel;
    public UILabel lblPopulation;
    public UILabel lblCost;
    public GameObject btnUpGrade;

    MarketHouseData houseData;
    MarketJzUpGradePanel parent;

    public void SetUp(MarketHouseData data, MarketJzUpGradePanel parent)
    {
        if (data == null) return;
        houseData = data;
        this.parent = parent;
        UpdateMsg();
    }

    void UpdateMsg()
    {
        MarketHouseConf cur = houseData.CurHouseConf;
        bool canUpGrade = houseData.level < cur.maxLevel;
        if (lblName != null) lblName.text = LanguageConfManager.Instance.GetLanguageStrByKey(string.Format("ZHouseName_{0}", houseData.id));
        if (lblLevel != null) lblLevel.text = houseData.level.ToString();
        if (lblPopulation != null) lblPopulation.text = cur.population.ToString();
        if (lblCost != null) lblCost.text = canUpGrade ? Cost.amount.ToString() : string.Empty;
        if (btnUpGrade != null) btnUpGrade.SetActive(canUpGrade);
    }

    /// <summary>The house quest's build is free.</summary>
    Currency.Item Cost
    {
        get { return MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_House") ? new Currency.Item("coin,0") : houseData.CurHouseConf.upGradeCost; }
    }

    void OnUpGrade()
    {
        MarketHouseConf cur = houseData.CurHouseConf;
        if (houseData.level >= cur.maxLevel) return;
        Currency.Item cost = Cost;
        if (InventoryHelper.Currency.GetCount(cost.key) < cost.amount)
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, cost.amount, null, false, cost.key);
            return;
        }
        InventoryHelper.Currency.Remove(cost.key, cost.amount);
        if (cost.key == "coin") SuperMarketMgr.Instance.HouseCoins += cost.amount;
        else SuperMarketMgr.Instance.HouseCashs += cost.amount;
        JzUpgradeType type = houseData.level == 0 ? JzUpgradeType.Init
            : cur.star != houseData.NextHouseConf.star ? JzUpgradeType.Star : JzUpgradeType.Upgrade;
        houseData.level++;
        // After building or a star the house reopens the panel once its animation has played.
        if (type != JzUpgradeType.Upgrade) parent.Close();
        MarketNotifications.RaiseMarketHouseUpGrade(houseData, type);
        SVGameManager.Instance.SaveUserBlob();
        UpdateMsg();
    }
}
