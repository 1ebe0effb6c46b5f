/*
 * Holds the supermarket's saveable records: shelves, goods on a shelf, leftover resources, NPC
 * buyers in progress, sold items, decoration placements and shelf and decoration counts. Each
 * class follows one pattern: Save writes its fields into a BlobSaveDictionary under fixed string
 * keys, and a static Load reads them back with GetOrDefault, so a missing key falls back to a
 * default instead of failing. The key strings in Save and Load must match, and some keys differ
 * from field names. Some Load methods also adjust what they read, such as dropping a shelf restock
 * that was in progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DalsaVan;

/// <summary>
/// 货架相关数据和公式
/// </summary>
[System.Serializable]
public class MarketShelfData
{
    /// <summary>
    /// profile数据结构
    /// </summary>
    public int                      id;
    /// <summary>
    /// Shelf kind; the two-argument constructor derives type from it.
    /// </summary>
    public int                      kind;
    public int                      type;
    public MarketShelfLevel         level;
    public MarketShelfState         state;
    public long                     hotSellEndTime;
    public long                     restockEndTime;
    public long                     upgradeEndTime;
    public bool                     isUsing;
    public int                      cur_goodId = -1;// 当前生产的商品ID

    /// <summary>
    /// Used by Load, which assigns each field itself.
    /// </summary>
    public MarketShelfData()
    {
    }

    public MarketShelfData(int shelfId, int shelfKind)
    {
        this.id = shelfId;
        this.kind = shelfKind;
        // type is kind scaled by 10000, e.g. kind 2 gives type 20000; Load's fallbacks of kind 1
        // and type 10000 keep the same relation.
        this.type = kind * 10000;
        level = MarketShelfLevel.LEVEL1;
        state = MarketShelfState.NONE;
        hotSellEndTime = 0;
        restockEndTime = 0;
        upgradeEndTime = 0;
        isUsing = false;
        cur_goodId = -1;
    }

    /// <summary>
    /// Returns the shelf to the values the two-argument constructor gives while keeping id, kind
    /// and type.
    /// </summary>
    public void Reset()
    {
        level = MarketShelfLevel.LEVEL1;
        state = MarketShelfState.NONE;
        hotSellEndTime = 0;
        restockEndTime = 0;
        upgradeEndTime = 0;
        isUsing = false;
        cur_goodId = -1;
    }

    public string GetRemainingrestockTime()
    {
        // Counts down to restockEndTime; a time already passed gives a
        // negative or zero count passed to the formatter.
        int remainTime = (int)SVTime.SecondsUntil(this.restockEndTime);
        return SVTime.SecondsAsFormattedString(remainTime);
    }

    /// <summary>
    /// Enums are stored as ints, level by cast and state by Convert.ToInt32, and isUsing goes under
    /// the key using rather than its field name.
    /// </summary>
    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("kind", kind);
        dictionary.Add("type", type);
        dictionary.Add("level", (int)level);
        dictionary.Add("state", Convert.ToInt32(state));
        dictionary.Add("hotSellEndTime",hotSellEndTime);
        dictionary.Add("restockEndTime", restockEndTime);
        dictionary.Add("upgradeEndTime", upgradeEndTime);
        dictionary.Add("using", isUsing);
        dictionary.Add("cur_goodId", cur_goodId);
        return dictionary;
    }

    public static MarketShelfData Load(Dictionary<string, object> dictionary)
    {
        MarketShelfData data = new MarketShelfData();
        int shelfId = dictionary.GetOrDefault("id", 0);
        data.id = shelfId;
        data.kind = dictionary.GetOrDefault("kind", 1);
        data.type = dictionary.GetOrDefault("type", 10000);
        // Level and state are read as ints and cast back to their enums, mirroring how Save wrote
        // them.
        data.level = (MarketShelfLevel)dictionary.GetOrDefault<int>("level", 0);
        data.state = (MarketShelfState)dictionary.GetOrDefault<int>("state", 0);
        data.hotSellEndTime = dictionary.GetOrDefault("hotSellEndTime", 0L);
        data.restockEndTime = dictionary.GetOrDefault("restockEndTime", 0L);
        data.upgradeEndTime = dictionary.GetOrDefault("upgradeEndTime", 0L);
        // A missing cur_goodId key loads as 0, while both constructors start it at -1.
        data.cur_goodId = dictionary.GetOrDefault("cur_goodId", 0);

        data.isUsing = dictionary.GetOrDefault("using", false);
        // A shelf saved while restocking, or with a finished restock, is not resumed: its state
        // goes back to NONE and its restock end time is cleared, so the restock has to be started
        // again after loading.
        if (data.state == MarketShelfState.Restock || data.state == MarketShelfState.RestockEnd)
        {
            data.state = MarketShelfState.NONE;
            data.restockEndTime = 0;
        }
        return data;
    }
}
/// <summary>
/// 超市商品结构
/// </summary>
public sealed class MarketShelfGoodData
{ 
    public int id;
    public int shelfId;
    public bool authorize;
    /// <summary>
    /// Goods start locked, and Load also treats a missing isLock key as locked.
    /// </summary>
    public bool isLock = true;
    public long restockEndTime;

    /// <summary>
    /// Both counts cover the whole shelf; Clear sets them to 0 and Load defaults them to 0.
    /// </summary>
    public int totalNum;//整个货架上商品总数
    public int remainNum;//整个货架上剩余商品数量
   
    public int sellingPrice;
    public MarketShelfGoodData()
    {

    }

    internal BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("shelfId", shelfId);
        dictionary.Add("authorize", authorize);
        dictionary.Add("restockEndTime", restockEndTime);
        dictionary.Add("totalNum", totalNum);
        dictionary.Add("remainNum", remainNum);
        dictionary.Add("isLock", isLock);
        dictionary.Add("sellingPrice", sellingPrice);

        return dictionary;
    }

    /// <summary>
    /// 清空未授权商品数据
    /// </summary>
    public void Clear()
    {
        // Keeps id and shelfId so the record stays tied to its shelf; every other field goes back
        // to the unauthorized, locked, empty default.
        authorize = false;
        restockEndTime = 0;
        totalNum = 0;
        remainNum = 0;
        isLock = true;
        sellingPrice = 0;
    }
    /// <summary>
    /// Reads each key Save writes; missing numbers give 0, a missing authorize gives false and a
    /// missing isLock gives true.
    /// </summary>
    public static MarketShelfGoodData Load(Dictionary<string, object> dictionary)
    {
        MarketShelfGoodData data = new MarketShelfGoodData();
        data.id = dictionary.GetOrDefault("id", 0);
        data.shelfId = dictionary.GetOrDefault("shelfId", 0);
        data.authorize = dictionary.GetOrDefault("authorize", false);
        data.restockEndTime = dictionary.GetOrDefault("restockEndTime", 0L);
        data.totalNum = dictionary.GetOrDefault("totalNum", 0);
        data.remainNum = dictionary.GetOrDefault("remainNum", 0);
        data.isLock = dictionary.GetOrDefault("isLock", true);
        data.sellingPrice = dictionary.GetOrDefault("sellingPrice", 0);
        return data;
    }
}
/// <summary>
/// 超市会挥发的资源物品
/// </summary>
public sealed class MarketTemporaryStorage 
{
    /// <summary>
    /// Running totals that start at 0 and only change through Add or Load.
    /// </summary>
    public int leave_market_prise;  //超级市场加成
    public int leave_market_energy;
    public int leave_market_coin;
    public MarketTemporaryStorage()
    {
        leave_market_prise = 0;
        leave_market_energy = 0;
        leave_market_coin = 0;
    }

    internal BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("leave_market_prise", leave_market_prise);
        dictionary.Add("leave_market_energy", leave_market_energy);
        dictionary.Add("leave_market_coin", leave_market_coin);
        return dictionary;
    }

    public static MarketTemporaryStorage Load(Dictionary<string, object> dictionary)
    {
        MarketTemporaryStorage data = new MarketTemporaryStorage();
        data.leave_market_prise = dictionary.GetOrDefault("leave_market_prise", 0);
        data.leave_market_energy = dictionary.GetOrDefault("leave_market_energy", 0);
        data.leave_market_coin = dictionary.GetOrDefault("leave_market_coin", 0);

        return data;
    }

    /// <summary>
    /// Adds each amount to its own total; a negative argument subtracts, and nothing here bounds
    /// the results.
    /// </summary>
    public void Add(int addprise,int addenergy,int addcoin)
    {
         leave_market_prise +=addprise;
         leave_market_energy +=addenergy;
         leave_market_coin +=addcoin;
    }
}

/// <summary>
/// marketNPC购买者缓存数据
/// </summary>
public sealed class MarketNpcBuyerUnit
{
    /// <summary>
    /// The constructor marks unset ids, star and amount with -1 and unset strings as empty.
    /// </summary>
    public int              IntanceID;
    public int              target_shelf_Id;
    public int              target_goods_Id;  
    public int              buyed_goods_Amound;
    public int              star;
    public string           roleBuyerPrefabStr;
    public string           quitWayPoint;
    public BuyState         buyerState;      
    public Vector3          localPos;
    public bool             hasPay;

    public MarketNpcBuyerUnit()
    { 
        IntanceID               = -1;
        target_shelf_Id         = -1;
        target_goods_Id         = -1;  
        star                    = -1;
        buyed_goods_Amound      = -1;  
        roleBuyerPrefabStr      = string.Empty;
        quitWayPoint            = string.Empty;
        buyerState              = BuyState.Null;
        localPos                = Vector3.zero;
        hasPay                  = false;
    }
    
    internal BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        // The target shelf and goods ids are written under the keys sold_shelf_Id and
        // sold_goods_Id, which Load reads back, so both sides must change together.
        dictionary.Add("IntanceID", IntanceID);
        dictionary.Add("sold_shelf_Id", target_shelf_Id);
        dictionary.Add("sold_goods_Id", target_goods_Id);  
        dictionary.Add("star", star);          
        dictionary.Add("buyed_goods_Amound", buyed_goods_Amound);
        dictionary.Add("roleBuyerPrefabStr", roleBuyerPrefabStr);
        dictionary.Add("quitWayPoint", quitWayPoint);
        // buyerState is stored as its int value and cast back on load.
        dictionary.Add("buyerState", (int)buyerState);
        // Position is written as text x,y,z with the invariant culture, so the decimal separator
        // is a dot and cannot clash with the comma delimiter; e.g. (1.5, 0, -2) becomes 1.5,0,-2.
        string localPosStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", localPos.x, localPos.y, localPos.z);

        dictionary.Add("localPos", localPosStr);
        dictionary.Add("hasPay", hasPay);
        return dictionary;
    }

    public static MarketNpcBuyerUnit Load(Dictionary<string, object> dictionary)
    {
        MarketNpcBuyerUnit data = new MarketNpcBuyerUnit();
        data.IntanceID = dictionary.GetOrDefault("IntanceID", -1);
        data.target_shelf_Id = dictionary.GetOrDefault("sold_shelf_Id", -1);
        data.target_goods_Id = dictionary.GetOrDefault("sold_goods_Id", -1);
        data.star = dictionary.GetOrDefault("star", -1);
        // A missing amount key loads as 0, not the -1 the constructor sets.
        data.buyed_goods_Amound = dictionary.GetOrDefault("buyed_goods_Amound", 0);
        data.roleBuyerPrefabStr = dictionary.GetOrDefault("roleBuyerPrefabStr", string.Empty);
        data.quitWayPoint = dictionary.GetOrDefault("quitWayPoint", string.Empty);
        // A missing buyerState key loads as the BuyState member with value 1.
        data.buyerState = (BuyState)dictionary.GetOrDefault("buyerState", 1);
        string localPosStr = dictionary.GetOrDefault("localPos", string.Empty);
        // Splitting 1.5,0,-2 gives three parts, each parsed with the same invariant culture; an
        // empty or malformed string gives another count and leaves localPos at the constructor's
        // Vector3.zero, while three parts with a non-numeric one make Convert.ToSingle throw.
        string[] posStrs = localPosStr.Split(new char[]{','});
        if(posStrs.Length == 3)
        {
             data.localPos =  new Vector3(Convert.ToSingle(posStrs[0], CultureInfo.InvariantCulture),Convert.ToSingle(posStrs[1], CultureInfo.InvariantCulture),Convert.ToSingle(posStrs[2], CultureInfo.InvariantCulture));
        }
        
        // A missing hasPay key loads as not paid.
        data.hasPay = dictionary.GetOrDefault("hasPay", false);
        return data;
    }
}

/// <summary>
/// 购物物品信息
/// </summary>
public sealed class MarketSoldUnit
{
    /// <summary>
    /// One sold item: which shelf and goods it came from, how many, and its star, where -1 means no
    /// star set.
    /// </summary>
    public int IntanceID;
    public int sold_shelf_Id;
    public int sold_goods_Id;
    public int sold_goods_Amound;
    public int star = -1;//销售物品的星级
    public MarketSoldUnit()
    { 
        IntanceID = -1;
        sold_shelf_Id = -1;
        sold_goods_Id = -1;
        sold_goods_Amound = 0;
        star = -1;
    }

    /// <summary>
    /// amount defaults to 1 and star to -1, the same unset star value the parameterless constructor
    /// uses.
    /// </summary>
    public MarketSoldUnit(int IntanceID,int shelfId, int goodId,int amount=1,int star = -1)
    {
        this.IntanceID = IntanceID;
        this.sold_shelf_Id = shelfId;
        this.sold_goods_Id = goodId;
        this.sold_goods_Amound = amount;
        this.star = star;
    }

    internal BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("IntanceID", IntanceID);
        dictionary.Add("sold_shelf_Id", sold_shelf_Id);
        dictionary.Add("sold_goods_Id", sold_goods_Id);
        dictionary.Add("sold_goods_Amound", sold_goods_Amound);
        dictionary.Add("star", star);     

        return dictionary;
    }

    public static MarketSoldUnit Load(Dictionary<string, object> dictionary)
    {
        MarketSoldUnit data = new MarketSoldUnit();
        data.IntanceID = dictionary.GetOrDefault("IntanceID", -1);
        // Missing shelf and goods ids load as 0, while the parameterless constructor starts them
        // at -1.
        data.sold_shelf_Id = dictionary.GetOrDefault("sold_shelf_Id", 0);
        data.sold_goods_Id = dictionary.GetOrDefault("sold_goods_Id", 0);
        data.sold_goods_Amound = dictionary.GetOrDefault("sold_goods_Amound", 0);
        data.star = dictionary.GetOrDefault("star", -1);
        return data;
    }
}

/// <summary>
/// Pairs a container id with the decoration id placed in it.
/// </summary>
public sealed class MarketDeoLoadData {
    public int ContainerId;
    public int DecorateId;

    public MarketDeoLoadData(int containerId,int decorateId) {
        this.ContainerId = containerId;
        this.DecorateId = decorateId;
    }
    public BlobSaveDictionary Save() {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("ContainerId", ContainerId);
        dictionary.Add("DecorateId", DecorateId);
        return dictionary;
    }
    public static MarketDeoLoadData Load(Dictionary<string, object> dictionary) {
        // Missing keys give container 0 and decoration 1000.
        MarketDeoLoadData data = new MarketDeoLoadData(dictionary.GetOrDefault("ContainerId", 0), dictionary.GetOrDefault("DecorateId", 1000));
        return data;
    }
}

/// <summary>
/// Count of one shelf id and type, changed only by SubNum and AddNum.
/// </summary>
public sealed class MarketShelveNumData
{
    public int id;
    public string type;
    public int num;
    public MarketShelveNumData()
    {
       
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("num", num);
        dictionary.Add("type", type);
        return dictionary;
    }
    
    public static MarketShelveNumData Load(Dictionary<string, object> dictionary)
    {
        MarketShelveNumData data = new MarketShelveNumData();
        // Missing keys give id 10001, count 0 and type china.
        data.id = dictionary.GetOrDefault("id", 10001);
        data.num = dictionary.GetOrDefault("num", 0);
        data.type = dictionary.GetOrDefault("type", "china");
        return data;
    }

    /// <summary>
    /// Takes one from num only when it is positive and reports whether it did; e.g. num 1 becomes 0
    /// and returns true, and the next call returns false with num still 0.
    /// </summary>
    public bool SubNum() {
        if (num <= 0) {
            return false;
        }
        --num;
        return true;
    }

    /// <summary>
    /// No upper bound is checked.
    /// </summary>
    public void AddNum() {
        ++num;
    }
}


/// <summary>
/// Current count of one decoration id.
/// </summary>
public sealed class MarketDeoNumData
{
    public int id;
    public int curNum;
    public MarketDeoNumData(int id,int curNum)
    {
        this.id = id;
        this.curNum = curNum;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("curNum", curNum);
        return dictionary;
    }

    public static MarketDeoNumData Load(Dictionary<string, object> dictionary)
    {
        // Missing keys give id 1001 and count 0.
        MarketDeoNumData data = new MarketDeoNumData(dictionary.GetOrDefault("id", 1001),dictionary.GetOrDefault("curNum", 0));
        return data;
    }

  
}
