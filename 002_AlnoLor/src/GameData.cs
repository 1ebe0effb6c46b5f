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

/// <summary>A month or week card as the welfare tips see it: the market gift of that id.</summary>
public class PersistentGift
{
    readonly MarketGift gift;

    public PersistentGift(int id)
    {
        gift = MarketGiftManager.Instance == null ? null : MarketGiftManager.Instance.GetMarketGiftConf(id);
    }

    public bool IsBuy
    {
        get { return gift != null && gift.IsBuyed; }
    }

    public bool IsCanCollect
    {
        get { return gift != null && gift.CollectToday(); }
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

/// <summary>A welfare gift pack's price tier: what it gives now and at the next purchase.</summary>
public class AwardItem
{
    public int id;
    public int giftId;
    public int PayId;
    public float PayPrice;
    public float PayEn_USPrise;
    public float Pay_JPNPrice;
    public float Pay_KORPrice;
    public List<WelfareGift.GiftItem> nowItmes = new List<WelfareGift.GiftItem>();
    public List<WelfareGift.GiftItem> nextItems = new List<WelfareGift.GiftItem>();
}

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

/// <summary>The store's tables: currency packs, SDK items and today's spending, read from the downloaded XML files.</summary>
public class IAPManager_New
{
    static IAPManager_New instance;
    public static IAPManager_New Instance
    {
        get
        {
            if (instance == null) instance = new IAPManager_New();
            return instance;
        }
    }

    public List<StoreCurrency> StoreCurrencyList = new List<StoreCurrency>();
    public Dictionary<int, Items> ItemsList = new Dictionary<int, Items>();

    static XMLNode ReadXml(string fileName)
    {
        string path = Application.persistentDataPath + "/Files/" + fileName;
        if (!File.Exists(path)) return null;
        return new XMLParser().Parse(File.ReadAllText(path));
    }

    /// <summary>StoreShop2.xml: the currency packs.</summary>
    public void ReadStoreCurrencyXml()
    {
        XMLNode root = ReadXml("StoreShop2.xml");
        if (root == null) return;
        StoreCurrencyList.Clear();
        XMLNodeList nodes = root.GetNodeList("stores>0>store");
        for (int i = 0; nodes != null && i < nodes.Count; i++)
        {
            StoreCurrencyList.Add(StoreCurrency.LoadStoreCurrency(nodes[i] as XMLNode));
        }
    }

    /// <summary>The material packs come in the same file as the currency packs.</summary>
    public void ReadStoreMaterialXml()
    {
    }

    /// <summary>Shop.xml: the SDK's item ids and the game's item ids.</summary>
    public void ReadCurrencyXml()
    {
        XMLNode root = ReadXml("Shop.xml");
        if (root == null) return;
        ItemsList.Clear();
        XMLNodeList nodes = root.GetNodeList("items>0>item");
        for (int i = 0; nodes != null && i < nodes.Count; i++)
        {
            XMLNode node = nodes[i] as XMLNode;
            Items item = new Items { itemId = Convert.ToInt32(node.GetValue("@itemId")), id = node.GetValue("@id") };
            ItemsList[item.itemId] = item;
        }
    }

    /// <summary>Hotsell.xml holds the gift packs, which the welfare gift manager reads.</summary>
    public void ReadGiftPackageXml()
    {
    }

    /// <summary>What the player paid today (PlayerPrefs "LtDayCharge" of today's date).</summary>
    public int GetDayCharge()
    {
        return PlayerPrefs.GetInt("LtDayCharge" + SVTime.getServerTime().ToString("yyyyMMdd"), 0);
    }
}

/// <summary>Messages the server pushes that are not chat (rank rewards and the like).</summary>
public class NotifyManager
{
    static NotifyManager instance;
    public static NotifyManager Instance
    {
        get
        {
            if (instance == null) instance = new NotifyManager();
            return instance;
        }
    }

    readonly List<FmMessage> rankMessages = new List<FmMessage>();
    readonly List<FmMessage> messages = new List<FmMessage>();

    /// <summary>The message and whether it is the last one of this batch.</summary>
    public event Action<FmMessage, bool> addMsgCall;

    public void Add(FmMessage msg)
    {
        if (msg.type == FmMessage.MSG_TYPE_RANK) rankMessages.Add(msg);
        else messages.Add(msg);
        if (addMsgCall != null) addMsgCall(msg, true);
    }

    public void Remove(FmMessage msg)
    {
        rankMessages.Remove(msg);
        messages.Remove(msg);
    }

    public List<FmMessage> GetAllRankMessages()
    {
        return rankMessages;
    }

    /// <summary>The rank type a rank message is for: the first field of "type|rank".</summary>
    public bool GetRankType(FmMessage msg, out int type)
    {
        type = 0;
        return msg.type == FmMessage.MSG_TYPE_RANK && int.TryParse(msg.content.Split('|')[0], out type);
    }

    public FmMessage GetRankMessageByType(RankType type)
    {
        foreach (FmMessage msg in rankMessages)
        {
            int rtype;
            if (GetRankType(msg, out rtype) && rtype == (int)type) return msg;
        }
        return null;
    }
}

/// <summary>Whether this player is marked as a cheat (the market's anti-cheat counters went wrong).</summary>
public static class PlayerManager
{
    public static bool isCheatPlayer()
    {
        return PlayerPrefs.GetInt("LtCheatPlayer", 0) == 1;
    }
}

/// <summary>The dialog that tells the player a lost purchase was given.</summary>
public class RecoverOrderDialog : MonoBehaviour
{
    public UILabel title;
    public UILabel orderName;
    public UILabel orderAmount;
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
