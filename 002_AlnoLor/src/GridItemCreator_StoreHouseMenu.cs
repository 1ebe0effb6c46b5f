using System.Collections.Generic;

/// <summary>
/// The storehouse's goods menu: one cell per good of the kind chosen with UpdateParam.
/// </summary>
public class GridItemCreator_StoreHouseMenu : GridItemCreator<StoreHousePanelCell_Menu, MarketGoodConf>
{
    private int kind;

    public void UpdateParam(int kind)
    {
        this.kind = kind;
    }

    protected override IEnumerator<MarketGoodConf> createIenumerator()
    {
        return MarketConfManager.instance.GetGoodsDatasByKind(kind).GetEnumerator();
    }
}
