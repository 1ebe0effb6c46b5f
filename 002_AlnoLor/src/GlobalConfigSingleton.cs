using UnityEngine;

/// <summary>The game's global settings, set in the main view.</summary>
public class GlobalConfigSingleton : MonoBehaviour
{
    static GlobalConfigSingleton instance;

    /// <summary>The main view's settings, also before its Awake has run.</summary>
    public static GlobalConfigSingleton config
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<GlobalConfigSingleton>();
            return instance;
        }
    }

    public int FistAuthGoodsCount = 20;
    public int DefaultAuthGoodsCount = 10;
    public int StockItemAmount = 100;
    public bool UseNewRank = false;
    public long npcTaskListDelay = 3600;
    public Vector3[] ParksPosSmall = new Vector3[0];
    public Vector3[] ParksPosLarge = new Vector3[0];
    public Vector3 ParksTipsPosSmall;
    public Vector3 ParksTipsPosLarge;
    /// <summary>Where a shop's employee stands, by shop category (index 0 is category 1).</summary>
    public Vector3[] ShopEmployeePos = new Vector3[0];

    void Awake()
    {
        instance = this;
    }

    public Vector3 GetShopEmployeePos(MarketLevel marketLevel, ShopCategory category)
    {
        int index = (int)category - 1;
        return index >= 0 && index < ShopEmployeePos.Length ? ShopEmployeePos[index] : Vector3.zero;
    }
}
