/*
 * Move state for placing market items. Setup registers four listeners: special events, the pick
 * window, entity placement and the main camera's RTS controller. The constructor records the
 * instance, OnDestroy clears it, and leaving the state raises ExitState after the base exit
 * handling.
 */
using UnityEngine;
using System;

public sealed class MarketPlacementState : MoveState
{
    public static MarketPlacementState Instance;
    public static event Action ExitState;

    public MarketPlacementState()
    {
        if (this.GetType() == typeof(MarketPlacementState))
        {
            Instance = this;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public override void OnExitState()
    {
        base.OnExitState();
        if (ExitState != null)
        {
            ExitState();
        }
    }

    public override void Setup()
    {
        AddListener(SVSpecialEventManager.Instance);
        AddListener(PickWindowManager.Instance);
        AddListener(EntityPlacementController.Instance);
        AddListener(Camera.main.GetComponent<SVRtsCameraController>());
    } 
}
