using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's service jobs (cloud save, avatar, mail, order recovery, reminders, config) as the main view starts them.
[Collection("engine")]
public class ServiceJobsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "jobs-tests-" + Guid.NewGuid().ToString("N"));
    readonly GameServer.Server server = GameServer.Server.Start();

    public ServiceJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        CustomRequest.ip = server.HttpUrl;
    }

    public void Dispose()
    {
        server.Stop();
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    static bool Pump(Func<bool> done)
    {
        for (int i = 0; i < 400 && !done(); i++)
        {
            EngineLoop.Frame(0.02f);
            Thread.Sleep(5);
        }
        return done();
    }

    GameServer.Player Me { get { lock (server.world) return server.world.Find(ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"))); } }

    [Fact]
    public void TheSavedMarketIsUploadedEveryMinute()
    {
        EngineLoop.LoadScene("Main");
        // The game, once loaded, sends the player's info (no market record yet: none is saved).
        Assert.True(Pump(() => Me != null && Me.Role != null));
        Assert.Null(Me.Memory);
        SuperMarketMgr.Instance.mPrise = 77;
        SVGameManager.Instance.SaveUserBlob();

        for (int i = 0; i < 61; i++) EngineLoop.Frame(1f);
        Assert.True(Pump(() => Me.Memory != null));
        lock (server.world) Assert.Contains("\"prise\":77", Me.Memory.ToJsonString());
    }

    [Fact]
    public void AnUnfinishedCoinOrderIsGivenAtLoadAndShown()
    {
        // The store told of two paid 5000-coin packs (charge id 1) that the game never gave.
        PlayerPrefs.SetString("Mission_Orders_Data", "{\"1\":\"2\"}");
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => GameObject.Find("Dialogs/RecoverOrderDialog") != null));

        RecoverOrderDialog dialog = GameObject.Find("Dialogs/RecoverOrderDialog").GetComponent<RecoverOrderDialog>();
        Assert.Equal("5000 Coin", dialog.orderName.text);
        Assert.Equal("2", dialog.orderAmount.text);
        Assert.True(InventoryHelper.Currency.GetCount("coin") >= 10000);
        GameObject.Find("Dialogs/RecoverOrderDialog/Container/OK").SendMessage("OnClick");
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void AChosenAvatarIsUsedAndSentToTheServer()
    {
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => Me != null && Me.Role != null));
        GameObject panel = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("uiprefabfolder/MarketIconPanel"));
        EngineLoop.Frame(0.02f);
        MarketIconCell[] cells = panel.GetComponentsInChildren<MarketIconCell>();
        Assert.Equal(2, cells.Length);

        cells[1].SendMessage("OnClick");
        Assert.Equal("Market avatar", panel.GetComponent<MarketIconPanel>().lblIconDesc.text);
        GameObject.Find("Dialogs/MarketIconPanel/Container/Use").SendMessage("OnClick");

        Assert.Equal(16, PlayerPrefs.GetInt("LtIconId", 14));
        Assert.True(panel.GetComponent<MarketIconPanel>().iconCheck.activeSelf);
        Assert.True(Pump(() => Me.Icon == 16));
    }
}
