using UnityEngine;
using DalsaVan;

public class MarketMainPanel : MonoBehaviour
{
    void Start()
    {
    }

    void OnDestroy()
    {
    }
    /// <summary>
    /// 关闭动画关闭后 关闭ui  回调
    /// </summary>
   void OnDialogClosing()
    {
    }
}
