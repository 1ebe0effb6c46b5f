/*
 * Saveable state of one shop: its category, current level, output start and end times and a state
 * number, stored through Save and Load with a default of 0 for each missing key. Config for the
 * current and next level is looked up from MarketConfManager by category and level on each access,
 * with the next level capped at the category's max level.
 */
using System.Collections.Generic;
using DalsaVan;
using UnityEngine;

/// <summary>
/// 商铺数据结构
/// </summary>
[System.Serializable]
public sealed class MarketShopData
{
    public int id;
    public int category;
    public int curLevel;
    public long outputEndTime;
    public long outputStartTime;
    public int state;

    public MarketShopData()
    {
    }

    /// <summary>
    /// A new shop starts at level 0, the unbuilt level that MarketShopBuild checks before building.
    /// </summary>
    public MarketShopData(int id,int category)
    {
        this.id = id;
        this.category = category;
        this.curLevel = 0;
        this.outputEndTime = 0;
        this.outputStartTime = 0;
        this.state = 0;
    }

    /// <summary>
    /// Keeps id and category, so the shop returns to unbuilt and idle in the same slot.
    /// </summary>
    public void Reset()
    {
        this.curLevel = 0;
        this.outputEndTime = 0;
        this.outputStartTime = 0;
        this.state = 0;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("category", category);
        dictionary.Add("curLevel", curLevel);
        dictionary.Add("outputEndTime", outputEndTime);
        dictionary.Add("outputStartTime", outputStartTime);
        dictionary.Add("state", state);
        return dictionary;
    }

    public static MarketShopData Load(Dictionary<string, object> dictionary)
    {
        MarketShopData data = new MarketShopData();
        data.id = dictionary.GetOrDefault("id", 0);
        data.category = dictionary.GetOrDefault("category", 0);
        data.curLevel = dictionary.GetOrDefault("curLevel", 0);
        data.outputEndTime = dictionary.GetOrDefault("outputEndTime", 0L);
        data.outputStartTime = dictionary.GetOrDefault("outputStartTime", 0L);
        data.state = dictionary.GetOrDefault("state", 0);
        return data;
    }

    public MarketShopConf CurShopConf { get { return MarketConfManager.instance.GetMarketShopConf((ShopCategory)(this.category),this.curLevel); } }
    public MarketShopConf NextShopConf {
        get {
            // For example, with max level 5, level 3 gives the level 4 config and level 5 gives
            // the level 5 config again, so callers at the cap get the current config back.
            int maxLevel = CurShopConf.maxLevel;
            if (curLevel < maxLevel)
            {
                return MarketConfManager.instance.GetMarketShopConf((ShopCategory)(this.category), this.curLevel+1);
            }
            else {
                return MarketConfManager.instance.GetMarketShopConf((ShopCategory)(this.category), maxLevel); 
            }
            
        } 
    }
}
