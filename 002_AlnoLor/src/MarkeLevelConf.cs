using System;

/// <summary>
/// 超市级别配置
/// </summary>
public sealed class MarkeLevelConf {
	/// <summary>
	/// 超市级别
	/// </summary>
	public int id;
	public int level;
	public int priseLevel;
	public int prise;
	public Currency.Item upgradeItems;
	public string areaValue;
	public int iceShelf;
	public int drankShelf;
	public int snacksShelf;
	public int dailyShelf;
	public int fruitsShelf;
	public string icon;
	public string name;
	public int burstAddNpcNum;
	
	/// <summary>
	/// Builds one market level row from XML attributes. Convert.ToInt32 returns 0 for a null value
	/// and throws on non-numeric text.
	/// </summary>
	public static MarkeLevelConf Load(XMLNode node) 
	{
		MarkeLevelConf conf = new MarkeLevelConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.level = Convert.ToInt32(node.GetValue("@level"));
		conf.priseLevel = Convert.ToInt32(node.GetValue("@priseLevel"));
		conf.prise = Convert.ToInt32(node.GetValue("@prise"));
		// Only the first entry of the parsed cost list is kept, so the list must not be empty.
		conf.upgradeItems = Currency.Item.LoadList(node.GetValue("@upgradeItems"))[0];
		conf.iceShelf = Convert.ToInt32(node.GetValue("@iceShelf"));
		// `areaValue` is kept as raw text and is not parsed here.
		conf.areaValue = node.GetValue("@areaValue");
		conf.drankShelf = Convert.ToInt32(node.GetValue("@drankShelf"));
		conf.snacksShelf = Convert.ToInt32(node.GetValue("@snacksShelf"));
		conf.dailyShelf = Convert.ToInt32(node.GetValue("@dailyShelf"));
		conf.fruitsShelf = Convert.ToInt32(node.GetValue("@fruitsShelf"));
		conf.icon = node.GetValue("@icon");
		conf.name = node.GetValue("@name");
		conf.burstAddNpcNum = Convert.ToInt32(node.GetValue("@burstAddNpcNum"));
		
		return conf;
	}
}
