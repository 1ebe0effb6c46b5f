using UnityEngine;

/// <summary>进货面板: the storehouse's order page; its count selector discards stored units.</summary>
public class StoreHouseStockPanel : MonoBehaviour
{
    public static StoreHouseStockPanel instance;
    public StoreHouseCountSelector CountSelector;

    void Awake()
    {
        instance = this;
    }

    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
