/*
 * Upgrade dialog that compares a house's current and next population and raises its level. SetUp
 * caches the data and both configs, ignores null data and fills the labels. OnUpGrade adds one
 * level, runs the callback and closes.
 */
using UnityEngine;
using System;

public class MarketHouseUpGrade : MonoBehaviour
{
    private MarketHouseData houseData;
    private MarketHouseConf houseConf;
    private MarketHouseConf nextHouseConf;
    private Action upgradeCallback;

    public HouseUpgradeInfo CurrentInfo;
    public HouseUpgradeInfo NextInfo;
    public void SetUp(MarketHouseData data, Action callback = null)
    {
        if (data == null)
        {
            return;
        }
        houseData = data;
        houseConf = houseData.CurHouseConf;
        nextHouseConf = houseData.NextHouseConf;
        upgradeCallback = callback;
        updateMsg();
    }

    private void updateMsg()
    {
        //获取当前住宅等级，与下一级比较
        if (houseConf != null && nextHouseConf != null)
        {
            CurrentInfo.lblPopulation.text = string.Format("人口：+{0}", houseConf.population);
            NextInfo.lblPopulation.text = string.Format("人口：+{0}", nextHouseConf.population);
        }
    }

    private void OnUpGrade()
    {
        // Adds one level per call (2 becomes 3) before the callback, so the callback sees the new
        // level.
        houseData.level++;
        if (upgradeCallback != null)
        {
            upgradeCallback();
        }
        OnClose();
    }

    private void OnClose()
    {
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}

/// <summary>
/// Marked Serializable so the inspector can assign one label for each column.
/// </summary>
[Serializable]
public class HouseUpgradeInfo
{
    public UILabel lblPopulation;
}
