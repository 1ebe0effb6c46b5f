/*
 * Holds one path facing entry, keyed by its `from` and `to` point names, with a direction vector
 * parsed from XML text.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 路逕点朝向配置
/// </summary>
public sealed class MarketPathDirectionConf {
	
	public string id;
	public string from;
	public string to;
	// 朝向
	public Vector3 direction;
	
	public static MarketPathDirectionConf Load(XMLNode node)
	{
		MarketPathDirectionConf conf = new MarketPathDirectionConf();
		conf.id = node.GetValue("@id");
		conf.from = node.GetValue("@from");
		conf.to = node.GetValue("@to");
		// Parentheses are stripped before splitting. For example, "(0,90,0)" becomes "0,90,0", and
		// its three pieces become x, y and z. Fewer than three pieces throw.
		string direction = Regex.Replace(node.GetValue("@direction"), "[()]", string.Empty);
		string[] splits = direction.Split(',');
		float x = Convert.ToSingle(splits[0], System.Globalization.CultureInfo.InvariantCulture);
		float y = Convert.ToSingle(splits[1], System.Globalization.CultureInfo.InvariantCulture);
		float z = Convert.ToSingle(splits[2], System.Globalization.CultureInfo.InvariantCulture);
		conf.direction = new Vector3(x, y, z);
		return conf;
	}
}
