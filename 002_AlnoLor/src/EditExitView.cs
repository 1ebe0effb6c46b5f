/*
 * A click on the exit button leaves the decoration editor: edit mode is turned off, the mode
 * change is raised, the market build dialog reopens, the static lastcheck hook runs, and then this
 * object destroys itself.
 */
using UnityEngine;

public class EditExitView : MonoBehaviour {

    public UIEventListener Btn_exist;
    public static System.Action lastcheck;

    void Awake()
    {
        Btn_exist.onClick += go =>
        {
            MarketDecorationSetting.Instance.isEditor.Value = false;
            SuperMarket.notRaiseReset = true;
            MarketDecorationSetting.onlyDecorateInBox = false;
            MarketNotifications.RaiseDecorateEditorMode(false, false);
            MarketHud.Instance.clickCDTime = 0;
            MarketHud.Instance.OpenMarketBuildDialog();
            // lastcheck is invoked without a null check, so it must be assigned before the button
            // can be clicked.
            lastcheck();
            SuperMarket.notRaiseReset = false;
            Destroy(gameObject);
        };
    }
}
