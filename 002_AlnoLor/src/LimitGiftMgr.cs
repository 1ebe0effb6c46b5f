/*
 * Decides which timed gifts are on offer and keeps their lifecycle in PlayerPrefs, keyed by gift
 * id. Gift wraps one config and reads or writes its show state, appear time, disappear reason and
 * time, and buy count. IsCanShow and IsNeedDisappear work out eligibility from those records and
 * the current server time. LimitGiftMgr keeps the gifts passed to Init and rebuilds showGiftList
 * from them about once a second. On a praise-level notification it refreshes and may open the gift
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gift
{
	public MarketGift giftCfg;

	public Gift(MarketGift _gift)
	{
		giftCfg = _gift;
	}

	public enum GiftState
	{
		Hide=0,
		Show=1
	} 

	public GiftState State
	{
		get
		{
			// Anything stored other than 1, or nothing at all, reads as Hide.
			return (PlayerPrefs.GetInt(LimitGiftConstant.Key_GiftState + giftCfg.id, 0) == 1 )? GiftState.Show : GiftState.Hide;
		}
		set
		{
			PlayerPrefs.SetInt(LimitGiftConstant.Key_GiftState + giftCfg.id, (int)value);
		}
	}

	public void RecordDisappear(string reason)
	{
		// Stored as the reason, an underscore, then the server time; IsCanShow splits this value
		// on the underscore.
		PlayerPrefs.SetString(LimitGiftConstant.Key_DisappearReasonAndTime+giftCfg.id, reason + "_" + SVTime.getServerTime().ToString("yyyy-MM-dd HH:mm:ss"));
	}

	public void RecordAppear()
	{
		PlayerPrefs.SetString(LimitGiftConstant.Key_AppearTime+giftCfg.id, SVTime.getServerTime().ToString("yyyy-MM-dd HH:mm:ss"));
	}
	 
	public System.DateTime GetAppearTime()
	{
		// With no record, the current server time is the default, so the gift counts as having
		// just appeared.
		string time = PlayerPrefs.GetString(LimitGiftConstant.Key_AppearTime+giftCfg.id, SVTime.getServerTime().ToString("yyyy-MM-dd HH:mm:ss"));
		return System.DateTime.Parse(time);
	}  

	public void RecordBuyNum()
	{
		int lastNum = PlayerPrefs.GetInt(LimitGiftConstant.Key_LimitGiftBuyNum + giftCfg.id, 0);
		PlayerPrefs.SetInt(LimitGiftConstant.Key_LimitGiftBuyNum + giftCfg.id, lastNum+1);
	}

	public int GetBuyNum()
	{
		int curNum = PlayerPrefs.GetInt(LimitGiftConstant.Key_LimitGiftBuyNum + giftCfg.id, 0);
		return curNum;
	}

	/// <summary>
	/// Three checks, in order: the praise level reaches unlockLevel; the buy count is under
	/// limitNum, where a negative limitNum means unlimited; and the cooldown since the last
	/// disappearance has passed. With no disappearance record, the default is ShowCD at
	/// DateTime.MinValue, so the cooldown is already over. Example: reason BuyCD, buyCD 600,
	/// disappeared 300 seconds ago gives false. A reason other than the two constants also gives
	/// false.
	/// </summary>
	public bool IsCanShow()
	{
		bool unlockLevelIsOk = false;
		int curLevel = MarketConfManager.instance.GetPriseLevel(DalsaVan.Singleton<SuperMarketMgr>.Instance.mPrise);
		unlockLevelIsOk = (curLevel >= giftCfg.unlockLevel);
		if (!unlockLevelIsOk)
		{
			return false;
		}

		bool numberLimitIsOk = false;
		if (giftCfg.limitNum < 0)
		{
			numberLimitIsOk = true;
		}
		else
		{
			int curNum = PlayerPrefs.GetInt(LimitGiftConstant.Key_LimitGiftBuyNum + giftCfg.id, 0);
			numberLimitIsOk = (curNum < giftCfg.limitNum);
		}
		if (!numberLimitIsOk)
		{
			return false;
		}

		bool cdLimitIsOk = false;
		string formatInformation = LimitGiftConstant.Key_DisappearReasonAndTime+giftCfg.id;
		string reasonAndTime = PlayerPrefs.GetString(formatInformation, LimitGiftConstant.String_ShowCD+"_"+System.DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
		string[] reasonAndTimeArry = reasonAndTime.Split('_');
		string reason = reasonAndTimeArry[0];
		System.DateTime dt = System.DateTime.Parse(reasonAndTimeArry[1]);
		double cdTime = (SVTime.getServerTime() - dt).TotalSeconds;
		if (reason.Equals(LimitGiftConstant.String_BuyCD) && cdTime > giftCfg.buyCD)
		{ 
			cdLimitIsOk = true;
		}
		else if (reason.Equals(LimitGiftConstant.String_ShowCD) && cdTime > giftCfg.showCD)
		{
			cdLimitIsOk = true;
		}
		if (!cdLimitIsOk)
		{
			return false;
		}

		return true;
	}

	public bool IsNeedDisappear()
	{
		bool isNeedDisappear = false;
		string formatInformation = LimitGiftConstant.Key_AppearTime+giftCfg.id;
		// With no appear record, the default is DateTime.MaxValue, which makes showTime negative,
		// so the gift is not due to disappear.
		string startTime = PlayerPrefs.GetString(formatInformation, System.DateTime.MaxValue.ToString("yyyy-MM-dd HH:mm:ss"));
		double showTime = (SVTime.getServerTime() - System.DateTime.Parse(startTime)).TotalSeconds; 
		if (showTime > giftCfg.showDuration)
		{
			isNeedDisappear = true;
		}
		return isNeedDisappear;
	}

}

public class LimitGiftMgr : MonoBehaviour
{
	public static LimitGiftMgr Instance;
	public GameObject limitGiftPanelPrefab;

	[HideInInspector]
	public bool isAutoPop;

	[HideInInspector]
	public List<Gift> allGiftList = new List<Gift>();
	[HideInInspector]
	public List<Gift> showGiftList = new List<Gift>();

	[HideInInspector]
	public bool isRefresh = true;

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		refreshTime = Time.time;
		changeNowShowTime = -100f; 
		MarketNotifications.MarketPriseLevel += CheckOpenPanel;
	}

	void OnDestroy()
	{
		MarketNotifications.MarketPriseLevel -= CheckOpenPanel;
	}


	/// <summary>
	/// Keeps only configs whose type equals 5; calling it again appends to the existing list.
	/// </summary>
	public void Init(List<MarketGift> _gifts)  
	{ 
		foreach (var item in _gifts)
		{
			if (item.type == 5)
			{
				allGiftList.Add(new Gift(item));
			}
		}
	}

	public Gift GetGiftById(int id)
	{
		Gift gift = allGiftList.Find(item => item.giftCfg.id == id);
		return gift;
	}

	public void CheckOpenPanel(int level)
	{
		
		Refresh(); 
		int curLevel = DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel; 
		Gift findGift = showGiftList.Find(item => (item.giftCfg.unlockLevel == level));
		// Only gifts with id above 62 open automatically on a level-up, once: the gift already on show is not
		// opened again (the login's reload settles the time away again and crosses the same level once more).
		if (findGift != null && findGift.giftCfg.id> 62 && findGift != nowShowGift)
		{
			nowShowGift = findGift;
			MarketHud.Instance.OnLimitGiftBtnClick();
		}
	}

	public void Refresh()
	{
		// Does nothing when there are no gifts or isRefresh is false, leaving showGiftList as it
		// was.
		if (allGiftList.Count <= 0 || !isRefresh) return;
		showGiftList.Clear(); 
		foreach (var item in allGiftList)
		{
			// Gifts that fail IsCanShow keep their stored State and are left out of the list.
			if (item.IsCanShow())
			{
				// An expired gift that is showing is hidden and its ShowCD cooldown starts. A
				// hidden gift that is eligible gets a fresh appear time. Either way, only gifts
				// still showing are listed.
				if (item.State == Gift.GiftState.Show && item.IsNeedDisappear())
				{
					item.RecordDisappear(LimitGiftConstant.String_ShowCD);
					item.State = Gift.GiftState.Hide;
				}
				else
				{
					if (item.State == Gift.GiftState.Hide)
					{
						item.RecordAppear();
						item.State = Gift.GiftState.Show;
					}
					showGiftList.Add(item);
				}
			}
		}
	}
	 
	public Gift nowShowGift;
	private float changeNowShowTime = 0;
	public Gift ChangeNowShow()
	{
		if (showGiftList.Count <= 0 || !isRefresh) return nowShowGift;
 
		int randomIndex = showGiftList.Count == 0 ? 0 : Random.Range(0, showGiftList.Count);  
		nowShowGift = showGiftList[randomIndex];
		return nowShowGift;
	}

	private float refreshTime = 0;
	public void Update()
	{
		// Limits Refresh and its PlayerPrefs reads to about once per second.
		if ((Time.time - refreshTime) > 1f)
		{
			Refresh();
			refreshTime = Time.time;
		}
	}
}

public class LimitGiftConstant
{ 
	public static string Key_DisappearReasonAndTime = "Key_DisappearReasonAndTime";
	public static string Key_AppearTime = "Key_AppearTime";
	public static string Key_LimitGiftBuyNum = "Key_LimitGiftBuyNum";
	public static string Key_GiftState = "Key_GiftState";
	 
	public static string String_ShowCD = "ShowCD";
	public static string String_BuyCD = "BuyCD";
}
