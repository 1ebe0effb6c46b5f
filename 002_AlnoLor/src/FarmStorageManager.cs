using System.Collections.Generic;

/// <summary>Whether items fit into storage, and how many are too many.</summary>
public class StorageCheckResult
{
    public bool success;
    public int overflow;
}

/// <summary>The farm game's storage check, on the market's store house: its room for more items.</summary>
public class FarmStorageManager
{
    public static readonly FarmStorageManager Instance = new FarmStorageManager();

    public StorageCheckResult CheckForOverflow(Dictionary<string, int> itemsToAdd)
    {
        int adding = 0;
        foreach (int count in itemsToAdd.Values) adding += count;
        int room = StoreHouseManager.GetStorageCountForLevel(-1) - StoreHouseManager.TotalItemCount;
        return new StorageCheckResult { success = adding <= room, overflow = adding - room };
    }

    /// <summary>Offers a bigger store house.</summary>
    public static void ShowUpgradeDialog(StorageCheckResult result)
    {
        StoreHouseManager.ShowStoreHouseExpandPanel();
    }
}

/// <summary>A seafarer's offer to buy items: what, for which item and price, its state and buyer.</summary>
public class SeafarerOffer
{
    public string id;
    public int index;
    public string itemId;
    public int amount;
    public string costItem;
    public int price;
    /// <summary>3: open; 1: taken.</summary>
    public int status;
    public string buyer;
}
