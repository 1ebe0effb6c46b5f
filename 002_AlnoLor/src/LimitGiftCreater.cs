using UnityEngine;

public class LimitGiftCreater : MonoBehaviour
{
    public GameObject root;
    public GameObject giftPrefab;

    /// <summary>
    /// Rebuilds the gift pack on every enable, then refreshes alerts and logs the page view.
    /// </summary>
    void OnEnable()
    {
        clearChild();
        CreateLimitGift();
        SVEngineNotifications.RaiseAlertManagerUpdate();
        LogAnalyticsManager.instance.SendShowPageLog(2012, true);    
    }

    /// <summary>
    /// 限量豪包
    /// </summary>
    private void CreateLimitGift()
    {
        GameObject gift = NGUITools.AddChild(root, giftPrefab);
        WelfareGiftManager.Instance.ViewLimit = true;
        // The gift on show now (or one drawn from those that may show); none hides its item.
        GiftItem item = gift.GetComponentInChildren<GiftItem>(true);
        LimitGiftMgr gifts = LimitGiftMgr.Instance;
        gifts.Refresh();
        Gift show = gifts.showGiftList.Contains(gifts.nowShowGift) ? gifts.nowShowGift : gifts.showGiftList.Count > 0 ? gifts.ChangeNowShow() : null;
        if (item == null) return;
        if (show != null) item.Init(show, item.countdownLabel);
        else item.gameObject.SetActive(false);
    }

    /// <summary>Closes the limited-gift dialog that holds this page.</summary>
    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    /// <summary>
    /// 清空child
    /// </summary>
    private void clearChild()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while the loop
        // runs and every old child is removed.
        if (root.transform.childCount > 0)
        {
            for (int i = 0; i < root.transform.childCount; i++)
            {
                Destroy(root.transform.GetChild(i).gameObject);
            }
        }
    }

}
