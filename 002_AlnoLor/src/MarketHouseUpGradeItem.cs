using UnityEngine;

/// <summary>
/// 住宅升级条: a house's row in the building upgrade panel: its level and population now and
/// next, and the button that pays the next level's cost (level 0 → 1 opens the house).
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
        MarketHouseConf next = houseData.NextHouseConf;
        if (lblName != null) lblName.text = LanguageConfManager.Instance.GetLanguageStrByKey(string.Format("ZHouseName_{0}", houseData.id));
        if (lblLevel != null) lblLevel.text = houseData.level.ToString();
        if (lblPopulation != null) lblPopulation.text = (cur == null ? 0 : cur.population).ToString();
        if (lblCost != null) lblCost.text = next == null ? string.Empty : next.upGradeCost.amount.ToString();
        if (btnUpGrade != null) btnUpGrade.SetActive(next != null);
    }

    void OnUpGrade()
    {
        MarketHouseConf next = houseData.NextHouseConf;
        if (next == null) return;
        Currency.Item cost = next.upGradeCost;
        if (InventoryHelper.Currency.GetCount(cost.key) < cost.amount)
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, cost.amount, null, false, cost.key);
            return;
        }
        InventoryHelper.Currency.Remove(cost.key, cost.amount);
        if (cost.key == "coin") SuperMarketMgr.Instance.HouseCoins += cost.amount;
        else SuperMarketMgr.Instance.HouseCashs += cost.amount;
        JzUpgradeType type = houseData.level == 0 ? JzUpgradeType.Init : JzUpgradeType.Upgrade;
        houseData.level++;
        MarketNotifications.RaiseMarketHouseUpGrade(houseData, type);
        SVGameManager.Instance.SaveUserBlob();
        UpdateMsg();
    }
}
