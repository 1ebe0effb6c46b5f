using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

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

    /// <summary>Starts with the tables the game ships; the downloaded ones replace them.</summary>
    IAPManager_New()
    {
        ReadStoreCurrencyXml();
        ReadCurrencyXml();
    }

    /// <summary>The downloaded file (persistentDataPath/Files), else the shipped one (config/).</summary>
    static XMLNode ReadXml(string fileName)
    {
        string path = Application.persistentDataPath + "/Files/" + fileName;
        string text = null;
        if (File.Exists(path))
        {
            text = File.ReadAllText(path);
        }
        else
        {
            TextAsset shipped = Resources.Load<TextAsset>("config/" + Path.GetFileNameWithoutExtension(fileName));
            if (shipped != null) text = shipped.text;
        }
        return text == null ? null : new XMLParser().Parse(text);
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
