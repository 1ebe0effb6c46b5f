/*
 * Shows a parking tip label for the Unlock or Offline type given to SetUp and forwards its input
 * to the drag background.
 */
using UnityEngine;

public class MarketParkTips : MonoBehaviour
{
    private ParkTipsType tipsType;

    public UILabel lblTipsDesc;

    private MarketDragBg Bg;

    public void SetUp(ParkTipsType type, MarketDragBg bg)
    {
        tipsType = type;
        Bg = bg;
        updateMsg();
    }

    /// <summary>
    /// Any type other than Unlock or Offline leaves the label text unchanged. Bg is read whenever a
    /// UIForwardEvents component is present.
    /// </summary>
    private void updateMsg()
    {
        switch (tipsType)
        {
            case ParkTipsType.Unlock:
                lblTipsDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey("ParkUnlockTips");
                break;
            case ParkTipsType.Offline:
                lblTipsDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey("ParkOfflineTips");
                break;
            default:
                break;
        }

        UIForwardEvents uiForwardEvents = GetComponent<UIForwardEvents>();
        if (uiForwardEvents != null)
        {
            uiForwardEvents.target = Bg.gameObject;
        }
    }

    #region on click

    /// <summary>
    /// Only Unlock tips react: in visit mode a locked-park toast is shown, and otherwise the
    /// unlock-info toast with id 8. Offline taps do nothing.
    /// </summary>
    private void OnClick()
    {
        if (tipsType == ParkTipsType.Unlock)
        {
            if (MarketHud.isVisitMode)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("OthersParkLock"));
              
            }else
            {
                ToasterHelper.ShowUnockInfoToaster(8);
            }
        }
        else if (tipsType == ParkTipsType.Offline)
        {

        }
    }

    #endregion
}
