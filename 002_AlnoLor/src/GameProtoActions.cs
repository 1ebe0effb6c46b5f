using UnityEngine;

/// <summary>The actions quests run on the game.</summary>
public static class GameProtoActions
{
    /// <summary>Shows or hides the current HUD, or all of its children but exception.</summary>
    public static void ToggleHUD(bool visible, GameObject exception)
    {
        GameObject hud = SVUIManager.Instance == null ? null : SVUIManager.Instance.CurrentHud;
        if (hud == null) return;
        if (exception == null)
        {
            hud.SetActive(visible);
            return;
        }
        foreach (Transform child in hud.transform)
        {
            if (child.gameObject != exception) child.gameObject.SetActive(visible);
        }
    }
}
