using System;
/// <summary>
/// 超市级别配置(配置NPC人数)
/// </summary>
public class MarketNpcConf{

	public int id;
	
	/// <summary>
	/// 货物人员数量
	/// </summary>
	public int goodsNum;
	
	/// <summary>
	/// 顾客人数
	/// </summary>
	public int normalNum;
	
	/// <summary>
	/// 爆发人数
	/// </summary>
	public int burstNum;

	/// <summary>
	/// 对应的小店级别
	/// </summary>
	public MarketLevel level;

	/// <summary>
	/// goodsNum is not read from XML, so it stays 0 after loading.
	/// </summary>
	public static  MarketNpcConf Load(XMLNode node)
	{
		MarketNpcConf conf = new MarketNpcConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.normalNum = Convert.ToInt32(node.GetValue("@normalNum"));
		conf.burstNum = Convert.ToInt32(node.GetValue("@burstNum"));
		// The enum is cast from a bare int with no range check.
		conf.level = (MarketLevel)Convert.ToInt32(node.GetValue("@MarketLevel"));
		return conf;
	}
}
