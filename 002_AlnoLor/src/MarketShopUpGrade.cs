/*
 * Dialog that compares a shop's current and next configuration. SetUp stores the data and both
 * configs and fills the two panels; nothing is filled when either config is missing. The upgrade
 * button raises curLevel by one, runs the optional callback and closes the dialog.
 */
using UnityEngine;
using DalsaVan;
using System;



/// <summary>
/// 商铺升级
/// </summary>
public class MarketShopUpGrade : MonoBehaviour
{
    /// <summary>
    /// 商铺数据
    /// </summary>
    private MarketShopConf shopConf;

    /// <summary>
    /// 商铺
    /// </summary>
    private MarketShopData shopData;

    /// <summary>
    /// 下一个等级
    /// </summary>
    private MarketShopConf nextShopConf;

    /// <summary>
    /// 升级回调
    /// </summary>
    private Action upgradeCallback;

    //ui对象
    public ShopUpgradeInfo CurrentInfo;

    public ShopUpgradeInfo NextInfo;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="data"></param>
    public void SetUp(MarketShopData data, System.Action callback = null)
    {
        // A null record leaves the dialog's earlier state as it was.
        if (data == null)
        {
            return;
        }

        //保存数据
        shopData = data;
        shopConf = shopData.CurShopConf;
        nextShopConf = shopData.NextShopConf;
        upgradeCallback = callback;

        updateMsg();
    }


    /// <summary>
    /// 升级更新
    /// </summary>
    private void updateMsg()
    {
        if (shopConf != null && nextShopConf != null)
        {
            UISpriteExtensions.SetSprite(CurrentInfo.icon, shopConf.icon, false, true);
            // Multiplies the sprite's current scale, so every SetUp call on the same dialog scales
            // it again.
            CurrentInfo.icon.transform.localScale *= shopConf.iconScale;

            CurrentInfo.lblCurrency.text = string.Format("利润：{0}金币", shopConf.currency);
            CurrentInfo.lblYanJiuDian.text = string.Format("研究点数：{0}", shopConf.yanJiuDianCount);
            CurrentInfo.lblProbability.text = string.Format("获得概率：{0}%", shopConf.probability);


            UISpriteExtensions.SetSprite(NextInfo.icon, nextShopConf.icon, false, true);
            NextInfo.icon.transform.localScale *= nextShopConf.iconScale;

            NextInfo.lblCurrency.text = string.Format("利润：{0}金币", nextShopConf.currency);
            NextInfo.lblYanJiuDian.text = string.Format("研究点数：{0}", nextShopConf.yanJiuDianCount);
            NextInfo.lblProbability.text = string.Format("获得概率：{0}%", nextShopConf.probability);
        }
    }


    #region button click
    private void OnUpGrade()
    {
        // The level is raised before the callback runs, so the callback sees the new level.
        shopData.curLevel++;
        if (upgradeCallback != null)
        {
            upgradeCallback();
        }
        OnClose();
    }

    private void OnClose()
    {
        // HUD tweens are reset with the disperse type before the UI manager closes this dialog.
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
        SVUIManager.Instance.CloseDialog(gameObject);
    }
    #endregion
}

/// <summary>
/// Icon and labels for one side of the comparison. Serializable so Unity shows and saves them in
/// the Inspector.
/// </summary>
[Serializable]
public class ShopUpgradeInfo
{
    /// <summary>
    /// 升级对象图标
    /// </summary>
    public UISprite icon;

    /// <summary>
    /// 收益
    /// </summary>
    public UILabel lblCurrency;

    /// <summary>
    /// 研究点
    /// </summary>
    public UILabel lblYanJiuDian;

    /// <summary>
    /// 概率
    /// </summary>
    public UILabel lblProbability;
}
