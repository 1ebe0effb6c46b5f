/*
 * Holds the confirm, cancel and back-to-storage buttons for one DecorateItem in placement mode.
 * The item passes its handlers into SetUp, and UpdateMsg switches between the confirm button and
 * the inactive button. Destroying the panel raises EnterPlacement false for its owner.
 */
using System;
using UnityEngine;

public class DecoratePlacement : MonoBehaviour
{
    public GameObject BtnInactive;
    public GameObject BtnCheck;

    public Action OnCheck;
    public Action OnCancel;
    public Action OnBack;
    private DecorateItem m_parent;

    public void SetUp(DecorateItem parent, Action onCheck = null, Action onCancel = null, Action onBack = null)
    {
        this.m_parent = parent;

        // Null arguments keep any handler already set, rather than clearing it.
        if (onCheck != null)
        {
            OnCheck = onCheck;
        }

        if (onCancel != null)
        {
            OnCancel = onCancel;
        }

        if (onBack != null)
        {
            OnBack = onBack;
        }
    }

    public void UpdateMsg(bool canPlacement = true)
    {
        BtnInactive.SetActive(!canPlacement);
        BtnCheck.SetActive(canPlacement);
    }

    private void OnCheckClick()
    {
        if (OnCheck != null)
        {
            OnCheck();
        }

        // Only confirm destroys the panel here; cancel leaves destruction to its handler.
        Destroy(gameObject);
    }

    private void OnCancelClick()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }
    }

    private void OnBackStorageClick()
    {
        if (OnBack != null)
        {
            OnBack();
        }
    }

    private void OnDestroy()
    {
        MarketNotifications.RaiseEnterPlacement(false, m_parent);
    }
}
