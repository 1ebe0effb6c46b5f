/*
 * Holds a task's saved progress: the completed count, the required count, and whether the reward
 * was taken, stored as one string split by underscores. Load and ToSave reverse each other. For
 * example, id 7, 2 of 5, not taken is saved as "7_2_5_False".
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
public class EpicTaskData
{
	public int id;
	public int finishTimes;
	public int totalTimes;
	public bool got;
	public static EpicTaskData Load(string data)
	{
		EpicTaskData epicTaskData = new EpicTaskData();
		string[] array = data.Split(new char[]
		{
			'_'
		});
		// With fewer than four fields, the record keeps zeros and false. TryParse also leaves 0 or
		// false for any field it cannot parse.
		if (array.Length >= 4)
		{
			int.TryParse(array[0], out epicTaskData.id);
			int.TryParse(array[1], out epicTaskData.finishTimes);
			int.TryParse(array[2], out epicTaskData.totalTimes);
			bool.TryParse(array[3], out epicTaskData.got);
		}
		return epicTaskData;
	}
	public string ToSave()
	{
		StringBuilder stringBuilder = new StringBuilder();
		int[] array = new int[]
		{
			this.id,
			this.finishTimes,
			this.totalTimes
		};
		for (int i = 0; i < array.Length; i++)
		{
			int value = array[i];
			stringBuilder.AppendFormat("_{0}", value);
		}
		stringBuilder.AppendFormat("_{0}", this.got);
		// Each value was written with a leading '_', so removing the first character leaves the
		// separators only between fields.
		stringBuilder.Remove(0, 1);
		return stringBuilder.ToString();
	}
	public bool IsFinish()
	{
		// A task with totalTimes of 0 counts as finished at once.
		return this.finishTimes >= this.totalTimes;
	}
	public bool IsGot
	{
		get
		{
			return this.got;
		}
	}
	/// <summary>
	/// Keeps id and totalTimes so the same record can be counted again from zero.
	/// </summary>
	public void Reset()
	{
		this.finishTimes = 0;
		this.got = false;
	}
}
