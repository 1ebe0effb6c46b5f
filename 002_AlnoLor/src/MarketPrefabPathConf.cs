/*
 * Holds one prefab path row tied to a market level. Load reads it from XML attributes, converting
 * `id` and `level` to int.
 */
using System;

public sealed class MarketPrefabPathConf
{

	/// <summary>
	/// id
	/// </summary>
	public int id;

	/// <summary>
	/// prefab路径
	/// </summary>
	public string path;

	/// <summary>
	/// 对应Market等级
	/// </summary>
	public int level;

	public static MarketPrefabPathConf Load(XMLNode node)
	{
		MarketPrefabPathConf conf = new MarketPrefabPathConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.path = node.GetValue("@path");
		conf.level = Convert.ToInt32(node.GetValue("@level"));
		return conf;
	}
}
