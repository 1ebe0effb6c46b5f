/*
 * Plays the market's build menu the way a player would: each step finds a UI object by its full
 * path and sends it OnClick, OnPress or OnDrag, then runs frames so the result exists before the
 * next lookup. The constructor resets the engine and then sets SuperMarketMgr and the panels'
 * static flags by hand, so every test begins on market level 1 with no shelves or decorations and
 * the build panel on its Theme tab. Checks read both what is shown, such as slot children and
 * sprite names, and what is saved, such as currency counts, box counts and decoration records
 * keyed by container id.
 */
using static EngineFrames;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Buying, theming, placing, storing and selling decorations through the build menu, as a player
// taps it in the host.
[Collection("engine")]
public class DecorationJobsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "deco-tests-" + Guid.NewGuid().ToString("N"));

    public DecorationJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.mMarketLevel = MarketLevel.Market_LV_1;
        mgr.shelfDatas.Clear();
        mgr.decorateLoadDatas.Clear();
        mgr.decorateNumDatas.Clear();
        mgr.shelveNumDatas.Clear();
        mgr.mPrise = 50;
        MarketHud.isVisitMode = false;
        MarketDecorationSetting.onlyDecorateInBox = false;
        MarketBuildPanel.titleTab = (int)BuildTitle.Theme;
        MarketBuildPanel.secondaryTab = new int[] { 0, 0, 0, (int)BoxBuildSecondaryTab.Theme };
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }


    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active " + path);
        go.SendMessage("OnClick");
        // Each tap is followed by 0.3 seconds of frames, so panels and dialogs it opens exist
        // before the next path is looked up.
        Run(0.3f);
    }

    const string Build = "UI Root/Dialogs/MarketBuildPanel/";
    const string Deco = "UI Root/Dialogs/Market_LV_1/Decorations/";

    static void StartMarket()
    {
        EngineLoop.LoadScene("Main");
        Run(2f);
        Tap("UI Root/HUD/MarketHud/Build");
    }

    static DecorateItem Placed(int slot)
    {
        Transform t = GameObject.Find(Deco + "Floor/" + slot).transform;
        // An empty slot has no child and gives null; otherwise the decoration is the slot's first
        // child.
        return t.childCount == 0 ? null : t.GetChild(0).GetComponent<DecorateItem>();
    }

    [Fact]
    public void AFloorIsBoughtIntoOneSlotThenTheRestAfterTheConfirmDialog()
    {
        InventoryHelper.Currency.Set("coin", 1000);
        StartMarket();
        Tap(Build + "Titles/Decorate");
        Tap(Build + "Decorate/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap(Deco + "EditorFloor/EditorTools_Floor/One");

        // 1000 coins less one floor leaves 900, so a floor costs 100 here; slot 0 is saved under
        // container 1000.
        Assert.Equal(900, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(1001, Placed(0).decorateConf.id);
        Assert.Equal(1001, SuperMarketMgr.Instance.decorateLoadDatas.Single(v => v.ContainerId == 1000).DecorateId);
        Assert.True(MarketBuildRedPointMgr.CheckActive(BuildTitle.Box, (int)BoxBuildSecondaryTab.Floor));

        Tap(Deco + "EditorFloor/EditorTools_Floor/All");
        // All fills the other slots only after the confirm dialog: three more floors at 100 each
        // take 900 down to 600 and leave none in the box.
        Tap("UI Root/Dialogs/DecorationConfirmDialog/Confirm");

        Assert.Equal(600, InventoryHelper.Currency.GetCount("coin"));
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1001, Placed(i).decorateConf.id));
        Assert.Equal(0, SuperMarketMgr.Instance.GetDecorateCount(1001));
    }

    [Fact]
    public void WithoutTheCoinsNoFloorIsBoughtOrPlaced()
    {
        InventoryHelper.Currency.Set("coin", 50);
        StartMarket();
        Tap(Build + "Titles/Decorate");
        Tap(Build + "Decorate/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap(Deco + "EditorFloor/EditorTools_Floor/One");

        // 50 coins is under the floor's price of 100, so the coins, the slot and the saved
        // decorations all stay as they were.
        Assert.Equal(50, InventoryHelper.Currency.GetCount("coin"));
        Assert.Null(Placed(0));
        Assert.Empty(SuperMarketMgr.Instance.decorateLoadDatas);
    }

    [Fact]
    public void ABoughtThemeGoesOnAShelfAndTheOldOneIntoTheBox()
    {
        InventoryHelper.Currency.Set("coin", 1000);
        StartMarket();
        // Theme titles are reached by their index in the grid: child 1 here, while the cashier
        // test uses child 2.
        GameObject.Find(Build + "Theme/Titles/Grid").transform.GetChild(1).gameObject.SendMessage("OnClick");
        Run(0.3f);
        GameObject skin = GameObject.Find(Build + "Theme/Scroll/Grid").transform.GetChild(0).gameObject;
        skin.transform.Find("Buy").gameObject.SendMessage("OnClick");
        Run(0.3f);
        Tap("UI Root/Dialogs/Market_LV_1/Shelves/Shelf1");

        MarketShelf shelf = GameObject.Find("UI Root/Dialogs/Market_LV_1/Shelves/Shelf1").GetComponent<MarketShelf>();
        // 1000 less 500 for the theme; the shelf takes type 10001 and shows guizi_2, while its
        // previous theme 10000 goes into the box with a count of 1.
        Assert.Equal(500, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(10001, shelf.shelfOffer.type);
        Assert.Equal("guizi_2", shelf.transform.Find("Guizi").GetComponent<UISprite>().spriteName);
        Assert.Equal(1, SuperMarketMgr.Instance.GetShelfDecorateNumData(10000).num);

        Tap("UI Root/EditExit(Clone)/Exit");
        Assert.Equal(DecorateMode.None, SuperMarket.Instance.curDecorateMode);
        // Exiting edit mode leaves no decorate mode and brings the build panel's titles back.
        Assert.NotNull(GameObject.Find(Build + "Titles"));
    }

    [Fact]
    public void AFloorIsPlacedFromTheBoxTakenBackAndSold()
    {
        InventoryHelper.Currency.Set("coin", 0);
        SuperMarketMgr.Instance.AddDecorate(1001, 2);
        StartMarket();
        Tap(Build + "Titles/Box");
        Tap(Build + "Box/Tabs/Floor");
        Tap(Build + "Box/Scroll/Grid/MarketBuildItem(Clone)/Use");
        Tap(Deco + "EditorFloor/EditorTools_Floor/One");
        Tap(Deco + "EditorFloor/EditorTools_Floor/Cancel");

        DecorateItem item = Placed(0);
        // Placing one from the box takes it out: 2 becomes 1.
        Assert.Equal(1, SuperMarketMgr.Instance.GetDecorateCount(1001));
        item.gameObject.SendMessage("OnPress", true);
        Run(1f);
        // Holding the placed floor for a second and releasing it brings up the placement controls
        // under its slot; Check keeps it in slot 0, container 1000.
        item.gameObject.SendMessage("OnPress", false);
        Tap(Deco + "Floor/0/Floor(Clone)/DecoratePlacement(Clone)/Check");
        Assert.Equal(1001, SuperMarketMgr.Instance.decorateLoadDatas.Single(v => v.ContainerId == 1000).DecorateId);

        item.gameObject.SendMessage("OnPress", true);
        Run(1f);
        item.gameObject.SendMessage("OnPress", false);
        Tap(Deco + "Floor/0/Floor(Clone)/DecoratePlacement(Clone)/Back");

        // Back returns the floor to the box: the slot empties, the count goes back to 2 and no
        // record stays saved.
        Assert.Null(Placed(0));
        Assert.Equal(2, SuperMarketMgr.Instance.GetDecorateCount(1001));
        Assert.Empty(SuperMarketMgr.Instance.decorateLoadDatas);

        Tap("UI Root/HUD/MarketHud/Build");
        // The panel is not switched to the Box tab again before Sell, so this path depends on the
        // panel reopening on the tab last used.
        Tap(Build + "Box/Scroll/Grid/MarketBuildItem(Clone)/Sell");
        Tap("UI Root/Dialogs/DecorateSellDialog/Confirm");

        // Selling one from the box pays 100 coins onto a balance of 0 and leaves 1 of the 2.
        Assert.Equal(100, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(1, SuperMarketMgr.Instance.GetDecorateCount(1001));
    }

    [Fact]
    public void APlacedFloorDraggedOverAnotherFreeSlotIsSavedThere()
    {
        SuperMarketMgr.Instance.AddDecorate(1001, 1);
        StartMarket();
        Tap(Build + "Titles/Box");
        Tap(Build + "Box/Tabs/Floor");
        Tap(Build + "Box/Scroll/Grid/MarketBuildItem(Clone)/Use");
        Tap(Deco + "EditorFloor/EditorTools_Floor/One");
        Tap(Deco + "EditorFloor/EditorTools_Floor/All");   // none left in the box: nothing more is placed
        Assert.Null(Placed(1));
        Assert.Equal(0, SuperMarketMgr.Instance.GetDecorateCount(1001));

        DecorateItem item = Placed(0);
        item.gameObject.SendMessage("OnPress", true);
        Run(1f);
        Vector3 vp = UICamera.currentCamera.WorldToViewportPoint(GameObject.Find(Deco + "Floor/2").transform.position);
        // The slot's world position goes through viewport space, 0 to 1 on each axis, and is
        // scaled by the screen size into pixels, e.g. a viewport x of 0.5 on a 1280-wide screen
        // gives 640; the drag carries a zero delta, so the slot it lands over comes from this
        // touch position.
        UICamera.currentTouch.pos = new Vector2(vp.x * Screen.width, vp.y * Screen.height);
        item.gameObject.SendMessage("OnDrag", Vector2.zero);
        item.gameObject.SendMessage("OnPress", false);
        Tap(Deco + "Floor/2/Floor(Clone)/DecoratePlacement(Clone)/Check");

        Assert.Null(Placed(0));
        Assert.Same(item, Placed(2));
        // The saved record follows the move: container 1002 is slot 2, as container 1000 is slot
        // 0.
        Assert.Equal(1002, SuperMarketMgr.Instance.decorateLoadDatas.Single(v => v.DecorateId == 1001).ContainerId);

        // Dragged over slot 3 and cancelled, then held and confirmed where it sits: it stays saved at slot 2.
        item.gameObject.SendMessage("OnPress", true);
        Run(1f);
        vp = UICamera.currentCamera.WorldToViewportPoint(GameObject.Find(Deco + "Floor/3").transform.position);
        UICamera.currentTouch.pos = new Vector2(vp.x * Screen.width, vp.y * Screen.height);
        item.gameObject.SendMessage("OnDrag", Vector2.zero);
        item.gameObject.SendMessage("OnPress", false);
        Tap(Deco + "Floor/3/Floor(Clone)/DecoratePlacement(Clone)/Cancel");
        item.gameObject.SendMessage("OnPress", true);
        Run(1f);
        item.gameObject.SendMessage("OnPress", false);
        Tap(Deco + "Floor/2/Floor(Clone)/DecoratePlacement(Clone)/Check");
        Assert.Same(item, Placed(2));
        Assert.Equal(1002, SuperMarketMgr.Instance.decorateLoadDatas.Single(v => v.DecorateId == 1001).ContainerId);
    }

    [Fact]
    public void ACashierThemeIsPaidInKeysAndShownWhenEditingEnds()
    {
        InventoryHelper.Currency.Set("key", 10);   // exactly the theme's price
        StartMarket();
        GameObject title = GameObject.Find(Build + "Theme/Titles/Grid").transform.GetChild(2).gameObject;
        title.SendMessage("OnClick");
        Run(0.3f);
        Tap(Build + "Theme/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap("UI Root/Dialogs/Market_LV_1/Cashier/change(Clone)");

        // Keys, not coins, pay for the cashier theme: 10 down to 0, and the cashier type becomes
        // 60001.
        Assert.Equal(0, InventoryHelper.Currency.GetCount("key"));
        Assert.Equal(60001, SuperMarketMgr.Instance.CashierType);
        Tap("UI Root/EditExit(Clone)/Exit");
        // The new cashier sprite is checked only after two seconds of frames following the exit
        // from edit mode.
        Run(2f);
        Assert.Equal("cashier_1", GameObject.Find("UI Root/Dialogs/Market_LV_1/Cashier/Sprite").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void SavedDecorationsAndAShelfThemeComeBackWhenTheMarketOpens()
    {
        // Saved data is put in place before the market opens: container 2003 comes back as wall
        // slot 3 holding decoration 2001.
        SuperMarketMgr.Instance.decorateLoadDatas.Add(new MarketDeoLoadData(2003, 2001));
        MarketShelfData shelf = new MarketShelfData(1, 1);
        shelf.type = 10001;
        SuperMarketMgr.Instance.shelfDatas.Add(shelf);
        StartMarket();

        Assert.Equal(2001, GameObject.Find(Deco + "Wall/3").GetComponentInChildren<DecorateItem>().decorateConf.id);
        // The saved shelf type 10001 shows on Shelf1's Boli as boli_2, alongside the guizi_2 that
        // the bought theme gave Guizi.
        Assert.Equal("boli_2", GameObject.Find("UI Root/Dialogs/Market_LV_1/Shelves/Shelf1/Boli").GetComponent<UISprite>().spriteName);
    }
}
