/*
 * Build dialog for a house at level 0. SetUp stores the data, config and callback, and ignores
 * null data. OnBuild raises the level to 1, runs the callback and closes the dialog.
 */
using UnityEngine;
using System;

public class MarketHouseBuild : MonoBehaviour
{
    private MarketHouseConf houseConf;
    private MarketHouseData houseData;
    private Action buildCallback;

    public void SetUp(MarketHouseData data, Action action = null)
    {
        if (data == null)
        {
            return;
        }
        houseData = data;
        houseConf = houseData.CurHouseConf;
        buildCallback = action;
    }

    private void OnBuild()
    {
        // At any level other than 0 the click does nothing, so the callback runs once per build.
        if (houseData.level == 0)
        {
            houseData.level = 1;
            if (buildCallback != null)
            {
                buildCallback();
            }
            OnClose();
        }
    }

    private void OnClose()
    {
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
