using UnityEngine;
using System;

public class TodayIncomeShow : MonoBehaviour {

    public UILabel incomeLabel;
    bool newDay;

	// Use this for initialization
	void Start () {
        // The stored date is written as yyyy-MM-dd, so a new calendar day shows as a positive
        // whole-day difference from its midnight.
        string date = PlayerPrefs.GetString("incomeDate", string.Empty);
        DateTime time = SVTime.Epoch;
        if (DateTime.TryParse(date, out time))
        {   
            if ((DateTime.Now - time).Days > 0)
            {
                PlayerPrefs.SetString("incomeDate", DateTime.Now.ToString("yyyy-MM-dd"));
                SuperMarketMgr.Instance.mTodayIncome = 0;
                newDay = true;
            }
        }
        // A first run has no stored date, so the day starts here and income resets to zero.
        if (string.IsNullOrEmpty(date))
        {
            PlayerPrefs.SetString("incomeDate", DateTime.Now.ToString("yyyy-MM-dd"));
            SuperMarketMgr.Instance.mTodayIncome = 0;
            newDay = true;
        }
        // The first call shows the stored total before subscribing, so later changes tween from
        // it.
        OnTodayIncomeChange(SuperMarketMgr.Instance.mTodayIncome);
        MarketNotifications.MarketTodayIncomeChange += OnTodayIncomeChange;
        SVEngineNotifications.GameDidLoad += GameDidLoad;
	}
    // The user blob loads after the HUD starts; on a new day the income it restores is
    // yesterday's, so the reset holds through the first load, and through the login's record, which
    // loads the game once more and may still hold it (until the day's login is counted on it).
    void GameDidLoad()
    {
        if (MarketMissionManager.instance.PrevLoginGameDate == DateTime.Now.ToString("yyyyMMdd"))
        {
            SVEngineNotifications.GameDidLoad -= GameDidLoad;
            return;
        }
        if (newDay)
        {
            SuperMarketMgr.Instance.mTodayIncome = 0;
            OnTodayIncomeChange(0);
        }
    }
    void OnTodayIncomeChange(int value)
    {
        TweenText.Begin(incomeLabel, 1, value);
    }
    void OnDestroy()
    {
        MarketNotifications.MarketTodayIncomeChange -= OnTodayIncomeChange;
        SVEngineNotifications.GameDidLoad -= GameDidLoad;
    }
}
