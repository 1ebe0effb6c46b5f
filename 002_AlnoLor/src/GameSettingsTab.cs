using System;
using UnityEngine;

/// <summary>
/// One tab of a row of tabs under the same parent. Selecting it (by code or by a tap) deselects
/// its siblings, shows its highlight and its page, and raises Selected.
/// </summary>
public class GameSettingsTab : MonoBehaviour
{
    public GameObject selectedState;
    public GameObject content;

    public event Action<GameSettingsTab> Selected;

    public void Select()
    {
        foreach (GameSettingsTab tab in transform.parent.GetComponentsInChildren<GameSettingsTab>(true))
        {
            tab.SetState(tab == this);
        }
        if (Selected != null)
        {
            Selected(this);
        }
    }

    void OnClick()
    {
        Select();
    }

    private void SetState(bool selected)
    {
        if (selectedState != null)
        {
            selectedState.SetActive(selected);
        }
        if (content != null)
        {
            content.SetActive(selected);
        }
    }
}
