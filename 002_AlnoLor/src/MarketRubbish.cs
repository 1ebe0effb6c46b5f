using UnityEngine;

/// <summary>A shelf and the good the restock robot will put on it.</summary>
public class AutoRestockDetail
{
    public MarketShelf TargetShelf;
    public MarketGoodConf TargetGoods;
}

/// <summary>垃圾: rubbish on the market floor; a tap or the robot clears it.</summary>
public class MarketRubbish : MonoBehaviour
{
    public MarketWaypoint wayPoint;
    public Vector3 robotDir;

    void OnClick()
    {
        Clean();
    }

    public void Clean()
    {
        SuperMarket market = SuperMarket.Instance;
        if (market != null && market.marketRubbishPool.Remove(this))
        {
            market.cur_RubbishNum--;
        }
        Destroy(gameObject);
    }
}

/// <summary>A place where rubbish can fall, with the point and facing the robot cleans it from.</summary>
public class MarketRubbishContainer : MonoBehaviour
{
    public MarketWaypoint wayPoint;
    public Vector3 dir;
}

/// <summary>One road the trucks outside the market drive along.</summary>
public class CTruckPath : MonoBehaviour
{
    public GameObject[] pathitems;
}

/// <summary>Keeps whether the trucks outside make their sound: not while visiting a friend.</summary>
public class MoveTruckIns
{
    static MoveTruckIns instance;
    public bool musicOn = true;

    public static MoveTruckIns GetInstance()
    {
        if (instance == null) instance = new MoveTruckIns();
        return instance;
    }

    public void setTruckMusic(bool isVisit, bool play)
    {
        musicOn = play && !isVisit;
    }
}
