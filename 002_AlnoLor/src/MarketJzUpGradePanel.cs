/*
 * Upgrade dialog for market buildings, with a Shop tab and a House tab. Awake sets the static
 * Instance, fills every child resource display with the current currency count and logs a page
 * view. Start hooks both tabs and selects the one matching the category from SetUp, so SetUp must
 * run before Start. Selecting a tab rebuilds the grid with one upgrade item per shop or house. The
 * House tab may also start the supermarket house tutorial quest. On destroy, a HUD reset tween
 * runs unless more dialogs are queued.
 */
using UnityEngine;
using DalsaVan;

public class MarketJzUpGradePanel : MonoBehaviour
{
    public static MarketJzUpGradePanel Instance;
    public GameObject Grid;
    public GameObject ShopUpGradeItem;
    public GameObject HouseUpGradeItem;
    public GameSettingsTab ShopTab;
    public GameSettingsTab HouseTab;
    public GameObject scrollHitZone;


    private MarketJzCategory JzCategory;

    void Awake()
    {
        Instance = this;

        var allResourceForIndicators = GetComponentsInChildren<SVHudResourceDisplay>();

        foreach (var ind in allResourceForIndicators)
        {
            ind.SetDisplayAmount(ind.ResourceName, InventoryHelper.Currency.GetCount(ind.ResourceName), 0);
        }

        LogAnalyticsManager.instance.SendShowPageLog(1060);
    }

    void Start()
    {
        ShopTab.Selected += OnShopTabSelected;
        HouseTab.Selected += OnHouseTabSelected;
        init();
    }

    void OnDestroy()
    {
        ShopTab.Selected -= OnShopTabSelected;
        HouseTab.Selected -= OnHouseTabSelected;

        // While dialogs are still queued the HUD is left as it is; the reset runs only once none
        // remain.
        if (DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    private void init()
    {
        // If the category is neither Shop nor House, no tab is selected and the grid stays empty.
        if (JzCategory == MarketJzCategory.Shop)
        {
            ShopTab.Select();
        }
        else if (JzCategory == MarketJzCategory.House)
        {
            HouseTab.Select();
        }
    }

    /// <summary>
    /// Both SetUp overloads record the category that init, called from Start, uses to pick the
    /// first tab.
    /// </summary>
    public void SetUp<T>(MarketJzCategory category, T data)
    {
        JzCategory = category;

        if (JzCategory == MarketJzCategory.Shop)
        {
            MarketShopData dShop = data as MarketShopData;
        }
        else if (JzCategory == MarketJzCategory.House)
        {
            MarketHouseData dHouse = data as MarketHouseData;
        }
    }

    public void SetUp(MarketJzCategory category)
    {
        JzCategory = category;
    }

    /// <summary>
    /// 商铺点击回调
    /// </summary>
    /// <param name="tab"></param>
    private void OnShopTabSelected(GameSettingsTab tab)
    {
        updateJzMsg(MarketJzCategory.Shop);
    }

    /// <summary>
    /// 房子点击回调
    /// </summary>
    /// <param name="tab"></param>
    private void OnHouseTabSelected(GameSettingsTab tab)
    {
        updateJzMsg(MarketJzCategory.House);
    }

    /// <summary>
    /// 更新建筑物信息
    /// </summary>
    /// <param name="category"></param>
    private void updateJzMsg(MarketJzCategory category)
    {
        if (category == MarketJzCategory.Shop)
        {
            var mList = MarketShopsManager.Instance.GetMarketShops();

            // A null or empty list leaves the previous children in place, because clearing happens
            // only when there are items to add.
            if (mList != null && mList.Count > 0)
            {
                gridChildClear();

                for (var i = 0; i < mList.Count; i++)
                {
                    GameObject gb = NGUITools.AddChild(Grid, ShopUpGradeItem);
                    MarketShopUpGradeItem item = gb.GetComponent<MarketShopUpGradeItem>();

                    if (item != null)
                    {
                        item.SetUp(mList[i].ShopData, this);
                    }

                    // Forwarding item input to scrollHitZone lets drags that start on an item
                    // scroll the list.
                    UIForwardEvents ufe = gb.GetComponent<UIForwardEvents>();
                    if (ufe != null)
                    {
                        ufe.target = scrollHitZone;
                    }

                }
                gridReposition();
                draggablePanelReset();
            }
        }
        else if (category == MarketJzCategory.House)
        {
            var mlist = MarketHousesManager.Instance.GetMarketHouses();

            if (mlist != null && mlist.Count > 0)
            {
                gridChildClear();

                for (var i = 0; i < mlist.Count; i++)
                {
                    GameObject gb = NGUITools.AddChild(Grid, HouseUpGradeItem);
                    MarketHouseUpGradeItem item = gb.GetComponent<MarketHouseUpGradeItem>();

                    if (item != null)
                    {
                        item.SetUp(mlist[i].HouseData, this);
                    }

                    UIForwardEvents ufe = gb.GetComponent<UIForwardEvents>();
                    if (ufe != null)
                    {
                        ufe.target = scrollHitZone;
                    }
                }
                gridReposition();
                draggablePanelReset();
            }

            // On the House tab, this runs even when the list is empty. An incomplete house
            // tutorial quest is stored as the current quest on SuperMarket and LocalMonitor, then
            // started.
            ProtoQuest quest = SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_House");
            if (MarketGuideManager.IsQuestCompleted(quest) == false)
            {
                SuperMarket.Instance._quest = quest;
                LocalMonitor.cur_quest = quest;
                MarketGuideManager.StartQuest(quest);
            }
        }
    }



    /// <summary>
    /// 清理gird的子物件
    /// </summary>
    private void gridChildClear()
    {
        // Destroy is deferred to the end of the frame, so childCount and the GetChild indices stay
        // stable while the loop runs.
        if (Grid.transform.childCount > 0)
        {
            for (int i = 0; i < Grid.transform.childCount; i++)
            {
                Destroy(Grid.transform.GetChild(i).gameObject);
            }
        }

    }

    /// <summary>
    /// gird 自动排序
    /// </summary>
    private void gridReposition()
    {
        // Reposition waits one frame so the grid lays out the new children after the destroyed
        // ones are gone.
        CoroutineHelper.StartYieldWaitFramesCallback(1, delegate
        {
            Grid.GetComponent<UIGrid>().Reposition();
        });
    }

    /// <summary>
    /// scrollVies ResetPosition
    /// </summary>
    private void draggablePanelReset()
    {
        // The scroll reset waits two frames, so it runs after the one-frame grid reposition. It is
        // skipped when the panel is missing or disabled.
        CoroutineHelper.StartYieldWaitFramesCallback(2, delegate
        {
            UIDraggablePanel scrollPanel = Grid.transform.parent.GetComponent<UIDraggablePanel>();
            if (scrollPanel != null && scrollPanel.enabled)
            {
                scrollPanel.ResetPosition();
            }
        });
    }

    void OnClose()
    {
        Close();
    }

    public void Close()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
