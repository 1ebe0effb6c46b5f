/*
 * Shows the market level as a plain number, set at Start and updated on each MarketLevelUp event
 * until the object is destroyed.
 */
using UnityEngine;
using DalsaVan;

public class MarketLevelShow : MonoBehaviour
{
	public UILabel market_LevelLable;

	// Use this for initialization
	void Start ()
	{
        OnLevelUp(SuperMarketMgr.Instance.mMarketLevel);

        MarketNotifications.MarketLevelUp += OnLevelUp;
	}

    void OnLevelUp(MarketLevel level)
    {
        market_LevelLable.text = string.Format("{0}", (int)level);
    }

    void OnDestroy()
    {
        MarketNotifications.MarketLevelUp -= OnLevelUp;
    }
}
