/*
 * Places and updates employee badges over the market shops and tracks the player's own job at a
 * friend's shop. EmployeeNetAssist parses server messages and raises static events that the
 * manager subscribes to in Awake and drops in OnDestroy. Full lists go to EmployeeInit, single
 * jobs to EmployeeUpdate, bonus counts to ShopWorkTimeInit, the player's job to UpdateAward and
 * end-of-work results to AwardUpdate. Badges are cached per shop id, in one dictionary for the
 * player's market and another for a visited one, and are reused by later lists. Update runs a
 * persisted cooldown and the own-job countdown, and ends the job through the server when it runs
 * out.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class EmployeeManager : MonoBehaviour
{
    public UIEventListener listener;

    /// <summary>
    /// Awake sets this only when the feature is on; other classes reach the manager through it.
    /// </summary>
    public static EmployeeManager Instance;
    /// <summary>
    /// Seconds left on the player's own job; Update counts it down while _run is set.
    /// </summary>
    public double remainTime = 0;
    /// <summary>
    /// Seconds of cooldown left; the time it started is saved in PlayerPrefs so the cooldown
    /// survives restarts.
    /// </summary>
    public BindableProperty<float> coolingOff = new BindableProperty<float>();

    public int Coin;
    public int Point;
    public long FriendId;

    ShopWorkInfo info;
    GameObject EMP;
    public GameObject Employeeobj;
    bool _run = false;
    public List<MarketCurrency> BoothUnlockCost;
    DateTime time;
    public string[] Item = new string[] { "coin", "YJ_A" };
    string[] shopNames = new string[] { "Pet", "Breakfast", "Coffee", "Baber", "Move" };
    Dictionary<string, ShopEmployee> shopDic = new Dictionary<string, ShopEmployee>();
    Dictionary<int, EmployeeBtn> Btn_cache = new Dictionary<int, EmployeeBtn>();

    Dictionary<string, ShopEmployee> VisitshopDic = new Dictionary<string, ShopEmployee>();
    Dictionary<int, EmployeeBtn> VisitBtn_cache = new Dictionary<int, EmployeeBtn>();
    public int[] adapter = new int[] { 301, 601, 701, 201, 101 };

    /// <summary>
    /// Only a positive FriendId starts the countdown, so -1 from the server keeps the current
    /// countdown and run state, while FriendId is still overwritten.
    /// </summary>
    public void UpdateAward(SelfWorkInfo info)
    {
        remainTime = info.FriendId > 0 ? info.EndTime / 1000d : remainTime;
        _run = info.FriendId > 0 ? true : _run;
        FriendId = info.FriendId;
    }

    public void Awake()
    {
        // With the feature off, nothing is registered and Instance stays unset.
        if (!MarketConst.EmployeeOpen)
        {
            return;
        }
        Instance = this;
        listener = GetComponent<UIEventListener>();


        // Seconds since the Unix epoch, computed from local time.
        var timeSince = (DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;

        // The saved value is when the cooldown began, so what remains is start + 600 − now,
        // floored at 0: a start 200 s ago leaves 400. With no saved key, the default now − 600
        // gives 0.
        coolingOff.Value = Mathf.Max(0, -(int)timeSince + 600 +
            PlayerPrefs.GetInt("EmployeeCoolTime", (int)timeSince - 600));
        coolingOff.OnChanged += (oldVal, newVal) =>
        {
            // A cooldown starting from zero saves the current time as its start.
            if (oldVal <= 0 && newVal > 0)
            {
                var cTime = DateTime.Now - new DateTime(1970, 1, 1);
                PlayerPrefs.SetInt("EmployeeCoolTime", (int)cTime.TotalSeconds);
                return;
            }
            // A reset to 0 while more than 10 s remained saves a start 600 s back, so the next
            // Awake computes 0.
            if (oldVal > 10 && newVal == 0)
            {
                var cTime = DateTime.Now.AddSeconds(-600) - new DateTime(1970, 1, 1);
                PlayerPrefs.SetInt("EmployeeCoolTime", (int)cTime.TotalSeconds);
                return;
            }
        };

        if (listener == null)
        {
            listener = gameObject.AddComponent<UIEventListener>();
        }
        listener.onClick += (go) =>
        {
        };
        // The events are static, so OnDestroy must remove each handler or the events keep
        // referencing this destroyed manager.
        EmployeeNetAssist.UpdateWorkInfoList += EmployeeInit;
        EmployeeNetAssist.UpdateWorkInfo += EmployeeUpdate;
        EmployeeNetAssist.UpdateWorkCount += ShopWorkTimeInit;
        EmployeeNetAssist.UpdateSelfWorkInfo += UpdateAward;
        EmployeeNetAssist.UpdateAward += AwardUpdate;
    }

    void OnDestroy()
    {
        EmployeeNetAssist.UpdateWorkInfoList -= EmployeeInit;
        EmployeeNetAssist.UpdateWorkInfo -= EmployeeUpdate;
        EmployeeNetAssist.UpdateWorkCount -= ShopWorkTimeInit;
        EmployeeNetAssist.UpdateSelfWorkInfo -= UpdateAward;
        EmployeeNetAssist.UpdateAward -= AwardUpdate;
    }

    IEnumerator ReConnet()
    {
        // Waits until HandleWorkInfo has run once; isConnect is set there even when parsing fails.
        while (!EmployeeNetAssist.isConnect)
        {
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator Start()
    {
        if (!MarketConst.EmployeeOpen)
        {
            yield break;
        }
        StartCoroutine(ReConnet());
        // Places empty badges for all open shops, once the market is open, before any server data arrives.
        while (MarketShopsManager.Instance == null) yield return null;
        EmployeeInit(new List<ShopWorkInfo>(), (long)SocialNet.UserID);
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause && _run && info != null)
        {
            // Uses the same wall-clock rebuild as EmployeeBtn, with time stamped in
            // EmployeeUpdate. A job known only through UpdateAward has no info, so it is not
            // rebuilt.
            remainTime = (info.EndTime - (DateTime.Now - time).TotalMilliseconds) / 1000d;
        }
    }

    void Update()
    {
        if (coolingOff.Value > 0)
        {
            // Counts the cooldown down each frame; each assignment to Value is what OnChanged
            // observes.
            coolingOff.Value -= Time.deltaTime;
        }

        if (!_run) return;
        remainTime -= Time.deltaTime;
        // _run is cleared before the request so the end call is sent only once.
        if (remainTime < 0)
        {
            _run = false;
            CustomRequest.Instance.EndWork(FriendId.ToString(), "1", (state, msg, resultStr) =>
            {
                if (state == 1)
                {
                    var status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
                    if (status != 1)
                    {
                        return;
                    }
                    // Here workUid and workShopId are read as strings and parsed, and the count is
                    // read under the shop id's text key, then count.
                    var uid = long.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["workUid"]);
                    var shopid = int.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["workShopId"]);
                    var count = (int)LitJson.JsonMapper.ToObject(resultStr)["data"]["workedReward"]["shopWorkCount"][shopid.ToString()]["count"];

                    ShopAwardInfo awardInfo = new ShopAwardInfo() { WorkerId = uid, ShopId = shopid, Count = count };
                    AwardUpdate(awardInfo);
                }
            });
        }
    }

    public void EmployeeUpdate(ShopWorkInfo info)
    {
        // Capitalist is the shop owner's uid: a match with the player selects the player's own
        // badges, otherwise the visited market's.
        var isSelf = info.Capitalist == (long)SocialNet.UserID;
        var shopControl = isSelf ? MarketShopsManager.Instance.MarketShops : MarketShopsManager.VisitInstance.MarketShops;
        var cache = isSelf ? Btn_cache : VisitBtn_cache;
        // Updates for shops without a badge are dropped; only EmployeeInit creates badges.
        if (!cache.ContainsKey(info.ShopId))
        {
            return;
        }
        var btn = cache[info.ShopId];
        // The visit flag is true for a shop the player doesn't own, which stops that badge from
        // sending its own end request.
        btn.SetInfo(info, btn.id, !isSelf);

        if (info != null)
        {
            Employee.Interval = info.WorkTime * 60;
        }

        // When the player is the worker, the job is recorded here so Update can count it down,
        // with the owner stored as FriendId for the end request.
        if (info.WorkerUid == (long)SocialNet.UserID)
        {
            FriendId = info.Capitalist;
            _run = true;
            remainTime = info.EndTime / 1000d;
            this.info = info;
            time = DateTime.Now;
        }
        if (isSelf)
        {
            // Copies the job's bonuses and WorkTime onto every own shop with this id.
            for (int i = 0; i < MarketShopsManager.Instance.MarketShops.Length; i++)
            {
                var shop = MarketShopsManager.Instance.MarketShops[i];
                if (shop.ShopID == info.ShopId)
                {
                    shop.CoinAddition = info.CoinAddition;
                    shop.PointAddition = info.PointAddition;
                    shop.AllTime = info.WorkTime;
                }
            }
        }
    }

    public void AwardUpdate(ShopAwardInfo info)
    {
        // Only the player's own rewards are applied; other workers' results are ignored.
        if (info.WorkerId != (long)SocialNet.UserID)
        {
            return;
        }
        for (int i = 0; i < MarketShopsManager.Instance.MarketShops.Length; i++)
        {
            if (info.ShopId != MarketShopsManager.Instance.MarketShops[i].ShopID)
            {
                continue;
            }
            MarketShopsManager.Instance.MarketShops[i].WorkCount = info.Count;
        }
    }

    /// <summary>
    /// Which market gets filled follows MarketHud.isVisitMode; uid only sets the badges' visit
    /// flag, which is true when it differs from the player's id.
    /// </summary>
    public void EmployeeInit(List<ShopWorkInfo> list, long uid)
    {
        // An answer that comes before the player's market is open (at the start) waits for it, as Start does.
        if (!MarketHud.isVisitMode && MarketShopsManager.Instance == null)
        {
            StartCoroutine(EmployeeInitOnceOpen(list, uid));
            return;
        }
        var shopControl = MarketHud.isVisitMode ? MarketShopsManager.VisitInstance.MarketShops
            : MarketShopsManager.Instance.MarketShops;
        var parent = MarketHud.isVisitMode ? MarketShopsManager.VisitInstance.transform
            : MarketShopsManager.Instance.transform;
        var cache = MarketHud.isVisitMode ? this.VisitBtn_cache : Btn_cache;
        var marketLevel = MarketHud.isVisitMode ? MarketHud.Instance.friend_Market.marketLevel
            : DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel;

        for (int i = 0; i < shopControl.Length; i++)
        {
            var shop = shopControl[i];
            // List.Find returns the first job for this shop or null, and a null job clears the
            // badge in SetInfo.
            var info = list.Find(v =>
            {
                return v.ShopId == shop.ShopID;
            });

            if (info != null)
            {
                Employee.Interval = info.WorkTime * 60;
            }

            // Shops with state 0 get no badge, and any existing badge for such a shop is left as
            // it was.
            if (shop.ShopData.state == 0)
            {
                continue;
            }
            Transform emp;
            // Each shop id gets one badge from the cached prefab, reused on later calls, so
            // repeated lists refresh position and info without making duplicates.
            if (!cache.ContainsKey(shop.ShopID))
            {
                emp = Instantiate(GetEmp()).transform;
                cache.Add(shop.ShopID, emp.GetComponent<EmployeeBtn>());
                emp.SetParent(parent, false);
                emp.localScale = new Vector3(3, 3, 3);
            }
            else
            {
                emp = cache[shop.ShopID].transform;
            }
            var shopIndex = Array.IndexOf(adapter, shop.ShopID);

            // The position comes from config by market level and shop category and is reapplied on
            // every call.
            Vector3 pos = GlobalConfigSingleton.config.GetShopEmployeePos(marketLevel, (ShopCategory)shop.ShopData.category);
            emp.localPosition = pos;
            emp.GetComponent<EmployeeBtn>().SetInfo(info, shop.ShopID, !(uid == (long)SocialNet.UserID));
            if (info != null)
            {
                shop.CoinAddition = info.CoinAddition;
                shop.PointAddition = info.PointAddition;
                shop.AllTime = info.WorkTime;
            }
            emp.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Retries EmployeeInit on the first frame that the player's market manager exists.
    /// </summary>
    IEnumerator EmployeeInitOnceOpen(List<ShopWorkInfo> list, long uid)
    {
        while (MarketShopsManager.Instance == null) yield return null;
        EmployeeInit(list, uid);
    }

    public void ShopWorkTimeInit(List<ShopWorkCount> list)
    {
        if (!MarketConst.EmployeeOpen)
        {
            return;
        }
        // Counts apply only to the player's own market, so the cache below is always Btn_cache.
        if (MarketHud.isVisitMode)
        {
            return;
        }
        var shopControl = MarketShopsManager.Instance.MarketShops;
        var cache = (MarketHud.isVisitMode ? this.VisitBtn_cache : Btn_cache);

        for (int i = 0; i < shopControl.Length; i++)
        {
            var shop = shopControl[i];
            var info = list.Find(v =>
            {
                return v.ShopId == shop.ShopID;
            });
            if (info != null)
            {
                shop.CoinAddition = info.CoinAddition;
                shop.PointAddition = info.PointAddition;
                shop.WorkCount = info.Count;
            }
            if (info != null && cache.ContainsKey(info.ShopId))
            {
                // The badge keeps the ShopWorkInfo it was given, so patching it here changes what
                // the badge later passes to the dialog.
                if (cache[info.ShopId].info != null)
                {
                    cache[info.ShopId].info.CoinAddition = info.CoinAddition;
                    cache[info.ShopId].info.PointAddition = info.PointAddition;
                }
            }
        }
    }

    /// <summary>
    /// Only the dictionaries are emptied; badge objects already created are not destroyed here, and
    /// the next EmployeeInit creates new ones.
    /// </summary>
    public void VisitClear()
    {
        VisitBtn_cache.Clear();
        VisitshopDic.Clear();
    }

    /// <summary>
    /// Does the same as VisitClear for the player's own market.
    /// </summary>
    public void Clear()
    {
        Btn_cache.Clear();
        shopDic.Clear();
    }

    /// <summary>
    /// Loads the badge prefab on first use and reuses it afterwards.
    /// </summary>
    GameObject GetEmp()
    {
        if (EMP == null)
        {
            EMP = Resources.Load<GameObject>("prefab_res/Resources/supermarket/employee");
        }
        return EMP;
    }
}

public class ShopWorkInfo
{
    public string Head;
    /// <summary>
    /// Milliseconds left on the job when received; callers divide by 1000 for seconds and subtract
    /// elapsed milliseconds after a pause.
    /// </summary>
    public long EndTime;
    public int CoinAddition;
    public int PointAddition;
    public int CoinAward;
    public int PointAward;
    public long WorkerUid;
    public string WorkerName;
    public int WorkerFace;
    public int WorkerLevel;
    public string WorkerBirthday;
    public int ShopId;
    /// <summary>
    /// The shop owner's uid; HandleGetWork fills it, and HandleWorkInfo's list entries leave it 0.
    /// </summary>
    public long Capitalist;
    public int WorkTime;
}

public class ShopWorkCount
{
    public int ShopId;
    public int Count;
    public int CoinAddition;
    public int PointAddition;
}

public class SelfWorkInfo
{
    public long FriendId;
    public int ShopId;
    public long EndTime;
}

public class ShopAwardInfo
{
    public long WorkerId;
    public int ShopId;
    public int Count;
}

public class EmployeeNetAssist
{
    /// <summary>
    /// Lazily built map from message code to the parser for that message.
    /// </summary>
    static Dictionary<int, Action<LTNet.DataStream>> _handleModuleList;
    public static Action<List<ShopWorkInfo>, long> UpdateWorkInfoList;
    public static Action<List<ShopWorkCount>> UpdateWorkCount;
    public static Action<SelfWorkInfo> UpdateSelfWorkInfo;
    public static Action<ShopWorkInfo> UpdateWorkInfo;
    public static Action<ShopAwardInfo> UpdateAward;

    public static Dictionary<int, Action<LTNet.DataStream>> HandleModuleList
    {
        get
        {
            if (_handleModuleList == null)
            {
                _handleModuleList = new Dictionary<int, Action<LTNet.DataStream>>();
                _handleModuleList.Add(671, HandleWorkInfo);
                _handleModuleList.Add(672, HandleGetWork);
                _handleModuleList.Add(673, HandleEndWork);
            }
            return _handleModuleList;
        }
    }

    /// <summary>
    /// Reads the worker uid, shop id and count in wire order, then raises UpdateAward.
    /// </summary>
    static void HandleEndWork(LTNet.DataStream reader)
    {
        ShopAwardInfo info = new ShopAwardInfo();
        info.WorkerId = reader.ReadInt64();
        info.ShopId = reader.ReadInt32();
        info.Count = reader.ReadInt32();

        if (UpdateAward != null)
        {
            UpdateAward(info);
        }
    }

    /// <summary>
    /// Fields must be read in the exact order they arrive; here Capitalist comes after EndTime.
    /// </summary>
    static void HandleGetWork(LTNet.DataStream reader)
    {
        ShopWorkInfo info = new ShopWorkInfo();
        info.WorkTime = reader.ReadInt32();
        info.ShopId = reader.ReadInt32();
        info.CoinAddition = reader.ReadInt32();
        info.PointAddition = reader.ReadInt32();
        info.CoinAward = reader.ReadInt32();
        info.PointAward = reader.ReadInt32();
        info.WorkerUid = reader.ReadInt64();
        info.WorkerName = reader.ReadString8();
        info.WorkerFace = reader.ReadSInt32();
        info.WorkerLevel = reader.ReadInt32();
        info.WorkerBirthday = reader.ReadString8();
        info.EndTime = reader.ReadInt64();
        info.Capitalist = reader.ReadSInt64();
        if (UpdateWorkInfo != null)
        {
            UpdateWorkInfo(info);
        }
    }

    public static bool isConnect = false;

    /// <summary>
    /// Layout: own uid, a byte count of job entries, the entries, a byte count of per-shop counts,
    /// the counts, then the player's job outside visit mode. Each event fires as soon as its part
    /// is read, so a later parse failure leaves earlier events already delivered, and the failure
    /// is only logged.
    /// </summary>
    static void HandleWorkInfo(LTNet.DataStream reader)
    {
        try
        {
            var infoList = new List<ShopWorkInfo>();
            var countList = new List<ShopWorkCount>();
            var myId = reader.ReadInt64();

            // A byte count limits each section to 255 entries.
            var infoCount = reader.ReadByte();
            for (int i = 0; i < infoCount; i++)
            {
                ShopWorkInfo info = new ShopWorkInfo();
                info.WorkTime = reader.ReadInt32();
                info.ShopId = reader.ReadInt32();
                info.CoinAddition = reader.ReadInt32();
                info.PointAddition = reader.ReadInt32();
                info.CoinAward = reader.ReadInt32();
                info.PointAward = reader.ReadInt32();
                info.WorkerUid = reader.ReadInt64();
                info.WorkerName = reader.ReadString8();
                info.WorkerFace = reader.ReadSInt32();
                info.WorkerLevel = reader.ReadInt32();
                info.WorkerBirthday = reader.ReadString8();
                info.EndTime = reader.ReadInt64();
                infoList.Add(info);
            }
            if (UpdateWorkInfoList != null)
            {
                UpdateWorkInfoList(infoList, myId);
            }
            infoCount = reader.ReadByte();
            for (int i = 0; i < infoCount; i++)
            {
                ShopWorkCount count = new ShopWorkCount();
                count.ShopId = reader.ReadInt32();
                count.Count = reader.ReadInt32();
                count.CoinAddition = reader.ReadInt32();
                count.PointAddition = reader.ReadInt32();
                countList.Add(count);
            }
            if (UpdateWorkCount != null)
            {
                UpdateWorkCount(countList);
            }
            // In visit mode the reader stops here, so the player's job is neither read nor raised.
            if (MarketHud.isVisitMode)
            {
                return;
            }
            // selfWorkInfo is one shared instance; with FriendId -1 the shop id and end time keep
            // earlier values, and UpdateAward ignores them.
            selfWorkInfo.FriendId = reader.ReadInt64();
            if (selfWorkInfo.FriendId != -1)
            {
                selfWorkInfo.ShopId = reader.ReadInt32();
                selfWorkInfo.EndTime = reader.ReadInt64();
            }
            if (UpdateSelfWorkInfo != null)
            {
                UpdateSelfWorkInfo(selfWorkInfo);
            }
        }
        catch (Exception e)
        {
            LtLog.Warning(e.Message);
        }

        // This is set after the try, so even a failed parse ends ReConnet's wait.
        isConnect = true;
    }

    public static SelfWorkInfo selfWorkInfo = new SelfWorkInfo();

    /// <summary>
    /// Returns false, without reading, for codes not in the map.
    /// </summary>
    static internal bool HandleModule(uint msgCode, LTNet.DataStream mResult)
    {
        if (!HandleModuleList.ContainsKey((int)msgCode))
        {
            return false;
        }
        HandleModuleList[(int)msgCode](mResult);
        return true;
    }

    public static void UpdateMsgAwardInfoDatas()
    {
        AlnoLor.FmRequest.Send(657784u);
    }
}
