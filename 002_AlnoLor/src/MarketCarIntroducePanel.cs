/*
 * Fills the car introduction dialog from a CarConf and moves its content to the side given by the
 * TweenDir; OnClose closes the dialog through SVUIManager.
 */
using UnityEngine;

/// <summary>车辆介绍: a car's picture and what it earns, beside the item it was opened from.</summary>
public class MarketCarIntroducePanel : MonoBehaviour
{
    public UISprite icon;
    public UILabel lblEarn;
    public UILabel lblParkTime;
    public Transform content;

    public void SetUp(CarConf conf, TweenDir dir)
    {
        if (conf == null) return;
        if (icon != null) icon.spriteName = conf.image;
        if (lblEarn != null) lblEarn.text = conf.earn.amount.ToString();
        if (lblParkTime != null) lblParkTime.text = SVTime.SecondsAsFormattedString(conf.maxParkTime);
        if (content != null)
        {
            Vector3 pos = content.localPosition;
            // Only the sign of x changes: an x of 120 or -120 becomes -120 for TweenDir.left and
            // 120 otherwise.
            pos.x = Mathf.Abs(pos.x) * (dir == TweenDir.left ? -1 : 1);
            content.localPosition = pos;
        }
    }

    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
