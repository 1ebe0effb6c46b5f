using DalsaVan;
using UnityEngine;

/// <summary>
/// Small UI chores shared by the screens.
/// </summary>
public static class UIHelper
{
    /// <summary>Shows or hides every widget under root at once; hidden widgets take no taps.</summary>
    public static void SetWidgetsVisible(GameObject root, bool visible)
    {
        foreach (UIWidget widget in root.GetComponentsInChildren<UIWidget>(true))
        {
            widget.enabled = visible;
        }
        foreach (Collider collider in root.GetComponentsInChildren<Collider>(true))
        {
            collider.enabled = visible;
        }
    }

    public static void SetIcon(string spriteName, UISprite sprite)
    {
        sprite.SetSprite(spriteName);
    }
}
