/// <summary>
/// Holds one random box reward entry: its id, count, catureRate and type values.
/// </summary>
public class BoxRandomReward
{
	public string id;
	public int count;
	public int catureRate;
	public int type;
}
