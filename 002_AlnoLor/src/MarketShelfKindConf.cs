using System;

/// <summary>
/// 货架分类表配置
/// </summary>
public sealed class MarketShelfKindConf
{
	/// <summary>
	/// 货架分类
	/// </summary>
	public int kind;
	
	/// <summary>
	/// 商店等级
	/// </summary>
	public int marketLevel;
	/// <summary>
	/// 商品出现概率
	/// </summary>
	public int categoryRate;

	/// <summary>
	/// Every attribute is required; a missing one throws.
	/// </summary>
	public static MarketShelfKindConf Load(XMLNode node)
	{
		MarketShelfKindConf conf = new MarketShelfKindConf();
		conf.kind = Convert.ToInt32(node.GetValue("@kind"));
		conf.marketLevel = Convert.ToInt32(node.GetValue("@marketLevel"));
		conf.categoryRate = Convert.ToInt32(node.GetValue("@categoryRate"));
		return conf;
	}
}
