using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CoreTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));

    public CoreTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>A start of the game: the manager wakes, and the first frame loads the user blob.</summary>
    static T Start<T>() where T : MonoBehaviour
    {
        T manager = new GameObject(typeof(T).Name).AddComponent<T>();
        EngineLoop.Frame(0.02f);
        return manager;
    }

    [Fact]
    public void SavedManagerIsRestoredAtTheNextStart()
    {
        Start<FreeVideoManager>();
        FreeVideoManager.LastCollectCount = 3;
        FreeVideoManager.LastCollectTime = "2026-12-13";
        SVGameManager.Instance.SaveUserBlob();

        EngineLoop.Reset();
        Start<FreeVideoManager>();

        Assert.Equal(3, FreeVideoManager.LastCollectCount);
        Assert.Equal("2026-12-13", FreeVideoManager.LastCollectTime);
    }

    [Fact]
    public void SpendingMoreThanTheBalanceLeavesItUntouched()
    {
        SVInventory currency = InventoryHelper.Currency;
        currency.Add("coin", 100, "test");
        int before = currency.GetCount("coin");
        var changes = new List<int>();
        SVEngineNotifications.InventoryCurrencyChangedHandler handler = (reason, item, delta) => changes.Add(delta);
        SVEngineNotifications.InventoryCurrencyChangedEvent += handler;
        try
        {
            Assert.False(currency.Remove("coin", before + 1, "test"));
            Assert.True(currency.Remove("coin", 40, "test"));
        }
        finally
        {
            SVEngineNotifications.InventoryCurrencyChangedEvent -= handler;
        }
        Assert.Equal(before - 40, currency.GetCount("coin"));
        Assert.Equal(new List<int> { -40 }, changes);
    }
}
