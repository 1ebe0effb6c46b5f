/*
 * Collects every MarketHouseControl under this object once, at Awake, inactive ones included, and
 * returns that list on request. The static Instance points here only outside visit mode.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>房屋管理: the houses of the market view, found among its children.</summary>
public class MarketHousesManager : MonoBehaviour
{
    public static MarketHousesManager Instance;

    List<MarketHouseControl> houses = new List<MarketHouseControl>();

    void Awake()
    {
        // In visit mode Instance is left as it was.
        if (!MarketHud.isVisitMode) Instance = this;
        houses.AddRange(GetComponentsInChildren<MarketHouseControl>(true));
    }

    void OnDestroy()
    {
        // Clears the static only if it still points here.
        if (Instance == this) Instance = null;
    }

    public List<MarketHouseControl> GetMarketHouses()
    {
        return houses;
    }
}
