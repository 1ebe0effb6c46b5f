/*
 * When ToogleType is PriseType, the object is active only while the level derived from praise is
 * at least amount. That check is repeated on every MarketPraise event.
 */
using UnityEngine;

public class ToggleActivate : MonoBehaviour
{
    public ToogleResourceType ToogleType;
    public int amount;
	void Start () {
        // Only OnDestroy removes this handler, so a hidden object keeps listening and can reappear
        // when praise rises.
        MarketNotifications.MarketPraise += PriseChange;
        if (this.ToogleType == ToogleResourceType.PriseType)
        {
            PriseChange(SuperMarketMgr.Instance.mPrise);
        }
	}
    void OnDestroy()
    {
        MarketNotifications.MarketPraise -= PriseChange;
    }
    void PriseChange(int value)
    {
        if (ToogleType == ToogleResourceType.PriseType)
        {
            int prise = MarketConfManager.instance.GetPriseLevel(value);
            if (prise >= amount)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
