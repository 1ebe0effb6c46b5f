/*
 * Shows one calendar day in the month-card reward dialog and handles claiming that day's reward.
 * setUp fills the icon, count and day label, then shows the claimed, unclaimed or finger marker by
 * comparing the date with "now". "Now" is server or local time depending on the dialog's localTime
 * flag. A click claims only today's unclaimed reward: it marks the day as taken, grants the item
 * or a random box reward (doubled under the LoginGiftDouble preference) and redraws the cell. It
 * relies on MonthCardRrwardDialog.instance existing before the cell wakes up.
 */
using System;
using UnityEngine;

public class MonthCardRewardItemCell : MonoBehaviour
{
    public UISprite ItemIcon;
   public UILabel curDayText;
    public UILabel ItemCountText;
    public GameObject GetUIObj;
    public GameObject UnGetUIObj;
    public GameObject FingerTip;
    public GameObject otherMonthBlock;
    public GameObject doubleTip;
    public GameObject tripleTip;// 可不要

    private bool multiple = false; //是否会引起翻倍 6.12版本增加



    public void Awake()
    {
        // Forwards input to the dialog's drag zone so dragging over a cell scrolls the panel; it
        // needs the dialog instance to be set first.
        GetComponent<UIForwardEvents>().target = MonthCardRrwardDialog.instance.DragHitZone;

    }

    /// <summary>
    /// Follows the dialog's localTime flag, so cells and dialog compare dates against the same
    /// clock.
    /// </summary>
    DateTime curTime
    {
        get
        {
            if (!MonthCardRrwardDialog.instance.localTime)
            {
                return SVTime.getServerTime();
            }
            else
            {
                return SVTime.getLocalTime();
            }
        }
    }

    public void setUp(DateTime date)
    {

        reward = MonthCardRewardManager.getRewradItem(date);
        _date  = date;
        ProtoInventoryItem item = ItemManager.Instance.GetItem(reward.rewardItemKey);
        if (item != null)
        {
            UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon);
            ItemIcon.atlas = atlas;

            ItemIcon.spriteName = item.icon;
            if (item.id.Equals("box") == true)
            {
                // Box rewards get a fixed sprite scale instead of the atlas default.
                ItemIcon.transform.localScale = new Vector3(95, 92, 1);
            }
        }
        else
        {
            Debug.LogError("ItemManager.GetItem Error:" + reward.rewardItemKey);
        }
        ItemCountText.text = "x" + reward.rewardItemCount.ToString();
        curDayText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZThDay"),date.Day);

        // True when the date is in the current month.
        bool isLastMonth = date.Month == curTime.Month;

        // Future days show no markers. Today shows the finger until claimed, then the claimed
        // mark. Past days in other months show nothing, and past days in this month show claimed
        // or unclaimed.
        if (date.Date > curTime.Date)
        {
            GetUIObj.SetActive(false);
            UnGetUIObj.SetActive(false);
            FingerTip.SetActive(false);

        }
        else
        {
            bool isGetted = MonthCardRewardManager.isGetRewardItem(date);
            if (date.Date == curTime.Date)
            {
                FingerTip.SetActive(!isGetted);
                GetUIObj.SetActive(isGetted);
            }
            else if (!isLastMonth)
            {
                UnGetUIObj.SetActive(false);
                GetUIObj.SetActive(false);
            }
            else
            {
                UnGetUIObj.SetActive(!isGetted);
                GetUIObj.SetActive(isGetted);
            }
        }


        // Covers every past day, whatever its month.
        otherMonthBlock.SetActive(date.Date < curTime.Date);

        if (multiple)
        {
            // Both branches show the double tip exactly when the LoginGiftDouble preference is 1.
            doubleTip.SetActive(PlayerPrefs.GetInt("LoginGiftDouble", 0) == 1);
        }else
        {
            doubleTip.SetActive(PlayerPrefs.GetInt("LoginGiftDouble",0) == 1);
        }

    }

    /// <summary>
    /// Spawns a flying reward at loc. When the item is not in the proto database, the item string
    /// is treated as a numeric good id, whose icon and name are used and whose amount goes to the
    /// storehouse instead of the inventory; non-numeric text makes Convert.ToInt32 throw.
    /// </summary>
    protected void DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0, Action action = null)
    {
        GameObject prefab = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0f, false, doorAmount, index, true);
        MyDoober component = prefab.GetComponent<MyDoober>();
        component.transform.position = loc;
        component.pauseTime = 1f;
        component.enableDooberSize = false;
        component.ReachOutCallback = action;
        component.flyPos = new Vector3(0.6f, -0.1f, -1f);
        component.inMarketHud = true;
        component.sysLanguage = GameCenter.Instance.GameLanguage;
        ProtoInventoryItem dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
        if (dataByTypeAndId == null)
        {
            component.addInventory = false;
            MarketGoodConf goodDataById = MarketConfManager.instance.GetGoodDataById(Convert.ToInt32(item));
            if(goodDataById!=null)
            {
                component.spriteName = goodDataById.IconForCurrentLanguage();
                component.customDesc = goodDataById.NameForCureentLanguage();
                StoreHouseManager.addToStorage(goodDataById, amount);
            }
        }
    }

    private MonthCardRewardItem reward;
    private DateTime _date;
    static bool test = true;
    /// <summary>
    /// Future days show the GNotice13 toast; past days do nothing. For today, a claimed reward
    /// shows GNotice14, otherwise the day is marked as taken before rewards are shown, so a second
    /// tap is refused.
    /// </summary>
    public void OnRewardItemClicked()
    {
        if (_date.Date > curTime.Date)
        {
            ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("GNotice13"));
            return;
        }
        bool isGetted = MonthCardRewardManager.isGetRewardItem(_date);

        if (_date.Date == curTime.Date)
        {
            if (isGetted)
            {
                ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("GNotice14"));
                return;
            }
            MonthCardRewardManager.setGetRewardItem(_date);
            DayOfWeek week = _date.DayOfWeek;

            // The multiplier becomes 2 when LoginGiftDouble is 1, e.g. a 50-coin reward grants
            // 100.
            int multipleInt = 1;
            if (PlayerPrefs.GetInt("LoginGiftDouble",0) == 1)
            {
                multipleInt = 2;
            }
            string key = "coin";
            int count = 100;
            for (int i = 0; i < 1; i++)
            {
                // Box rewards draw a random id and count from BoxRandomRewardManager; if it
                // returns null nothing is granted, though the day is already marked as claimed.
                if (reward.rewardItemKey.Equals("box"))
                {
                    BoxRandomReward borr = BoxRandomRewardManager.Instance.GetReward();
                    if (borr != null)
                    {
                        MarketRewardsManager.Instance.ShowRewards(borr.id, borr.count* multipleInt, false);
                    }
                }else
                {
                    key = reward.rewardItemKey;
                    count = reward.rewardItemCount;
                    MarketRewardsManager.Instance.ShowRewards(key, count* multipleInt, false);
                }
                
            }


            // Redraws this cell so the claimed marker replaces the finger, then raises the alert
            // update notification.
            setUp(_date);
            SVEngineNotifications.RaiseAlertManagerUpdate();

        }

    }
}
