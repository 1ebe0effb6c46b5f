/*
 * Reads one task entry from an XML node: the index attribute as an int, and the npcIds attribute
 * parsed into a list of NPC ids.
 */
using System.Collections.Generic;
using System;

public class MarketStarNpcTaskConfig
{
	public int index;
	public List<int> npcIdList;

	internal static MarketStarNpcTaskConfig Load(XMLNode node)
	{
		MarketStarNpcTaskConfig result = new MarketStarNpcTaskConfig();
		result.index = Convert.ToInt32(node.GetValue("@index"));
		result.npcIdList = MarketStarNpcManager.getIntListByString(node.GetValue("@npcIds"));
		return result;
	}
}
