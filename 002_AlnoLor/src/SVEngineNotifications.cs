/*
 * Static event hubs. Each Raise method calls its event only when someone is subscribed, so raising
 * with no listeners does nothing. Listeners run in subscription order, and in most hubs an
 * exception from one stops the rest. SVEntityChunkManager instead logs each listener's error so
 * all of them still run, and it sets AllEntitiesLoaded before notifying, so listeners see the flag
 * already true.
 */
using System;
using UnityEngine;

/// <summary>The engine's events: load, inventory changes, UI freeze, alerts.</summary>
public static class SVEngineNotifications
{
    public delegate void InventoryCurrencyChangedHandler(string reason, string item, int delta);
    public delegate void NeedMorePremiumCurrencyHandler(string source, string action, int amount, Action onPurchased, bool isBenefit, string item);

    public static event InventoryCurrencyChangedHandler InventoryCurrencyChangedEvent;
    public static event NeedMorePremiumCurrencyHandler NeedMorePremiumCurrency;
    public static event Action GameDidLoad;
    public static event Action<GameObject> EntityDidLoad;
    public static event Action<bool> UIFrozen;
    public static event Action AlertManagerUpdate;

    public static void RaiseInventoryCurrencyChanged(string reason, string item, int delta)
    {
        if (InventoryCurrencyChangedEvent != null) InventoryCurrencyChangedEvent(reason, item, delta);
    }

    public static void RaiseNeedMorePremiumCurrency(string source, string action, int amount, Action onPurchased, bool isBenefit, string item = "key")
    {
        if (NeedMorePremiumCurrency != null) NeedMorePremiumCurrency(source, action, amount, onPurchased, isBenefit, item);
    }

    public static void RaiseGameDidLoad()
    {
        if (GameDidLoad != null) GameDidLoad();
    }

    public static void RaiseEntityDidLoad(GameObject entity)
    {
        if (EntityDidLoad != null) EntityDidLoad(entity);
    }

    public static void RaiseUIFrozen(bool frozen)
    {
        if (UIFrozen != null) UIFrozen(frozen);
    }

    public static void RaiseAlertManagerUpdate()
    {
        if (AlertManagerUpdate != null) AlertManagerUpdate();
    }
}

/// <summary>The game's events: server time, seafarer offers.</summary>
public static class SVGameNotifications
{
    public static event Action<long> GetServerTime;
    public static event Action<string> SeafarerBuy;
    public static event Action<string> SeafarerDelete;

    public static void RaiseGetServerTime(long serverTime)
    {
        if (GetServerTime != null) GetServerTime(serverTime);
    }
}

/// <summary>Tells when the entities of the loaded game are all in place.</summary>
public static class SVEntityChunkManager
{
    /// <summary>
    /// Set true by RaiseLoadAddedEntitiesComplete and never reset here; any caller may also set it
    /// through the public setter.
    /// </summary>
    public static bool AllEntitiesLoaded { get; set; }
    public static event Action LoadAddedEntitiesComplete;

    /// <summary>Every listener runs, even after one that throws (its error is logged).</summary>
    public static void RaiseLoadAddedEntitiesComplete()
    {
        // The flag is set before the listeners run, and it is set even when none are subscribed.
        AllEntitiesLoaded = true;
        if (LoadAddedEntitiesComplete == null) return;
        // GetInvocationList lets each listener be called inside its own try block.
        foreach (Action listener in LoadAddedEntitiesComplete.GetInvocationList())
        {
            try { listener(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
