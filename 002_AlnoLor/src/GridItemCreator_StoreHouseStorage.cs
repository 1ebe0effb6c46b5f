using System.Collections.Generic;

/// <summary>
/// The storehouse's storage list: one cell per stored good that has units left; rebuilt when an
/// order arrives.
/// </summary>
public class GridItemCreator_StoreHouseStorage : GridItemCreator<StoreHousePanelCell_Storage, StoreHouseManager.StoreHouseGoods>
{
    void Start()
    {
        StoreHouseManager.OnStoreHouseStockEnds += StoreHouseManager_OnStoreHouseStockEnds;
        CreateGrid();
    }

    void OnDestroy()
    {
        StoreHouseManager.OnStoreHouseStockEnds -= StoreHouseManager_OnStoreHouseStockEnds;
    }

    void StoreHouseManager_OnStoreHouseStockEnds(StoreHouseManager.StockProgress progress)
    {
        CreateGrid();
    }

    protected override IEnumerator<StoreHouseManager.StoreHouseGoods> createIenumerator()
    {
        return StoreHouseManager.StoreHouseStorageList.FindAll(v => v.GoodsCount > 0).GetEnumerator();
    }
}
