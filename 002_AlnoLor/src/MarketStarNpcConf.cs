/*
 * Holds one star NPC's config as loaded from XML. Most values are per-level arrays, read through
 * getValueBuyLevel with the NPC's current level from MarketStarNpcManager and capped at the last
 * entry. Item costs are "item,count" strings parsed into ItemCount. ItemCount can set an icon and
 * label, or deduct the cost from currency with logging and a fail path. Text lines are chosen at
 * random from the configured keys and localized when read.
 */
using System;
using DalsaVan;
using UnityEngine;

public class MarketStarNpcConf
{
    public int id;//9001
    public string name;
    public string[] unlockConditionConfig;//1,0
    public string unlockNeedItemConfig;//coin,0
    public string[] upgradeNeedItemConfig;//coin,0|coin,0
    public int[] upgradeNeedXpConfig;
    public int[] upgradeGiveXpConfig;
    public int preferecesItem;
    public string prefab;
    public string headIcon;
    public string nameIcon;
    public int decEnergyCount;
    public int[] countDownConfig;
    public int[] addHeartConfig;
    public int[] addEnergyConfig;
    public int[] addCoinConfig;
    public string[] InDoorTextConfig;
    public string[] OutDoorTextSuccessConfig;
    public string[] OutDoorTextFailConfig;
    public float[] strollTimeConfig;
    public int maxLv;
    public string customerAdditionType;
    public int[] customerAdditionValueConfig;
    public int[] starFanCountConfig;

    #region local data

    /// <summary>
    /// A parsed "item,count" pair, such as "coin,5", giving item coin and count 5; a null or empty
    /// string gives an empty item with count 0.
    /// </summary>
    public struct ItemCount
    {
        public string itemID;
        public int count;

        public ItemCount(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                this.itemID = string.Empty;
                this.count = 0;
                return;
            }

            var arr = str.Split(',');
            this.itemID = arr[0];
            this.count = int.Parse(arr[1]);
        }

        public void SetSprite(UISprite s)
        {
            ProtoInventoryItem item = ItemManager.Instance.GetItem(itemID);
            s.atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon);
            s.spriteName = item.icon;
        }

        public void SetCount(UILabel label)
        {
            label.text = this.count.ToString();
        }

        /// <summary>
        /// A count of zero or less calls success at once without touching the inventory, so free
        /// items pass without a currency check.
        /// </summary>
        public void DeductItem(Action<ItemCount> success, string logInfo, int starId, int starLv,
            Action<ItemCount> fail = null)
        {
            if (this.count <= 0)
            {
                success(this);
                return;
            }

            var amount = InventoryHelper.Currency.GetCount(itemID);
            if (amount >= count)
            {
                InventoryHelper.Currency.Remove(itemID, count, logInfo);

                #region 日志记录

                int curKey = 0;
                int curCoin = 0;
                if (itemID == "key")
                    curKey = count;
                else if (itemID == "coin")
                    curCoin = count;

                // The log id is 5000 plus the NPC id, so NPC 9001 logs as 14001.
                LogAnalyticsManager.instance.SendStarNpcLog((5000 + starId), starLv, curKey, curCoin);

                if (itemID == "coin" || itemID == "key")
                {
                    SuperMarketMgr.Instance.CountForStarUpgrade(itemID, count);
                }

                #endregion

                success(this);
            }
            else
            {
                // Without a fail callback, a shortfall raises the need-more-premium-currency
                // notification with the required count and item id.
                if (fail == null)
                {
                    SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, this.count, null,
                        false, itemID);
                }
                else
                {
                    fail(this);
                }
            }
        }
    }

    #endregion

    #region 接口调用数据

    public int level
    {
        // Level and xp aren't stored here; each read asks MarketStarNpcManager by id.
        get { return MarketStarNpcManager.instance.getNpcLevel(this.id); }
    }

    public int xp
    {
        get { return MarketStarNpcManager.instance.getNpcXp(this.id); }
    }

    public int addHeartValue
    {
        get { return this.getValueBuyLevel(addHeartConfig); }
    }

    public int addHeartValueNext
    {
        get { return this.getValueBuyLevel(addHeartConfig, true); }
    }

    public int countDownValue
    {
        get { return this.getValueBuyLevel(countDownConfig); }
    }

    public int addEnergyValue
    {
        get { return this.getValueBuyLevel(addEnergyConfig); }
    }

    public int addCoinValue
    {
        get { return this.getValueBuyLevel(addCoinConfig); }
    }

    public int customerAdditionValue
    {
        get { return this.getValueBuyLevel(customerAdditionValueConfig); }
    }

    public string InDoorText
    {
        // Random.Range with integers excludes the upper bound, so any index from 0 to Length-1 can
        // be picked; each read may return a different line.
        get { return LanguageConfManager.Instance.GetLanguageStrByKey(InDoorTextConfig[UnityEngine.Random.Range(0, InDoorTextConfig.Length)]);}
    }

    public string OutDoorTextSuccess
    {
        get { return LanguageConfManager.Instance.GetLanguageStrByKey(OutDoorTextSuccessConfig[UnityEngine.Random.Range(0, OutDoorTextSuccessConfig.Length)]);}
    }

    public string OutDoorTextFail
    {
        get { return LanguageConfManager.Instance.GetLanguageStrByKey(OutDoorTextFailConfig[UnityEngine.Random.Range(0, OutDoorTextFailConfig.Length)]);}
    }

    /// <summary>
    /// The first comma part of unlockConditionConfig, so "1,0" needs level 1.
    /// </summary>
    public int unlockNeedPriseLevel => Convert.ToInt32(this.unlockConditionConfig[0]);

    public bool isUnlockConditionAchieved
    {
        get { return SuperMarketMgr.Instance.curPriseLevel >= unlockNeedPriseLevel; }
    }
#endregion

    #region util

    /// <summary>
    /// 进行值的匹对
    /// </summary>
    private int getValueBuyLevel(int[] values, bool next = false)
    {
        var l = this.level + (next ? 1 : 0);
        var index = UnityEngine.Mathf.Min(l, values.Length - 1);
        return values[index];
    }

    private float getValueBuyLevel(float[] values)
    {
        var index = UnityEngine.Mathf.Min(this.level, values.Length - 1);
        return values[index];
    }

    private string getValueBuyLevel(string[] values)
    {
        var index = UnityEngine.Mathf.Min(this.level, values.Length - 1);
        return values[index];
    }
    #endregion

    //喜欢的商品
    private MarketGoodConf _getPreferecesItem = null;

    public MarketGoodConf preferecesItemGood
    {
        get
        {
            // A failed lookup leaves the cache null, so the Find runs again on the next read.
            if (this._getPreferecesItem == null)
            {
                this._getPreferecesItem = MarketConfManager.instance.markeGoods.Find(v => v.id == this.preferecesItem);
            }

            return this._getPreferecesItem;
        }
    }

    public bool free
    {
        // True when the unlock config is empty or its count is 0.
        get { return this.unlockNeedItemValue.count == 0; }
    }

    public ItemCount unlockNeedItemValue
    {
        get { return new ItemCount(this.unlockNeedItemConfig); }
    }

    public ItemCount upgradeNeedItemValue
    {
        // upgradeNeedItemConfig holds one "item,count" entry per level, split on '|' at load.
        get { return new ItemCount(this.getValueBuyLevel(upgradeNeedItemConfig)); }
    }

    public int upgradeGiveXpValue
    {
        get { return this.getValueBuyLevel(this.upgradeGiveXpConfig); }
    }

    public int upgradeNeedXpValue
    {
        get { return this.getValueBuyLevel(this.upgradeNeedXpConfig); }
    }

    public float strollTime
    {
        get { return getValueBuyLevel(this.strollTimeConfig); }
    }

    //散户数量
    public int starFanCount
    {
        // This reads the entry at the current level; starFanCountNext reads the next level's
        // entry, capped at the last.
        get { return getValueBuyLevel(this.starFanCountConfig, false); }
    }

    //下一级升级后的散户数量
    public int starFanCountNext
    {
        get { return getValueBuyLevel(this.starFanCountConfig, true); }
    }

    #region 外部加载

    /// <summary>
    /// Every attribute is read here, with no defaults. The name and nameIcon are localized once at
    /// load, while the text arrays keep their keys and are localized when read. List attributes are
    /// split on '|' or ',', or passed to MarketStarNpcManager's array parsers.
    /// </summary>
    public static MarketStarNpcConf Load(XMLNode node)
    {
        return new MarketStarNpcConf()
        {
            id = Convert.ToInt32(node.GetValue("@id")),
            name = LanguageConfManager.Instance.GetLanguageStrByKey(node.GetValue("@Name")), 
            unlockConditionConfig = node.GetValue("@unlockConditionConfig").Split(','),
            unlockNeedItemConfig = node.GetValue("@unlockNeedItemConfig"),
            customerAdditionType = node.GetValue("@customerAdditionType"),
            customerAdditionValueConfig =
                MarketStarNpcManager.getIntArrayByString(node.GetValue("@customerAdditionValueConfig")),
            upgradeNeedItemConfig = node.GetValue("@upgradeNeedItemConfig").Split('|'),
            upgradeNeedXpConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@upgradeNeedXpConfig")),
            upgradeGiveXpConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@upgradeGiveXpConfig")),
            preferecesItem = Convert.ToInt32(node.GetValue("@preferecesItem")),
            prefab = node.GetValue("@prefab"),
            headIcon = node.GetValue("@headIcon"),
            nameIcon = LanguageConfManager.Instance.GetLanguageStrByKey(node.GetValue("@nameIcon")),
            decEnergyCount = Convert.ToInt32(node.GetValue("@decEnergyCount")),
            countDownConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@countDownConfig")),
            addHeartConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@addHeartConfig")),
            addEnergyConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@addEnergyConfig")),
            addCoinConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@addCoinConfig")),
            InDoorTextConfig = node.GetValue("@InDoorTextConfig").Split('|'),
            OutDoorTextSuccessConfig = node.GetValue("@OutDoorTextSuccessConfig").Split('|'),
            OutDoorTextFailConfig = node.GetValue("@OutDoorTextFailConfig").Split('|'),
            maxLv = Convert.ToInt32(node.GetValue("@maxLv")),
            strollTimeConfig = MarketStarNpcManager.getFloatArrayByString(node.GetValue("@strollTime")),
            starFanCountConfig = MarketStarNpcManager.getIntArrayByString(node.GetValue("@starFanCount"))
        };
    }

    #endregion
}
