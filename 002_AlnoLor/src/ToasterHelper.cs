using System;
using DalsaVan;
using UnityEngine;

/// <summary>
/// Opens toasters (ui/InfoToaster) among the dialogs, above the HUD.
/// </summary>
public static class ToasterHelper
{
    private const string InfoToasterPath = "ui/InfoToaster";
    private const float DefaultTime = 1.5f;

    public static SVToaster ShowInfoToaster(string info, float time = DefaultTime)
    {
        GameObject go = NGUITools.AddChild(SVUIManager.Instance.dialogRoot.gameObject, Resources.Load<GameObject>(InfoToasterPath));
        InfoToaster toaster = go.GetComponent<InfoToaster>();
        toaster.Show(info, time);
        return toaster;
    }

    /// <summary>Tells that something opens at the given market level.</summary>
    public static SVToaster ShowUnockInfoToaster(int level, float time = DefaultTime)
    {
        return ShowInfoToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"), level), time);
    }

    /// <summary>
    /// Tells what is missing (hint, after alert when there is one) beside the missing item's icon;
    /// tapping the toaster runs onBuy. The hint already names the amount.
    /// </summary>
    public static SVToaster ShowRequirementsToaster(string itemId, int amount, string hint, string alert, Action onBuy)
    {
        InfoToaster toaster = (InfoToaster)ShowInfoToaster(string.IsNullOrEmpty(alert) ? hint : alert + "\n" + hint);
        toaster.icon.SetSprite(itemId);
        toaster.onClick = onBuy;
        return toaster;
    }
}
