using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the market's walking graph. MarketWaypoint (shelves, doors, born points) and
/// MarketTransferpoint (corridor crossings) both derive from it; mCanArrivedPoint lists the nodes
/// reachable from here in one straight walk.
/// </summary>
public class MarketPathWaypoint : MonoBehaviour
{
    public int posType;
    public List<MarketPathWaypoint> mCanArrivedPoint = new List<MarketPathWaypoint>();

    /// <summary>The corridor crossings next to this node, the edges MarketPathFinder walks.</summary>
    public List<MarketPathWaypoint> GetTransferNodes()
    {
        return mCanArrivedPoint.FindAll(v => v is MarketTransferpoint);
    }
}
