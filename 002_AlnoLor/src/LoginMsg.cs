/*
 * Carries a player's name, level and icon. Serialize writes them in that order (String16, Int32,
 * String16), Deserialize reads nothing, and ToString joins them with '|'.
 */
using LTNet;

public class LoginMsg : LTNet.IData
{
	public string name;
	public int level;
	public string srcIcon;

	
	private const string SPLIT_CH = "|";
	
	public LoginMsg() 
	{
		
	}
	
	/// <summary>
	/// 重写ToString方法
	/// </summary>
	public new string ToString()
	{
		return name + SPLIT_CH + level.ToString() + SPLIT_CH + srcIcon;
	}

	public void Serialize(LTNet.DataStream writer)
	{
		writer.WriteString16(name);
		writer.WriteInt32(level);
		writer.WriteString16(srcIcon);
	}

	public void Deserialize(LTNet.DataStream reader)
	{
		
	}
}
