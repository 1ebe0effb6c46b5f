/*
 * Describes one task point box from config: its id, its kind (EpicTaskBox compares kind 1 with
 * daily points and kind 2 with weekly points), its point threshold, and a reward string. The
 * string is parsed on first read into cached (name, amount) pairs in the same '|' and ',' format
 * as EpicReward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class EpicTaskPointBox
{
	private List<KeyValuePair<string, int>> reward;
	public int id;
	public int kind;
	public int point;
	public string rewardStr;
	public List<KeyValuePair<string, int>> Reward
	{
		get
		{
			if (this.reward == null)
			{
				List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
				string[] array = this.rewardStr.Split(new char[]
				{
					'|'
				});
				for (int i = 0; i < array.Length; i++)
				{
					string[] array2 = array[i].Split(new char[]
					{
						','
					});
					// Entries with one field are dropped. A non-numeric amount makes int.Parse
					// throw.
					if (array2.Length >= 2)
					{
						list.Add(new KeyValuePair<string, int>(array2[0], int.Parse(array2[1])));
					}
				}
				this.reward = list;
			}
			return this.reward;
		}
	}
}
