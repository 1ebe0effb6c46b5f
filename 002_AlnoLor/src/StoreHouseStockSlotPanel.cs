using System.Collections;
using UnityEngine;

/// <summary>
/// 进货槽: the row of stock-order slots; when an order ends a copy of its cell flies from the slot
/// to the storage list (faster when the order was sped up).
/// </summary>
public class StoreHouseStockSlotPanel : MonoBehaviour
{
    public Transform storageTarget;
    public float flyTime = 0.5f;

    public void DoFinishAni(StoreHousePanelCell_Stock cell, float finishBySpeedUp)
    {
        GameObject fly = NGUITools.AddChild(gameObject, cell.gameObject);
        fly.transform.position = cell.transform.position;
        StartCoroutine(Fly(fly, finishBySpeedUp == 1f ? flyTime : flyTime * 0.5f));
    }

    IEnumerator Fly(GameObject fly, float time)
    {
        Vector3 from = fly.transform.position;
        Vector3 to = storageTarget != null ? storageTarget.position : transform.position;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            fly.transform.position = Vector3.Lerp(from, to, t / time);
            yield return null;
        }
        Destroy(fly);
    }
}
