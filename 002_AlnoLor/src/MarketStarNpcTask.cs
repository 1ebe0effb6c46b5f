/*
 * Serializable holder for a task index, -1 when unset, and its task items.
 */
using System.Collections.Generic;

[System.Serializable]
public class MarketStarNpcTask
{
	public int index = -1;
	public List<MarketStarNpcTaskItem> taskList = new List<MarketStarNpcTaskItem>();
}
