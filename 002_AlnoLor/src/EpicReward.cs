/*
 * Holds one reward track level loaded from config: its id, its level and two encoded reward
 * strings. Each string is parsed into a list of (name, amount) pairs the first time it is read,
 * and the list is cached. Entries are split by '|' and each entry by ','. For example, "a,100|b,5"
 * gives (a,100) and (b,5). The normal and gold lists use the same parsing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class EpicReward
{
	private List<KeyValuePair<string, int>> reward;
	private List<KeyValuePair<string, int>> goldReward;
	public int id;
	public int level;
	public string rewardStr;
	public string goldRewardStr;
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
					// Entries with fewer than two fields are skipped, and fields after the second
					// are ignored. A non-numeric amount makes int.Parse throw before anything is
					// cached.
					if (array2.Length >= 2)
					{
						list.Add(new KeyValuePair<string, int>(array2[0], int.Parse(array2[1])));
					}
				}
				// After the first read, later changes to rewardStr have no effect on this list.
				this.reward = list;
			}
			return this.reward;
		}
	}
	public List<KeyValuePair<string, int>> GoldReward
	{
		get
		{
			if (this.goldReward == null)
			{
				List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
				string[] array = this.goldRewardStr.Split(new char[]
				{
					'|'
				});
				for (int i = 0; i < array.Length; i++)
				{
					string[] array2 = array[i].Split(new char[]
					{
						','
					});
					if (array2.Length >= 2)
					{
						list.Add(new KeyValuePair<string, int>(array2[0], int.Parse(array2[1])));
					}
				}
				// Cached in the same way as Reward, so goldRewardStr is read only once.
				this.goldReward = list;
			}
			return this.goldReward;
		}
	}
}
