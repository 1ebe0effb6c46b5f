/*
 * Game state for the market HUD. Entering it turns off GUI touch swallowing and registers the
 * current SuperMarket as a gesture listener. The static Instance points at the live component
 * between Awake and OnDestroy.
 */
using DalsaVan;
using UnityEngine;

public class MarketHudState : SVGameState
{
    public static MarketHudState Instance;
    private bool _needsHudTween;

    protected override GameObject GetHUDPrefab()
    {
        return HudPrefab;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public override void OnEnterState()
    {
        base.OnEnterState();
        _needsHudTween = true;

        if (SVTouchManager.Instance != null)
        {
            SVTouchManager.Instance.guiTouchSwallow = false;
        }

        Setup();
    }

    public override void OnExitState()
    {
        base.OnExitState();

    }

    public override void Setup()
    {
        // Removal runs first, so each Setup starts with SuperMarket unregistered before adding it
        // again.
        RemoveListener(SuperMarket.Instance);

        if (SuperMarket.Instance != null)
        {
            AddListener(SuperMarket.Instance);
        }
    }

    public void Update()
    {
    }

    public new void RemoveListener(IGestureListener listener)
    {
        base.RemoveListener(listener);
    }

    public new void AddListener(IGestureListener listener)
    {
        base.AddListener(listener);
    }
}
