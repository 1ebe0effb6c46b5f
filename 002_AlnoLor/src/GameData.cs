using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Item definitions by id (the proto database's inventory items).</summary>
public class ItemManager
{
    static ItemManager instance;
    public static ItemManager Instance
    {
        get
        {
            if (instance == null) instance = new ItemManager();
            return instance;
        }
    }

    public ProtoInventoryItem GetItem(string id)
    {
        return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(id);
    }
}

/// <summary>A shop item of the SDK's item table: its numeric id gives the game's item id.</summary>
public class Items
{
    public int itemId;
    public string id;
}

/// <summary>A reward the SDK hands out: SDK item id and count.</summary>
public class GRewardItem
{
    public int itemId;
    public int count;
}

/// <summary>An award drawn from a treasure: item and amount.</summary>
public class Award
{
    public string itemId;
    public int amount;
}

/// <summary>Draws a treasure's award from the loot table "Treasure_01".</summary>
public class AwardManager
{
    static AwardManager instance;
    public static AwardManager Instance
    {
        get
        {
            if (instance == null) instance = new AwardManager();
            return instance;
        }
    }

    public Award reward()
    {
        ProtoLootTable table = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>("Treasure_01");
        if (table == null || table.fixedDrops.Length == 0) return null;
        Currency.Item drop = table.fixedDrops[UnityEngine.Random.Range(0, table.fixedDrops.Length)];
        return new Award { itemId = drop.key, amount = drop.amount };
    }
}

/// <summary>Whether this player is a cheat: the server has put the account on its black list.</summary>
public static class PlayerManager
{
    public static bool isCheatPlayer()
    {
        return SuperMarketMgr.Instance.IsBlack != 0;
    }
}

/// <summary>The catch-the-cow mini game: its reward ratio comes from the server's parameters.</summary>
public static class CatchCow
{
    public static float ratio = 1f;
}

/// <summary>The earn-rewards flow: whether it closes every dialog when it ends.</summary>
public static class EarnRewards
{
    public static bool isNeedCloseAllDialog;
}

/// <summary>The limited-time gift dialog that is open.</summary>
public class TimeLimitMgr : MonoBehaviour
{
    public static TimeLimitMgr Instance;
    public bool MarketHudReset = true;

    void Awake()
    {
        Instance = this;
    }
}
