/*
 * Mission dialog that disperses the market HUD when it starts and opens the main mission tab. When
 * destroyed it resets the HUD, unless Close was called with false.
 */
using UnityEngine;

public class MarketMissionPanel : MonoBehaviour {
    public static MarketMissionPanel Instance;
    public GameSettingsTab[] tabs;
    private MissionCategory defaultMission =MissionCategory.main;
    private bool marketHudReset = true;

    private void Awake()
    {
        Instance = this;
    }

    void Start ()
    {
        MarketHudTween.RaiseTween (HUDTweenType.disperse, null);
        tabs[(int)defaultMission].Select();
    }

    public void Onclose()
    {
        Close();
    }

    public void Close(bool _marketHudReset = true)
    {
        // Set before closing, because the dialog's destruction reads this flag in OnDestroy.
        marketHudReset = _marketHudReset;
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }

    void OnDestroy()
    {
        if (marketHudReset)
            MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
    }
}
