/*
 * Runs the storehouse main panel: a tab row that selects goods kinds, a menu grid for the selected
 * kind, a stored/capacity label and one red dot per kind. Awake publishes the panel through the
 * static instance, which cells use to reach CountSelector and stockGoodConf. Start clicks the
 * default tab and subscribes to four StoreHouseManager events: count change, stock end, stock
 * start and expand. Each of them refreshes the label and the dots, and OnDestroy removes the same
 * four handlers. The HUD is dispersed in Awake and reset on destroy only when OnClose closed the
 * panel and no restock panel exists.
 */
using UnityEngine;

public class StoreHousePanel : MonoBehaviour {

	public static StoreHousePanel instance;
    public UnityEngine.GameObject DefaultSelectTab;
	[SerializeField]
	public GridItemCreator_StoreHouseStock StoreHouseStockCreator;
	[SerializeField]
	public StoreHouseCountSelector CountSelector;
	public GridItemCreator_StoreHouseMenu StoreHouseMenuCreator;

    public UnityEngine.GameObject[] ItemTable;
    public UILabel StorageCountText;

    public UnityEngine.GameObject[] RedPoint;

    [HideInInspector]public MarketGoodConf stockGoodConf;

    bool NeedReset = false;

    bool isInit = false;
    public void Awake() {
		instance = this;
        MarketHudTween.RaiseTween(HUDTweenType.disperse);

        LogAnalyticsManager.instance.SendShowPageLog(1080);
	}

	public void Start () {

        // SelectItem reassigns DefaultSelectTab; the tab clicked here is whichever one it holds
        // when Start runs.
        DefaultSelectTab.SendMessage("OnClick");

        RefreshStorageCount();

        StoreHouseManager.OnStoreHouseStorageCountChange += StoreHouseManager_OnStoreHouseStorageCountChange;
		StoreHouseManager.OnStoreHouseStockEnds += StoreHouseManager_OnStoreHouseStockEnds;
		// Stock start reuses the stock-end handler, so both refresh the count and call
		// InitStockProgress.
		StoreHouseManager.OnStoreHouseStockGoods += StoreHouseManager_OnStoreHouseStockEnds;
        StoreHouseManager.OnStoreHouseExpand += StoreHouseManager_OnStoreHouseExpand;
		InitStockProgress ();
	}

    void StoreHouseManager_OnStoreHouseExpand()
    {
        RefreshStorageCount();
    }

	void StoreHouseManager_OnStoreHouseStockEnds (StoreHouseManager.StockProgress obj)
	{
        RefreshStorageCount();

        InitStockProgress ();
	}

	void StoreHouseManager_OnStoreHouseStorageCountChange (StoreHouseManager.StoreHouseGoods arg1, int arg2)
	{
		RefreshStorageCount ();
	}


    public void RefreshStorageCount()
    {
        if (StorageCountText != null)
        {
            // Shown as stored total over current capacity, e.g. 45/60.
            StorageCountText.text = StoreHouseManager.TotalItemCount + "/" + StoreHouseManager.GetStorageCountForLevel(-1);
        }

        // Kinds are checked for indices 0 to 4, so RedPoint needs at least five entries.
        for (int i = 0; i < 5; i++)
        {
            CheckRedpointActive(i);
        }
    }

    void CheckRedpointActive(int kind) {
        // The dot shows when the manager reports no stored goods of kind index+1: RedPoint[0]
        // tracks kind 1.
        RedPoint[kind].SetActive(!(StoreHouseManager.HaveStorageCountByKind(kind+1)));
    }

    void OnClose() {
        NeedReset = true;
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }

    public void OnDestroy()
    {
		// NeedReset is only set by OnClose; if the panel is destroyed any other way, the HUD is
		// left dispersed.
		if (MarketRestockPanel.Instance == null && NeedReset){
			MarketHudTween.RaiseReset (HUDTweenType.disperse);
		}

		StoreHouseManager.OnStoreHouseStorageCountChange -= StoreHouseManager_OnStoreHouseStorageCountChange;
		StoreHouseManager.OnStoreHouseStockEnds -= StoreHouseManager_OnStoreHouseStockEnds;
		StoreHouseManager.OnStoreHouseStockGoods -= StoreHouseManager_OnStoreHouseStockEnds;
        StoreHouseManager.OnStoreHouseExpand -= StoreHouseManager_OnStoreHouseExpand;
    }

	void InitStockProgress ()
	{
	}

	public void UpdateItemForType (int kind)
	{
		// UpdateParam must come before CreateGrid so the grid is rebuilt for the new kind.
		StoreHouseMenuCreator.UpdateParam (kind);
		StoreHouseMenuCreator.CreateGrid ();
	}

	public void ShowStorage ()
	{
		StoreHouseManager.ShowStoreHouseStockPanel ();
	}

	public void SelectItem (MarketGoodConf cur_conf)
	{
        // ItemTable is indexed by goods kind, so it must have an entry for every kind.
        DefaultSelectTab = ItemTable[cur_conf.kind];
		// After 2 frames the matching menu cell shows its highlight, and after 5 frames the
		// draggable panel springs to centre it. Both lookups search the menu grid's itemList by
		// goods id.
		CoroutineHelper.StartYieldWaitFramesCallback( 2f, () =>
		{
			var t = StoreHouseMenuCreator.itemList.Find( a=>a.cur_conf.id == cur_conf.id);
			t.ShowSelectEffect();
		});
		CoroutineHelper.StartYieldWaitFramesCallback( 5f, () =>
		{
			var t = StoreHouseMenuCreator.itemList.Find( a=>a.cur_conf.id == cur_conf.id);
			UIDragPanelHelper.SpringPanelItemCenter(StoreHouseMenuCreator.GridObj.GetComponentInParent<UIDraggablePanel> (),t.transform, 10f, true);
		});
	}
}
