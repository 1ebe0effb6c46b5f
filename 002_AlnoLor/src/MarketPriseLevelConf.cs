using System;

/// <summary>
/// 超市经验级别配置
/// </summary>
public sealed class MarketPriseLevelConf
{
	/// <summary>
	/// id
	/// </summary>
	public int id;

	/// <summary>
	/// 经验级别
	/// </summary>
	public int level;

	/// <summary>
	/// 经验值
	/// </summary>
	public int prise;

	/// <summary>
	/// 文字描述
	/// </summary>
	public string levelDesc;

	/// <summary>
	/// 图标
	/// </summary>
	public string icon;

	public int smallLevel;

	/// <summary>
	/// Every numeric attribute is required; a missing one throws.
	/// </summary>
	public static MarketPriseLevelConf Load(XMLNode node)
	{
		MarketPriseLevelConf conf = new MarketPriseLevelConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.level = Convert.ToInt32(node.GetValue("@level"));
		conf.prise = Convert.ToInt32(node.GetValue("@prise"));
		conf.levelDesc = node.GetValue("@levelDesc");
		conf.icon = node.GetValue("@icon");
		conf.smallLevel = Convert.ToInt32(node.GetValue("@smallLevel"));
		return conf;
	}
}
