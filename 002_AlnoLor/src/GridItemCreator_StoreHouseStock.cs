using System.Collections.Generic;

/// <summary>
/// The storehouse's restock slots: one cell per unlocked slot, handed its slot index; rebuilt when a
/// slot is unlocked.
/// </summary>
public class GridItemCreator_StoreHouseStock : GridItemCreator<StoreHousePanelCell_Stock, int>
{
    void Start()
    {
        StoreHouseManager.OnStoreHouseStockSlotUnlock += StoreHouseManager_OnStoreHouseStockSlotUnlock;
        CreateGrid();
    }

    void OnDestroy()
    {
        StoreHouseManager.OnStoreHouseStockSlotUnlock -= StoreHouseManager_OnStoreHouseStockSlotUnlock;
    }

    void StoreHouseManager_OnStoreHouseStockSlotUnlock(int slot)
    {
        CreateGrid();
    }

    protected override IEnumerator<int> createIenumerator()
    {
        for (int slot = 0; slot < StoreHouseManager.StockUnlockCount; slot++)
        {
            yield return slot;
        }
    }
}
