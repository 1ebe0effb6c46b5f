using UnityEngine;

/// <summary>
/// 进货槽: the row of stock-order slots; when an order ends its goods fly from the slot to the
/// storage list.
/// </summary>
public class StoreHouseStockSlotPanel : MonoBehaviour
{
    public Transform storageTarget;
    public float flyTime = 0.5f;

    public void DoFinishAni(StoreHousePanelCell_Stock cell, bool bySpeedUp)
    {
        GameObject fly = NGUITools.AddChild(gameObject, cell.gameObject);
        fly.transform.position = cell.transform.position;
        Vector3 to = storageTarget != null ? storageTarget.position : transform.position;
        TweenPosition.Begin(fly, bySpeedUp ? flyTime * 0.5f : flyTime, fly.transform.parent.InverseTransformPoint(to));
        Destroy(fly, flyTime);
    }
}
