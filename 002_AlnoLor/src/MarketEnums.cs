/// <summary>
/// The supermarket's enumerations. Values that are saved, cast from config numbers or used as
/// array indices (level - 1) keep the numbers those readers expect.
/// </summary>
public enum MarketLevel
{
    Market_LV_1 = 1,
    Market_LV_2,
    Market_LV_3,
    Market_LV_4,
    Market_LV_5,
    Market_LV_6,
    Market_LV_7,
    Market_LV_8,
    Market_LV_9,
    Market_LV_10,
}

public enum MarketMode { Normal, Burst }

public enum MarketLocation { Out, In, Cashier }

/// <summary>货架状态</summary>
public enum MarketShelfState { NONE, Restock, RestockEnd, OnSell, HotSell }

/// <summary>货架等级, as the level numbers of the shelf level table.</summary>
public enum MarketShelfLevel { LEVEL1 = 1, LEVEL2, LEVEL3, LEVEL4, LEVEL5, LEVEL6, LEVEL7 }

/// <summary>货架种类, as the kind numbers of the goods table.</summary>
public enum MarketShelfType { Drink = 1, Freezer, SackFood, DailyUse, Fruits }

public enum MarketGoodType { Normal, Epic }

public enum MarketGoodState { Lock, UnLock, Authorize }

public enum BuyState { Null, BuyerEnter, BuyerGotoBuy, BuyerPayQueue, BuyerPay, BuyerPayEnd, BuyerLeave }

public enum OfflineType { QUIT, HOME }

/// <summary>The market's one decoration flag: every caller reads SuperMarket.curDecorateMode.</summary>
public enum DecorateMode { None, Decorate }

public enum DecorateType { Floor, Wall, Guajian, Baijian }

public enum DecorateConfirm { FullFloor, FullWall, Other }

public enum BuildTitle { Expand, Decorate, Theme, Box }

public enum BoxBuildSecondaryTab { Floor, Wall, Guajian, Baijian, Theme }

public enum AnimState { Idle, Show }

public enum NpcBubbleType { Buyer, LiyiGirl, StarNpc, Fans }

public enum NpcBubbleKey { Enter, Buy, NoGoods, Pay, Leave, OutWelcome, FansWelcome, Click }

public enum SkillEffectType { None, JinhuoShijian, JinhuoShuliang, JiezhangShijian }

public enum ShopCategory { Movie = 1, Barber, Pet, HotPot, Toy, Breakfast, Cafes, Cake, Landscape }

public enum YanJiuDianCategory { None, YanJiu }

public enum MarketJzCategory { Shop, House }

public enum JzUpgradeType { Init, Unlock, Upgrade, Star }

public enum MarketResourceType { COIN, PRISE, ENERGY }

public enum StarNpcTaskState { Wait, PreRuning, Coming, Running, DoneSuccess, DoneFail, END }

public enum ParkOwner { Self, Friend, Npc }

public enum ParkTipsType { Unlock, Offline }

public enum CarsOrigin { Store, Storage }

public enum TweenDir { left, right }

public enum TrucksEffectType { LevelUp, ShouQuan }

public enum LimitType { A = 1, B, C, D }

public enum MarketGiftType { Normal, Limit }

public enum EpicTaskType { GOODS_INIT = 1 }

public enum RecordType
{
    CollectCustomerCount = 1, CollectGoldInPerDay = 2, FinishComSupply = 3, CurPriseLevelReach = 4,
    UnlockJz1 = 5, UnlockJz2 = 6, UnlockJz3 = 7, UnlockJz4 = 8, UnlockJz5 = 9,
    UnlockSkill1 = 10, UnlockSkill2 = 11, UnlockSkill3 = 12, EarnMoneyInPerDay = 13, UnlockSkill4 = 14,
    UnlockStationAreaLevel = 15,
}

public enum MainTaskType { MarketLevel = 1, StockGoods = 2, SellGoods = 3 }

public enum MissionCategory { main, daily }


/// <summary>Ids of the achievement missions the market counts toward.</summary>
public static class SuperMarketMissionType
{
    public const int HotLineGoods = 7;              // 成就: 设置热卖
}

/// <summary>Ids of the missions and epic records that storehouse orders count toward.</summary>
public static class Missions2Def
{
    public const int LR_GetMarketItem = 6;          // 成就: 进货数量
    public const int Day_FinishXMarketOrder = 3;    // 史诗: 完成进货 (RecordType.FinishComSupply)
}

public enum ShelveAdditionType { sizeaddition, priceaddition, timeaddition }

public enum ToogleResourceType { PriseType }

public enum UIGiftType { 每日任务 }

public enum WTipsType { TabAll, TabSign, TabGrowUp, TabLimit, TabRobot, TabTeHui, PersistentGift }

public enum WelfareGiftType { Xinshou = 1, Jingxuan, Meigui, Cangku, Chengzhang }

public enum GiftLayout { Top, Center, Horzion }

public enum storeType { Cash, Gem, WelfareStoreType }


public delegate void EpicEvent();

/// <summary>Ids of the market's buttons in the page click log.</summary>
public enum eClickLogType { StockChonfirmBtn = 1, DecorationConfirmBtn = 2 }
