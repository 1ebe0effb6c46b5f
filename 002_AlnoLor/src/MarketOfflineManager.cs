using UnityEngine;

/// <summary>
/// 离线收益: counts the time played, marks when the game is left or paused, and on return has the
/// market sell for the time away (one try per sellDuration seconds past offlineTimeMin) and pays
/// what was sold.
/// </summary>
public class MarketOfflineManager : MonoBehaviour
{
    public static MarketOfflineManager Instance;

    public int offlineTimeMin = 60;
    public int sellDuration = 60;
    [HideInInspector]
    public float inGameTime;
    [HideInInspector]
    public int AllCoin;
    [HideInInspector]
    public int AllCash;

    bool quitSettled;

    void Awake()
    {
        Instance = this;
        // A later load (the cloud save at login) brings its own quit time back: it is settled too.
        SVEntityChunkManager.LoadAddedEntitiesComplete += () => quitSettled = false;
    }

    void Update()
    {
        inGameTime += Time.unscaledDeltaTime;
        if (!quitSettled && SuperMarket.Instance != null && SuperMarket.Instance.shelfList != null && SuperMarket.Instance.shelfList.Count > 0)
        {
            quitSettled = true;
            Settle(OfflineType.QUIT);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SuperMarketMgr.Instance.mPauseTime = SVTime.CurrentUnix();
        }
        else if (SuperMarket.Instance != null)
        {
            Settle(OfflineType.HOME);
        }
    }

    void OnApplicationQuit()
    {
        SuperMarketMgr.Instance.mOfflineTime = SVTime.CurrentUnix();
    }

    /// <summary>Sells for the time away, then pays the coins and praise of those sales.</summary>
    public void Settle(OfflineType type)
    {
        MarketDataManager data = MarketDataManager.Instance;
        data.offline_coins = 0;
        data.offline_prise = 0;
        SuperMarket.Instance.HandleOfflineSold(type);
        if (data.offline_coins > 0)
        {
            InventoryHelper.AddItem("currency", "coin", data.offline_coins, "OfflineSale");
            SuperMarketMgr.AddIncome(data.offline_coins);
            AllCoin += data.offline_coins;
        }
        SuperMarketMgr.AddPrise(data.offline_prise, true);
        data.offline_coins = 0;
        data.offline_prise = 0;
    }
}
