/*
 * Drives the market scene through its UI by object path and checks what each tap leaves in
 * SuperMarketMgr, in the coin balance and in the shown labels. The constructor gives each test an
 * empty save directory, a fresh engine and a manager cleared of houses, shelves and decorations,
 * with 5000 coins. Dispose puts the level and the praise value back. Tap and Open both advance
 * frames after acting, so a test can read results straight after them. Every test calls Open
 * first. The tests share static engine state, so the class sits in the "engine" collection, whose
 * tests xUnit never runs in parallel.
 */
using static EngineFrames;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Houses to their last level, the expanded market's view and data, names read from the language
// table, the free default shelf skin and the background tap that moves the decoration cursor.
[Collection("engine")]
public class ShopDecorJobsTests : IDisposable
{
    /// <summary>
    /// A new folder name for each test instance, so one test's save files never meet another's;
    /// Dispose deletes it with everything in it.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "shopdecor-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Path prefix of the build panel under the dialog root; tests append a title, a tab or a grid
    /// item to it.
    /// </summary>
    const string Build = "UI Root/Dialogs/MarketBuildPanel/";

    public ShopDecorJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        // The manager is a singleton that outlives Reset, so its level and its saved lists are
        // emptied here for every test.
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.mMarketLevel = MarketLevel.Market_LV_1;
        mgr.shelfDatas.Clear();
        mgr.houseDatas.Clear();
        mgr.decorateLoadDatas.Clear();
        mgr.decorateNumDatas.Clear();
        mgr.shelveNumDatas.Clear();
        // The same praise value the shop tests use for praise level 7, where houses are offered.
        mgr.mPrise = 6350;
        MarketHud.isVisitMode = false;
        MarketHud.upgrade = false;
        MarketDecorationSetting.onlyDecorateInBox = false;
        // The build panel's remembered title and sub-tabs are static fields, so without this a tab
        // left open by an earlier test would decide which page Tap finds.
        MarketBuildPanel.titleTab = (int)BuildTitle.Theme;
        MarketBuildPanel.secondaryTab = new int[] { 0, 0, 0, (int)BoxBuildSecondaryTab.Theme };
        // 5000 coins is the base that every price check below subtracts from.
        InventoryHelper.Currency.Set("coin", 5000);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        // The level and the praise value are static on the manager, so they go back to their
        // first-level defaults for the next test in the collection.
        SuperMarketMgr.Instance.mMarketLevel = MarketLevel.Market_LV_1;
        SuperMarketMgr.Instance.mPrise = 0;
        Directory.Delete(dir, true);
    }


    /// <summary>
    /// Fails with the path in its message when no active object has that path, sends OnClick the
    /// way a UI click does, then runs 0.3 s of frames so the click's effects are in place.
    /// </summary>
    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active " + path);
        go.SendMessage("OnClick");
        Run(0.3f);
    }

    static void Open(MarketLevel level)
    {
        // The level has to be set before LoadScene, because the scene builds the market for the
        // manager's level; two seconds of frames let it finish.
        SuperMarketMgr.Instance.mMarketLevel = level;
        EngineLoop.LoadScene("Main");
        Run(2f);
    }

    static int Coins { get { return InventoryHelper.Currency.GetCount("coin"); } }

    [Fact]
    public void AHouseIsBuiltAndUpgradedForItsLevelsPriceAndRefusedAtTheTop()
    {
        Open(MarketLevel.Market_LV_1);
        MarketHouseData house = MarketHousesManager.Instance.GetMarketHouses()[0].HouseData;
        const string row = "UI Root/Dialogs/MarketJzUpGradePanel/Scroll/Grid/MarketHouseUpGradeItem(Clone)";
        // Tapping a house opens the upgrade panel with one row for it; at level 0 that row offers
        // the build for 200.
        Tap("UI Root/Dialogs/Market_LV_1/Houses/House1");
        Assert.Equal("Residence", GameObject.Find(row + "/Name").GetComponent<UILabel>().text);
        Assert.Equal("200", GameObject.Find(row + "/Cost").GetComponent<UILabel>().text);

        // The build takes 200 (5000 − 200 = 4800). The row is gone at once, and after two seconds
        // exactly one panel is open again.
        Tap(row + "/UpGrade");
        Assert.Equal(1, house.level);
        Assert.Equal(4800, Coins);
        Assert.Null(GameObject.Find(row));
        Run(2f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<MarketJzUpGradePanel>());

        // The next level costs 500 (4800 − 500 = 4300) and is the last one, so the row no longer
        // has an UpGrade button.
        Tap(row + "/UpGrade");
        Assert.Equal(2, house.level);
        Assert.Equal(4300, Coins);
        Assert.Null(GameObject.Find(row + "/UpGrade"));

        // With no button left to tap, the upgrade message goes to the row itself; the level and
        // the 4300 coins stay as they were.
        GameObject.Find(row).SendMessage("OnUpGrade");
        Run(1f);
        Assert.Equal(2, house.level);
        Assert.Equal(4300, Coins);
    }

    [Fact]
    public void TheExpandedMarketHasItsShelvesAndTakesAFloorAndATheme()
    {
        Open(MarketLevel.Market_LV_2);
        const string market = "UI Root/Dialogs/Market_LV_2/";
        // The second level's shelves start on the first skin, and that level has a third shelf.
        Assert.Equal("guizi_1", GameObject.Find(market + "Shelves/Shelf1/Guizi").GetComponent<UISprite>().spriteName);
        Assert.NotNull(GameObject.Find(market + "Shelves/Shelf3/Huojia"));

        Tap("UI Root/HUD/MarketHud/Build");
        Tap(Build + "Titles/Decorate");
        // Buying a floor opens the floor editor; One puts decoration 1001 into container 1000, and
        // Cancel closes the editor.
        Tap(Build + "Decorate/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap(market + "Decorations/EditorFloor/EditorTools_Floor/One");
        Assert.Equal(1001, SuperMarketMgr.Instance.decorateLoadDatas.Single(v => v.ContainerId == 1000).DecorateId);
        Tap(market + "Decorations/EditorFloor/EditorTools_Floor/Cancel");

        Tap("UI Root/HUD/MarketHud/Build");
        Tap(Build + "Titles/Theme");
        // The theme title items are clones with one shared name, so the second theme is picked by
        // child index instead of by path, and its click is sent by hand with its own 0.3 s.
        GameObject.Find(Build + "Theme/Titles/Grid").transform.GetChild(1).gameObject.SendMessage("OnClick");
        Run(0.3f);
        Tap(Build + "Theme/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        // A bought theme is applied by tapping the shelf that should wear it.
        Tap(market + "Shelves/Shelf1");

        // The floor and the theme together cost 600 (5000 − 600 = 4400).
        Assert.Equal(4400, Coins);
        Assert.Equal("guizi_2", GameObject.Find(market + "Shelves/Shelf1/Guizi").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void DecorationNamesAreShownAsText()
    {
        Open(MarketLevel.Market_LV_1);
        Tap("UI Root/HUD/MarketHud/Build");
        Tap(Build + "Titles/Decorate");
        // Each label must show the language table's text for its item's name.
        Assert.Equal("Wooden floor", GameObject.Find(Build + "Decorate/Scroll/Grid/MarketBuildItem(Clone)/Name").GetComponent<UILabel>().text);
        Tap(Build + "Titles/Theme");
        Assert.Equal("Classic", GameObject.Find(Build + "Theme/Titles/Grid/ThemeTitleItem(Clone)/Select/Name").GetComponent<UILabel>().text);
        Assert.Equal("Classic shelves", GameObject.Find(Build + "Theme/Scroll/Grid/MarketBuildItem(Clone)/Name").GetComponent<UILabel>().text);
    }

    [Fact]
    public void TheDefaultSkinGoesBackOnForNothingAndIsNotInTheBoxToSell()
    {
        Open(MarketLevel.Market_LV_1);
        MarketShelf shelf = GameObject.Find("UI Root/Dialogs/Market_LV_1/Shelves/Shelf1").GetComponent<MarketShelf>();
        Tap("UI Root/HUD/MarketHud/Build");
        Tap(Build + "Titles/Theme");
        GameObject.Find(Build + "Theme/Titles/Grid").transform.GetChild(1).gameObject.SendMessage("OnClick");
        Run(0.3f);
        // The second theme costs 500 (5000 → 4500). Tapping Shelf1 applies it, and Exit leaves
        // edit mode.
        Tap(Build + "Theme/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap("UI Root/Dialogs/Market_LV_1/Shelves/Shelf1");
        Tap("UI Root/EditExit(Clone)/Exit");
        Assert.Equal(4500, Coins);

        Tap(Build + "Titles/Box");
        Tap(Build + "Box/Tabs/Theme");
        // In the box's Theme tab the default skin 10000 is counted once, yet the grid has no item
        // for it, so it can't be put up for sale.
        Assert.Equal(1, SuperMarketMgr.Instance.GetShelfDecorateNumData(10000).num);
        Assert.Equal(0, GameObject.Find(Build + "Box/Scroll/Grid").transform.childCount);

        Tap(Build + "Titles/Theme");
        // Child 0 is the first, default theme. Buying and applying it again sets the shelf back to
        // 10000 and leaves the 4500 coins untouched.
        GameObject.Find(Build + "Theme/Titles/Grid").transform.GetChild(0).gameObject.SendMessage("OnClick");
        Run(0.3f);
        Tap(Build + "Theme/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap("UI Root/Dialogs/Market_LV_1/Shelves/Shelf1");
        Assert.Equal(10000, shelf.shelfOffer.type);
        Assert.Equal(4500, Coins);
    }

    [Fact]
    public void ATapOnTheMarketBackgroundMovesTheFloorCursorToTheNearestSlot()
    {
        Open(MarketLevel.Market_LV_1);
        const string deco = "UI Root/Dialogs/Market_LV_1/Decorations/";
        Tap("UI Root/HUD/MarketHud/Build");
        Tap(Build + "Titles/Decorate");
        Tap(Build + "Decorate/Scroll/Grid/MarketBuildItem(Clone)/Buy");

        // A finger lifted where it went down on the background, by slot 3.
        Vector3 vp = UICamera.currentCamera.WorldToViewportPoint(GameObject.Find(deco + "Floor/3").transform.position);
        // The press is treated as landing on the market background rather than on a floor slot.
        UICamera.hoveredObject = GameObject.Find("UI Root/Dialogs/Market_LV_1/Container/Bg");
        // Began and Ended at one screen point, 0.1 s apart, make a tap with no drag. The point is
        // slot 3's world position, mapped through the viewport to pixels.
        EngineLoop.SetTouch(0, new Vector2(vp.x * Screen.width, vp.y * Screen.height), TouchPhase.Began);
        Run(0.1f);
        EngineLoop.SetTouch(0, new Vector2(vp.x * Screen.width, vp.y * Screen.height), TouchPhase.Ended);
        Run(0.3f);
        // One places the bought floor in whatever slot the background tap moved the cursor to.
        Tap(deco + "EditorFloor/EditorTools_Floor/One");

        // Slot 3 gives container 1003, and exactly one decoration is stored.
        Assert.Equal(1001, SuperMarketMgr.Instance.decorateLoadDatas.Single().DecorateId);
        Assert.Equal(1003, SuperMarketMgr.Instance.decorateLoadDatas.Single().ContainerId);
    }
}
