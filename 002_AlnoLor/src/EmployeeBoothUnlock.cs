/*
 * A booth-unlock panel: Init stores a callback, and OnUnlock spends the unlock currency when the
 * player holds enough, runs the callback once and destroys the panel, or otherwise raises the
 * need-more-currency notification. While it lives, a ClickNewOperation notification also destroys
 * it, subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class EmployeeBoothUnlock : MonoBehaviour {
    private System.Action callback;
    public UISprite spCurrency;
    public UILabel lblCurrency;
    private MarketCurrency unlockCurrency;

	void Start () {
        MarketNotifications.ClickNewOperation += destroy;
	}

    void OnDestroy()
    {
        MarketNotifications.ClickNewOperation -= destroy;

    }
	
    public void Init(System.Action Callback)
    {
        // A null Callback keeps any callback set earlier.
        if (Callback != null)
        {
            callback = Callback;
        }
        updateMsg();
    }

    private void updateMsg()
    {
    }
    //解锁
    void OnUnlock()
    {
        if (InventoryHelper.Currency.GetCount(unlockCurrency.item) >= unlockCurrency.amount)
        {
            InventoryHelper.Currency.Remove(unlockCurrency.item, unlockCurrency.amount, "UnlockBooth");
            if(callback!=null)
            {
                callback();
                callback = null;
                destroy();
            }
            
        }
        else
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency("", "", unlockCurrency.amount,null,false,unlockCurrency.item);
        }
    }
    //关闭面板
    void destroy()
    {
        Destroy(gameObject);
    }
    
}
