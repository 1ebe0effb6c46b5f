using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a UIGrid with one cell per data item. CreateGrid empties the grid, then for each item that
/// createIenumerator yields adds a copy of cellPrefab to GridObj, hands the cell its item and keeps
/// it in itemList; resetPosition scrolls the grid's panel back to the start.
/// </summary>
public abstract class GridItemCreator<TCell, TData> : MonoBehaviour where TCell : GridItemCreatorCellBase<TData>
{
    public GameObject GridObj;
    public TCell cellPrefab;

    [HideInInspector]
    public List<TCell> itemList = new List<TCell>();

    protected abstract IEnumerator<TData> createIenumerator();

    public void CreateGrid(bool resetPosition = false)
    {
        foreach (TCell cell in itemList)
        {
            if (cell != null)
            {
                NGUITools.Destroy(cell.gameObject);
            }
        }
        itemList.Clear();

        IEnumerator<TData> items = createIenumerator();
        while (items.MoveNext())
        {
            TCell cell = NGUITools.AddChild(GridObj, cellPrefab.gameObject).GetComponent<TCell>();
            cell.gameObject.SetActive(true);
            cell.GridItemCellSetUp(items.Current);
            itemList.Add(cell);
        }

        GridObj.GetComponent<UIGrid>().Reposition();
        if (resetPosition)
        {
            UIDraggablePanel panel = GridObj.GetComponentInParent<UIDraggablePanel>();
            if (panel != null)
            {
                panel.ResetPosition();
            }
        }
    }
}
