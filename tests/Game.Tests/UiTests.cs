/*
 * Drives the game's UI parts through the test engine and checks what they show and how they
 * change. It covers language table lookups, a toaster raised by decoding a response, the mission
 * panel's tabs, a HUD tween that hides widgets, and the restock slot dialog. Each test that builds
 * scene objects first calls EngineLoop.Reset to start from a fresh engine. It then advances time
 * with EngineLoop.Frame so that Start and Update have run before anything is asserted.
 */
using System.Linq;
using LTNet;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one after another, so classes sharing EngineLoop's static
/// state never run at the same time.
/// </summary>
[Collection("engine")]
public class UiTests
{
    [Fact]
    public void LanguageTableGivesTheTextOfAKeyInALanguage()
    {
        // The table is a singleton read as it is; this test builds no scene objects, so it makes
        // no Reset call.
        LanguageConfManager table = LanguageConfManager.Instance;
        Assert.Equal("确定", table.GetStrByLanguage("OK", SystemLanguage.Chinese));
        Assert.Equal("Not enough {0}", table.GetStrByLanguage("ZXNotEnouth", SystemLanguage.English));
        // A language the table has no column for takes the English text; an unknown key shows as it is.
        Assert.Equal("Cancel", table.GetStrByLanguage("XCancel", SystemLanguage.Korean));
        // GetLanguageStrByKey takes no language argument, and for a key missing from the table it
        // returns the key itself.
        Assert.Equal("NoSuchKey", table.GetLanguageStrByKey("NoSuchKey"));
    }

    [Fact]
    public void AToasterShowsItsMessageAmongTheDialogsAndGoesAwayByItself()
    {
        EngineLoop.Reset();
        // The toaster is expected to hang under SVUIManager's dialogRoot, so the manager is
        // created before the response is decoded.
        new GameObject("UI").AddComponent<SVUIManager>();

        // Decoding this response from a one-byte stream is what raises the toaster; the test never
        // calls the toaster directly.
        new AlnoLor.FamilyCreationResponse().Deserialize(new DataStream(new byte[] { 0 }));

        InfoToaster toaster = InfoToaster.Instance;
        Assert.NotNull(toaster);
        Assert.Contains("123", toaster.label.text);
        Assert.Same(SVUIManager.Instance.dialogRoot, toaster.transform.parent);
        // Ten frames of 0.1 s make one second, and the toaster is still the live instance then.
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.1f);
        Assert.Same(toaster, InfoToaster.Instance);
        // After two seconds in all it has gone, both as the singleton and as a child of
        // dialogRoot; the true argument also counts inactive children.
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.1f);
        Assert.Null(InfoToaster.Instance);
        Assert.Empty(SVUIManager.Instance.dialogRoot.GetComponentsInChildren<InfoToaster>(true));
    }

    [Fact]
    public void TheMissionPanelOpensOnItsFirstTabAndATapOnAnotherTabSwitchesPages()
    {
        EngineLoop.Reset();
        GameObject row = new GameObject("Tabs");
        GameSettingsTab main = NewTab(row, "Main");
        GameSettingsTab daily = NewTab(row, "Daily");
        MarketMissionPanel panel = new GameObject("MarketMissionPanel").AddComponent<MarketMissionPanel>();
        // The tabs are assigned after AddComponent but before the first frame, so the panel's
        // Start already sees them.
        panel.tabs = new[] { main, daily };

        EngineLoop.Frame(0.02f);
        Assert.True(main.content.activeSelf && main.selectedState.activeSelf);
        Assert.False(daily.content.activeSelf || daily.selectedState.activeSelf);

        // SendMessage("OnClick") acts as a tap on the tab object, and it switches pages at once
        // without another frame.
        daily.gameObject.SendMessage("OnClick");
        Assert.False(main.content.activeSelf || main.selectedState.activeSelf);
        Assert.True(daily.content.activeSelf && daily.selectedState.activeSelf);
    }

    /// <summary>
    /// Builds a tab under the shared row with its own marker and page objects. Both start active,
    /// as new GameObjects do, so the panel's first frame must turn off those of the tab it does not
    /// select.
    /// </summary>
    static GameSettingsTab NewTab(GameObject row, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = row.transform;
        GameSettingsTab tab = go.AddComponent<GameSettingsTab>();
        tab.selectedState = new GameObject(name + "Selected");
        tab.content = new GameObject(name + "Page");
        return tab;
    }

    [Fact]
    public void TheHudTweenOfADialogHidesTheToggledHudWidgetsUntilTheReset()
    {
        EngineLoop.Reset();
        new GameObject("Tweens").AddComponent<MarketHUDTweenManager>();
        GameObject button = new GameObject("Button");
        UISprite sprite = button.AddComponent<UISprite>();
        BoxCollider box = button.AddComponent<BoxCollider>();
        MarketHudTween tween = button.AddComponent<MarketHudTween>();
        // With position transitions off, the tween under test only toggles the enabled state of
        // the sprite and the collider on its object.
        tween.performPositionTransition = false;
        tween.performActivationToggle = true;
        EngineLoop.Frame(0.02f);

        // As EverydayWorkDialog and RanklistPanel do when they open.
        HUDTween.RaiseTween(HUDTweenType.disperse);
        // The tween is raised through HUDTween and reset through MarketHudTween, which shows that
        // both entry points reach the same tween.
        Assert.False(sprite.enabled || box.enabled);
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
        Assert.True(sprite.enabled && box.enabled);
    }

    [Fact]
    public void TheRestockSlotDialogOpensAboveTheHudWithACellPerSlotAndCloses()
    {
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        StoreHouseManager.StoreHouseStockList.Clear();
        // With the stock list empty and three slots unlocked, the dialog should build three empty
        // cells whose params are 0, 1 and 2.
        StoreHouseManager.StockUnlockCount = 3;

        StoreHouseManager.ShowStoreHouseStockPanel();
        EngineLoop.Frame(0.02f);

        GridItemCreator_StoreHouseStock slots = Object.FindObjectOfType<GridItemCreator_StoreHouseStock>();
        GameObject dialog = slots.GetComponentInParent<SVDialog>().gameObject;
        // The test takes a smaller z than hudRoot to mean that the dialog sits in front of the
        // HUD.
        Assert.True(dialog.transform.position.z < SVUIManager.Instance.hudRoot.position.z);
        Assert.Equal(new[] { 0, 1, 2 }, slots.itemList.Select(cell => cell.m_param));
        foreach (StoreHousePanelCell_Stock cell in slots.itemList)
        {
            Assert.Same(slots.GridObj.transform, cell.transform.parent);
            Assert.True(cell.gameObject.activeInHierarchy && cell.emptyItem.activeSelf && !cell.haveItem.activeSelf);
        }

        SVUIManager.Instance.CloseDialog(dialog);
        EngineLoop.Frame(0.02f);
        // Unity's overloaded == makes a destroyed object equal null, whereas Assert.Null would
        // still see the live C# reference.
        Assert.True(dialog == null);
        Assert.Null(Object.FindObjectOfType<GridItemCreator_StoreHouseStock>());
    }
}
