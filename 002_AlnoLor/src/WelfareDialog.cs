/*
 * Runs the welfare dialog and its tabs. Awake hooks every tab's Selected event and sets up the
 * doubling button; Init or SetTab may then choose the starting tab, and Start selects it.
 * Selecting a tab moves the scroll bar one frame later. A completed payment runs BuyDouble, which
 * totals doubled rewards for past days and grants them through ShowAward. Destroying the dialog
 * resets the HUD unless DestoryAction replaces that.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class WelfareDialog : MonoBehaviour
{
    public static WelfareDialog instance;
    public GameObject[] arrTabs;
    public EnumTabType defaultTab;
    public Action DestoryAction;

    public UIScrollBar bar;

    public UIEventListener Btn_Double;
    public GameObject Show_Double;

    public Action<bool> callback;
    public UIGrid tabsGrid;
    public GameObject tabsDragPanel;

    public void Awake()
    {
        instance = this;
        for(int i=0;i<arrTabs.Length;i++)
        {
            arrTabs[i].GetComponent<LTFamily.TabSelect>().Selected += TabSelectCallback;
        }

		// The double offer shows only until BuyDouble sets LoginGiftDouble to 1, and it is hidden
		// whenever GoogleSymble.isGoogle is true.
		Show_Double.SetActive(PlayerPrefs.GetInt("LoginGiftDouble", 0) == 0);
        if (GoogleSymble.isGoogle)
        {
            Show_Double.SetActive(false);
        }
		Btn_Double.onClick += (go) =>
		{
            // The callback is set before the charge starts, so BuyDouble runs when the payment
            // reports back.
            PaymentUnityManager.PaymentCallback = () =>
            {
                BuyDouble();
            };
			PaymentSDK.getInstance.doCharge(33, 0);
		};

        // Init or SetTab called after Awake can still replace this default before Start selects
        // it.
        if (!GoogleSymble.isGoogle)
        {
            defaultTab = EnumTabType.Robot;
        }
    }


	void BuyDouble(){
        var time = MonthCardRewardManager.getShowStartDate(SVTime.getLocalTime());
        var curr = SVTime.getLocalTime();
        var idx = time;
        var dic = new Dictionary<string, int>();
        // Walks each day from the show start date up to, but not including, today.
        while (idx.Date < curr.Date)
        {
            // globalState tells whether the day's reward was already claimed. A claimed day adds
            // one more count, while an unclaimed day adds twice its count and is then marked
            // claimed. For example, a claimed 5-energy day adds 5 and an unclaimed one adds 10.
            var globalState = MonthCardRewardManager.isGetRewardItem(idx.Date);
            var one = MonthCardRewardManager.getRewradItem(idx.Date);

            if (one.rewardItemKey.Equals("box"))
            {
                // A box day adds whatever GetReward returns, and a null result adds nothing.
                // Amounts that share a key are summed.
                BoxRandomReward box = BoxRandomRewardManager.Instance.GetReward();
                if (box != null)
                {
                    if (!dic.ContainsKey(box.id))
                    {
                        dic.Add(box.id, 0);
                    }
                    dic[box.id] += globalState ? box.count : box.count * 2;
                }
            }
            else
            {
                if (!dic.ContainsKey(one.rewardItemKey))
                {
                    dic.Add(one.rewardItemKey, 0);
                }
                dic[one.rewardItemKey] += globalState ? one.rewardItemCount : one.rewardItemCount * 2;
            }
            
            if (!globalState)
                MonthCardRewardManager.setGetRewardItem(idx.Date);
            idx = idx.AddDays(1);
        }

        ShowAward(dic);
        PlayerPrefs.SetInt("LoginGiftDouble", 1);
        PlayerPrefs.Save();
        Show_Double.SetActive(false);
	}

    void ShowAward(Dictionary<string, int> rewards)
    {
        // Energy and praise are added directly, and every other key goes to the rewards display as
        // a MarketReward.
        List<MarketReward> rewardValues = new List<MarketReward>();
        foreach (var key in rewards.Keys)
        {
            var value = rewards[key];
            if (key.Equals("market_energy"))
            {
                SuperMarketMgr.AddEnergy(value, true);
            }
            else if (key.Equals("market_prise"))
            {
                SuperMarketMgr.AddPrise(value, true);
            }
            else
            {
                rewardValues.Add(new MarketReward(key, value,false));
            }
        }
        MarketRewardsManager.Instance.ShowRewards(rewardValues, false);
    }
	
	/// <summary>
	/// Spawns a flying reward at loc, shifted 800 units along x per index. An item with no
	/// inventory entry is parsed as a numeric goods id, so it must be numeric or Convert.ToInt32
	/// throws; that good is then added to storage.
	/// </summary>
	protected void DooberReward(Vector3 loc, string item, int amount,int doorAmount = 1, int index = 0, Action action = null)
	{
		GameObject go1 = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0,false,doorAmount, index, true);

		MyDoober doob = go1.GetComponent<MyDoober> ();
		doob.transform.position = loc + new Vector3 (index*800, 0, 0);
        Debug.LogError(doob.transform.position);
		doob.pauseTime = 0.5f;
		doob.enableDooberSize = false;
		doob.ReachOutCallback = action;
		doob.flyPos = new Vector3 (0.6f,-0.1f,-1);
        doob.inMarketHud = true;
        doob.sysLanguage = GameCenter.Instance.GameLanguage;

        ProtoInventoryItem p = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
        //if it's not a inventory item
        if (p == null)
        {
            doob.addInventory = false;
            var data = MarketConfManager.instance.GetGoodDataById(Convert.ToInt32(item));
            if (data != null)
            {
                doob.spriteName = data.IconForCurrentLanguage();
                doob.customDesc = data.NameForCureentLanguage();
                StoreHouseManager.addToStorage(data, amount);
            }
        }
	}

    public void Start()
    {
        // defaultTab's numeric value indexes arrTabs, so it must name an existing tab.
        arrTabs[(int)defaultTab].GetComponent<LTFamily.TabSelect>().Select();

        MarketHudTween.RaiseTween(HUDTweenType.disperse);
    }

    public void OnDestroy()
    {
        // A set DestoryAction replaces the HUD reset. Otherwise the reset runs only when no
        // dialogs are queued.
        if (DestoryAction != null)
            DestoryAction();
        else if (DialogManager.Instance != null)
        {
            var hasDialogs = DialogManager.Instance.AnyQueuedDialogs();
            if (!hasDialogs)
                MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
        
        for (int i = 0; i < arrTabs.Length; i++)
        {
            arrTabs[i].GetComponent<LTFamily.TabSelect>().Selected -= TabSelectCallback;
        }
    }
    /// <summary>
    /// Scroll values by tab index: tabs 0 to 2 scroll to the start, and tabs 3 and 4 scroll to the
    /// end.
    /// </summary>
    float[] barValues = new float[]{0,0,0,1,1};
    void TabSelectCallback(LTFamily.TabSelect tabSelect)
    {
        // When MonthGiftValidate is false, selecting a tab leaves the scroll bar alone.
        if (!GameCenter.MonthGiftValidate)
            return;
        CoroutineHelper.StartYieldWaitFramesCallback(1, () =>
        {
            for (int i = 0; i < arrTabs.Length; i++)
            {
                if (tabSelect == arrTabs[i].GetComponent<LTFamily.TabSelect>())
                {
                    bar.scrollValue = barValues[i];
                }
            }
        });
    }
	private void OnClose()
	{
		// After closing, an auto-popped session opens the limit gift dialog only if gifts remain,
		// and the flag is cleared either way.
		SVUIManager.Instance.CloseDialog (this.gameObject, false, false);
        if (LimitGiftMgr.Instance.isAutoPop)
        {
            if (LimitGiftMgr.Instance.showGiftList.Count > 0)
            {
                MarketHud.Instance.OnLimitGiftBtnClick();
            }
            LimitGiftMgr.Instance.isAutoPop = false;
        }
	}

    public void SetTab(EnumTabType type)
    {
        defaultTab = type;
    }

    public void Init(EnumTabType _tabType = EnumTabType.None)
    {
        // Without an explicit tab, the growth gift tab is chosen until that gift is bought, and
        // the freshman tab after that.
        if (_tabType != EnumTabType.None)
        {
            defaultTab = _tabType;
        }
        else
        {

            //判断成长礼包
            if (!WelfareGiftManager.Instance.GiftBuyed(WelfareGiftType.Chengzhang))
            {
                defaultTab = EnumTabType.GrowUp;
            }
            else
            {
                defaultTab = EnumTabType.FreshMan;
            }
        }
    }
}
