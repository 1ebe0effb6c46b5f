using UnityEngine;

/// <summary>商城: the store dialog; the open one is Instance.</summary>
public class StorePanel : MonoBehaviour
{
    public static StorePanel Instance;

    /// <summary>The time-limited offer (GiftTimeLimit).</summary>
    public SVDialog timeLimitDialog;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>Closes the store; resetHud puts the HUD back in place.</summary>
    public void CloseStorePanel(bool resetHud)
    {
        if (resetHud) MarketHudTween.RaiseReset(HUDTweenType.disperse);
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    void OnClose()
    {
        CloseStorePanel(true);
    }

    void OnTimeLimitGift()
    {
        SVUIManager.Instance.OpenDialog(timeLimitDialog);
    }

    /// <summary>The month card's offer (MarketGiftPanel), opened once the server answers.</summary>
    void OnMarketGift()
    {
        // The special offer (特惠礼包, this panel) has been seen: its tip (WelfareTips) goes.
        WelfareGiftManager.Instance.ViewTeHui = true;
        SVEngineNotifications.RaiseAlertManagerUpdate();
        MarketGiftManager.Instance.OpenMarketGift(MarketGiftType.Limit);
    }
}
