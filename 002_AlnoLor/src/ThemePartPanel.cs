/*
 * Builds the theme part of the build panel: a row of theme title tabs from the configured shelf
 * types and, for the chosen title, a grid of that theme's shelf decorations. Start creates the
 * titles and then selects the tab stored in MarketBuildPanel.secondaryTab[2]. That selection
 * reaches the title's callback, which refills the decoration grid. Every created item forwards its
 * events to a hit-zone object.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ThemePartPanel : MonoBehaviour
{
    public static ThemePartPanel Instance;
    public UIGrid titleGrid;
    public TabController uiTab;
    public GameObject titlePrefab;
    public GameObject titleHitZone;
    public GameObject titleDragPanel;
    public UIGrid themeGrid;
    public GameObject themePrefab;
    public GameObject themeHitZone;
    public GameObject themeDragPanel;

    public void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        LogAnalyticsManager.instance.SendShowPageLog(1092, false);
    }

    public void Start()
    {        
        UpdateTitleList();  
        uiTab.SetSelect(MarketBuildPanel.secondaryTab[2], false);                 
    }

    void UpdateTitleList()
    {
        while (titleGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(titleGrid.transform.GetChild(0).gameObject);
        }

        List<string> shelfType = MarketConfManager.instance.marketShelfType;

        // Jiangnan is skipped without using up an index, so tab ids count only the listed themes.
        // With shelf types A, Jiangnan and B, the tabs get ids 0 and 1.
        int index = -1;
        foreach (string item in shelfType)
        {
            if (item.Equals("Jiangnan"))
            {
                continue;
            }
            index++;
            GameObject go = NGUITools.AddChild(titleGrid.gameObject, titlePrefab);
            ThemeTitleItem themeItem = go.GetComponent<ThemeTitleItem>();
            themeItem.SetUp(index, item, new System.Action<string>(TitleSelectCallBack));
            UIForwardEvents fwEvent = go.GetComponent<UIForwardEvents>();
            if (fwEvent == null)
            {
                fwEvent = go.AddComponent<UIForwardEvents>();
            }
            fwEvent.target = titleHitZone;
        }

        if (titleDragPanel != null)
        {
            // Scrolls the title strip to the remembered tab at 120 units per tab, clamped to the
            // range 0 to 1366. Tab 3 moves the strip 360 to the left.
            SpringPanel.Begin(titleDragPanel, -Vector3.right * Mathf.Clamp(MarketBuildPanel.secondaryTab[2] * 120f, 0, 1366), 10f);
        }
        titleGrid.Reposition();

        // Refresh picks up the new title tabs, which must exist before Start selects one.
        uiTab.Refresh();
    }

    public void TitleSelectCallBack(string style)
    {
        while (themeGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(themeGrid.transform.GetChild(0).gameObject);
        }
        List<MarketShelveDecorateConf> shelfDecorations = MarketConfManager.instance.GetShelfDecorations(style);

        foreach (MarketShelveDecorateConf item in shelfDecorations)
        {
            GameObject go = NGUITools.AddChild(themeGrid.gameObject, themePrefab);
            MarketBuildItem marketItem = go.GetComponent<MarketBuildItem>();
            if (marketItem != null)
            {
                marketItem.SetUp(item, false);
            }

            UIForwardEvents fwEvent = go.GetComponent<UIForwardEvents>();
            if (fwEvent == null)
            {
                fwEvent = go.AddComponent<UIForwardEvents>();
            }
            fwEvent.target = themeHitZone;
        }

        if (themeDragPanel != null)
        {
            // The decoration grid always springs back to the start, because the offset is 0 times
            // 120.
            SpringPanel.Begin(themeDragPanel, -Vector3.right * Mathf.Clamp(0 * 120f, 0, 316), 10f);
        }
        themeGrid.Reposition();
    }

}
