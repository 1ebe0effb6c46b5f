/*
 * Tracks one star NPC's task: its state, which pushes each change to a bound UI item, and a
 * countdown kept as an absolute local time. A tick moves an unlocked task from Wait to PreRuning
 * once the countdown ends. The item can be saved to a blob dictionary and rebuilt from one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MarketStarNpcTaskItem
{
	/// <summary>
	/// NPC类别
	/// </summary>
	public int NpcID;
	/// <summary>
	/// 目前任务状态
	/// </summary>
	private StarNpcTaskState _TaskState;

	/// <summary>
	/// 任务状态
	/// </summary>
	public StarNpcTaskState TaskState
	{
		get
		{
			return _TaskState;
		}
		set
		{
			_TaskState = value;
			if (BindUIItem != null)
			{
				BindUIItem.UpdateState(_TaskState);
			}
		}
	}
	/// <summary>
	/// 是否已经解锁
	/// </summary>
	public bool isUnlocked
	{
		get
		{
			return MarketStarNpcManager.instance.isNpcUnlocked(NpcID);
		}
	}
	/// <summary>
	/// NPC等级
	/// </summary>
	public int level
	{
		get
		{
			return MarketStarNpcManager.instance.getNpcLevel(NpcID);
		}
	}
    /// <summary>
    /// 剩余时间
    /// </summary>
    private System.DateTime targetTriggerDateTime = SVTime.Epoch;

	public float leftSeconds
	{
		get
		{
			// Clamped at zero, which lets the tick test for exactly 0. Setting 30 puts the target
			// 30 seconds from now, so reading it 10 seconds later gives 20. Uses the device clock,
			// not server time.
			return Mathf.Max(0, (float)(targetTriggerDateTime - DateTime.Now).TotalSeconds);
		}
		set
		{
			targetTriggerDateTime = DateTime.Now.AddSeconds(value);
		}
	}

	/// <summary>
	/// 自用状态
	/// </summary>
	public bool pause = false;

	/// <summary>
	/// UI表现
	/// </summary>
	public StarNpcTaskPanelItem BindUIItem;

	public MarketStarNpcTaskItem(int npcID)
	{
		NpcID = npcID;
		// BindUIItem is still null here, so no UI is updated.
		TaskState = StarNpcTaskState.Wait;
		leftSeconds = MarketConfManager.instance.marketStarNpcs[npcID].countDownValue;
	}

    public void OnApplicationFixedUpdate(float deltaTime)
    {
        if (!isUnlocked) return;
        if (leftSeconds == 0 && TaskState == StarNpcTaskState.Wait)
        {
            TaskState = StarNpcTaskState.PreRuning;
        }
    }

	public MarketStarNpcTaskItem(Dictionary<string, object> fromBlob)
	{
		NpcID = fromBlob.GetOrDefault("npcId", 0);
		TaskState = (StarNpcTaskState)fromBlob.GetOrDefault("taskState", (int)StarNpcTaskState.Wait);
		// The saved value is the target time itself, written with DateTime.ToString. With no
		// entry, the default is now, so the countdown reads 0 after loading.
		targetTriggerDateTime = DateTime.Parse(fromBlob.GetOrDefault("leftSecFromLastTime", DateTime.Now.ToString()));
	}

	public BlobSaveDictionary toBlobSaveDic()
	{
		BlobSaveDictionary result = new BlobSaveDictionary();
		result.Add("npcId", NpcID);
		result.Add("taskState", (int)TaskState);
		result.Add("leftSecFromLastTime", targetTriggerDateTime.ToString());
		return result;
	}

	public override string ToString()
	{
		return "ID:" + NpcID + " isUnlocked:" + isUnlocked + " level:" + level + " leftSeconds:" + leftSeconds;
	}

    public MarketStarNpcConf npcConfig
    {
        get
        {
            return MarketConfManager.instance.marketStarNpcs[NpcID];
        }
    }
}
