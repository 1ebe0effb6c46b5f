/*
 * Keeps the player's parking lots, a visited friend's lots and the player's cars in one singleton.
 * It fills them from binary network messages (HandleModule with a DataStream) and from a JSON car
 * request (UpdateCarDatas and DisposeGetCars), and answers lookups for lots, positions and unlock
 * order. MarketNotifications events are raised after single-lot updates and after the car list is
 * rebuilt. Park and Car are the records in those lists; their stream and four-value constructors
 * read or take parking times in milliseconds and keep them in seconds. Earnings count whole
 * minutes of parking, capped at the car's configured maximum, and CarConf, ParkConf and
 * CarportExpand load their values from XML attributes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using PbProtocol;
using DalsaVan;

/// <summary>
/// 车位系统管理器
/// </summary>
public class ParkSystemManager : Singleton<ParkSystemManager>
{
    /// <summary>
    /// These lists are either replaced as a whole or updated entry by entry, and other code reads
    /// them directly.
    /// </summary>
    public List<Park> SelfParks = new List<Park>();
    public List<Park> FriendParks = new List<Park>();
    public List<Car> SelfCars = new List<Car>();
    /// <summary>
    /// Starts true; when false, the lot view polls for the player's own lots instead of sending one
    /// request.
    /// </summary>
    public bool GotParksMsg = true;

    int carCountLimit;
    public int CarCountLimit
    {
        get
        {
            return carCountLimit;
        }
        set
        {
            carCountLimit = value;
        }
    }

    /// <summary>
    /// For each listed code the message counts as handled and true is returned. The finish callback
    /// runs only on success and only when one is set, and the timeout callback is cleared first.
    /// </summary>
    public bool HandleModule(uint msgCode, byte mResult)
    {
        switch (msgCode)
        {
            //添加一个新车
            case (uint)WareHouseCmdProtoType.BUY_NEW_CAR_S2C:
            case (uint)WareHouseCmdProtoType.SPEND_MUNNAY_UPDATE_STORE_SIZE_S2C:
            case (uint)WareHouseCmdProtoType.UPDATE_SPACE_STATE_S2C:
            case (uint)WareHouseCmdProtoType.OTHER_TO_MY_MUNNAY_S2C:
            case (uint)WareHouseCmdProtoType.UPGRADE_USE_SPACE_S2C:
            case (uint)WareHouseCmdProtoType.CAR_UPGRADE_S2C:
            case (uint)WareHouseCmdProtoType.PARKING_GETBUYER_BUYEND_S2C:
            case (uint)WareHouseCmdProtoType.OTHER_TO_MY_USE_SPACE_S2C:
            case (uint)WareHouseCmdProtoType.UPDATE_OTHER_HEADICON_S2C:
            case (uint)WareHouseCmdProtoType.DISPATCHER_CAR_S2C:
                if (LTFamily.FamilyNetTip.instance != null && mResult == (byte)CommonResult.SUCCESSFUL && LTFamily.FamilyNetTip.instance.finishCallback != null)
                {
                    LTFamily.FamilyNetTip.instance.timeoutCallback = null;
                    LTFamily.FamilyNetTip.instance.finishCallback(((int)msgCode));
                }
                return true;
        }
        return false;
    }

    public bool HandleModule(ushort dataModCode, LTNet.DataStream reader)
    {
        int num = 0;
        switch (dataModCode)
        {
            //获得单个车位数据
            case (ushort)PbProtocol.WareHouseCmdProtoType.GET_PARKINGLOT_INFO_S2C:
                {
                    // Stream layout: an int64 owner uid, a byte lot count, then that many Park
                    // records.
                    long uid = reader.ReadInt64();
                    num = reader.ReadByte();

                    // Any uid other than the player's own goes to FriendParks, whatever FriendUid
                    // holds.
                    if (uid == (long)ParkSystemManager.Instance.SelfUid)
                    {
                        // A count of 1 is a single-lot update, merged by id and announced. It is
                        // applied only if the list already holds lots; otherwise the record is
                        // read and dropped.
                        if (num.Equals(1))
                        {
                            Park park = new Park(reader);
                            if (park != null
                                && SelfParks.Count > 0)
                            {
                                //更新该车位信息
                                RefreshParksData(park, SelfParks);
                                MarketNotifications.RaiseParkDataChange(ParkSystemManager.Instance.SelfUid);
                            }
                        }
                        else
                        {
                            // Any other count, including 0, replaces the whole list and raises no
                            // notification.
                            SelfParks.Clear();
                            for (int i = 0; i < num; i++)
                            {
                                Park park = new Park(reader);
                                SelfParks.Add(park);
                            }
                        }
                    }
                    else
                    {
                        if (num.Equals(1))
                        {
                            Park park = new Park(reader);
                            if (park != null
                                && FriendParks.Count > 0)
                            {
                                RefreshParksData(park, FriendParks);
                                MarketNotifications.RaiseParkDataChange(ParkSystemManager.Instance.FriendUid);
                            }
                        }
                        else
                        {
                            FriendParks.Clear();
                            for (int i = 0; i < num; i++)
                            {
                                Park park = new Park(reader);
                                FriendParks.Add(park);
                            }
                        }
                    }
                    return true;
                }
            //获取车库信息
            case (ushort)PbProtocol.WareHouseCmdProtoType.GET_CARS_INFO_C2S:
                {
                    SelfCars.Clear();
                    // Layout: a byte car limit, a byte car count, then that many Car records.
                    carCountLimit = reader.ReadByte();
                    num = reader.ReadByte();
                    for (int i = 0; i < num; i++)
                    {
                        Car car = new Car(reader);
                        SelfCars.Add(car);
                    }
                    MarketNotifications.RaiseCarDataChange();
                    return true;
                }
            //车库存储空间发生变化时
            case (ushort)PbProtocol.WareHouseCmdProtoType.UPDATE_CAR_STORE_SIZE_C2S:
                {
                    carCountLimit = reader.ReadByte();
                    return true;
                }
        }
        return false;
    }

    /// <summary>The parking-lots message (MarketParkLotsResponse): the lots of one player.</summary>
    public void UpdateParksMsg(LTNet.DataStream reader)
    {
        // Feeds the stream through the lot branch of HandleModule, so the same single-lot or
        // full-list rules apply.
        HandleModule((ushort)PbProtocol.WareHouseCmdProtoType.GET_PARKINGLOT_INFO_S2C, reader);
    }

    #region 刷新信息

    /// <summary>
    /// 刷新车位数据.
    /// </summary>
    public void RefreshParksData(Park parkData, List<Park> parksData)
    {
        // Replaces every entry with a matching id; if no id matches, the lot is not added.
        for (int i = 0; i < parksData.Count; i++)
        {
            if (parkData.id == parksData[i].id)
            {
                parksData[i] = parkData;
            }
        }
    }
    #endregion

    #region 车位操作
    ulong friendUid = 0;
    public ulong FriendUid { get { return friendUid; } set { friendUid = value; } }

    public ulong SelfUid
    {
        get
        {
            // Read from GameCenter on every access, not cached.
            return GameCenter.Instance.joyId;
        }
    }

    /// <summary>
    /// 得到车位.
    /// </summary>
    public Park GetParkById(int id, bool isSelf = true)
    {
        if (isSelf)
        {
            // Find returns null when no lot has this id.
            return SelfParks.Find(v => v.id == id);
        }
        else
        {
            return FriendParks.Find(v => v.id == id);
        }
    }

    /// <summary>
    /// 得到车位的坐标.
    /// </summary>
    public Vector3 GetParkPosition(int id, MarketLevel marketLevel)
    {
        int marketIndex = (int)marketLevel;
        // Levels up to 4 use the small layout. Ids are 1-based, so lot 1 reads index 0; id 0 or an
        // id past the array end throws.
        if (marketIndex <= 4)
        {
            return GlobalConfigSingleton.config.ParksPosSmall[id - 1];
        }
        else
        {
            return GlobalConfigSingleton.config.ParksPosLarge[id - 1];
        }
    }

    /// <summary>
    /// 得到车位解锁提示牌的坐标.
    /// </summary>
    public Vector3 GetParkTipsPosition(MarketLevel marketLevel)
    {
        int marketIndex = (int)marketLevel;
        if (marketIndex <= 4)
        {
            return GlobalConfigSingleton.config.ParksTipsPosSmall;
        }
        else
        {
            return GlobalConfigSingleton.config.ParksTipsPosLarge;
        }
    }

    /// <summary>
    /// 获得前一个车位的解锁状态
    /// </summary>
    public bool PrevParkUnlock(int parkId)
    {
        bool unlock = false;
        // Lots 1–3 always count as unlocked. For lot 4 and up the result is the isUnlock flag of
        // the lot with the next lower id, and it is false when that lot or the list is missing.
        if (parkId < 4) //前三个车位留作1-3级解锁用
        {
            unlock = true;
        }
        else
        {
            if (SelfParks != null && SelfParks.Count > 0)
            {
                Park park = SelfParks.Find(v => v.id == parkId - 1);
                if (park != null)
                {
                    unlock = park.isUnlock;
                }
            }
        }
        return unlock;
    }
    #endregion

    #region 车辆操作

    public int GetStorageCarsNum()
    {
        return SelfCars.Count;
    }

    /// <summary>
    /// Counts cars in use whose elapsed time since parkTimeStart has reached parkTimeMax. For
    /// example, a start of 1000, a maximum of 3600 and a server time of 4600 give 3600 ≥ 3600, so
    /// the car counts.
    /// </summary>
    public int GetCarArriveMaxTime()
    {
        int Num = 0;

        if (SelfCars != null && SelfCars.Count > 0)
        {
            for (int i = 0; i < SelfCars.Count; i++)
            {
                if (SelfCars[i].isUse
                    && (SVTime.ServerTimeUnix() - SelfCars[i].parkTimeStart >= SelfCars[i].parkTimeMax))
                {
                    Num++;
                }
            }
        }
        return Num;
    }

    public static void UpdateCarDatas()
    {
        // The answer arrives in DisposeGetCars, which rebuilds SelfCars.
        CustomRequest.Instance.GetCars(SocialNet.UserID.ToString(), DisposeGetCars);
    }

    public static void DisposeGetCars(int state, string msg, string resultStr)
    {
        // The state and msg arguments are not read; only the JSON status decides whether anything
        // changes.
        int status = (int)JsonMapper.ToObject(resultStr)["status"];
        if (status == 1)
        {
            string dataStr = JsonMapper.ToObject(resultStr)["data"]["cars"].ToJson();
            List<CarNew> cars = JsonMapper.ToObject<List<CarNew>>(dataStr);
            ParkSystemManager.Instance.SelfCars.Clear();
            // The car limit comes from the same answer, so the list and the limit are replaced
            // together before listeners are told.
            ParkSystemManager.Instance.CarCountLimit = (int)JsonMapper.ToObject(resultStr)["data"]["carCount"];
            foreach (CarNew car in cars)
            {
                Car c = new Car(car);
                ParkSystemManager.Instance.SelfCars.Add(c);
            }
            MarketNotifications.RaiseCarDataChange();
        }
    }

    #endregion
}

/// <summary>
/// 车位
/// </summary>
public class Park
{
    public int id;              //车位ID
    public int level;           //车位等级
    public bool isUnlock;       //是否解锁
    public int carId;           //车辆ID
    public int earnings;        //每小时收益
    public long carUid;         //车辆拥有者UID
    public string carUserName;  //车辆拥有者RoleName
    public int carUserHeadIcon; //车辆拥有者HeadIcon
    public Car car;              //车辆数据

    public Park()
    {

    }

    /// <summary>
    /// Fields are read in a fixed order. When carId is -1 the stream carries no car fields, so the
    /// car stays null.
    /// </summary>
    public Park(LTNet.DataStream reader)
    {
        id = reader.ReadInt32();
        level = reader.ReadInt32();
        isUnlock = reader.ReadByte() == 1;
        carId = reader.ReadInt32();
        if (carId != -1)
        {
            carUid = reader.ReadInt64();
            carUserName = reader.ReadString16();
            carUserHeadIcon = reader.ReadInt32();
            // C# evaluates arguments left to right, so the stream is read as level, park time and
            // buy time.
            car = new Car(carId, reader.ReadInt32(), reader.ReadInt64(), reader.ReadInt64());
        }
    }
    /// <summary>
    /// 税收返还比例
    /// </summary>
    public float rate
    {
        get
        {
            // Looked up in config on every read, by this lot's id and level.
            return MarketConfManager.instance.GetParkConf(id, level).earnRate;
        }
    }

    public ParkConf parkConf
    {
        get
        {
            return MarketConfManager.instance.GetParkConf(id, level);
        }
    }

    /// <summary>
    /// 车位收益
    /// 整点收益
    /// </summary>
    public int GetParkEarn(int ParkTimes)
    {
        int Num = 0;
        // Needs a parked car, because car is null for empty lots read from the stream.
        if (ParkTimes <= car.parkTimeMax)
        {
            // ParkTimes is in seconds; integer division drops seconds that do not make a full
            // minute. For example, 150 seconds gives 2 × preEarn × rate. The time is capped at parkTimeMax.
            Num = System.Convert.ToInt32(ParkTimes / 60 * car.preEarn * rate);
        }
        else
        {
            // The cap: with a parkTimeMax of 3600, a preEarn of 10 and a rate of 1.5, the result
            // is 3600/60 × 10 × 1.5 = 900.
            Num = System.Convert.ToInt32(car.parkTimeMax / 60 * car.preEarn * rate);
        }
        return Num;
    }
}

/// <summary>
/// 车辆
/// 用于存储车库和停车场中的车辆
/// </summary>
public class Car
{
    public int id;
    public int level;
    public bool isUse;              //是否在使用中
    public long uid;               //车辆所在uid
    public long parkTimeStart;     //停靠时间
    public long buyTime;           //购买时间
    public int parkId = -1;        //停车场ID
    public int parkLevel = -1;     //停车场等级

    public Car(LTNet.DataStream reader)
    {
        id = reader.ReadInt32();
        level = reader.ReadInt32();
        isUse = reader.ReadByte() == 1;
        uid = reader.ReadInt64();
        // Milliseconds become seconds; for example, 5,000,000 is stored as 5000.
        parkTimeStart = reader.ReadInt64() / 1000;
        buyTime = reader.ReadInt64();
        parkId = reader.ReadInt32();
        parkLevel = reader.ReadInt32();
    }

    public Car(CarNew carNew)
    {
        id = int.Parse(carNew.id);
        level = int.Parse(carNew.level);
        isUse = carNew.use;
        buyTime = carNew.buyTime;
        // An empty uid or lotId becomes -1. A lotLevel of 0 keeps the default of -1, and parkTime
        // is copied as given, without dividing by 1000.
        if (!string.IsNullOrEmpty(carNew.uid))
        {
            uid = long.Parse(carNew.uid);
        }
        else
        {
            uid = -1;
        }
        if (!string.IsNullOrEmpty(carNew.lotId))
        {
            parkId = int.Parse(carNew.lotId);
        }
        else
        {
            parkId = -1;
        }
        if (carNew.lotLevel != 0)
        {
            parkLevel = carNew.lotLevel;
        }
        if (carNew.parkTime != 0)
        {
            parkTimeStart = carNew.parkTime;
        }
    }
    public Car(int id, int level, long parkTime, long buyTime)
    {
        this.id = id;
        this.level = level;
        // Takes milliseconds and keeps seconds, like the stream constructor.
        parkTimeStart = parkTime / 1000;
        this.buyTime = buyTime;
    }

    public int preEarn //车辆的每小时下限.
    {
        get
        {
            // Read from car config on every access, by this car's id and level.
            return (MarketConfManager.instance.GetCarConf(id, level)).earn.amount;
        }
    }
    public int parkTimeMax
    {
        get
        {
            return MarketConfManager.instance.GetCarConf(id, level).maxParkTime;
        }
    }

    /// <summary>
    /// 获得车辆收益
    /// 不整点收益
    /// </summary>
    public int GetCarEarn(int ParkTimes)
    {
        int Num = 0;
        if (ParkTimes <= parkTimeMax)
        {
            // Counts whole minutes of ParkTimes (seconds) only. For example, 119 seconds gives 1 × preEarn. A negative
            // result becomes 0.
            Num = ParkTimes / 60 * preEarn;
        }
        else
        {
            // The cap: 7200 seconds with a maximum of 3600 and a preEarn of 5 give 60 × 5 = 300.
            Num = parkTimeMax / 60 * preEarn;
        }
        if (Num < 0)
        {
            Num = 0;
        }
        return Num;
    }
}

/// <summary>
/// 停靠的车辆降序排序
/// </summary>
public class CarLevelComparer : IComparer<Car>
{
    public int Compare(Car car1, Car car2)
    {
        // The arguments are compared in reverse, so sorting puts the highest id first.
        return car2.id.CompareTo(car1.id);
    }
}

/// <summary>
/// 车辆配置
/// </summary>
public class CarConf
{
    public int id;                      //车辆ID
    public string image;                 //显示的车辆图
    public int level;                   //车辆等级
    public Currency.Item upgradeCurrency;    //升级所需的金钱类型和数量
    public Currency.Item earn;        //每分钟车辆提供的基础利润
    public int maxParkTime;             //车辆可提供利润的最大停车时间

    public string name
    {
        get
        {
            // Resolved through the language table under the key CarName_ plus the id, so the text
            // follows the current language.
            return LanguageConfManager.Instance.GetLanguageStrByKey(string.Format("CarName_{0}", id));
        }
    }

    public static CarConf Load(XMLNode node)
    {
        CarConf conf = new CarConf();
        conf.id = System.Convert.ToInt32(node.GetValue("@id"));
        conf.image = node.GetValue("@image");
        conf.level = System.Convert.ToInt32(node.GetValue("@level"));
        // Only the first item of the parsed currency list is kept.
        conf.upgradeCurrency = Currency.Item.LoadList(node.GetValue("@upgradeCurrency"))[0];
        conf.earn = Currency.Item.LoadList(node.GetValue("@earn"))[0];
        conf.maxParkTime = System.Convert.ToInt32(node.GetValue("@maxParkTime"));
        return conf;
    }
}

/// <summary>
/// 车位配置
/// </summary>
public class ParkConf
{
    public int id;                      //车位ID
    public int level;                   //车位等级
    public int upgradeMarketLevel;      //解锁车位升级
    public Currency.Item upgradeCurrency;    //升级所需的金钱类型和数量
    public float earnRate;              //车位收益系数
    public float earnAdd;               //车位收益增加(增加系数)

    public static ParkConf Load(XMLNode node)
    {
        ParkConf conf = new ParkConf();
        conf.id = System.Convert.ToInt32(node.GetValue("@id"));
        conf.level = System.Convert.ToInt32(node.GetValue("@level"));
        conf.upgradeMarketLevel = System.Convert.ToInt32(node.GetValue("@upgradeMarketLevel"));
        conf.upgradeCurrency = Currency.Item.LoadList(node.GetValue("@upgradeCurrency"))[0];
        // Parsing with the invariant culture reads "1.5" the same way on any device locale.
        conf.earnRate = float.Parse(node.GetValue("@earnRate"), System.Globalization.CultureInfo.InvariantCulture);
        conf.earnAdd = float.Parse(node.GetValue("@earnAdd"), System.Globalization.CultureInfo.InvariantCulture);
        return conf;
    }
}

/// <summary>
/// 车库扩充消耗.
/// </summary>
public class CarportExpand
{
    public int curCapacity;             //当前车库容量     
    public Currency.Item cost;      //消耗(金钱金币)

    public static CarportExpand Load(XMLNode node)
    {
        CarportExpand conf = new CarportExpand();
        conf.curCapacity = System.Convert.ToInt32(node.GetValue("@curCapacity"));
        // Only the first item of the parsed cost list is kept.
        conf.cost = Currency.Item.LoadList(node.GetValue("@cost"))[0];
        return conf;
    }
}
