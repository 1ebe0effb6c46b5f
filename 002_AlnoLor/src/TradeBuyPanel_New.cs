using UnityEngine;

/// <summary>交易购买面板: the offers list; a sold offer's cell leaves the list.</summary>
public class TradeBuyPanel_New : MonoBehaviour
{
    public GameObject DragPanel;
    public UIGrid grid;

    public void SetSold(TradeBuyOfferCell_New cell, SeafarerOffer offer)
    {
        Destroy(cell.gameObject);
        if (grid != null) grid.Reposition();
    }
}
