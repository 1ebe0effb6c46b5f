/// <summary>
/// NPC路径不合法检查。 
/// </summary>
public class MarketPathInValidate {

	/// <summary>
	/// 路径开始点
	/// </summary>
	public string from = string.Empty;

	/// <summary>
	/// 路径结束点
	/// </summary>
	public string to = string.Empty;

	/// <summary>
	/// Npc的Type Name。
	/// </summary>
	public string npcTypeName = string.Empty;
}
