using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商店管理: the small shops of a market view, found among its children. The player's market sets
/// Instance, a visited friend's market VisitInstance.
/// </summary>
public class MarketShopsManager : MonoBehaviour
{
    public static MarketShopsManager Instance;
    public static MarketShopsManager VisitInstance;

    [HideInInspector]
    public MarketShopControl[] MarketShops = new MarketShopControl[0];
    [HideInInspector]
    public bool gotServerTime;

    void Awake()
    {
        if (MarketHud.isVisitMode) VisitInstance = this;
        else Instance = this;
        MarketShops = GetComponentsInChildren<MarketShopControl>(true);
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
        if (VisitInstance == this) VisitInstance = null;
    }

    public List<MarketShopControl> GetMarketShops()
    {
        return new List<MarketShopControl>(MarketShops);
    }

    public GameObject GetMarketShop(int shopId)
    {
        foreach (MarketShopControl shop in MarketShops)
        {
            if (shop.ShopID == shopId) return shop.gameObject;
        }
        return null;
    }
}
