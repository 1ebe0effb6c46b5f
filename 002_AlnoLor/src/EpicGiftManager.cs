/*
 * Runs a level-based reward track with daily and weekly tasks. Awake loads task, point-box and
 * per-level reward definitions from XML resources, then registers for user-blob save and restore.
 * Progress comes in through RecordTask, which the coin-change handler also calls. A finished task
 * is claimed with FinishTask, which adds its points to the overall, daily and weekly totals. Boxes
 * and level rewards are then claimed against those totals and shown through MarketRewardsManager,
 * and each change is announced through the static EpicEvent fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Implements the user-blob callbacks (GetBlobDataToSave, RestoreFromBlobData) and registers itself
/// for them in Awake.
/// </summary>
public class EpicGiftManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase
{
	/// <summary>
	/// Set in Awake; ShowDialog and several instance methods read state through this field, so they
	/// need an awakened manager.
	/// </summary>
	public static EpicGiftManager instance;

	/// <summary>
	/// All seven static events are raised only through the matching SetOn...Handler methods, and
	/// each raise is skipped when nothing is subscribed.
	/// </summary>
	public static EpicEvent OnUnlockEvent;

	public static EpicEvent OnLevelChangeEvent;

	public static EpicEvent OnFinishTaskEvent;

	public static EpicEvent OnFinishBoxEvent;

	public static EpicEvent OnGetRewardEvent;

	public static EpicEvent OnTaskRefreshEvent;

	public static EpicEvent OnTaskCompeleteEvent;

	[Header("月度礼包表")]
	private string configPath = "Xml/GiftTasks";

	[Header("月度礼包奖励表")]
	private string configRewardPath = "Xml/GiftReward";

	[Header("月度礼包界面")]
	private string panelPath = "supermarket/MonthlyTasks";

	/// <summary>
	/// Goods ids that SetUnlock authorizes on the market shelves and adds to storage when the
	/// premium track is unlocked.
	/// </summary>
	private int[] epicGoods = new int[]
	{
		2100,
		3100,
		4100
	};

	/// <summary>
	/// Task definitions keyed by id, filled once from the tasks XML; kind 1 is daily and kind 2
	/// weekly, as GetTaskList maps them.
	/// </summary>
	public Dictionary<int, EpicTask> epicTaskConfigDic = new Dictionary<int, EpicTask>();

	/// <summary>
	/// Reward definitions keyed by reward id. OnOnceGet and both red-point counters walk this map
	/// in insertion order and stop at the first level above the current one, so they rely on the
	/// XML listing rows by ascending level.
	/// </summary>
	public Dictionary<int, EpicReward> epicRewardDic = new Dictionary<int, EpicReward>();

	/// <summary>
	/// Mutable per-task progress keyed like epicTaskConfigDic; saved under "epicDic" and partly
	/// reset on restore by id range.
	/// </summary>
	public Dictionary<int, EpicTaskData> epicTaskDataDic = new Dictionary<int, EpicTaskData>();

	/// <summary>
	/// Box definitions with a point threshold; kind 1 boxes compare against dailyPoint and kind 2
	/// against weeklyPoint.
	/// </summary>
	public Dictionary<int, EpicTaskPointBox> epicTaskPointBoxDic = new Dictionary<int, EpicTaskPointBox>();

	/// <summary>
	/// Claimed flags per reward id for the free track; goldGiftGot holds the same flags for the
	/// premium track, which only counts while isUnLock is true.
	/// </summary>
	public Dictionary<int, bool> basicGiftGot = new Dictionary<int, bool>();

	public Dictionary<int, bool> goldGiftGot = new Dictionary<int, bool>();

	/// <summary>
	/// Claimed flags per box id, kept apart by kind so a daily reset can rebuild this map without
	/// touching the weekly one.
	/// </summary>
	public Dictionary<int, bool> dailyBoxGot = new Dictionary<int, bool>();

	public Dictionary<int, bool> weeklyBoxGot = new Dictionary<int, bool>();

	/// <summary>
	/// Server time as text. It is written only when a recordType 18 event is counted on a new day,
	/// and both refresh checks read it, so an empty value forces a daily and a weekly reset on
	/// restore.
	/// </summary>
	private string timeStamp;

	/// <summary>
	/// Once the countdown to this time goes negative, IsEnd turns true; RecordTask and ShowDialog
	/// then do nothing, and restore clears timeStamp.
	/// </summary>
	public static DateTime EndTime = new DateTime(2021, 4, 10);

	/// <summary>
	/// Points carried toward the next level. The EpicPoint setter keeps this below
	/// perLevelEpicPoint, except at MaxLevel, where no block is removed and points keep
	/// accumulating.
	/// </summary>
	private int epicPoint;

	/// <summary>
	/// Points from claimed tasks in the current day; compared against kind 1 box thresholds and
	/// zeroed by the daily refresh on restore.
	/// </summary>
	public int dailyPoint;

	/// <summary>
	/// Weekly counterpart of dailyPoint, compared against kind 2 box thresholds and zeroed by the
	/// weekly refresh.
	/// </summary>
	public int weeklyPoint;

	private int epicLevel = 1;

	public static int perLevelEpicPoint = 200;

	public static int MaxLevel = 50;

	public static int OpenLevel = 1;

	public bool isUnLock;

	private bool isBuyedGold;

	private bool isBuyedDiamond;

	/// <summary>
	/// Coins spent today and this week, added by CurrencyChangedEvent and tested by recordType 32
	/// tasks.
	/// </summary>
	private int dailyCost;

	private int weeklyCost;

	/// <summary>
	/// Coins earned today and this week, summed from the delta passed with recordType 13.
	/// </summary>
	private int dailyEarnCoin;

	private int weeklyEarnCoin;

	public bool isAutoPop;

	public int EpicPoint
	{
		get
		{
			return this.epicPoint;
		}
		// Whole blocks of perLevelEpicPoint become levels, capped by the room left below MaxLevel.
		// Example with 200 per level: level 3 holding 150 points gains 300, so the value is 450
		// and num = 2. The level becomes 5 and 50 points remain.
		set
		{
			this.epicPoint = value;
			int num = this.epicPoint / EpicGiftManager.perLevelEpicPoint;
			if (num > 0)
			{
				int num2 = Mathf.Min(EpicGiftManager.MaxLevel - this.EpicLevel, num);
				this.epicPoint -= EpicGiftManager.perLevelEpicPoint * num2;
				this.EpicLevel += num2;
			}
		}
	}

	public int EpicLevel
	{
		get
		{
			return this.epicLevel;
		}
		// Clamps to 1..MaxLevel. When the level rises, it sends one analytics log per level
		// gained, each with 0 as the second argument, then raises OnLevelChangeEvent. A lower
		// value still raises the event, but the log loop runs zero times.
		set
		{
			int num = this.epicLevel;
			this.epicLevel = Mathf.Clamp(value, 1, EpicGiftManager.MaxLevel);
			if (this.epicLevel != num)
			{
				for (int i = 0; i < this.epicLevel - num; i++)
				{
					LogAnalyticsManager.instance.SendGoldPassLog(num + i + 1, 0, this.isUnLock);
				}
				this.SetOnLevelChangeHandler();
			}
		}
	}

	public bool IsMax
	{
		get
		{
			return this.epicLevel >= EpicGiftManager.MaxLevel;
		}
	}

	public bool IsBuyedGold
	{
		get
		{
			return this.isBuyedGold;
		}
		set
		{
			this.isBuyedGold = value;
		}
	}

	public bool IsBuyedDiamond
	{
		get
		{
			return this.isBuyedDiamond;
		}
		set
		{
			this.isBuyedDiamond = value;
		}
	}

	public bool IsEnd
	{
		get
		{
			return (int)SVTime.CountDownTime(EpicGiftManager.EndTime) < 0;
		}
	}

	/// <summary>
	/// Configuration is loaded before registering for blob data, so the reward and box dictionaries
	/// are filled when RestoreFromBlobData merges saved flags with configured ids and rebuilds box
	/// flags.
	/// </summary>
	public void Awake()
	{
		EpicGiftManager.instance = this;
		this.InitEpicConfig();
		SVEngineNotifications.InventoryCurrencyChangedEvent += new SVEngineNotifications.InventoryCurrencyChangedHandler(this.CurrencyChangedEvent);
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	/// <summary>
	/// Removes the same handler added in Awake, so the static notification no longer calls into a
	/// destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		SVEngineNotifications.InventoryCurrencyChangedEvent -= new SVEngineNotifications.InventoryCurrencyChangedHandler(this.CurrencyChangedEvent);
	}

	/// <summary>
	/// Only coin decreases count, and those tagged "dooberAnimFinished" are skipped; a delta of
	/// -500 adds 500 to both spend totals. It then re-evaluates the recordType 32 tasks through
	/// RecordTask.
	/// </summary>
	private void CurrencyChangedEvent(string reason, string item, int delta)
	{
		if (item == "coin" && delta < 0 && reason != "dooberAnimFinished")
		{
			this.dailyCost += Math.Abs(delta);
			this.weeklyCost += Math.Abs(delta);
			this.RecordTask(32, 0);
		}
	}

	/// <summary>
	/// A missing resource leaves its dictionaries empty. A repeated id in either XML throws from
	/// Dictionary.Add, as does a second call, since the maps are never cleared first.
	/// </summary>
	public void InitEpicConfig()
	{
		TextAsset textAsset = Resources.Load<TextAsset>(this.configPath);
		if (textAsset != null)
		{
			XMLNode xmlnode = new XMLParser().Parse(textAsset.text);
			XMLNodeList nodeList = xmlnode.GetNodeList("GiftTasksList>0>GiftTasks", false);
			foreach (XMLNode xmlnode2 in nodeList)
			{
				EpicTask epicTask = new EpicTask
				{
					id = Convert.ToInt32(xmlnode2.GetValue("@id")),
					taskName = xmlnode2.GetValue("@TaskName"),
					kind = Convert.ToInt32(xmlnode2.GetValue("@TaskType")),
					recordType = Convert.ToInt32(xmlnode2.GetValue("@recordType")),
					times = Convert.ToInt32(xmlnode2.GetValue("@times")),
					point = Convert.ToInt32(xmlnode2.GetValue("@Point"))
				};
				this.epicTaskConfigDic.Add(epicTask.id, epicTask);
			}
			XMLNodeList nodeList2 = xmlnode.GetNodeList("GiftTasksList>0>GiftTasksReward", false);
			foreach (XMLNode xmlnode3 in nodeList2)
			{
				EpicTaskPointBox epicTaskPointBox = new EpicTaskPointBox
				{
					id = Convert.ToInt32(xmlnode3.GetValue("@id")),
					kind = Convert.ToInt32(xmlnode3.GetValue("@TaskType")),
					point = Convert.ToInt32(xmlnode3.GetValue("@needPoint")),
					rewardStr = xmlnode3.GetValue("@rewardCount")
				};
				this.epicTaskPointBoxDic.Add(epicTaskPointBox.id, epicTaskPointBox);
			}
		}
		TextAsset textAsset2 = Resources.Load<TextAsset>(this.configRewardPath);
		if (textAsset2 != null)
		{
			XMLNode xmlnode4 = new XMLParser().Parse(textAsset2.text);
			XMLNodeList nodeList3 = xmlnode4.GetNodeList("GiftRewardList>0>GiftTasks", false);
			foreach (XMLNode xmlnode5 in nodeList3)
			{
				EpicReward epicReward = new EpicReward
				{
					id = Convert.ToInt32(xmlnode5.GetValue("@id")),
					level = Convert.ToInt32(xmlnode5.GetValue("@Level")),
					rewardStr = xmlnode5.GetValue("@reward"),
					goldRewardStr = xmlnode5.GetValue("@Goldreward")
				};
				this.epicRewardDic.Add(epicReward.id, epicReward);
			}
		}
		// The flag and progress maps are seeded only when empty, with every entry unclaimed or
		// zeroed, giving one entry per configured id.
		if (this.basicGiftGot.Count == 0)
		{
			foreach (KeyValuePair<int, EpicReward> keyValuePair in this.epicRewardDic)
			{
				this.basicGiftGot.Add(keyValuePair.Key, false);
				this.goldGiftGot.Add(keyValuePair.Key, false);
			}
		}
		if (this.epicTaskDataDic.Count == 0)
		{
			foreach (KeyValuePair<int, EpicTask> keyValuePair2 in this.epicTaskConfigDic)
			{
				this.epicTaskDataDic.Add(keyValuePair2.Key, new EpicTaskData
				{
					id = keyValuePair2.Key,
					finishTimes = 0,
					totalTimes = keyValuePair2.Value.times,
					got = false
				});
			}
		}
		// Box flags exist only for kind 1 (daily) and kind 2 (weekly); a box of any other kind
		// gets no flag, so OpenTaskBox never grants it.
		if (this.dailyBoxGot.Count == 0)
		{
			foreach (KeyValuePair<int, EpicTaskPointBox> keyValuePair3 in this.epicTaskPointBoxDic)
			{
				if (keyValuePair3.Value.kind == 1)
				{
					this.dailyBoxGot.Add(keyValuePair3.Key, false);
				}
			}
		}
		if (this.weeklyBoxGot.Count == 0)
		{
			foreach (KeyValuePair<int, EpicTaskPointBox> keyValuePair4 in this.epicTaskPointBoxDic)
			{
				if (keyValuePair4.Value.kind == 2)
				{
					this.weeklyBoxGot.Add(keyValuePair4.Key, false);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing after the event ends or while the market level is below OpenLevel; it reads the
	/// static instance, so a manager must already have awakened.
	/// </summary>
	public static void ShowDialog()
	{
		if (EpicGiftManager.instance.IsEnd || EpicGiftManager.OpenLevel > DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel)
		{
			return;
		}
		SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(EpicGiftManager.instance.panelPath), false);
	}

	/// <summary>
	/// true selects kind 1 and false kind 2; entries come back in dictionary enumeration order.
	/// </summary>
	public List<EpicTask> GetTaskList(bool isDaily)
	{
		List<EpicTask> list = new List<EpicTask>();
		int num = (!isDaily) ? 2 : 1;
		foreach (KeyValuePair<int, EpicTask> keyValuePair in this.epicTaskConfigDic)
		{
			if (keyValuePair.Value.kind == num)
			{
				list.Add(keyValuePair.Value);
			}
		}
		return list;
	}

	public List<EpicTaskPointBox> GetTaskPointBoxList(bool isDaily)
	{
		List<EpicTaskPointBox> list = new List<EpicTaskPointBox>();
		int num = (!isDaily) ? 2 : 1;
		foreach (KeyValuePair<int, EpicTaskPointBox> keyValuePair in this.epicTaskPointBoxDic)
		{
			if (keyValuePair.Value.kind == num)
			{
				list.Add(keyValuePair.Value);
			}
		}
		return list;
	}

	public EpicTask GetEpicTask(int id)
	{
		if (this.epicTaskConfigDic.ContainsKey(id))
		{
			return this.epicTaskConfigDic[id];
		}
		return null;
	}

	/// <summary>
	/// Linear search that returns the first reward whose level matches, or null when no reward has
	/// that level.
	/// </summary>
	public EpicReward GetEpicReward(int level)
	{
		foreach (KeyValuePair<int, EpicReward> keyValuePair in this.epicRewardDic)
		{
			if (keyValuePair.Value.level == level)
			{
				return keyValuePair.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// True when the level has a reward and every track the player may claim is already claimed. An
	/// id missing from a flag map counts as claimed, and the gold track is ignored while locked. A
	/// level without a reward gives false.
	/// </summary>
	public bool CheckIsGotReward(int level)
	{
		EpicReward epicReward = this.GetEpicReward(level);
		return epicReward != null && (!this.basicGiftGot.ContainsKey(epicReward.id) || this.basicGiftGot[epicReward.id]) && (!this.isUnLock || !this.goldGiftGot.ContainsKey(epicReward.id) || this.goldGiftGot[epicReward.id]);
	}

	public EpicReward GetEpicRewardForId(int id)
	{
		if (this.epicRewardDic.ContainsKey(id))
		{
			return this.epicRewardDic[id];
		}
		return null;
	}

	/// <summary>
	/// Collects rewards with levels in (level, level + count]; level 4 and count 3 gives levels 5,
	/// 6 and 7. Returns null for a count of zero or less, and an empty list when nothing matches.
	/// </summary>
	public List<EpicReward> GetRewardsForShow(int level, int count)
	{
		if (count <= 0)
		{
			return null;
		}
		List<EpicReward> list = new List<EpicReward>();
		int num = level + count;
		foreach (KeyValuePair<int, EpicReward> keyValuePair in this.epicRewardDic)
		{
			if (keyValuePair.Value.level > level && keyValuePair.Value.level <= num)
			{
				list.Add(keyValuePair.Value);
			}
		}
		return list;
	}

	/// <summary>
	/// A configured task missing from the progress map gets a zeroed entry added on demand; an
	/// unknown id returns null and adds nothing.
	/// </summary>
	public EpicTaskData GetTaskData(int id)
	{
		if (this.epicTaskDataDic.ContainsKey(id))
		{
			return this.epicTaskDataDic[id];
		}
		EpicTask epicTask = this.GetEpicTask(id);
		if (epicTask != null)
		{
			this.epicTaskDataDic.Add(id, new EpicTaskData
			{
				id = id,
				finishTimes = 0,
				totalTimes = epicTask.times,
				got = false
			});
			return this.epicTaskDataDic[id];
		}
		return null;
	}

	public EpicTaskPointBox GetTaskPointBox(int id)
	{
		if (this.epicTaskPointBoxDic.ContainsKey(id))
		{
			return this.epicTaskPointBoxDic[id];
		}
		return null;
	}

	/// <summary>
	/// A box is granted only when its flag exists, is still false and the matching point total
	/// reaches its threshold. The flag is set before rewards are shown. If nothing is granted,
	/// there are no rewards, log, callback or event.
	/// </summary>
	public void OpenTaskBox(int id, Action callBack)
	{
		EpicTaskPointBox taskPointBox = this.GetTaskPointBox(id);
		if (taskPointBox == null)
		{
			return;
		}
		List<MarketReward> list = new List<MarketReward>();
		int kind = taskPointBox.kind;
		if (kind != 1)
		{
			if (kind == 2)
			{
				if (this.weeklyBoxGot.ContainsKey(id) && !this.weeklyBoxGot[id] && taskPointBox.point <= this.weeklyPoint)
				{
					this.weeklyBoxGot[id] = true;
					for (int j = 0; j < taskPointBox.Reward.Count; j++)
					{
						list.Add(new MarketReward(taskPointBox.Reward[j].Key, taskPointBox.Reward[j].Value, false));
					}
				}
			}
		}
		else if (this.dailyBoxGot.ContainsKey(id) && !this.dailyBoxGot[id] && taskPointBox.point <= this.dailyPoint)
		{
			this.dailyBoxGot[id] = true;
			for (int i = 0; i < taskPointBox.Reward.Count; i++)
			{
				list.Add(new MarketReward(taskPointBox.Reward[i].Key, taskPointBox.Reward[i].Value, false));
			}
		}
		if (list.Count > 0)
		{
			MarketRewardsManager.Instance.ShowRewards(list, false);
			int num = 0;
			int num2 = 0;
			for (int k = 0; k < list.Count; k++)
			{
				if (list[k].item == "coin")
				{
					num2 += list[k].amount;
				}
				else if (list[k].item == "key")
				{
					num += list[k].amount;
				}
			}
			// Daily boxes log with 1202 and weekly boxes with 1203, passing the summed key and
			// coin amounts.
			LogAnalyticsManager.instance.SendTaskCompeleteLog((kind != 1) ? 1203 : 1202, (kind != 1) ? 1203 : 1202, num, num2);
			if (callBack != null)
			{
				callBack();
			}
			this.SetOnFinishBoxHandler();
		}
	}

	/// <summary>
	/// Unknown ids, or kinds other than 1 and 2, report as not claimed.
	/// </summary>
	public bool CheckBoxIsGet(int id, int kind)
	{
		if (kind == 1)
		{
			if (this.dailyBoxGot.ContainsKey(id))
			{
				return this.dailyBoxGot[id];
			}
		}
		else if (kind == 2 && this.weeklyBoxGot.ContainsKey(id))
		{
			return this.weeklyBoxGot[id];
		}
		return false;
	}

	/// <summary>
	/// Marks the task claimed and adds its points to EpicPoint, which may raise the level, and to
	/// the weekly total for kind 2 or the daily total for any other kind. Callers decide whether
	/// the task is finished and unclaimed; this method adds the points on every call with a known
	/// id.
	/// </summary>
	public void FinishTask(int id)
	{
		EpicTask epicTask = this.GetEpicTask(id);
		if (epicTask != null && this.epicTaskDataDic.ContainsKey(id))
		{
			this.epicTaskDataDic[id].got = true;
			this.EpicPoint += epicTask.point;
			if (epicTask.kind == 2)
			{
				this.weeklyPoint += epicTask.point;
			}
			else
			{
				this.dailyPoint += epicTask.point;
			}
			this.SetOnFinishTaskHandler();
		}
	}

	public void RecordTask(int recordType, int delta = 0)
	{
		if (this.IsEnd || EpicGiftManager.OpenLevel > DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel)
		{
			return;
		}
		// recordType 18 counts at most once per server day. Matching tasks each gain one step only
		// when CheckNeedRefreshDailyData sees a different date, after which the timestamp is
		// updated. No events are raised on this path.
		if (recordType == 18)
		{
			if (this.CheckNeedRefreshDailyData())
			{
				foreach (KeyValuePair<int, EpicTask> keyValuePair in this.epicTaskConfigDic)
				{
					if (keyValuePair.Value.recordType == recordType)
					{
						this.epicTaskDataDic[keyValuePair.Key].finishTimes++;
					}
				}
				this.timeStamp = SVTime.getServerTime().ToString();
			}
		}
		else
		{
			// The daily and weekly earned-coin totals advance once per call, before the tasks are
			// checked.
			if (recordType == 13)
			{
				this.dailyEarnCoin += delta;
				this.weeklyEarnCoin += delta;
			}
			// Every task whose recordType matches is processed, and each raises either the
			// complete or the refresh event, so one call can fire several events.
			foreach (KeyValuePair<int, EpicTask> keyValuePair2 in this.epicTaskConfigDic)
			{
				if (keyValuePair2.Value.recordType == recordType)
				{
					// Threshold tasks jump straight to one finish once the running total passes
					// the limit. Daily earnings reaching 30001 finish the daily earn task, while
					// 30000 does not.
					if (keyValuePair2.Value.recordType == 13)
					{
						if (keyValuePair2.Value.kind == 1 && this.dailyEarnCoin > 30000)
						{
							this.epicTaskDataDic[keyValuePair2.Key].finishTimes = 1;
						}
						else if (keyValuePair2.Value.kind == 2 && this.weeklyEarnCoin > 200000)
						{
							this.epicTaskDataDic[keyValuePair2.Key].finishTimes = 1;
						}
					}
					else if (keyValuePair2.Value.recordType == 32)
					{
						if (keyValuePair2.Value.kind == 1 && this.dailyCost > 10000)
						{
							this.epicTaskDataDic[keyValuePair2.Key].finishTimes = 1;
						}
						else if (keyValuePair2.Value.kind == 2 && this.weeklyCost > 100000)
						{
							this.epicTaskDataDic[keyValuePair2.Key].finishTimes = 1;
						}
					}
					else if (this.epicTaskDataDic.ContainsKey(keyValuePair2.Key) && !this.epicTaskDataDic[keyValuePair2.Key].IsFinish())
					{
						this.epicTaskDataDic[keyValuePair2.Key].finishTimes++;
					}
					if (this.epicTaskDataDic[keyValuePair2.Key].IsFinish())
					{
						this.SetOnTaskCompeleteHandler();
					}
					else
					{
						this.SetOnTaskRefreshHandler();
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts at MaxLevel and takes the level of the first unclaimed basic reward in map order. If
	/// unlocked, it takes the first unclaimed gold reward whose level is lower than that. With
	/// everything claimed, the result stays MaxLevel.
	/// </summary>
	public int GetNotGetRewardLevel()
	{
		int result = EpicGiftManager.MaxLevel;
		foreach (KeyValuePair<int, bool> keyValuePair in this.basicGiftGot)
		{
			if (!keyValuePair.Value)
			{
				result = this.GetEpicRewardForId(keyValuePair.Key).level;
				break;
			}
		}
		if (EpicGiftManager.instance.isUnLock)
		{
			foreach (KeyValuePair<int, bool> keyValuePair2 in this.goldGiftGot)
			{
				if (!keyValuePair2.Value)
				{
					int level = this.GetEpicRewardForId(keyValuePair2.Key).level;
					if (result > level)
					{
						result = level;
						break;
					}
				}
			}
		}
		return result;
	}

	public int GetCurrentPoint()
	{
		return this.EpicPoint;
	}

	/// <summary>
	/// Besides setting the flag, this authorizes every shelf entry for each epicGoods id and adds
	/// FistAuthGoodsCount of that good to storage. The lambdas capture the loop variable i, which
	/// is safe here because FindAll and Find run before i advances.
	/// </summary>
	public void SetUnlock()
	{
		this.isUnLock = true;
		for (int i = 0; i < this.epicGoods.Length; i++)
		{
			List<MarketShelfGoodData> list = DalsaVan.Singleton<SuperMarketMgr>.Instance.shelfGoodsDatas.FindAll((MarketShelfGoodData v) => v.id == this.epicGoods[i]);
			list.ForEach(delegate(MarketShelfGoodData k)
			{
				k.authorize = true;
			});
			StoreHouseManager.addToStorage(MarketConfManager.instance.markeGoods.Find((MarketGoodConf m) => m.id == this.epicGoods[i]), GlobalConfigSingleton.config.FistAuthGoodsCount);
		}
		this.SetOnUnlockHandler();
	}

	/// <summary>
	/// Writes the field directly, capping at MaxLevel; from level 48, buying 5 ends at 50 and sends
	/// logs for levels 49 and 50 with 50 as the second argument. Stored points are left unchanged.
	/// </summary>
	public void BuyLevel(int num = 1)
	{
		int num2 = this.epicLevel;
		int num3 = this.epicLevel + num;
		if (num3 >= EpicGiftManager.MaxLevel)
		{
			this.epicLevel = EpicGiftManager.MaxLevel;
		}
		else
		{
			this.epicLevel = num3;
		}
		for (int i = 0; i < this.epicLevel - num2; i++)
		{
			LogAnalyticsManager.instance.SendGoldPassLog(num2 + i + 1, 50, this.isUnLock);
		}
		this.SetOnLevelChangeHandler();
	}

	/// <summary>
	/// The id must be a key in the flag map being read, otherwise the indexer throws. A gold reward
	/// reports claimed only while the track is unlocked.
	/// </summary>
	public bool CheckIsEarn(int id, bool isGold)
	{
		return (isGold && this.isUnLock && this.goldGiftGot[id]) || (!isGold && this.basicGiftGot[id]);
	}

	/// <summary>
	/// Claimable when the reward's level is reached and the chosen track's flag is false, and gold
	/// also needs the unlock. The id must exist in epicRewardDic, since the result is dereferenced
	/// without a null check.
	/// </summary>
	public bool CheckCanEarn(int id, bool isGold)
	{
		EpicReward epicRewardForId = this.GetEpicRewardForId(id);
		return epicRewardForId.level <= this.EpicLevel && ((isGold && this.isUnLock && !this.goldGiftGot[id]) || (!isGold && !this.basicGiftGot[id]));
	}

	/// <summary>
	/// isGold picks one track and all claims both; each track is granted at most once, with its
	/// flag set before rewards are shown. Unlike OpenTaskBox, the callback and OnGetRewardEvent run
	/// even when nothing was granted.
	/// </summary>
	public void EarnReward(int id, bool all, bool isGold, Action callback = null)
	{
		EpicReward epicRewardForId = this.GetEpicRewardForId(id);
		if (epicRewardForId == null || EpicGiftManager.instance.epicLevel < epicRewardForId.level)
		{
			return;
		}
		List<MarketReward> list = new List<MarketReward>();
		if (isGold || all)
		{
			if (this.isUnLock && !this.goldGiftGot[id])
			{
				this.goldGiftGot[id] = true;
				for (int i = 0; i < epicRewardForId.GoldReward.Count; i++)
				{
					list.Add(new MarketReward(epicRewardForId.GoldReward[i].Key, epicRewardForId.GoldReward[i].Value, false));
				}
			}
		}
		if (!isGold || all)
		{
			if (!this.basicGiftGot[id])
			{
				this.basicGiftGot[id] = true;
				for (int j = 0; j < epicRewardForId.Reward.Count; j++)
				{
					list.Add(new MarketReward(epicRewardForId.Reward[j].Key, epicRewardForId.Reward[j].Value, false));
				}
			}
		}
		if (list.Count > 0)
		{
			MarketRewardsManager.Instance.ShowRewards(list, false);
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			for (int k = 0; k < list.Count; k++)
			{
				if (list[k].item == "coin")
				{
					num += list[k].amount;
				}
				if (list[k].item == "key")
				{
					num2 += list[k].amount;
				}
				if (list[k].item == "YJ_A")
				{
					num3 += list[k].amount;
				}
			}
			// Coin, key and YJ_A totals are logged together, and the log is skipped when all three
			// are zero.
			if (num != 0 || num2 != 0 || num3 != 0)
			{
				LogAnalyticsManager.instance.SendGainLog(1200, num2, num, num3);
			}
		}
		if (callback != null)
		{
			callback();
		}
		this.SetOnGetRewardHandler();
	}

	/// <summary>
	/// Claims every reachable reward on both tracks in one go, merging amounts per item key. Two
	/// levels that each give 100 coin produce a single coin entry of 200. The walk stops at the
	/// first reward above the current level.
	/// </summary>
	public void OnOnceGet(Action callback = null)
	{
		int epicLevel = this.EpicLevel;
		Dictionary<string, MarketReward> dictionary = new Dictionary<string, MarketReward>();
		foreach (KeyValuePair<int, EpicReward> keyValuePair in this.epicRewardDic)
		{
			if (epicLevel < keyValuePair.Value.level)
			{
				break;
			}
			if (this.isUnLock && !this.goldGiftGot[keyValuePair.Key])
			{
				this.goldGiftGot[keyValuePair.Key] = true;
				for (int i = 0; i < keyValuePair.Value.GoldReward.Count; i++)
				{
					string key = keyValuePair.Value.GoldReward[i].Key;
					if (dictionary.ContainsKey(key))
					{
						dictionary[key].amount += keyValuePair.Value.GoldReward[i].Value;
					}
					else
					{
						dictionary.Add(key, new MarketReward(keyValuePair.Value.GoldReward[i].Key, keyValuePair.Value.GoldReward[i].Value, false));
					}
				}
			}
			if (!this.basicGiftGot[keyValuePair.Key])
			{
				this.basicGiftGot[keyValuePair.Key] = true;
				for (int j = 0; j < keyValuePair.Value.Reward.Count; j++)
				{
					string key3 = keyValuePair.Value.Reward[j].Key;
					if (dictionary.ContainsKey(key3))
					{
						dictionary[key3].amount += keyValuePair.Value.Reward[j].Value;
					}
					else
					{
						dictionary.Add(key3, new MarketReward(keyValuePair.Value.Reward[j].Key, keyValuePair.Value.Reward[j].Value, false));
					}
				}
			}
		}
		List<MarketReward> list = new List<MarketReward>();
		foreach (KeyValuePair<string, MarketReward> keyValuePair2 in dictionary)
		{
			list.Add(keyValuePair2.Value);
		}
		// The callback and event only run when at least one item was granted.
		if (list.Count > 0)
		{
			MarketRewardsManager.Instance.ShowRewards(list, false);
			if (callback != null)
			{
				callback();
			}
			this.SetOnGetRewardHandler();
		}
	}

	/// <summary>
	/// Counts reward ids up to the current level with at least one unclaimed track, so an id
	/// unclaimed on both tracks counts once.
	/// </summary>
	public int CheckEpicGiftRedPoint()
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, EpicReward> keyValuePair in this.epicRewardDic)
		{
			if (keyValuePair.Value.level > this.epicLevel)
			{
				break;
			}
			if (this.basicGiftGot.ContainsKey(keyValuePair.Key) && !this.basicGiftGot[keyValuePair.Key])
			{
				list.Add(keyValuePair.Key);
			}
			if (this.isUnLock && this.goldGiftGot.ContainsKey(keyValuePair.Key) && !this.goldGiftGot[keyValuePair.Key])
			{
				if (!list.Contains(keyValuePair.Key))
				{
					list.Add(keyValuePair.Key);
				}
			}
		}
		return list.Count;
	}

	/// <summary>
	/// Counts each unclaimed track separately, so the state that makes CheckEpicGiftRedPoint return
	/// 1 can make this return 2.
	/// </summary>
	public int CheckEpicGiftRedPointForReward()
	{
		int num = 0;
		foreach (KeyValuePair<int, EpicReward> keyValuePair in this.epicRewardDic)
		{
			if (keyValuePair.Value.level > this.EpicLevel)
			{
				break;
			}
			if (this.basicGiftGot.ContainsKey(keyValuePair.Key) && !this.basicGiftGot[keyValuePair.Key])
			{
				num++;
			}
			if (this.isUnLock && this.goldGiftGot.ContainsKey(keyValuePair.Key) && !this.goldGiftGot[keyValuePair.Key])
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Adds finished-but-unclaimed tasks of the given kind to boxes of that kind whose threshold is
	/// met and whose flag is still false.
	/// </summary>
	public int CheckEpicTaskRedPoint(int kind)
	{
		int num = 0;
		foreach (KeyValuePair<int, EpicTask> keyValuePair in this.epicTaskConfigDic)
		{
			if (keyValuePair.Value.kind == kind && keyValuePair.Value.TaskData.IsFinish() && !keyValuePair.Value.TaskData.IsGot)
			{
				num++;
			}
		}
		foreach (KeyValuePair<int, EpicTaskPointBox> keyValuePair2 in this.epicTaskPointBoxDic)
		{
			if (kind == 1 && keyValuePair2.Value.kind == kind)
			{
				if (keyValuePair2.Value.point <= this.dailyPoint && this.dailyBoxGot.ContainsKey(keyValuePair2.Key) && !this.dailyBoxGot[keyValuePair2.Key])
				{
					num++;
				}
			}
			else if (kind == 2 && keyValuePair2.Value.kind == kind && keyValuePair2.Value.point <= this.weeklyPoint && this.weeklyBoxGot.ContainsKey(keyValuePair2.Key) && !this.weeklyBoxGot[keyValuePair2.Key])
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Both purchase paths unlock the same way and differ only in which purchase flag is saved.
	/// </summary>
	public void BuyGoldGift()
	{
		this.IsBuyedGold = true;
		this.SetUnlock();
	}

	public void BuyDiamondGift()
	{
		this.IsBuyedDiamond = true;
		this.SetUnlock();
	}

	public void SetOnUnlockHandler()
	{
		if (EpicGiftManager.OnUnlockEvent != null)
		{
			EpicGiftManager.OnUnlockEvent();
		}
	}

	public void SetOnLevelChangeHandler()
	{
		if (EpicGiftManager.OnLevelChangeEvent != null)
		{
			EpicGiftManager.OnLevelChangeEvent();
		}
	}

	public void SetOnFinishTaskHandler()
	{
		if (EpicGiftManager.OnFinishTaskEvent != null)
		{
			EpicGiftManager.OnFinishTaskEvent();
		}
	}

	public void SetOnFinishBoxHandler()
	{
		if (EpicGiftManager.OnFinishBoxEvent != null)
		{
			EpicGiftManager.OnFinishBoxEvent();
		}
	}

	public void SetOnGetRewardHandler()
	{
		if (EpicGiftManager.OnGetRewardEvent != null)
		{
			EpicGiftManager.OnGetRewardEvent();
		}
	}

	public void SetOnTaskRefreshHandler()
	{
		if (EpicGiftManager.OnTaskRefreshEvent != null)
		{
			EpicGiftManager.OnTaskRefreshEvent();
		}
	}

	public void SetOnTaskCompeleteHandler()
	{
		if (EpicGiftManager.OnTaskCompeleteEvent != null)
		{
			EpicGiftManager.OnTaskCompeleteEvent();
		}
	}

	/// <summary>
	/// True when there is no stamp, it does not parse, or its short date string differs from the
	/// server's, so a new calendar day forces a refresh.
	/// </summary>
	private bool CheckNeedRefreshDailyData()
	{
		DateTime d;
		return this.timeStamp == string.Empty || !DateTime.TryParse(this.timeStamp, out d) || !d.ToShortDateString().Equals(SVTime.getServerTime().ToShortDateString());
	}

	/// <summary>
	/// Treats weeks as Monday to Sunday by mapping Sunday to 7. It is also true after seven or more
	/// whole days, or when today's weekday number is below the stamp's. With a stamp on Saturday
	/// (6) and the server on Tuesday (2), 2 - 6 &lt; 0, so a refresh is due.
	/// </summary>
	private bool CheckNeedRefreshWeeklyData()
	{
		DateTime d;
		if (this.timeStamp == string.Empty || !DateTime.TryParse(this.timeStamp, out d))
		{
			return true;
		}
		if ((SVTime.getServerTime() - d).Days >= 7)
		{
			return true;
		}
		int num = (d.DayOfWeek == DayOfWeek.Sunday) ? 7 : ((int)d.DayOfWeek);
		int num2 = (SVTime.getServerTime().DayOfWeek != DayOfWeek.Sunday) ? ((int)SVTime.getServerTime().DayOfWeek) : 7;
		return num2 - num < 0 || (num - num2 == 0 && (SVTime.getServerTime() - d).Days > 1);
	}

	/// <summary>
	/// Scalars are stored directly, task progress as a nested dictionary of ToSave values, and the
	/// four flag maps as strings from SetDicToString.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		blobSaveDictionary.Add("points", this.EpicPoint);
		blobSaveDictionary.Add("level", this.epicLevel);
		blobSaveDictionary.Add("dailyPoint", this.dailyPoint);
		blobSaveDictionary.Add("weeklyPoint", this.weeklyPoint);
		blobSaveDictionary.Add("dailyEarnCoin", this.dailyEarnCoin);
		blobSaveDictionary.Add("weeklyEarnCoin", this.weeklyEarnCoin);
		blobSaveDictionary.Add("dailyGoldCost", this.dailyCost);
		blobSaveDictionary.Add("weeklyGoldCost", this.weeklyCost);
		blobSaveDictionary.Add("unlock", this.isUnLock);
		blobSaveDictionary.Add("buyedGold", this.IsBuyedGold);
		blobSaveDictionary.Add("buyedDiamond", this.IsBuyedDiamond);
		blobSaveDictionary.Add("timeStamp", this.timeStamp);
		BlobSaveDictionary blobSaveDictionary2 = new BlobSaveDictionary();
		foreach (KeyValuePair<int, EpicTaskData> keyValuePair in this.epicTaskDataDic)
		{
			blobSaveDictionary2.Add(keyValuePair.Key.ToString(), keyValuePair.Value.ToSave());
		}
		blobSaveDictionary.Add("epicDic", blobSaveDictionary2);
		blobSaveDictionary.Add("basicAwardGot", this.SetDicToString<int, bool>(this.basicGiftGot));
		blobSaveDictionary.Add("goldAwardGot", this.SetDicToString<int, bool>(this.goldGiftGot));
		blobSaveDictionary.Add("dailyBoxGot", this.SetDicToString<int, bool>(this.dailyBoxGot));
		blobSaveDictionary.Add("weeklyBoxGot", this.SetDicToString<int, bool>(this.weeklyBoxGot));
		return blobSaveDictionary;
	}

	/// <summary>
	/// Clearing timeStamp after the event ends makes both refresh checks true, so every daily and
	/// weekly counter resets below. Scalars go straight into the fields, bypassing the EpicPoint
	/// and EpicLevel setters, so no level conversion, logs or events happen here.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		this.timeStamp = membersAndValues.GetOrDefault("timeStamp", string.Empty);
		if (this.IsEnd)
		{
			this.timeStamp = string.Empty;
		}
		this.epicPoint = membersAndValues.GetOrDefault("points", 0);
		this.epicLevel = membersAndValues.GetOrDefault("level", 1);
		this.dailyPoint = membersAndValues.GetOrDefault("dailyPoint", 0);
		this.weeklyPoint = membersAndValues.GetOrDefault("weeklyPoint", 0);
		this.dailyCost = membersAndValues.GetOrDefault("dailyGoldCost", 0);
		this.weeklyCost = membersAndValues.GetOrDefault("weeklyGoldCost", 0);
		this.dailyEarnCoin = membersAndValues.GetOrDefault("dailyEarnCoin", 0);
		this.weeklyEarnCoin = membersAndValues.GetOrDefault("weeklyEarnCoin", 0);
		this.isUnLock = membersAndValues.GetOrDefault("unlock", false);
		this.IsBuyedGold = membersAndValues.GetOrDefault("buyedGold", false);
		this.IsBuyedDiamond = membersAndValues.GetOrDefault("buyedDiamond", false);
		// Saved task progress replaces configured entries or adds new ones keyed by the parsed id.
		Dictionary<string, object> dictionary = membersAndValues.GetDictionary("epicDic");
		if (dictionary != null)
		{
			foreach (KeyValuePair<string, object> keyValuePair in dictionary)
			{
				int key = int.Parse(keyValuePair.Key);
				if (this.epicTaskDataDic.ContainsKey(key))
				{
					this.epicTaskDataDic[key] = EpicTaskData.Load(keyValuePair.Value.ToString());
				}
				else
				{
					this.epicTaskDataDic.Add(key, EpicTaskData.Load(keyValuePair.Value.ToString()));
				}
			}
		}
		// A missing or empty string yields null, which is replaced by an empty map. The basic and
		// gold reward maps then get any configured reward ids the save lacks, as unclaimed.
		this.SetStringToDictionary<int, bool>(membersAndValues.GetOrDefault("basicAwardGot", string.Empty), out this.basicGiftGot);
		if (this.basicGiftGot == null)
		{
			this.basicGiftGot = new Dictionary<int, bool>();
		}
		this.SetStringToDictionary<int, bool>(membersAndValues.GetOrDefault("goldAwardGot", string.Empty), out this.goldGiftGot);
		if (this.goldGiftGot == null)
		{
			this.goldGiftGot = new Dictionary<int, bool>();
		}
		foreach (KeyValuePair<int, EpicReward> keyValuePairReward in this.epicRewardDic)
		{
			if (!this.basicGiftGot.ContainsKey(keyValuePairReward.Key))
			{
				this.basicGiftGot.Add(keyValuePairReward.Key, false);
			}
			if (!this.goldGiftGot.ContainsKey(keyValuePairReward.Key))
			{
				this.goldGiftGot.Add(keyValuePairReward.Key, false);
			}
		}
		// Box flags are taken from the save as is; the refresh checks below may replace them with
		// maps rebuilt from configuration.
		this.SetStringToDictionary<int, bool>(membersAndValues.GetOrDefault("dailyBoxGot", string.Empty), out this.dailyBoxGot);
		if (this.dailyBoxGot == null)
		{
			this.dailyBoxGot = new Dictionary<int, bool>();
		}
		this.SetStringToDictionary<int, bool>(membersAndValues.GetOrDefault("weeklyBoxGot", string.Empty), out this.weeklyBoxGot);
		if (this.weeklyBoxGot == null)
		{
			this.weeklyBoxGot = new Dictionary<int, bool>();
		}
		// The weekly reset runs before the daily one. It clears the weekly totals, rebuilds the
		// weekly box flags, and resets progress for task ids 2000 to 2999, so the id range, not
		// the kind, picks which tasks reset.
		if (this.CheckNeedRefreshWeeklyData())
		{
			this.weeklyPoint = 0;
			this.weeklyCost = 0;
			this.weeklyEarnCoin = 0;
			this.weeklyBoxGot = new Dictionary<int, bool>();
			if (this.weeklyBoxGot.Count == 0)
			{
				foreach (KeyValuePair<int, EpicTaskPointBox> keyValuePair2 in this.epicTaskPointBoxDic)
				{
					if (keyValuePair2.Value.kind == 2)
					{
						this.weeklyBoxGot.Add(keyValuePair2.Key, false);
					}
				}
				foreach (KeyValuePair<int, EpicTaskData> keyValuePair3 in this.epicTaskDataDic)
				{
					if (keyValuePair3.Value.id > 1999 && keyValuePair3.Value.id < 3000)
					{
						keyValuePair3.Value.Reset();
					}
				}
			}
		}
		// The daily reset mirrors the weekly one for kind 1 boxes and task ids 1000 to 1999.
		// Neither reset writes timeStamp; only a counted recordType 18 event does.
		if (this.CheckNeedRefreshDailyData())
		{
			this.dailyPoint = 0;
			this.dailyCost = 0;
			this.dailyEarnCoin = 0;
			this.dailyBoxGot = new Dictionary<int, bool>();
			if (this.dailyBoxGot.Count == 0)
			{
				foreach (KeyValuePair<int, EpicTaskPointBox> keyValuePair4 in this.epicTaskPointBoxDic)
				{
					if (keyValuePair4.Value.kind == 1)
					{
						this.dailyBoxGot.Add(keyValuePair4.Key, false);
					}
				}
				foreach (KeyValuePair<int, EpicTaskData> keyValuePair5 in this.epicTaskDataDic)
				{
					if (keyValuePair5.Value.id > 999 && keyValuePair5.Value.id < 2000)
					{
						keyValuePair5.Value.Reset();
					}
				}
			}
		}
	}

	/// <summary>
	/// {3: true, 7: false} becomes "3_True|7_False", with bool written through its own ToString.
	/// The leading '|' is removed when the map is not empty, and an empty map gives an empty
	/// string.
	/// </summary>
	public string SetDicToString<T, K>(Dictionary<T, K> dic)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<T, K> keyValuePair in dic)
		{
			stringBuilder.AppendFormat("|{0}_{1}", keyValuePair.Key, keyValuePair.Value);
		}
		if (dic.Count > 0)
		{
			stringBuilder.Remove(0, 1);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// An empty string gives a null map, which the callers replace. Pieces that do not split into
	/// exactly two parts are skipped, Convert.ChangeType parses "True" and "False" back to bool,
	/// and a repeated key throws from Add.
	/// </summary>
	public void SetStringToDictionary<T, K>(string str, out Dictionary<T, K> dic)
	{
		if (str == string.Empty)
		{
			dic = null;
			return;
		}
		string[] array = str.Split(new char[]
		{
			'|'
		});
		dic = new Dictionary<T, K>();
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Split(new char[]
			{
				'_'
			});
			if (array2.Length == 2)
			{
				dic.Add((T)((object)Convert.ChangeType(array2[0], typeof(T))), (K)((object)Convert.ChangeType(array2[1], typeof(K))));
			}
		}
	}
}
