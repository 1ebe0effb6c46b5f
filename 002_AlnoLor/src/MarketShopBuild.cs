/*
 * Dialog for building a shop. SetUp takes the shop data and an optional callback, reads the
 * current-level config and shows its name, icon and icon scale. Building works only at level 0: it
 * raises the level to 1, runs the callback and closes the dialog, resetting the HUD tween. The
 * file also defines MarketShopConf, the per-category, per-level shop config parsed from XML
 * attributes.
 */
using System;
using DalsaVan;
using UnityEngine;
using LTFamily;


/// <summary>
/// 商铺建造
/// </summary>
public class MarketShopBuild : MonoBehaviour
{
    /// <summary>
    /// 配置表
    /// </summary>
    private MarketShopConf shopConf;

    /// <summary>
    /// 数据结构
    /// </summary>
    private MarketShopData shopData;

    private Action buildCallback;

    /// <summary>
    /// 建筑图标
    /// </summary>
    public UISprite icon;

    /// <summary>
    /// 建筑名称
    /// </summary>
    public UILabel lblName;

    /// <summary>
    /// 设置建造
    /// </summary>
    /// <param name="data"></param>
    public void SetUp(MarketShopData data, Action callback = null)
    {
        // A null data leaves the dialog unset and does not call updateMsg.
        if (data == null)
            return;
        this.shopData = data;
        this.shopConf = shopData.CurShopConf;
        buildCallback = callback;
        updateMsg();
    }

    /// <summary>
    /// 更新信息
    /// </summary>
    void updateMsg()
    {
        lblName.text = shopConf.name;
        icon.SetSprite(shopConf.icon);
        // Scale is multiplied rather than assigned, so each SetUp call compounds it; e.g. a scale
        // of 1 with iconScale 1.2 becomes 1.2, then 1.44 after a second call.
        icon.transform.localScale *= shopConf.iconScale;
    }

    /// <summary>
    /// 建造商铺按钮
    /// </summary>
    void OnBuild()
    {
        // At any level other than 0 the button does nothing, so a shop that is already built
        // cannot be built again.
        if (shopData.curLevel.Equals(0))
        {
             shopData.curLevel++;
            if (null != buildCallback) buildCallback();
            OnClose();
        }
    }

    /// <summary>
    /// 关闭对话框
    /// </summary>
    void OnClose()
    {
        // The HUD tween is reset before the dialog closes.
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
        SVUIManager.Instance.CloseDialog(gameObject);
    }


}

/// <summary>
/// 商铺配置
/// </summary>
public sealed class MarketShopConf
{
    public string name;
    public string icon;
    public ShopCategory category;
    public string desc;
    public int level;
    public int star;
    public int outputTime;
    public int currency;
    public YanJiuDianCategory yanJiuDian;
    public int yanJiuDianCount;
    public int probability;
    public Currency.Item upgradeConsume;
    public float iconScale;

    
    public static MarketShopConf Load(XMLNode node)
    {
        MarketShopConf conf = new MarketShopConf();
        conf.name = node.GetValue("@name");
        conf.icon = node.GetValue("@icon");
        conf.category = (ShopCategory)Convert.ToInt32(node.GetValue("@category"));
        conf.desc = node.GetValue("@desc");
        conf.level = Convert.ToInt32(node.GetValue("@level"));
        conf.star = Convert.ToInt32(node.GetValue("@star"));
        // With MarketShopDebug on, outputTime is 5 for every shop instead of the configured value.
        if (MarketConst.MarketShopDebug)
            conf.outputTime = 5;
        else
            conf.outputTime = Convert.ToInt32(node.GetValue("@outputTime"));
        conf.currency = Convert.ToInt32(node.GetValue("@currency"));
        conf.yanJiuDian = (YanJiuDianCategory)Convert.ToInt32(node.GetValue("@yanJiuDian"));
        conf.yanJiuDianCount = Convert.ToInt32(node.GetValue("@yanJiuDianCount"));
        conf.probability = Convert.ToInt32(node.GetValue("@probability"));
        // Only the first item of the upgradeConsume list is kept.
        conf.upgradeConsume = Currency.Item.LoadList(node.GetValue("@upgradeConsume"))[0];
        // Parsed with the invariant culture so a dot decimal reads the same under any device
        // locale.
        conf.iconScale = float.Parse(node.GetValue("@iconScale"), System.Globalization.CultureInfo.InvariantCulture);
        return conf;
    }

    /// <summary>
    /// 当前大厅产出上限等级
    /// </summary>
    public int maxLevel { get { return MarketConfManager.instance.GetMarketShopMaxlevel(category);  } }
}
