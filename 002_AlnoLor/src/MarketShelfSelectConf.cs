using System;

/// <summary>
/// 货架选择表，主要用于决定那些货架可以放多少种商品以及种类
/// </summary>
public sealed class MarketShelfSelectConf {
	/// <summary>
	/// id
	/// </summary>
	public int id;

	/// <summary>
	/// 货架类型，这个主要是和商品类型一一对应的 比如：冰柜只能放冰柜类的商品
	/// 对应 MarketShelfKindConf 表
	/// </summary>
	public string arrShelfKind;
	
	/// <summary>
	/// arrShelfKind is kept as the raw string and is not parsed here.
	/// </summary>
	public static MarketShelfSelectConf Load(XMLNode node)
	{
		MarketShelfSelectConf conf = new MarketShelfSelectConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.arrShelfKind = node.GetValue("@arrShelfKind");
		return conf;
	}
}
