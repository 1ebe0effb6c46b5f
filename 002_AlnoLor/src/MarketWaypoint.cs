/*
 * A market-located path waypoint whose GetPos returns its position randomly offset within
 * ±x_offset and ±y_offset, keeping z.
 */
using UnityEngine;

public class MarketWaypoint : MarketPathWaypoint
{
	public MarketLocation Location;
	public float x_offset, y_offset;
	// Use this for initialization
	void Awake()
	{
		 
	}
	void Start () {
	
	}
	
	 
	public Vector3 GetPos()
	{
		return transform.position + new Vector3(Random.Range(-x_offset,x_offset), Random.Range(-y_offset,y_offset), 0);
	}
	
}
