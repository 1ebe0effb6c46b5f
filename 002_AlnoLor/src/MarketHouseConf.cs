/*
 * Holds one general manager office level loaded from XML, including population, production time,
 * upgrade cost and rating values. The maximum level is not stored per row but asked from
 * MarketConfManager on each read.
 */
using System;

/// <summary>
/// 总经理办公室配置
/// </summary>
public sealed class MarketHouseConf
{
	/// <summary>
	/// 等级
	/// </summary>
	public int level;

	/// <summary>
	/// 介绍
	/// </summary>
	public string name = string.Empty;

	/// <summary>
	/// 描述
	/// </summary>
	public string desc = string.Empty;

	/// <summary>
	/// 图标
	/// </summary>
	public string icon = string.Empty;

	/// <summary>
	/// 总经理带员工人数
	/// </summary>
	public int population;

	//经营值生产时间
	public int ProduceTime;

	//icon缩放
	public float iconScale = 1.0f;

	public Currency.Item upGradeCost;

	public int star;

	public int haoping;


	public static MarketHouseConf Load(XMLNode node)
	{
		MarketHouseConf conf = new MarketHouseConf();
		
		// With MarketConst.MarketHouseDebug set, the configured production time is ignored and 6
		// is used.
		if (!MarketConst.MarketHouseDebug)
		{
			conf.ProduceTime = Convert.ToInt32(node.GetValue("@ProduceTime"));
		}
		else
		{
			conf.ProduceTime = 6;
		}

		conf.haoping = Convert.ToInt32(node.GetValue("@haoping"));
		conf.level = Convert.ToInt32(node.GetValue("@level"));
		conf.name = node.GetValue("@name");
		conf.desc = node.GetValue("@desc");
		conf.icon = node.GetValue("@icon");
		conf.population = Convert.ToInt32(node.GetValue("@population"));
		// Only the first entry of the parsed cost list is kept, so the list must not be empty.
		conf.upGradeCost = Currency.Item.LoadList(node.GetValue("@upGradeCost"))[0];
		// Parsed with the invariant culture, so a decimal point is expected whatever the device
		// locale.
		conf.iconScale = float.Parse(node.GetValue("@iconScale"), System.Globalization.CultureInfo.InvariantCulture);
		conf.star = Convert.ToInt32(node.GetValue("@star"));

		return conf;
	}

	public int maxLevel
	{
		get
		{
			return MarketConfManager.instance.GetMarketHouseMaxlevel();
		}
	}
}
