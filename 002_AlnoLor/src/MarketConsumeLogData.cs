/*
 * Saveable record pairing an item id with a time value and a count. Save stores the three ints
 * under their own field names and Load restores them, giving id -1 and time and count 0 when a key
 * is missing.
 */
using System.Collections.Generic;
using DalsaVan;
using UnityEngine;

/// <summary>
/// 商品年度购买记录数据结构
/// </summary>
public sealed class MarketConsumeLogData
{
    public int id;
    public int time;
    public int count;

    public MarketConsumeLogData(int id, int time, int count)
    {
        this.id = id;
        this.time =time;
        this.count = count;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("time", time);
        dictionary.Add("count", count);
        return dictionary;
    }

    public static MarketConsumeLogData Load(Dictionary<string, object> dictionary)
    {
        MarketConsumeLogData data = new MarketConsumeLogData(
             dictionary.GetOrDefault("id", -1),
             dictionary.GetOrDefault("time", 0),
             dictionary.GetOrDefault("count", 0));
        return data;
    }
}
