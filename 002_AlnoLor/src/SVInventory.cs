/*
 * Holds the player's item counts in named inventories and saves and restores them through the user
 * blob. SVInventory keeps counts per item: Add and Remove report each change through
 * SVEngineNotifications, while Set changes a count silently. Adding xp makes SVLevelManager check
 * for level-ups, and that check reads xp from the currency inventory only. InventoryHelper and
 * Currency provide shortcuts, shortfall math and price parsing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Counts of items (currencies, flags) by id; every change is told through SVEngineNotifications.</summary>
public class SVInventory
{
    readonly Dictionary<string, int> counts = new Dictionary<string, int>();

    public int GetCount(string item)
    {
        int count;
        // A null or unknown item counts as zero.
        return item != null && counts.TryGetValue(item, out count) ? count : 0;
    }

    public void Add(string item, int amount, string reason = "", bool notify = true)
    {
        // The amount is added to the current count (zero for a new item), so a negative amount
        // lowers it.
        counts[item] = GetCount(item) + amount;
        if (item == "xp")
        {
            // The count is stored before the level check, so CheckLevelUp sees the new xp, and any
            // level-up events fire before this change is announced.
            SVLevelManager.Instance.CheckLevelUp();
        }
        SVEngineNotifications.RaiseInventoryCurrencyChanged(reason, item, amount);
    }

    /// <summary>Takes amount away; false (and no change) when there is not that much.</summary>
    public bool Remove(string item, int amount, string reason = "")
    {
        // For example, with 3 held, removing 5 returns false and keeps 3, while removing 3 leaves
        // 0.
        if (GetCount(item) < amount)
        {
            return false;
        }
        counts[item] = GetCount(item) - amount;
        SVEngineNotifications.RaiseInventoryCurrencyChanged(reason, item, -amount);
        return true;
    }

    public void Set(string item, int count)
    {
        // Set raises no notification and does not check for a level-up.
        counts[item] = count;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dic = new BlobSaveDictionary();
        foreach (KeyValuePair<string, int> pair in counts) dic.Add(pair.Key, pair.Value);
        return dic;
    }

    public void Load(Dictionary<string, object> dic)
    {
        counts.Clear();
        if (dic == null) return;
        // Old counts are cleared first, so a null dictionary leaves the inventory empty. Each
        // value goes through Convert.ToInt32, so any numeric type is accepted.
        foreach (KeyValuePair<string, object> pair in dic) counts[pair.Key] = Convert.ToInt32(pair.Value);
    }
}

/// <summary>The player: named inventories ("currency", "flags"), saved in the user blob.</summary>
public class SVPlayer : IUserBlobCallbacks2
{
    static SVPlayer instance;
    public static SVPlayer Instance
    {
        get
        {
            if (instance == null) instance = new SVPlayer();
            return instance;
        }
    }

    readonly Dictionary<string, SVInventory> inventories = new Dictionary<string, SVInventory>();

    public SVInventory GetInventory(string name)
    {
        SVInventory inventory;
        if (!inventories.TryGetValue(name, out inventory))
        {
            inventory = new SVInventory();
            inventories[name] = inventory;
        }
        return inventory;
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary dic = new BlobSaveDictionary();
        foreach (KeyValuePair<string, SVInventory> pair in inventories) dic.Add(pair.Key, pair.Value.Save());
        // The level is saved beside the inventories under the key "level".
        dic.Add("level", SVLevelManager.Instance.Level);
        return dic;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        foreach (KeyValuePair<string, object> pair in membersAndValues)
        {
            // Only dictionary values are read as inventories, which skips the numeric "level"
            // entry.
            if (pair.Value is Dictionary<string, object>)
            {
                GetInventory(pair.Key).Load((Dictionary<string, object>)pair.Value);
            }
        }
        // The level is set directly, without level-up events, and defaults to 1 when the blob has
        // none.
        SVLevelManager.Instance.Level = membersAndValues.GetOrDefault("level", 1);
    }
}

/// <summary>Short ways to the player's inventories.</summary>
public class InventoryHelper
{
    public static SVInventory Currency
    {
        get { return SVPlayer.Instance.GetInventory("currency"); }
    }

    static SVInventory Flags
    {
        get { return SVPlayer.Instance.GetInventory("flags"); }
    }

    public static void AddItem(string inventory, string item, int amount, string reason)
    {
        SVPlayer.Instance.GetInventory(inventory).Add(item, amount, reason);
    }

    public static int GetFlag(string flag)
    {
        return Flags.GetCount(flag);
    }

    public static void SetFlag(string flag, int value)
    {
        Flags.Set(flag, value);
    }

    public static bool CheckItems(Dictionary<string, int> items, SVInventory inventory)
    {
        // True when nothing is missing, for example when 5 gold is needed and 7 is held.
        return GetRemainingItems(items, inventory).Count == 0;
    }

    /// <summary>What the missing items cost in the hard currency.</summary>
    public static int GetRemainingItemsCost(Dictionary<string, int> items, SVInventory inventory)
    {
        int cost = 0;
        foreach (KeyValuePair<string, int> pair in GetRemainingItems(items, inventory))
        {
            ProtoInventoryItem proto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
            // Each missing unit costs the item's premiumCost, and an item without a proto costs
            // nothing. For example, 2 missing wood at 3 each plus 1 missing stone with no proto
            // gives 6.
            cost += pair.Value * (proto == null ? 0 : proto.premiumCost);
        }
        return cost;
    }

    /// <summary>What is still missing of items in inventory.</summary>
    public static Dictionary<string, int> GetRemainingItems(Dictionary<string, int> items, SVInventory inventory)
    {
        Dictionary<string, int> remaining = new Dictionary<string, int>();
        foreach (KeyValuePair<string, int> pair in items)
        {
            // Only shortfalls are kept: needing 5 with 2 held gives 3, and an item held in full is
            // left out.
            int missing = pair.Value - inventory.GetCount(pair.Key);
            if (missing > 0) remaining.Add(pair.Key, missing);
        }
        return remaining;
    }
}

/// <summary>Prices in items: "key,amount" (an entry of a '|' list).</summary>
public class Currency
{
    public class Item
    {
        public string key = string.Empty;
        public int amount;

        public Item(string str)
        {
            string[] parts = str.Split(',');
            key = parts[0];
            // A missing or non-numeric amount leaves the amount at 0, so both "gold,abc" and
            // "gold" give gold 0.
            if (parts.Length > 1) int.TryParse(parts[1], out amount);
        }

        public string Icon
        {
            get
            {
                ProtoInventoryItem proto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(key);
                // The proto's icon is used when set; otherwise the key itself serves as the icon
                // name.
                return proto != null && !string.IsNullOrEmpty(proto.icon) ? proto.icon : key;
            }
        }

        public static List<Item> LoadList(string str)
        {
            List<Item> list = new List<Item>();
            if (!string.IsNullOrEmpty(str))
            {
                // Null or empty text gives an empty list, and "gold,10|xp,5" gives two items.
                foreach (string entry in str.Split('|')) list.Add(new Item(entry));
            }
            return list;
        }
    }
}

/// <summary>The player's level, from the xp currency and the levels' xp requirements.</summary>
public class SVLevelManager
{
    static SVLevelManager instance;
    public static SVLevelManager Instance
    {
        get
        {
            if (instance == null) instance = new SVLevelManager();
            return instance;
        }
    }

    public static event Action<SVLevelManager, ProtoLevel> LevelUp;

    public int Level = 1;

    public static int CurLevel
    {
        get { return Instance.Level; }
    }

    public static int XPCount
    {
        get { return InventoryHelper.Currency.GetCount("xp"); }
    }

    public void CheckLevelUp()
    {
        ProtoLevel next = SVProtoDatabase.GetProtoLevelForLevel(Level + 1);
        // This loops, so one large xp gain can raise several levels, each with its own LevelUp
        // event. For example, at level 1 with 250 xp and levels 2, 3 and 4 needing 100, 200 and
        // 400, the level ends at 3. The loop stops at the first level whose requirement is not met
        // or which has no proto.
        while (next != null && XPCount >= next.xpRequirement)
        {
            Level++;
            if (LevelUp != null) LevelUp(this, next);
            next = SVProtoDatabase.GetProtoLevelForLevel(Level + 1);
        }
    }
}
