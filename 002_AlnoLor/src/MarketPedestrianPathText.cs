/// <summary>
/// Holds one pedestrian path entry: a bornPoint, a path string and odds.
/// </summary>
public class MarketPedestrianPathText {
	
	public int bornPoint;
	public string path;
	public int odds;
}
