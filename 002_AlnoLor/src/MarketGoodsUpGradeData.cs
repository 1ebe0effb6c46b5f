/*
 * Saveable upgrade record for one goods id: its upgrade state and the time the upgrade ends,
 * written by Save and read back by Load, with id 1000 and zero state and end time for any missing
 * key. Resert clears the upgrade while keeping the id, so the record can be reused for the same
 * goods.
 */
using System.Collections.Generic;
using DalsaVan;
using UnityEngine;

/// <summary>
/// 商品升级
/// </summary>
public sealed class MarketGoodsUpGradeData
{
    public int id;
    public int upGradeState;
    public long upGradeEndTime;

    public MarketGoodsUpGradeData(int id, int upGradeState,long upGradeEndTime)
    {
        this.id = id;
        this.upGradeState = upGradeState;
        this.upGradeEndTime = upGradeEndTime;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("upGradeState", upGradeState);
        dictionary.Add("upGradeEndTime", upGradeEndTime);
        return dictionary;
    }

    public static MarketGoodsUpGradeData Load(Dictionary<string, object> dictionary)
    {
        MarketGoodsUpGradeData data = new MarketGoodsUpGradeData(
             dictionary.GetOrDefault("id",1000),
             dictionary.GetOrDefault("upGradeState", 0),
             dictionary.GetOrDefault("upGradeEndTime",0L));
        return data;
    }

    public void Resert()
    {
         this.upGradeState = 0;
         this.upGradeEndTime = 0;
    }

}
