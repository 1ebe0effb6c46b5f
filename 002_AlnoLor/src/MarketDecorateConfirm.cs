/*
 * Confirmation dialog for placing several of one decoration at once. It shows the count, name,
 * icon and total cost, and runs the OK or cancel action before closing itself through SVUIManager.
 */
using System;
using DalsaVan;
using UnityEngine;

public class MarketDecorateConfirm : MonoBehaviour
{
    private MarketDecorateConf marketDecorateConf;
    private int decorateAmount;
    private DecorateConfirm confirmEnum;

    public UILabel lblTitle;
    public UILabel lblConfirmDesc;
    public UILabel lblCost;
    public UILabel lblButtonOk;
    public UILabel lblButtonCancel;
    public UISprite spriteSample;
    public UISprite spriteCost;

    public Action actionOk;
    public Action actionCancel;

    public void Init(MarketDecorateConf conf, DecorateConfirm confirmEnum, int amount, Action actOk = null,
        Action actCancel = null)
    {
        // A null config skips everything, so the dialog keeps its prefab text and has no actions.
        if (conf != null)
        {
            this.marketDecorateConf = conf;
            this.decorateAmount = amount;
            this.actionOk = actOk;
            this.actionCancel = actCancel;
            this.confirmEnum = confirmEnum;
            UpdateMsg();
        }
    }

    private void UpdateMsg()
    {
        lblConfirmDesc.text = string.Format("要一次设置{0}个[{1}]吗?", decorateAmount, marketDecorateConf.name);
        // The total cost is the unit cost times the amount, so 12 items at 50 each show 600.
        lblCost.text = (marketDecorateConf.cost.amount * decorateAmount).ToString();
        spriteSample.spriteName = marketDecorateConf.icon;

        switch (confirmEnum)
        {
            // Only the FullFloor case sets the button labels.
            case DecorateConfirm.FullFloor:
                lblTitle.text = "一次设置所有地板";
                lblButtonOk.text = "是";
                lblButtonCancel.text = "否";
                break;
            case DecorateConfirm.FullWall:
                lblTitle.text = "一次设置所有墙";
                break;
            case DecorateConfirm.Other:
                lblTitle.text = "其它";
                break;
        }
    }

    private void OnOkClick()
    {
        if (actionOk != null)
        {
            actionOk();
        }

        Destroy();
    }

    private void OnCancelClick()
    {
        if (actionCancel != null)
        {
            actionCancel();
        }

        Destroy();
    }

    /// <summary>
    /// Closing doesn't run actionCancel; it only closes the dialog.
    /// </summary>
    private void OnCloseClick()
    {
        Destroy();
    }

    public void Destroy()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false);
    }
}
