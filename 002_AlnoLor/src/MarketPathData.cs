/*
 * Singleton registry holding one waypoint per market location.
 */
using UnityEngine;
using System.Collections.Generic;
using DalsaVan;

public class MarketPathData : Singleton<MarketPathData>
{
    public Dictionary<MarketLocation, MarketWaypoint> MarketTargets = new Dictionary<MarketLocation, MarketWaypoint>(8);

    public static void AddTarget2Path(MarketLocation locate, MarketWaypoint target)
    {
        // Dictionary.Add throws on a location that was already added.
        Instance.MarketTargets.Add(locate, target);
    }

    public static MarketWaypoint GetTargetWayPoint(MarketLocation location)
    {
        // The indexer throws KeyNotFoundException for a location that was never added.
        return Instance.MarketTargets[location];
    }
}
