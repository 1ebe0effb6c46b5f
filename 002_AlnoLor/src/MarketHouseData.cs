/*
 * Saveable state of one research house: its level, production start and end times and a state
 * number. Save writes these fields under their own names and Load fills a parameterless instance
 * from them, using 0 for any missing key. CurHouseConf and NextHouseConf fetch config from
 * MarketConfManager by level on every access, with the next level capped at the current config's
 * maxLevel.
 */
using System.Collections.Generic;
using DalsaVan;
using UnityEngine;

/// <summary>
/// 研究店数据结构
/// </summary>
[System.Serializable]
public sealed class MarketHouseData
{
    public int id;
    public int level;
    public long produceStartTime;
    public long produceEndTime;
    public int state;

    /// <summary>
    /// Used by Load, which sets every field itself.
    /// </summary>
    public MarketHouseData()
    {
 
    }
    public MarketHouseData(int id)
    {
        this.id = id;
        this.level = 0;
        this.produceEndTime = 0;
        this.produceStartTime = 0;
        this.state = 0;
    }

    /// <summary>
    /// Keeps only id, returning the house to the level-0, idle values the id constructor gives.
    /// </summary>
    public void Reset()
    {
        this.level = 0;
        this.produceEndTime = 0;
        this.produceStartTime = 0;
        this.state = 0;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("level", level);
        dictionary.Add("produceStartTime", produceStartTime);
        dictionary.Add("produceEndTime", produceEndTime);
        dictionary.Add("state", state);
        return dictionary;
    }

    public static MarketHouseData Load(Dictionary<string, object> dictionary)
    {
        MarketHouseData data = new MarketHouseData();
        data.id = dictionary.GetOrDefault("id", 0);
        data.level = dictionary.GetOrDefault("level", 0);
        data.produceEndTime = dictionary.GetOrDefault("produceEndTime", 0L);
        data.produceStartTime = dictionary.GetOrDefault("produceStartTime", 0L);
        data.state = dictionary.GetOrDefault("state", 0);
        return data;
    }

    public MarketHouseConf CurHouseConf { get { return MarketConfManager.instance.GetMarketHouseConf(this.level); } }
    public MarketHouseConf NextHouseConf { get {
            // For example, with maxLevel 10, level 2 gives the level 3 config and level 10 gives
            // the level 10 config again, so callers at the cap get the current config back.
            if (level < CurHouseConf.maxLevel)
            {
                return MarketConfManager.instance.GetMarketHouseConf(this.level + 1);
            }
            else
            {
                return MarketConfManager.instance.GetMarketHouseConf(CurHouseConf.maxLevel);
            }
        } }

    
}
