/*
 * On each enable, replaces root's children with one gift panel set up from market gift config 8,
 * marks the month card viewed and raises an alert update.
 */
using UnityEngine;

public class MarketMonthGiftCreater : MonoBehaviour
{
	public GameObject root;
	public GameObject giftPrefab;

	void OnEnable()
	{
		clearChild();
		CreateMonthGift();

		WelfareGiftManager.Instance.ViewMonthCard = true;
        SVEngineNotifications.RaiseAlertManagerUpdate();
    }

    void CreateMonthGift()
    {
        GameObject go = NGUITools.AddChild(root, giftPrefab);
        MarketMonthGiftPanel panel = go.GetComponent<MarketMonthGiftPanel>();
        if (panel != null)
        {
            MarketGift gift = MarketGiftManager.Instance.GetMarketGiftConf(8);
            panel.SetUp(gift);
        }
    }

    private void clearChild()
	{
		if (root.transform.childCount > 0)
		{
			for (int i = 0; i < root.transform.childCount; i++)
			{
				// Unity's Destroy is deferred to frame end, so childCount stays fixed during this
				// loop.
				Destroy(root.transform.GetChild(i).gameObject);
			}
		}
	}
}
