/*
 * Fills the panel's grid with one cell per good of the shelf's kind, giving each cell the shelf
 * and that good's per-shelf data, then lays the grid out once all cells exist.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 上货面板: the goods of a shelf's kind, each a MarketGoodItem cell; a cell restocks the shelf
/// from the storehouse or licenses its good.
/// </summary>
public class MarketRestockPanel : MonoBehaviour
{
    public static MarketRestockPanel Instance;

    public GameObject Grid;
    public GameObject GoodItem;

    [HideInInspector]
    public MarketGoodItem CurClickRestoreGood;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void SetUp(MarketShelf shelf)
    {
        List<MarketGoodConf> goods = MarketConfManager.instance.GetGoodsDatasByKind(shelf.shelfOffer.kind);
        foreach (MarketGoodConf conf in goods)
        {
            MarketGoodItem item = NGUITools.AddChild(Grid, GoodItem).GetComponent<MarketGoodItem>();
            item.shelf = shelf;
            MarketShelfGoodData offer = SuperMarketMgr.GetGoodData2ShelfData(conf.id, shelf.shelfId);
            // A good with no shelf data yet gets a new record, added to the shared list so later
            // lookups find it. It counts as authorized when the good needs no license or is
            // already licensed.
            if (offer == null)
            {
                offer = new MarketShelfGoodData();
                offer.id = conf.id;
                offer.shelfId = shelf.shelfId;
                offer.authorize = !conf.needAuthorize || SuperMarketMgr.Instance.isGoodsAuthorize(conf.id);
                SuperMarketMgr.Instance.shelfGoodsDatas.Add(offer);
            }
            item.SetUp(conf, offer);
        }
        UIGrid grid = Grid.GetComponent<UIGrid>();
        if (grid != null) grid.Reposition();
    }

    public void Close()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
