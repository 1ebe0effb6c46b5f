using System;

public class MarketChatEmojConf {

	public int id;
	public string name;
	public string namePrefix;

	/// <summary>
	/// Builds one chat emoji row from XML.
	/// </summary>
	public static MarketChatEmojConf Load(XMLNode node)
	{
		MarketChatEmojConf conf = new MarketChatEmojConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.name = node.GetValue("@name");
		// `namePrefix` is filled from the `spriteIcon` attribute.
		conf.namePrefix = node.GetValue("@spriteIcon");
		return conf;
	}
}
