using UnityEngine;

/// <summary>
/// 超市常量: tuning values of the market. The arrays are indexed by market level - 1.
/// </summary>
public static class MarketConst
{
    // 顾客
    public static int AddNum = 0;                   // 额外的顾客数
    public static int House_AddNum = 0;             // 房屋带来的顾客数
    public static int immediatelyGenNpcNum = 3;     // 进入超市时立即生成的顾客数
    public static float CashierTime = 2f;           // 结账时间(秒)
    public static Vector3 cashierQueueDirection = new Vector3(1f, -0.5f, 0f);

    // 暴走 (black friday)
    public static int burstNeedEnergy = 100;
    public static int[] arrBurstAheadTime = { 60, 60, 70, 70, 80, 80, 90, 90, 100, 100 };
    public static int[] arrEnergyCdTime = { 30, 30, 40, 40, 50, 50, 60, 60, 60, 60 };

    // 垃圾
    public static int[] arrRubbishNum = { 2, 3, 3, 4, 4, 5, 5, 6, 6, 6 };

    // 装饰: slots before this index in a level's wall list are on the left wall
    public static int rightWall = 4;

    // 功能开关 (the server turns some off)
    public static bool ChatOpen = true;
    public static bool FriendOpen = true;
    public static bool ParkOpen = true;
    public static bool EmployeeOpen = true;
    public static bool MissionOpen = true;
    public static bool ParkSysUnlock { get { return SuperMarketMgr.Instance.curPriseLevel >= 8; } }        // 停车场系统开放 at praise level 8
    public static bool MarketShopDebug = false;
    public static bool MarketHouseDebug = false;

    // 顾客服装 (upper, lower, hair, decoration)
    public static string[] mail_Shangzhuang = { "2201", "2202" };
    public static string[] mail_Xiazhuang = { "2301", "2302" };
    public static string[] mail_Faxing = { "894", "895" };
    public static string[] mail_Zhuangshi = { "804", "805" };
    public static string[] femail_Shangzhuang = { "2211", "2212" };
    public static string[] femail_Xiazhuang = { "2311", "2312" };
    public static string[] femail_Faxing = { "994", "995" };
    public static string[] femail_Zhuangshi = { "904", "905" };
}
