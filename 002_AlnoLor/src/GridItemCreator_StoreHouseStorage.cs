using System.Collections.Generic;

/// <summary>
/// The storehouse's storage list: one cell per stored good that has units left.
/// </summary>
public class GridItemCreator_StoreHouseStorage : GridItemCreator<StoreHousePanelCell_Storage, StoreHouseManager.StoreHouseGoods>
{
    void Start()
    {
        CreateGrid();
    }

    protected override IEnumerator<StoreHouseManager.StoreHouseGoods> createIenumerator()
    {
        return StoreHouseManager.StoreHouseStorageList.FindAll(v => v.GoodsCount > 0).GetEnumerator();
    }
}
