/*
 * Drives the goods factory building. It forwards its UI events to the market drag background,
 * finishes goods upgrades whose end time has passed, and opens the upgrade dialog on tap once the
 * player's price level reaches 7.
 */
using UnityEngine;

public class MarketFactoryControl : MonoBehaviour {

    public SVDialog GoodsUpGradeDialog;

    private  int FactoryUnlockLevel = 7;
    private string PriceUnlockNeddTip = "PriceUnlockNeedTip";

    void Awake()
    {

    }

	// Use this for initialization
	void Start () {
                    UIForwardEvents eventForwarder = this.GetComponent<UIForwardEvents>();
        
                    if (eventForwarder != null && eventForwarder.target == null)
        
                    {
        
                        // With this target set, presses and drags on the factory reach
                        // MarketDragBg, so the market can still be panned over the building;
                        // MarketDragBg.instance must already be set.
                        eventForwarder.target = MarketDragBg.instance.gameObject;
        
                    }
	}

    /// <summary>
    /// A goods upgrade whose time has passed (MarketGoodsUpGradeList starts it) raises its good to the level it reaches,
    /// once: a later load of a save that still runs it (the login's record) finds the good at that level.
    /// </summary>
    void Update()
    {
        foreach (MarketGoodsUpGradeData data in DalsaVan.Singleton<SuperMarketMgr>.Instance.goodsUpGradeDatas)
        {
            // Skips idle entries, whose state is 0, and entries still running; a nonzero state
            // holds the level the good reaches.
            if (data.upGradeState == 0 || data.upGradeEndTime > SVTime.CurrentUnix()) continue;
            MarketGoodConf conf = MarketConfManager.instance.GetGoodDataById(data.id);
            if (conf.level < data.upGradeState)
            {
                conf.level = data.upGradeState;
                MarketNotifications.RaiseGoodsUpGrade(conf);
            }
            // Every finished entry is reset and the save written, even when the good already had
            // that level, so the same entry is not processed again.
            data.Resert();
            SVGameManager.Instance.SaveUserBlob();
        }
    }

    void OnFactory()
    {
        // Taps are ignored while decoration editing is on.
        if (MarketDecorationSetting.Instance.isEditor.Value)
        {
            return;
        }
        if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < FactoryUnlockLevel)
        {
            ToasterHelper.ShowUnockInfoToaster(FactoryUnlockLevel, 1.5f);
        }
        else
        {
            MarketHudTween.RaiseTween(HUDTweenType.disperse);
            SVUIManager.Instance.OpenDialog(GoodsUpGradeDialog, false);
            OnTap();
        }
    }
    bool OnTap()
    {

        TapReactionAnimation tap = this.GetComponent<TapReactionAnimation>();
        if (tap != null)
        {
            // Plays only the first animation component's default clip and the first particle
            // system.
            if (tap.animComponents.Length > 0 && tap.animComponents[0] != null && tap.defaultAnimation != null)
                tap.animComponents[0].Play(tap.defaultAnimation.name);
            if (tap.particleSystems.Length > 0 && tap.particleSystems[0] != null)
                tap.particleSystems[0].Play();
        }
        
        return true;
    }
}
