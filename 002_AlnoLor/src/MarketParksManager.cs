/*
 * Shows and refreshes the parking lots of one supermarket scene, either the player's own or those
 * of a visited friend, as chosen by MarketHud.isVisitMode. Start picks the uid, subscribes to
 * market notifications, then either places an unlock tip or gets the lot data. A web request
 * (GetParkLots, answered in DisposeGetParkLots) fills the shared SelfParks or FriendParks list of
 * ParkSystemManager and then runs the one pending SuccessCallback. UpdateParksMsg turns those
 * lists into MarketParkControl children: it creates them on the first call and re-runs SetUp on
 * the same controls on later calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DalsaVan;

/// <summary>
/// 超市车位管理.
/// </summary>
public class MarketParksManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one reachable here.
    /// </summary>
    public static MarketParksManager Instance;
    public GameObject ParkPrefab;
    public GameObject ParksContainer; //车位父容器
    public GameObject ParkTipsPrefab;
    public GameObject ParkTips;
    [SerializeField]
    public ulong parkUid = 0;

    /// <summary>
    /// Filled once on the first draw; later refreshes reuse these controls instead of creating new
    /// children.
    /// </summary>
    private List<MarketParkControl> selfParkPool = new List<MarketParkControl>();
    private List<MarketParkControl> friendParkPool = new List<MarketParkControl>();

    public SuperMarket CurSupermarket;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The early return skips the subscriptions; OnDestroy makes the same check, so the
        // unsubscribes always match the subscribes.
        if (SuperMarketMgr.Instance.IsBlack == 1)
        {
            return;
        }

        // Must run before UserParkUnlock below, which checks parkUid.
        init();

        //监听
        MarketNotifications.MarketPriseLevel += MarketPriseLevelCallback;
        MarketNotifications.VisitMarketPark += VisitMarketParkCallback;
        MarketNotifications.ParkDataChange += ParkDataChangeCallback;

        // A locked lot area returns here, so the camera focus further down is skipped too.
        if (!MarketVisitOthersManager.Instance.UserParkUnlock(parkUid))
        {
            //未解锁车位
            CreateParkTips(CurSupermarket.marketLevel, ParkTipsType.Unlock);
            return;
        }
        else
        {
            // For the player's own market after an upgrade, the lot data already held is drawn
            // without a new request.
            if (MarketHud.upgrade
            && parkUid.Equals(ParkSystemManager.Instance.SelfUid))
            {
                UpdateParksMsg();
            }
            else
            {
                GetParksData(UpdateParksMsg);
            }
        }
        //游戏引导：拜访停车场
        if (MarketHud.isVisitMode
            && MarketVisitOthersManager.Instance.FocusArea == VisitFocusArea.Parks)
        {
            MarketVisitOthersManager.Instance.CameraFocusArea(gameObject, 1.0f, false, null, false,
                oldCameraSize: 2f, targetCameraSize: 1.1f);
        }
    }

    void OnDestroy()
    {
        if (SuperMarketMgr.Instance.IsBlack == 1)
        {
            return;
        }

        MarketNotifications.VisitMarketPark -= VisitMarketParkCallback;
        MarketNotifications.MarketPriseLevel -= MarketPriseLevelCallback;

        MarketNotifications.ParkDataChange -= ParkDataChangeCallback;
    }

    void VisitMarketParkCallback(bool friendPark)
    {
        // Only the player's own lots react, and only when the park system is unlocked; the unlock
        // tip is removed and the lots are fetched again.
        if (!friendPark && parkUid == ParkSystemManager.Instance.SelfUid && MarketConst.ParkSysUnlock)
        {
            if (ParkTips != null)
            {
                Destroy(ParkTips);
            }
            GetParksData(UpdateParksMsg);
        }
    }

    void ParkDataChangeCallback(ulong uid)
    {
        if (uid != parkUid)
        {
            return;
        }
        // Redraws own lots outside visit mode, or the friend's lots in visit mode; any other mix
        // is ignored.
        if (((!MarketHud.isVisitMode && parkUid == ParkSystemManager.Instance.SelfUid && MarketConst.ParkSysUnlock)
            || (MarketHud.isVisitMode && parkUid == ParkSystemManager.Instance.FriendUid))
            )
        {
            UpdateParksMsg();
        }
    }

    void MarketPriseLevelCallback(int priseLevel)
    {
        // Reacts only to level 8, only in the player's own market, and only while a tip is shown.
        if (priseLevel == 8 && parkUid == ParkSystemManager.Instance.SelfUid && ParkTips != null)
        {
            Destroy(ParkTips);
            GetParksData(UpdateParksMsg);
        }
    }

    void init()
    {
        if (!MarketHud.isVisitMode)
        {
            parkUid = ParkSystemManager.Instance.SelfUid;
        }
        else
        {
            parkUid = ParkSystemManager.Instance.FriendUid;
        }
    }

    public void GetParksData(System.Action successCallback)
    {
        // If lot data has not arrived for the player's own uid, polling is started instead of a
        // single request.
        if (!ParkSystemManager.Instance.GotParksMsg
            && parkUid.Equals(ParkSystemManager.Instance.SelfUid))
        {
            StartCoroutine(GetParksDataDelay(successCallback));
        }
        else
        {
            // Only one callback is held; a second call before the answer arrives replaces the
            // first, so only the last one runs.
            SuccessCallback = successCallback;
            CustomRequest.Instance.GetParkLots(parkUid.ToString(), DisposeGetParkLots);
        }
    }

    public void DisposeGetParkLots(int state, string msg, string resultStr)
    {
        // Any state other than 1 does nothing, and the stored callback stays pending.
        if (state == 1)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status == 1)
            {
                long uid = long.Parse((string)JsonMapper.ToObject(resultStr)["data"]["uid"]);
                string dataStr = JsonMapper.ToObject(resultStr)["data"]["parkingLotList"].ToJson();
                List<TruckSpace> trucks = JsonMapper.ToObject<List<TruckSpace>>(dataStr);
                // The uid in the response, not parkUid, decides whether SelfParks or FriendParks
                // is rebuilt.
                if (uid == (long)GameCenter.Instance.joyId)
                {
                    // Cleared first so the list holds exactly the lots in this response.
                    ParkSystemManager.Instance.SelfParks.Clear();
                    foreach (TruckSpace truck in trucks)
                    {
                        Park park = new Park();
                        park.id = truck.id;
                        park.level = truck.level;
                        park.isUnlock = truck.unlock;
                        park.carId = truck.carId;

                        // A carId of -1 marks an empty lot; car details are read only for occupied
                        // lots.
                        if (park.carId != -1)
                        {
                            park.carUid = truck.joyId;

                            // The key joins joyId, carId and parkTime as decimal strings; for
                            // example, 12, 3 and 45 give "12345".
                            JsonData preCorData = JsonMapper.ToObject(resultStr)["data"]["cars"][truck.joyId.ToString() + truck.carId.ToString() + truck.parkTime.ToString()];
                            park.carUserName = (string)preCorData["role_name"];
                            park.carUserHeadIcon = (int)preCorData["icon"];
                            LtLog.Error(preCorData.ToJson());

                            string jcarId = (string)preCorData["id"];
                            string jcarLevel = (string)preCorData["level"];
                            long jcarPar = long.Parse(preCorData["parkTime"].ToString());
                            long jcarBuyTime = long.Parse(preCorData["buyTime"].ToString());
                            // parkTime is multiplied by 1000 because the Car constructor divides
                            // by 1000; for example, 1000 becomes 1,000,000 and is stored back as
                            // 1000.
                            park.car = new Car(int.Parse(jcarId), int.Parse(jcarLevel), jcarPar * 1000, jcarBuyTime);
                        }
                        ParkSystemManager.Instance.SelfParks.Add(park);
                    }
                }
                else
                {
                    ParkSystemManager.Instance.FriendParks.Clear();
                    foreach (TruckSpace truck in trucks)
                    {
                        Park park = new Park();
                        park.id = truck.id;
                        park.level = truck.level;
                        park.isUnlock = truck.unlock;
                        park.carId = truck.carId;

                        if (park.carId != -1)
                        {
                            park.carUid = truck.joyId;

                            string uidCarIdPartId = truck.joyId.ToString() + truck.carId.ToString() + truck.parkTime.ToString();
                            JsonData preCorData = JsonMapper.ToObject(resultStr)["data"]["cars"][uidCarIdPartId];
                            park.carUserName = (string)preCorData["role_name"];
                            park.carUserHeadIcon = (int)preCorData["icon"];
                            LtLog.Error(preCorData.ToJson());

                            string jcarId = (string)preCorData["id"];
                            string jcarLevel = (string)preCorData["level"];
                            long jcarPar = long.Parse(preCorData["parkTime"].ToString());
                            long jcarBuyTime = long.Parse(preCorData["buyTime"].ToString());
                            park.car = new Car(int.Parse(jcarId), int.Parse(jcarLevel), jcarPar * 1000, jcarBuyTime);
                        }
                        ParkSystemManager.Instance.FriendParks.Add(park);
                    }
                }

                // The callback runs at most once per answer and is then cleared, so a later answer
                // without a new request runs nothing.
                if (SuccessCallback != null)
                {
                    SuccessCallback();
                    SuccessCallback = null;
                }
            }
            else if (status == 25) //协议未领取
            {
                // On status 25, a coroutine is started unless one is already polling, and it keeps
                // polling until SelfParks is not empty.
                if (!isPollingParks)
                {
                    // The coroutine takes over the pending callback and polls until SelfParks has
                    // entries.
                    StartCoroutine(GetParksDataDelay(SuccessCallback));
                }
            }
        }
    }

    void OnDisable()
    {
        // Resets the flag so that a later status-25 answer can start polling again.
        isPollingParks = false;
    }

    IEnumerator GetParksDataDelay(System.Action successCallback)
    {
        SuccessCallback = successCallback;
        isPollingParks = true;
        // The loop ends only once SelfParks has entries, whichever uid is requested. Each pass
        // waits one second and then sends a request whose answer comes back into
        // DisposeGetParkLots.
        while (ParkSystemManager.Instance.SelfParks.Count == 0)
        {
            yield return new WaitForSeconds(1f);

            CustomRequest.Instance.GetParkLots(parkUid.ToString(), DisposeGetParkLots);
        }
        isPollingParks = false;
    }

    /// <summary>
    /// 更新车位信息.
    /// </summary>
    public void UpdateParksMsg()
    {
        // An answer for a market replaced meanwhile (a reload or an expansion) has no lots to draw.
        if (this == null) return;
        if (parkUid.Equals(ParkSystemManager.Instance.SelfUid))
        {
            // An empty own list draws nothing and shows no tip, unlike the friend branch below.
            if (ParkSystemManager.Instance.SelfParks.Count > 0)
            {
                if (ParksContainer != null)
                {
                    ParksContainer.SetActive(true);
                }

                List<Park> parksData = ParkSystemManager.Instance.SelfParks;
                if (selfParkPool.Count > 0)
                {
                    // Each pooled control looks up its lot again by ParkId. A control whose lot is
                    // missing keeps its old display, and lots added after the pool was built get
                    // no control.
                    for (int i = 0; i < selfParkPool.Count; i++)
                    {
                        Park curPark = ParkSystemManager.Instance.GetParkById(selfParkPool[i].ParkId);
                        if (curPark != null)
                        {
                            selfParkPool[i].SetUp(curPark, ParkOwner.Self, CurSupermarket.Bg, parkUid);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < parksData.Count; i++)
                    {
                        // AddChild places the new lot under ParksContainer.
                        GameObject oparkObj = NGUITools.AddChild(ParksContainer, ParkPrefab);
                        // The position comes from config by lot id and market level; see
                        // GetParkPosition for the index rule.
                        oparkObj.transform.localPosition = ParkSystemManager.Instance.GetParkPosition(parksData[i].id, CurSupermarket.marketLevel);
                        MarketParkControl marketparkControl = oparkObj.GetComponent<MarketParkControl>();
                        // A prefab instance without MarketParkControl is left unconfigured and is
                        // not pooled.
                        if (marketparkControl != null)
                        {
                            marketparkControl.SetUp(parksData[i], ParkOwner.Self, CurSupermarket.Bg, parkUid);
                            selfParkPool.Add(marketparkControl);
                        }
                    }
                }
            }
        }
        else
        {
            if (ParkSystemManager.Instance.FriendParks.Count > 0)
            {
                if (ParksContainer != null)
                {
                    ParksContainer.SetActive(true);
                }
                List<Park> parksData = ParkSystemManager.Instance.FriendParks;
                if (friendParkPool.Count > 0)
                {
                    for (int i = 0; i < friendParkPool.Count; i++)
                    {
                        // Passing false makes the lookup search FriendParks.
                        Park curPark = ParkSystemManager.Instance.GetParkById(friendParkPool[i].ParkId, false);
                        if (curPark != null)
                        {
                            friendParkPool[i].SetUp(curPark, ParkOwner.Friend, CurSupermarket.Bg, parkUid);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < parksData.Count; i++)
                    {
                        GameObject oparkObj = NGUITools.AddChild(ParksContainer, ParkPrefab);
                        oparkObj.transform.localPosition = ParkSystemManager.Instance.GetParkPosition(parksData[i].id, CurSupermarket.marketLevel);
                        MarketParkControl marketparkControl = oparkObj.GetComponent<MarketParkControl>();
                        if (marketparkControl != null)
                        {
                            marketparkControl.SetUp(parksData[i], ParkOwner.Friend, CurSupermarket.Bg, parkUid);
                            friendParkPool.Add(marketparkControl);
                        }
                    }
                }
            }
            else
            {
                // A friend with no lots gets the unlock tip instead of lots.
                CreateParkTips(CurSupermarket.marketLevel, ParkTipsType.Unlock);
                return;
            }
        }
    }

    private void CreateParkTips(MarketLevel level, ParkTipsType type)
    {
        // The ParkTips field now points to the new tip; the callbacks above destroy the tip
        // through this field.
        ParkTips = NGUITools.AddChild(ParksContainer, ParkTipsPrefab);
        ParkTips.transform.localPosition = ParkSystemManager.Instance.GetParkTipsPosition(level);
        ParkTips.GetComponent<MarketParkTips>().SetUp(type, CurSupermarket.Bg);
    }

    /// <summary>
    /// The callback waiting for the next successful lot answer, set by GetParksData or
    /// GetParksDataDelay.
    /// </summary>
    private System.Action SuccessCallback;
    private bool isPollingParks = false;
}
