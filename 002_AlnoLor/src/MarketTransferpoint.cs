using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Market transfer waypoint.
/// </summary>
public class MarketTransferpoint : MarketPathWaypoint
{
    public float x_offset;
    public float y_offset;

    void Start() 
    {
        
    }

    


    /// <summary>
    /// Gets the relation nodes.
    /// </summary>
    /// <returns>The relation nodes.</returns>
    public List<MarketPathWaypoint> getRelationNodes() { return mCanArrivedPoint; }
    /// <summary>
    /// Gets the waypoint at the specified index.
    /// </summary>
    /// <param name="index">Index.</param>
    public MarketPathWaypoint get(int index) { return mCanArrivedPoint[index]; }



    public Vector3 GetPos()
    {
        // Adds random jitter within ±x_offset and ±y_offset, so shoppers headed to the same point
        // do not stack on each other.
        return transform.position + new Vector3(UnityEngine.Random.Range(-x_offset,x_offset), UnityEngine.Random.Range(-y_offset, y_offset), 0);
    }
}
