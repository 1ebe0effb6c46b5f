/*
 * One row in the stored-goods list. It shows the name, the count, the restock time shortened by
 * the JinhuoShijian skill rate, and the total sell and reward values for the stored count. Setup
 * subscribes to storage count changes, and each change, for any goods, re-reads the row; OnDestroy
 * unsubscribes. Rows sort by a custom kind order, then by sell price.
 */
using UnityEngine;
using System;

public class StoreHousePanelCell_Storage : GridItemCreatorCellBase<StoreHouseManager.StoreHouseGoods>,IComparable<StoreHousePanelCell_Storage>
{
    public UILabel NameText;
    public UILabel CountText;
    public UISprite Sp;
    public UILabel retockTime;
    public UILabel lblRewardPrise;
    public UILabel sellTotalPrice;

    //自定义排序表，用于菜单中
    private int[] power = { 0, 4, 3, 1, 2, 5 };

    public override void GridItemCellSetUp(StoreHouseManager.StoreHouseGoods storage)
    {
        base.GridItemCellSetUp(storage);
        UpdateMessage();

        // The row subscribes in setup rather than Start, so it listens as soon as it has data.
        StoreHouseManager.OnStoreHouseStorageCountChange += OnStoreHouseStorageCountChange;
    }

    void UpdateMessage()
    {
        MarketGoodConf config = m_param.GetGoods();
        NameText.text = config.NameForCureentLanguage();
        this.gameObject.name = this.gameObject.name + config.icon;
        CountText.text = "(" + m_param.GoodsCount.ToString() + ")";
        Sp.spriteName = config.IconForCurrentLanguage();

		int rate = MarketSkillManager.Instance.GetRate(SkillEffectType.JinhuoShijian);
		// The rate is a percentage: with timeConsuming 600 and rate 20, 600 × 0.8 = 480 seconds is
		// shown.
		string timeConsumingBreak = SVTime.SecondsAsFormattedString(Convert.ToInt32(config.timeConsuming * (1.0f - rate/100.0f)));

        //补货时间
        string timeConsuming = SVTime.SecondsAsFormattedString(Convert.ToInt32(config.timeConsuming));

        if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
        {
            timeConsumingBreak = timeConsumingBreak.Replace("小时", "时");
            timeConsumingBreak = timeConsumingBreak.Replace("分钟", "分");

            retockTime.text = timeConsumingBreak;
        }
        else
        {
            retockTime.text = MarketTools.TimeUS(timeConsumingBreak);
        }

        // 出售总价
        sellTotalPrice.text = (m_param.GoodsCount * config.sellPrice).ToString();
        //全局点赞
        lblRewardPrise.text = (m_param.GoodsCount * config.rewardPrise).ToString();
    }

    public void OnDestroy()
    {
        StoreHouseManager.OnStoreHouseStorageCountChange -= OnStoreHouseStorageCountChange;
    }

    void OnStoreHouseStorageCountChange(StoreHouseManager.StoreHouseGoods obj, int delta)
    {
        UpdateMessage();
    }


    public void OnClickDelectCountSelector()
    {
        var countselector = StoreHouseStockPanel.instance.CountSelector;
        countselector.ShowCountSelector(count => {
            // The chosen count is subtracted through AddCount with a negative value; the
            // selector's maximum is the row's stored count.
            this.m_param.AddCount(-count);
        }, countselector.transform.parent.InverseTransformPoint(this.transform.position), m_param.GoodsCount, m_param.GetGoods().NameForCureentLanguage());
    }

    public int CompareTo(StoreHousePanelCell_Storage other)
    {
        if (this.m_param.GetGoods().kind != other.m_param.GetGoods().kind)
        {
            // Different kinds sort by power indexed by kind, which must be 0 to 5: kind 3 (power
            // 1) comes before kind 1 (power 4). Within the same kind, rows sort by sell price,
            // ascending.
            return this.power[this.m_param.GetGoods().kind] - this.power[other.m_param.GetGoods().kind];
        }
        else
        {
            return this.m_param.GetGoods().sellPrice - other.m_param.GetGoods().sellPrice;
        }
    }
}
