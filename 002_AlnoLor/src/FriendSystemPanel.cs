using UnityEngine;
using LTFamily;

public class FriendSystemPanel : MonoBehaviour
{
    public TabSelect DefultTab;

    public static FriendSystemPanel instance;

    public TextAsset blob;

    public void Awake()
    {
        instance = this;

        LogAnalyticsManager.instance.SendShowPageLog(1050);
    }

    /// <summary>
    /// 当前被激活的面板
    /// </summary>
    public static int ActiveTabel = -1;

    public void OnEnable()
    {
        // The invites' badge counts what the server holds when the panel opens.
        FriendSystemManager.UpdateInviteDatas();
    }

    public void OnClose()
    {
		SVUIManager.Instance.CloseDialog(gameObject);
    }

    public void OnDestroy()
    {
        // Undoes the HUD dispersal from OpendFriendDialog, unless visit mode has taken over the
        // HUD.
        if (!MarketHud.isVisitMode)
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
    }
}
