/*
 * Runs one market scene. Awake registers it as the player's current market unless visiting,
 * switches the unlock-time shelves and gift boxes on or off, and collects the child shelves. Start
 * waits for entities to load and then hands off to StartAllLogic, which sizes the customer caps
 * from shelf stock and starts the coroutines that spawn, recycle and redirect buyers, pedestrians,
 * trucks and rubbish. Static members such as Instance, handleGesture, reEnter and
 * ShouldEnsureTarget, together with the MarketTools counters, are how NPC and HUD code read this
 * market's state. ChangeMode switches between Normal and Burst speeds, HUD and music, and a
 * countdown coroutine later returns it to Normal. SettleAccounts and HandleOfflineSold turn sales
 * made while the player was away into praise, energy and coins.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DalsaVan;
using LitJson;
using LTFamily;

/// <summary>
/// Implements IGestureListener so MarketHudState can pass pinch and drag events to HandleGesture.
/// Only a market that is not in visit mode registers itself, and OnDestroy removes it again.
/// </summary>
public class SuperMarket : MonoBehaviour, IGestureListener
{
    /// <summary>
    /// The effective gesture gate. It needs the stored flag to be true, no FamilyNetTip to be open,
    /// and a DialogManager that exists and has no queued dialogs. Setting the property only changes
    /// the stored flag, so the getter can still return false while dialogs are queued or
    /// DialogManager is null.
    /// </summary>
    public static bool handleGesture
    {
        get
        {
            return _handleGesture
            && FamilyNetTip.instance == null
            && DialogManager.Instance != null
                && !DialogManager.Instance.AnyQueuedDialogs();
        }
        set
        {
            _handleGesture = value;
        }
    }
    /// <summary>
    /// LateUpdate turns this on once the current Unix time reaches a non-zero autoRestockTime, and
    /// off otherwise. That only happens while updateRestockTime is set.
    /// </summary>
    [HideInInspector]
    public bool allowRestock;
    [HideInInspector]
    public long autoRestockTime;
    /// <summary>
    /// Stays false until StartAllLogic finishes its setup, so allowRestock is left alone while the
    /// tutorial or visit mode holds that setup back.
    /// </summary>
    private bool updateRestockTime;

    /// <summary>
    /// Compared with SuperMarketMgr's stored level in Awake to detect an upgrade. Its int value
    /// minus one indexes the per-level MarketConst arrays for rubbish cap, burst duration and
    /// energy cooldown, so the enum value 1 reads index 0.
    /// </summary>
    public MarketLevel marketLevel = MarketLevel.Market_LV_1;

    /// <summary>
    /// GetBornPoint copies these spawn points and picks from them on most rolls, and also when no
    /// built house exists.
    /// </summary>
    [CNName("顾客出生点", false)]
    public List<MarketWaypoint> BornPos = new List<MarketWaypoint>();

    /// <summary>
    /// GenNpcImmediately reads entry i for the i-th immediate buyer, so this list must hold at
    /// least MarketConst.immediatelyGenNpcNum points.
    /// </summary>
    [CNName("顾客近距离直接出生点", false)]
    public List<MarketWaypoint> NearBornPos = new List<MarketWaypoint>();

    [CNName("顾客暴走模式近距离直接出生点", false)]
    public List<MarketWaypoint> BurstBornPos = new List<MarketWaypoint>();

    [CNName("顾客返回的终点", false)]
    public List<MarketWaypoint> BackPos = new List<MarketWaypoint>();

    public List<MarketWaypoint> mPedestrianPos = new List<MarketWaypoint>();

    public MarketDragBg Bg;
    public MarketShelf[] AddedConstructMarketshelf;                     // 市场解锁时添加的货架
    public GameObject[] AddedConstructLiwu;                             // 市场解锁时添加的礼物盒
    [HideInInspector]
    public bool InSupermarket;                                          // 是否在超市内部
    /// <summary>
    /// Filled in StartAllLogic with every child waypoint, inactive ones included, whose posType
    /// casts to 0 and whose Location is Out.
    /// </summary>
    [HideInInspector]
    public List<MarketWaypoint> PedestrianPos = new List<MarketWaypoint>();
    /// <summary>
    /// Set only outside visit mode, so static helpers that go through Instance keep working on the
    /// player's own market while another market is shown.
    /// </summary>
    public static SuperMarket Instance;                                 // 超市内部实例
    public static bool upgrade;
    public MarketPathMgr PathMgr;
    public MarketShopsManager ShopsManager;
    public Transform gongchang;                                         // 工厂
    /// <summary>
    /// Awake appends every active child MarketShelf to this list. Stock totals, offline sales,
    /// empty-shelf and upgrade lookups and the auto-restock list are all built from it.
    /// </summary>
    public List<MarketShelf> shelfList;                                 // 货架列表
    public MarketRubbish rubbish;                                       // 垃圾
    /// <summary>
    /// Each rubbish pose holds at most one rubbish object as a child; a childCount above zero marks
    /// the pose as taken.
    /// </summary>
    public List<Transform> poses;                                       //垃圾位置集合
    public GameObject buyer;                                            // 顾客        
    public GameObject Rubbish;                                          //垃圾父级
    public GameObject Pedestrian;                                       //行人

    public MarketWaypoint robotBornPos;                                 //机器人出生点

    /// <summary>
    /// Spawn caps. InspectorNpcBuyer rewrites them every frame from the total shelf stock, and the
    /// spawn loops compare the live buyer counters against them.
    /// </summary>
    public int cur_npcNum = 0;
    public int normal_npc_num = 0;
    public int burst_npc_num = 0;

    /// <summary>
    /// Holds every buyer ever spawned here. An inactive entry counts as free and is reused by
    /// TryGetOneBuyer before a new one is instantiated.
    /// </summary>
    [HideInInspector]
    public List<MarketNpcBuyer> buyersPool = new List<MarketNpcBuyer>();                //顾客池
    /// <summary>
    /// Order is the cashier order. Index 0 is the buyer allowed to pay, and the others line up
    /// behind it in 40-unit steps.
    /// </summary>
    [HideInInspector]
    public List<MarketNpcBuyer> buyersPayQueue = new List<MarketNpcBuyer>();            //付费队列
    [HideInInspector]
    public List<MarketNpcPedestrain> PedestriansPool = new List<MarketNpcPedestrain>(); // 行人池

    [HideInInspector]
    public List<MarketTruckMove> TruckPool = new List<MarketTruckMove>();               //小车池
    [HideInInspector]
    public List<MarketNpcWallet> walletsPool = new List<MarketNpcWallet>();             //钱包池
    /// <summary>
    /// Switched only through ChangeMode, which also changes NPC speeds, HUD and music, and chooses
    /// which cap the spawn loops use.
    /// </summary>
    public MarketMode mode = MarketMode.Normal;                                         // 当前模式
    /// <summary>
    /// DisplayRubbish raises cur_RubbishNum for each piece it spawns and stops spawning once it
    /// reaches rubbish_Num, the per-level cap.
    /// </summary>
    public int cur_RubbishNum;
    public int rubbish_Num;
    /// <summary>
    /// Seconds left on the energy cooldown. EnergyTimeDowmDelay lowers it by one each second.
    /// </summary>
    private float energyCdTime;
    /// <summary>
    /// Seconds spent away from the game. The default of 30 is used only when HandleOfflineSold gets
    /// a type other than QUIT or HOME.
    /// </summary>
    private int offlineTimes = 30;
    /// <summary>
    /// CanAddEnergy requires this flag, so no energy is gained while a cooldown after a burst is
    /// running.
    /// </summary>
    [HideInInspector]
    public bool energyCdComplete = true;                                                //能量是否冷却完成

    [SerializeField]
    private Transform m_LiyiParent;                                                     //力一的父级结点

    private GameObject m_LiyiGirlObj;                                                     //力一

    [HideInInspector]
    public int BuyerIndex = 0;

    [HideInInspector]
    public int prevShelfGroupIndex = -1;

    public DecorateMode curDecorateMode = DecorateMode.None;

    [HideInInspector]
    public MarketShelfSelectConf CurrShelfSelectConf;

    [HideInInspector]
    public int npcPedestrainNumber;

    /// <summary>
    /// These objects are hidden while the decorate editor is on and shown again when it closes.
    /// </summary>
    public GameObject[] arryEditorHideObj;

    /// <summary>
    /// Rebuilt by InitAutoRestockDetails from the empty shelves whose goods are in storage.
    /// GetAutoRestockDetail and GetAutoRestockDetailNear pick from it.
    /// </summary>
    public List<AutoRestockDetail> autoRestockDetails = new List<AutoRestockDetail>();

    //储存当前商店的垃圾
    public List<MarketRubbish> marketRubbishPool = new List<MarketRubbish>();

    /// <summary>
    /// The guide quest that AdvanceQuest is waiting on. ProcessQuest replaces it once it is null or
    /// complete.
    /// </summary>
    [HideInInspector]
    public ProtoQuest _quest;

    /// <summary>
    /// Static, so it outlives this market object. It starts true and is cleared by GetServerDate or
    /// GetServerFall.
    /// </summary>
    public static bool reEnter = true;
    public GameObject NpcRobot;
    /// <summary>
    /// The single robot instance. RobotLoad returns early while it is set, and RobotExpireCallback
    /// destroys it.
    /// </summary>
    private GameObject Robot;
    /// <summary>
    /// Each path's pathitems array is passed to a truck, and GenerateTruck places a new truck at
    /// the first item's local position.
    /// </summary>
    public CTruckPath[] truckpath;
    public GameObject[] truckPrefab;
    public Transform TruckParent;

    /// <summary>
    /// Order matters here: the unlock-time shelves are switched on or off before shelfList collects
    /// the children, because of how GetComponentsInChildren treats inactive objects.
    /// </summary>
    void Awake()
    {
        // Visiting another player's market skips all of this, so Instance and mMarketLevel keep
        // describing the player's own market.
        if (!MarketHud.isVisitMode)
        {
            MarketHud.upgrade = false;
            Instance = this;
            InSupermarket = true;
            // A stored level that differs from this market's level means an upgrade. Employees are
            // cleared and work info is requested again, and DisposeGetWorkInfo rebuilds them when
            // the reply arrives.
            if (SuperMarketMgr.Instance.mMarketLevel != marketLevel)
            {
                MarketHud.upgrade = true;
                if (EmployeeManager.Instance != null)
                {
                    EmployeeManager.Instance.Clear();
                }
                CustomRequest.Instance.GetWorkInfo(SocialNet.UserID.ToString(), DisposeGetWorkInfo);
            }
            // Stored after the comparison so the next Awake at the same level is not treated as an
            // upgrade.
            SuperMarketMgr.Instance.mMarketLevel = marketLevel;
        }

        // 若解锁的是本市场则在开始时添加甜甜圈货架，若是解锁下个市场则添加解锁货架
        if (!MarketHud.isVisitMode && (((int)marketLevel) == GameRegister.NextConstructMarketLevel || MarketHud.upgrade))
        {
            // 将市场解锁时添加的货架隐藏
            foreach (var v in AddedConstructMarketshelf)
            {
                // This branch runs outside visit mode when the market's level value equals
                // GameRegister.NextConstructMarketLevel or when an upgrade was detected. Hiding
                // these shelves here keeps them out of shelfList, because GetComponentsInChildren
                // without includeInactive skips inactive objects. The counter is then incremented,
                // so the next entry at this level takes the else branch and shows them again.
                v.gameObject.SetActive(false);
            }

            // 将市场解锁时添加的礼物盒激活
            foreach (var v in AddedConstructLiwu)
            {
                v.gameObject.SetActive(true);
            }

            // 在建造市场时添加一次甜甜圈货架
            GameRegister.NextConstructMarketLevel++;

            // 添加后立即保存snsdata
            if (MarketHud.upgrade)
            {
                // After an upgrade, the raised construct counter and the new level are saved and
                // sent at once, instead of waiting for a later save.
                SVGameManager.Instance.SaveUserBlob();
                SocialNet.SendUserInfo();
            }
        }
        else // 下次进入市场需要将隐藏的甜甜圈货架显示出来
        {
            // Reached on later entries and in visit mode. Here the shelves are shown, so they are
            // collected into shelfList, and the gift boxes are hidden.
            foreach (var v in AddedConstructMarketshelf)
            {
                v.gameObject.SetActive(true);
            }

            // 将市场解锁时添加的礼物盒隐藏
            foreach (var v in AddedConstructLiwu)
            {
                v.gameObject.SetActive(false);
            }
        }

        // 添加解锁的市场内的货架至市场的列表内
        shelfList.AddRange(GetComponentsInChildren<MarketShelf>());

        // Registered here and removed in OnDestroy; a visited market leaves the gestures to the player's own
        // (SuperMarket.Instance), whose drag flag every market's MarketDragBg reads.
        if (!MarketHud.isVisitMode) MarketHudState.Instance.AddListener(this);  //添加人机交互事件侦听

    }

    /// <summary>
    /// The body runs about every 0.3 seconds. Time is accumulated until the threshold is reached,
    /// and the counter is then reset to zero, dropping any leftover fraction.
    /// </summary>
    private void Update()
    {
        if (refreshTime < 0.3f)
        {
            refreshTime += Time.deltaTime;
            return;
        }
        refreshTime = 0;


        // The free-video button needs a praise level of at least 3, no tutorial on rails and the
        // player's own market. Within that, it is shown only while the SDK reports that a video is
        // available.
        if (SuperMarketMgr.Instance.curPriseLevel >= 3
            && !FTUEManager.IsOnRails()
            && MarketHud.isVisitMode == false)
        {
            freeVideo.SetActive(GMGSDKAssist.shouldHaveVideo());
            // GetComponentInChildren with true also finds the collider when the button object
            // itself is inactive.
            freeVideo.GetComponentInChildren<BoxCollider>(true).enabled = true;
        }
        else
        {
            freeVideo.SetActive(false);
        }
    }
    /// <summary>
    /// Runs after a rewarded video. When GoogleSymble.isGoogle is set it opens FreeVideoDialog;
    /// otherwise it plays the HUD tween, shows the key reward and logs it. VideoNum is counted on
    /// both branches. Because it is a field initializer, it can only use static members.
    /// </summary>
    private Action VideoSuccessIOS = delegate()
        {
            if (GoogleSymble.isGoogle)
            {
                SVUIManager.Instance.OpenDialog(SVAssetManager.Load<SVDialog>("FreeVideoDialog/FreeVideoDialog"), false);
            }
            else
            {
                MarketHudTween.RaiseTween(HUDTweenType.disperse);
                MarketRewardsManager.Instance.ShowRewards("key", GameCenter.Instance.video_reward_key, true);
                //发送视频相关的logAnalytics log
                LogAnalyticsManager.instance.SendGainLog(1000, GameCenter.Instance.video_reward_key, 0, 0);
            }
            SuperMarketMgr.Instance.VideoNum ++;
        };
    /// <summary>
    /// iOS and Android take the same path. On any other platform, such as the editor, the reward is
    /// granted at once. The formatted string with the reward amount is passed to the SDK.
    /// </summary>
    private void OnVideoGift()
    {
        string str = string.Empty;
            str = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZGotCash"), GameCenter.Instance.video_reward_key);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GMGSDKAssist.shouldHaveVideo())
            {
                // Devices reporting 2048 MB of memory or less force a garbage collection before
                // the video is loaded.
                if (SystemInfo.systemMemorySize <= 2048)
                {
                    System.GC.Collect();
                }
                GMGSDKAssist.ShowCommonDomobVideo(-7, VideoSuccessIOS, str);
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // 复用代码
            if (GMGSDKAssist.shouldHaveVideo())
            {
                if (SystemInfo.systemMemorySize <= 2048)
                {
                    System.GC.Collect();
                }
                GMGSDKAssist.ShowCommonDomobVideo(-7, VideoSuccessIOS, str);
            }
        }
        else
        {
            VideoSuccessIOS();
        }
    }
    // 初始化货架
    public void DisposeGetWorkInfo(int state, string msg, string resultStr)
    {
        // Callback for GetWorkInfo. The body runs only when the request succeeded (state 1) and
        // the JSON status field is 1. It rebuilds the employee list first and then, for the
        // player's own market only, this player's work award.
        if (state == 1)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
            {
                return;
            }
            JsonData tmpData = JsonMapper.ToObject(resultStr)["data"]["works"];
            // A missing works array becomes "[]", so the loop below finds no work and EmployeeInit
            // receives an empty list.
            String jsonStr = tmpData == null ? "[]" : tmpData.ToJson();
            List<Work> works = JsonMapper.ToObject<List<Work>>(jsonStr);
            List<ShopWorkInfo> shopWorkInfos = new List<ShopWorkInfo>();

            foreach (Work work in works)
            {
                ShopWorkInfo shopWorkInfo = new ShopWorkInfo();
                // Converts the end time in seconds into milliseconds remaining from server time.
                // For example, an end 1000 seconds after server now gives 1,000,000; a work that
                // already ended gives a negative value.
                shopWorkInfo.EndTime = ((long)work.endTime - SVTime.ServerTimeUnix()) * 1000;
                shopWorkInfo.CoinAddition = int.Parse(work.coinUp);
                shopWorkInfo.CoinAward = int.Parse(work.coin);
                shopWorkInfo.PointAddition = int.Parse(work.spUp);
                shopWorkInfo.PointAward = int.Parse(work.sp);
                shopWorkInfo.WorkerUid = long.Parse(work.uid);
                shopWorkInfo.WorkerName = work.name;
                shopWorkInfo.WorkerFace = work.face;
                shopWorkInfo.WorkerLevel = work.level;
                shopWorkInfo.WorkerBirthday = work.birthday;
                shopWorkInfo.ShopId = int.Parse(work.id);
                shopWorkInfo.WorkTime = int.Parse(work.time);
                shopWorkInfos.Add(shopWorkInfo);

            }
            long myFriendID = long.Parse((string)JsonMapper.ToObject(resultStr)["data"]["friendId"]);
            EmployeeManager.Instance.EmployeeInit(shopWorkInfos, myFriendID);
            // Visit mode stops after the employees are initialised, so the player's own work award
            // is not shown for another market.
            EmployeeNetAssist.isConnect = true;
            if (MarketHud.isVisitMode)
            {
                return;
            }
            SelfWorkInfo selfWorkInfo = new SelfWorkInfo();
            // If any workAward field is missing or does not parse, the award falls back to
            // FriendId 0, ShopId 0 and EndTime -1.
            try
            {
                selfWorkInfo.FriendId = long.Parse((string)JsonMapper.ToObject(resultStr)["data"]["workAward"]["workFriends"]);
                selfWorkInfo.ShopId = int.Parse((string)JsonMapper.ToObject(resultStr)["data"]["workAward"]["shopId"]);
                jsonStr = JsonMapper.ToObject(resultStr)["data"]["workAward"]["workTime"].ToJson();
                long serverTime = long.Parse(jsonStr);
                // Milliseconds from local now until workTime, where local now is counted as
                // seconds since the epoch converted to local time. A workTime 100 seconds ahead
                // gives 100,000.
                selfWorkInfo.EndTime = (long)(serverTime - (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds) * 1000;
            }
            catch (Exception)
            {
                selfWorkInfo.FriendId = 0;
                selfWorkInfo.ShopId = 0;
                selfWorkInfo.EndTime = -1;
            }

            EmployeeManager.Instance.UpdateAward(selfWorkInfo);
        }
    }
    /// <summary>
    /// These four handlers are removed again in OnDestroy.
    /// </summary>
    void OnEnable()
    {
        MarketNotifications.DecorateEditorMode += DecorateEditorModeCallback;
        MarketNotifications.PlayerControl += PlayerControlCallback;
        MarketNotifications.BuyRobot += BuyRobotCallback;
        MarketNotifications.RobotExpire += RobotExpireCallback;
    }

    /// <summary>
    /// Time.timeScale 0 pauses the market while decorating. That also stalls every
    /// WaitForSeconds-based spawn loop in this class, because WaitForSeconds runs on scaled time.
    /// Leaving the editor resets the HUD unless the static notRaiseReset suppresses it.
    /// </summary>
    void DecorateEditorModeCallback(bool isEditor)
    {
        if (isEditor)
        {
            curDecorateMode = DecorateMode.Decorate;
        }
        else
        {
            curDecorateMode = DecorateMode.None;

            if (!notRaiseReset)
            {
                MarketHudTween.RaiseReset(HUDTweenType.disperse);
            }
        }

        Time.timeScale = (isEditor) ? 0 : 1;

        for (int i = 0; i < arryEditorHideObj.Length; i++)
        {
            arryEditorHideObj[i].SetActive(!isEditor);
        }
    }

    /// <summary>
    /// Started by name so OnDisable can stop it by name. While the current quest is still running
    /// it waits a frame. Once there is no quest or it is complete, it asks ProcessQuest for the
    /// next one, and waits a frame when ProcessQuest returns false.
    /// </summary>
    IEnumerator AdvanceQuest()
    {
        while (true)
        {
            if (_quest != null && _quest.runtimeState != ProtoQuestState.Complete)
            {
                yield return null;
            }

            if (_quest == null || _quest.runtimeState == ProtoQuestState.Complete)
            {
                if (!ProcessQuest()) yield return null;
            }
        }
    }

    bool ProcessQuest()
    {
        bool Process = false;

        // Fetches the next unfinished quest. With none left, the tutorial rails are turned off and
        // false is returned.
        _quest = MarketGuideManager.GetUnConmletedQuest();
        if (_quest == null)
        {
            FTUEManager.SetOnRails(false);
            return Process;
        }

        // In the Start state the quest's start actions are executed once, and the sequence is kept
        // on the quest. In the Ready state the quest is started instead.
        if (_quest.runtimeState == ProtoQuestState.Start)
        {
            // A market reopened in the same run (the login's record) keeps the quest's running actions.
            if (_quest.onStartActionSequence == null) _quest.onStartActionSequence = SVActionManager.Instance.Execute(_quest.onStartActions, _quest.id);
            FTUEManager.SetOnRails(true);
        }
        else if (_quest.runtimeState == ProtoQuestState.Ready)
        {
            // The robot-end quest is dropped when the robot is already owned or the player is not
            // inside the market. Otherwise it is started only when no dialogs are queued, and a
            // later call tries again.
            if (_quest.id == "QST_FTUE_SuperMarket_RobotEnd")
            {
                //如果已买下机器人，则结束奖励200金币任务。
                if (SuperMarketMgr.Instance.RobotAlreadyBuy||!SuperMarket.Instance.InSupermarket)
                {
                    _quest = null;
                    FTUEManager.SetOnRails(false);
                    Process = false;
                    return Process;
                }

                if (DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs())
                {
                    MarketGuideManager.StartQuest(_quest);
                }

            }
            else
            {
                MarketGuideManager.StartQuest(_quest);
            }

        }
        // Reached for every quest that was not dropped above, so any quest in another state also
        // keeps the rails on.
        FTUEManager.SetOnRails(true);


        LocalMonitor.cur_quest = _quest;
        Process = true;
        return Process;
    }

    /// <summary>
    /// Only the player's own market starts AdvanceQuest, so only it stops the coroutine.
    /// </summary>
    void OnDisable()
    {
        if(!MarketHud.isVisitMode)
            StopCoroutine("AdvanceQuest");
    }

    /// <summary>
    /// Start is a coroutine that waits until every entity chunk has loaded before hiding the dialog
    /// scrim and setting anything up.
    /// </summary>
    IEnumerator Start()
    {
        while (!SVEntityChunkManager.AllEntitiesLoaded)
        {
            yield return null;
        }
        GetComponent<SVDialog>().dialogScrim.SetActive(false);
        if (!MarketHud.isVisitMode)
        {
            InitLiyiGirl();//初始化小礼仪
        }
        if (!MarketHud.isVisitMode)
            StartCoroutine("AdvanceQuest");

        yield return null;
        // One frame after the quest loop starts, the player's own market gets the full setup and a
        // visited market gets only the simple buyer spawner.
        if (!MarketHud.isVisitMode)
        {
            ActivateAllLogic();
        }
        else
        { 
            ActivateAllLogic_Ohters();
        }

        //垃圾父级
        Rubbish = transform.Find("GameObject/Rubbishes").gameObject;
    }

    /// <summary>
    /// Runs StartAllLogic as a coroutine owned by this component.
    /// </summary>
    public void ActivateAllLogic()
    {
        this.StartCoroutine(StartAllLogic());
    }

    /// <summary>
    /// Runs StartAllLogic_Others as a coroutine owned by this component.
    /// </summary>
    public void ActivateAllLogic_Ohters()
    {
        this.StartCoroutine(StartAllLogic_Others());
    }

    /// <summary>
    /// Waits while visiting or on the first restock quest's rails, then runs all setup once and
    /// ends. outFromFtue records that the tutorial held it back.
    /// </summary>
    public IEnumerator StartAllLogic()
    {
        // The loop only exists for waiting: once the condition allows, the setup runs a single
        // time and yield break ends the coroutine.
        while (true)
        {
            #region 往商店内生成NPC，生成货架，重生垃圾

            // The condition is checked again each frame. While the first restock quest is on
            // rails, outFromFtue is set to record that the tutorial held this setup back.
            if (MarketHud.isVisitMode || FirstRestockOnRails())
            {
                if (FirstRestockOnRails())
                {
                    outFromFtue = true;
                }
                yield return null;
            }
            else
            {
                #region 生成NPC

                //根据市场内的货物数量计算生成的NPC数量

                int marketShelfGoodNum = 0;
                // Adds up the remaining goods on every stocked shelf. The config below maps this
                // total and the market level to the normal and burst caps.
                foreach (MarketShelf shelf in shelfList)
                {
                    if (shelf.cur_GoodsOffer != null)
                    {
                        marketShelfGoodNum += shelf.cur_GoodsOffer.remainNum;
                    }
                }
                MarketConfManager.instance.GetNoramlNpcNumByGoodsNum(marketShelfGoodNum,
                    SuperMarketMgr.Instance.mMarketLevel, out normal_npc_num, out burst_npc_num);

                // Raises both caps by MarketConst.AddNum. After the first frame, InspectorNpcBuyer
                // overwrites them with House_AddNum instead.
                normal_npc_num += MarketConst.AddNum;
                burst_npc_num += MarketConst.AddNum;

                #endregion

                #region 生成垃圾
                // Rubbish cap for this market's level. For example, the enum value 2 reads
                // arrRubbishNum[1].
                rubbish_Num = MarketConst.arrRubbishNum[(int)marketLevel - 1];
                #endregion

                #region 生成顾客

                yield return null;

                //生成顾客之前先让购物车动画动起来
                MarketHudTween.RaiseTween(HUDTweenType.disperse);

                #endregion

                #region 从服务器获取数据

                // 751 is the only id GetServerDate accepts; any other value makes it return at
                // once.
                GetServerDate(751);

                #endregion
                // Setting autoRestockTime to now and then enabling the check lets LateUpdate show
                // the auto-restock button on the next frame.
                setAutoRestockTime();       
                updateRestockTime = true;

                // A robot bought earlier is spawned here. A robot bought later arrives through
                // BuyRobotCallback.
                if (SuperMarketMgr.Instance.RobotAlreadyBuy)
                {
                    RobotLoad();
                }

                #region 开始生成NPC顾客，垃圾，NPC购物，行人，出租车
                /// <summary>
                /// 重生NPC顾客
                /// </summary>
                GenNpcImmediately();
                StartCoroutine(DisplayRubbish());
                StartCoroutine(GenNpcBuyerRandomly());
                // InspectorNpcBuyer keeps the caps in step with stock every frame, and
                // ensureTargetBuy counts ShouldEnsureTarget back to true.
                StartCoroutine(InspectorNpcBuyer());
                StartCoroutine(ensureTargetBuy());

                List<MarketWaypoint> points = new List<MarketWaypoint>();
                points.AddRange(transform.GetComponentsInChildren<MarketWaypoint>(true));
                // Only outside waypoints whose posType casts to 0 become pedestrian points.
                PedestrianPos = points.FindAll(v => (int)v.posType == 0 && v.Location == MarketLocation.Out);
                StartCoroutine(DisPlayPedestrians());

                // Trucks need prefabs, a parent and at least one path. Otherwise an error is
                // logged and no truck coroutine starts.
                if (truckPrefab == null || TruckParent == null || truckpath.Length == 0)
                {
                    LtLog.Error("没有小车车！！");
                }
                else
                {
                    StartCoroutine(DisPlayTruck());

                }
                #endregion

                SendMarketPriseToServer();

                // Praise and income are sent once per market entry, and the coroutine then ends.
                yield break;

            }
            #endregion
        }

    }

    /// <summary>The first restock quest holds the shoppers back; a later quest waits with them coming.</summary>
    static bool FirstRestockOnRails()
    {
        return FTUEManager.IsOnRails() && !MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_04");
    }

    /// <summary>
    /// Visited markets skip the stock lookup and use fixed caps of 15 normal and 20 burst buyers.
    /// One frame later the spawner starts, and the coroutine ends.
    /// </summary>
    public IEnumerator StartAllLogic_Others()
    {
        while (true)
        {
            normal_npc_num = 15;
            burst_npc_num = 20;

            yield return null;
            StartCoroutine(GenNpcBuyerRandomly_Others());
            yield break;

        }

    }


    /// <summary>
    /// The visitor's spawner. It counts against MarketTools.NpcBuyerNumber_OthersMarket and adds at
    /// most one buyer per tick, preferring an inactive pooled one.
    /// </summary>
    IEnumerator GenNpcBuyerRandomly_Others()
    {
        while (true)
        {
            #region 生成消费者

            // New buyers here are marked as not belonging to the player's own market and bound to
            // this market. SetBuyerBurst therefore gives them the milder speed-up.
            if (mode == MarketMode.Normal)//普通模式下生成具体数量的顾客
            {
                if (MarketTools.NpcBuyerNumber_OthersMarket < normal_npc_num)
                {
                    MarketNpcBuyer buyer = TryGetOneBuyer();
                    if (buyer == null)
                    {
                        MarketNpcBuyer startBuy = GenNpc<MarketNpcBuyer>(this.buyer);
                        startBuy.InMarket_Self = false;
                        startBuy.CurMarket = this;
                        buyersPool.Add(startBuy);
                    }
                    else
                    {
                        buyer.PopOutPool();
                    }
                }
            }
            if (mode == MarketMode.Burst)//暴走模式下生成顾客
            {
                if (MarketTools.NpcBuyerNumber_OthersMarket < burst_npc_num)
                {
                    MarketNpcBuyer buyer = TryGetOneBuyer();
                    if (buyer == null)
                    {
                        MarketNpcBuyer startBuy = GenNpc<MarketNpcBuyer>(this.buyer);
                        startBuy.InMarket_Self = false;
                        startBuy.CurMarket = this;
                        buyersPool.Add(startBuy); 
                    }
                    else
                    {
                        buyer.PopOutPool();
                    }
                }
            }
            #endregion

            #region yield return
            // Burst mode spawns every 0.5 to 1 second; normal mode spawns every 2 to 4 seconds.
            if (mode == MarketMode.Burst)
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.0f));
            else
                yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
            #endregion
        }
    }

    /// <summary>
    /// Places buyers right at the near spawn points so the market is not empty on entry. Both caps
    /// come from the stock total without AddNum.
    /// </summary>
    void GenNpcImmediately()
    {
        int marketShelfGoodNum = 0;
        foreach (MarketShelf shelf in shelfList)
        {
            if (shelf.cur_GoodsOffer != null)
            {
                marketShelfGoodNum += shelf.cur_GoodsOffer.remainNum;
            }
        }
        MarketConfManager.instance.GetNoramlNpcNumByGoodsNum(marketShelfGoodNum,
                SuperMarketMgr.Instance.mMarketLevel, out normal_npc_num, out burst_npc_num);
        // The static MarketConst.immediatelyGenNpcNum is lowered to the current cap and stays
        // lowered. For example, 5 with a normal cap of 3 becomes 3, and later entries also spawn
        // at most 3 even if the cap grows.
        if (mode == MarketMode.Normal)
        {
            if (MarketConst.immediatelyGenNpcNum > normal_npc_num)
            {
                MarketConst.immediatelyGenNpcNum = normal_npc_num;
            }
        }
        else
        {
            if (MarketConst.immediatelyGenNpcNum > burst_npc_num)
            {
                MarketConst.immediatelyGenNpcNum = burst_npc_num;
            }
        }
        // Buyer i starts at NearBornPos[i], both as its current point and as its born point.
        for (int i = 0; i < MarketConst.immediatelyGenNpcNum; i++)
        {
            MarketNpcBuyer startBuy = GenNpc<MarketNpcBuyer>(buyer);
            startBuy.currentPoint = NearBornPos[i];
            startBuy.BornPoint = NearBornPos[i];
            startBuy.transform.position = startBuy.currentPoint.transform.position;
            buyersPool.Add(startBuy);
        }
    }

    /// <summary>
    /// Only protocol 751 is handled. It closes the network tip, restores the shelf timers on the
    /// HUD and resumes a burst that is still running.
    /// </summary>
    private void GetServerDate(int protoId)
    {
        if (protoId != 751)
        {
            return;
        }

        FamilyNetTip.Close();
        ///////  恢复 hud上的计时
        foreach (MarketShelf shelf in shelfList)
        {
            shelf.RefreshUpgradeOrRestokTime();
        }

        #region 活动时间计算
        // The remaining burst time is the stored end time minus server now. For example, an end
        // 120 seconds ahead leaves 120 and switches to Burst; an end already passed keeps Normal.
        if (SuperMarketMgr.Instance.mBurstEndTime > 0)
        {
            SuperMarketMgr.Instance.mBurstRemainTime = SuperMarketMgr.Instance.mBurstEndTime - SVTime.ServerTimeUnix();
            if (SuperMarketMgr.Instance.mBurstRemainTime > 0)
            {
                ChangeMode(MarketMode.Burst, true, 0);
            }

        }

        #endregion

        // The HUD reset is skipped while dialogs are queued. reEnter is cleared either way.
        if (DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }

        reEnter = false;
    }

    /// <summary>
    /// With the new rank system the values go through GameCenter ranks; otherwise two separate
    /// requests upload praise and today's income and only log their outcome.
    /// </summary>
    private void SendMarketPriseToServer()
    {
        if (GlobalConfigSingleton.config.UseNewRank)
        {
            GameCenter.Instance.SetRanksT(RankType.MARKETLEVEL, SuperMarketMgr.Instance.mPrise);
            GameCenter.Instance.SetRanksT(RankType.MARKETSELL, SuperMarketMgr.Instance.mTodayIncome);
        }
        else
        {
            CustomRequest.Instance.UpdateMarketLevel(SuperMarketMgr.Instance.mPrise.ToString(), (int stat2e, string msg, string resultStr) =>
            {
                if (stat2e == 1)//成功
                {
                    int status = (int)JsonMapper.ToObject(resultStr)["status"];
                    if (status != 1)
                    {
                        LtLog.Info("上传好评未成功！");
                        return;
                    }
                    LtLog.Info("上传好评成功！");
                }
            });
            CustomRequest.Instance.UpdateMarketMoney(SuperMarketMgr.Instance.mTodayIncome.ToString(), (int state, string msg, string resultStr) =>
            {
                if (state == 1 && (int)JsonMapper.ToObject(resultStr)["status"] != 1)
                {
                    LtLog.Info("上传营业额未成功！");
                }
            });
        }
    }

    private float refreshTime = 0f;
    public GameObject freeVideo;

    /// <summary>
    /// Same end state as GetServerDate without the server data: reEnter is cleared and the HUD is
    /// reset unconditionally.
    /// </summary>
    private void GetServerFall()
    {
        reEnter = false;
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
    }

    public static bool notRaiseReset = false;

    #region Data Blob

    void OnDialogClosing()
    {
    }
    /// <summary>
    /// Removes everything Awake and OnEnable registered and stops every coroutine, so no spawn loop
    /// runs on a destroyed market.
    /// </summary>
    void OnDestroy()
    {
        if (MarketHudState.Instance != null)
        {
            MarketHudState.Instance.RemoveListener(this);
        }
        MarketNotifications.DecorateEditorMode -= DecorateEditorModeCallback;
        MarketNotifications.PlayerControl -= PlayerControlCallback;
        MarketNotifications.BuyRobot -= BuyRobotCallback;
        MarketNotifications.RobotExpire -= RobotExpireCallback;
        StopAllCoroutines();
    }

    /// <summary>
    /// The caps and the buyer counter are zeroed before settling, so no new buyers are spawned
    /// during shutdown.
    /// </summary>
    void OnApplicationQuit()
    {
        normal_npc_num = 0;
        burst_npc_num = 0;
        MarketTools.NpcBuyerNumber_SelfMarket = 0;
        SettleAccounts();
    }

    /// <summary>
    /// 结算   好评，能量，金币
    /// </summary>
    /// <param name="neadCallback"></param>
    public void SettleAccounts(bool neadCallback = false)
    {
        // Settles every recorded sale with a negative star. Each one adds the good's rewardPrise
        // as praise, 1 energy and twice its restockPrice as coins. For example, two sales of a
        // good with rewardPrise 3 and restockPrice 10 give 6 praise, 2 energy and 40 coins.
        int goodRevivev = 0;
        int energyPlus = 0;
        int totalCoin = 0;
        foreach (MarketSoldUnit unit in SuperMarketMgr.Instance.soldUnitDatas)
        {
            if (unit.star < 0)
            {
                MarketGoodConf goodData = MarketConfManager.instance.GetGoodDataById(unit.sold_goods_Id);
                goodRevivev += goodData.rewardPrise;
                energyPlus += 1;
                totalCoin += goodData.restockPrice* 2;
            }
        }
        // Clearing the list after counting keeps the same sales from being paid again on the next
        // settle.
        SuperMarketMgr.Instance.soldUnitDatas.Clear();

        if (!neadCallback)
        {
            LtLog.Info("game", "退出游戏结算 好评 : " + goodRevivev);
        }
        SuperMarketMgr.AddPrise(goodRevivev, neadCallback);
        // Energy is added only in Normal mode, below the burst threshold and outside a cooldown;
        // praise and coins are added either way.
        if (CanAddEnergy())
        {
            SuperMarketMgr.AddEnergy(energyPlus, neadCallback);
        }
        //存储好评、能量，并判断是否回调，在此可回调

        //发送离线收入的logAnalytics log
        LogAnalyticsManager.instance.SendGainLog(1000, 0, totalCoin, 0);

        InventoryHelper.AddItem("currency", "coin", totalCoin, "SaleGoods");
        // 增加金币数
        SuperMarketMgr.AddIncome(totalCoin);
        SendMarketPriseToServer();

        // Saved last so the coins, praise and cleared sale list are persisted together.
        SVGameManager.Instance.SaveUserBlob();
    }

    #endregion

    /// <summary>
    /// Static countdown in seconds used by ensureTargetBuy; setting ShouldEnsureTarget to false
    /// restarts it at 20.
    /// </summary>
    private static float ensureTargetRemain = 20f;
    #region camera

    /// <summary>
    /// 在缩放时维持照相机位置不变
    /// </summary>
    public static event Action<float, float, float> CameraPinchEvent;

    /// <summary>
    /// zoomRatio is multiplied into the HUD camera's orthographic size every frame. It eases toward
    /// zoomTarget, and a value of 1 leaves the size unchanged.
    /// </summary>
    float zoomTarget = 1f;
    float zoomRatio = 1f;
    /// <summary>
    /// SmoothDamp time for the zoom. Pinching sets 0.05 for a quick response; setZoom sets 0.45 for
    /// a slower glide.
    /// </summary>
    public float smoothZoom = 0.05f;

    float zoomVelocity;
    Camera huCamera;

    public static bool canPinch = true;

    #region touch

    /// <summary>
    /// Clearing the flag restarts the 20-second countdown. ensureTargetBuy sets it back to true
    /// when the countdown runs out.
    /// </summary>
    public static bool ShouldEnsureTarget
    {
        get { return shouldEnsureTarget; }
        set
        {
            shouldEnsureTarget = value;
            if (!shouldEnsureTarget)
            {
                ensureTargetRemain = 20;
            }
        }
    }

    private static bool shouldEnsureTarget;

    /// <summary>
    /// Counts down in deltaTime only while the flag is false. Once the time reaches zero it sets
    /// the flag back through the property.
    /// </summary>
    IEnumerator ensureTargetBuy()
    {
        while (true)
        {
            if (!ShouldEnsureTarget)
            {
                if (ensureTargetRemain > 0)
                {
                    ensureTargetRemain -= Time.deltaTime;
                }
                else if (ensureTargetRemain <= 0)
                {
                    ShouldEnsureTarget = true;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Backing field for handleGesture. The property's getter adds the dialog and network-tip
    /// checks on top of it.
    /// </summary>
    static bool _handleGesture = true;


    /// <summary>
    /// Set by any drag and cleared when a gesture expires; MarketDragBg reads it.
    /// </summary>
    [HideInInspector]
    public bool isDragging = false;

    /// <summary>
    /// Cleared when a gesture expires; nothing else in this class sets it.
    /// </summary>
    bool isDragCancelled = false;


    /// <summary>
    /// Applies the smoothed zoom and updates the auto-restock button flag once per frame, after the
    /// Update calls.
    /// </summary>
    void LateUpdate()
    {
        float deltaTime = Time.deltaTime;
        // Capping the step at 0.1 seconds keeps a long frame from pushing the zoom far past its
        // target.
        if (deltaTime > 0.1f) deltaTime = 0.1f; //10 fps
        // Smoothing is done with the capped deltaTime, and the zoom is applied only when it
        // differs from 1 by more than 0.001.
        zoomRatio = Mathf.SmoothDamp(zoomRatio, zoomTarget, ref zoomVelocity, smoothZoom, Mathf.Infinity, deltaTime);
        if (Mathf.Abs(1f - zoomRatio) > 0.001f) //防止噪声
        {
            if (huCamera == null) huCamera = SVUIManager.Instance.HudCamera;
            // The orthographic size is clamped to 1.1–2.8. For example, 2.0 times a ratio of 1.1
            // gives 2.2, while 2.7 times 1.1 is held at 2.8.
            huCamera.orthographicSize = Mathf.Clamp(huCamera.orthographicSize * zoomRatio, 1.1f, 2.8f);
            if (CameraPinchEvent != null) CameraPinchEvent.Invoke(huCamera.orthographicSize, 1.1f, 2.8f);
        }
        else
        {
            zoomVelocity = 0;
        }
        // The target relaxes back toward 1 at a rate of deltaTime*10, so the zoom stops soon after
        // pinching stops.
        zoomTarget = Mathf.Lerp(zoomTarget, 1f, deltaTime * 10f);
        // The restock flag is compared and set only when it changes, and only after StartAllLogic
        // has enabled the check.
        if (updateRestockTime)
        {
            if (SVTime.CurrentUnix() >= autoRestockTime && autoRestockTime != 0)
            {
                if (!allowRestock)
                {
                    allowRestock = true; //显示自动进货按钮
                }
            }
            else
            {
                if (allowRestock)
                {
                    allowRestock = false; //隐藏自动进货按钮
                }
            }
        }
    }

    /// <summary>
    /// Returns true without acting while handleGesture is false. Live pinch and drag events go to
    /// their handlers; any other live gesture returns false.
    /// </summary>
    public bool HandleGesture(SVGestureEvent gesture)
    {
        if (!handleGesture) return true;

        if (gesture.Phase != GesturePhase.Expire)
        {
            if (gesture is SVPinchEvent)
            {
                return HandlePinch(gesture as SVPinchEvent);
            }
            if (gesture is SVDragEvent)
            {
                return HandleDrag(gesture as SVDragEvent);
            }
        }
        else//for return false drag end event
        {
            // An expiring gesture ends the drag. An expiring drag returns true, and any other
            // expiring gesture returns false.
            isDragging = false;
            isDragCancelled = false;

            if (gesture is SVDragEvent)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets an exact zoom target with slower smoothing. The target still drifts back toward 1 each
    /// LateUpdate.
    /// </summary>
    public void setZoom(float z)
    {
        zoomTarget = z;
        smoothZoom = 0.45f;
    }

    /// <summary>
    /// The ratio is the previous distance over the current one, clamped to 0.85–1.15. For example,
    /// a current distance of 200 with a delta of 20 gives 0.9, which shrinks the orthographic size
    /// and zooms in.
    /// </summary>
    bool HandlePinch(SVPinchEvent gesture)
    {
        smoothZoom = 0.05f;
        zoomTarget = Mathf.Clamp((gesture.CurrentDistance - gesture.DistanceDelta) / gesture.CurrentDistance, 0.85f, 1.15f);
        return true;
    }


    /// <summary>
    /// Only records the drag; the camera is moved by MarketDragBg, which reads isDragging.
    /// </summary>
    bool HandleDrag(SVDragEvent gesture)
    {
        isDragging = true;
        return true;
    }



    #endregion

    #endregion

    /// <summary>
    /// A background touch only raises the click notification for other listeners.
    /// </summary>
    void BgOnTouch()
    {
        MarketNotifications.RaiseClickNewOperation();
    }
    /// <summary>
    /// Every 10 to 14 seconds (the integer Range excludes 15) it picks a random shelf that has no
    /// good and is idle. Its tip is created once, reused on later passes and tweened in again.
    /// </summary>
    IEnumerator DisplayRestockTip()
    {
        while (true)
        {
            //查找任一空的货架
            int index = UnityEngine.Random.Range(0, shelfList.Count);
            List<MarketShelf> empties = shelfList.FindAll(v => v.shelfOffer.cur_goodId == -1 && v.ShelfState() == MarketShelfState.NONE);
            if (empties != null && empties.Count > 0)
            {
                MarketShelf empty = empties[UnityEngine.Random.Range(0, empties.Count)];

                if (empty.cur_emptyPick == null)
                {
                    empty.cur_emptyPick = MarketHud.AddGuitarPick2Shelf(empty.shanXingPos.gameObject);
                    empty.cur_emptyPick.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    empty.cur_emptyPick.transform.localPosition = new Vector3(0f, -100f, -200f);
                    empty.cur_emptyPick.SetItemIcon("huoche");
                    empty.cur_emptyPick.Tip.text = "货架上没有商品";
                    empty.cur_emptyPick.Icon.transform.localScale = new Vector3(55f, 54f, 1f);
                }
                empty.cur_emptyPick.cur_shelf = empty;

                MarketTools.TweenIn(empty.cur_emptyPick.gameObject, Vector3.zero, new Vector3(0.7f, 0.7f, 0.7f), 0.3f);
            }
            // The pause is taken on a fresh random roll each pass.
            int seconds = UnityEngine.Random.Range(10, 15);
            yield return new WaitForSeconds(seconds);
        }

    }

    /// <summary>
    /// 重生垃圾
    /// </summary>
    /// <returns></returns>
    IEnumerator DisplayRubbish()
    {
        // Every 10 seconds a roll of 0–69 out of 0–99 (a 70% chance) spawns one rubbish, as long
        // as the count is below the cap and at least one pose is free.
        while (true)
        {
            int odds = UnityEngine.Random.Range(0, 100);
            if (odds < 70 && cur_RubbishNum < rubbish_Num && !rubsRootFull())
            {
                int poseIndex = UnityEngine.Random.Range(0, poses.Count);
                // Random retries until a free pose comes up. The rubsRootFull check above
                // guarantees that at least one exists.
                while (poses[poseIndex].transform.childCount > 0)
                {
                    poseIndex = UnityEngine.Random.Range(0, poses.Count);
                }
                GameObject rubbishObj = GameObject.Instantiate(rubbish.gameObject);
                rubbishObj.transform.parent = poses[poseIndex];
                rubbishObj.transform.localPosition = Vector3.zero;
                rubbishObj.transform.localScale = Vector3.one;
                cur_RubbishNum++;
                MarketRubbish _rubbish = rubbishObj.GetComponent<MarketRubbish>();
                if (_rubbish != null)
                {
                    // The pose's container gives the waypoint and direction used to reach this
                    // rubbish.
                    _rubbish.wayPoint = poses[poseIndex].gameObject.GetComponent<MarketRubbishContainer>().wayPoint;
                    _rubbish.robotDir = poses[poseIndex].gameObject.GetComponent<MarketRubbishContainer>().dir;
                    marketRubbishPool.Add(_rubbish);
                }
            }
            yield return new WaitForSeconds(10);
        }
    }

    /// <summary>
    /// True only when every pose already holds a child. An empty pose list also counts as full, so
    /// no rubbish spawns.
    /// </summary>
    private bool rubsRootFull()
    {
        for (int i = 0; i< poses.Count; i++)
        {
            if (poses[i].transform.childCount.Equals(0))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds the saved buyers with star -1 from the blob. It iterates over an array copy of the
    /// saved list.
    /// </summary>
    void RestoreNpcFromBlob()
    {
        MarketNpcBuyerUnit[] oldUnits = SuperMarketMgr.Instance.npcBuyerUnitDatas.ToArray();
        foreach (MarketNpcBuyerUnit npcUnit in oldUnits)
        {
            if (npcUnit.star != -1)
            {
                continue;
            }
            string RolePrefab = npcUnit.roleBuyerPrefabStr;
            MarketNpcBuyer startBuy = GenNpc<MarketNpcBuyer>(buyer);
            buyersPool.Add(startBuy);

            startBuy.RoleBuyerPrefab = RolePrefab;
            startBuy.targetShelf = Instance.shelfList.Find(v => v.shelfId == npcUnit.target_shelf_Id);
            startBuy.targetBuy = MarketConfManager.instance.markeGoods.Find(v => v.id == npcUnit.target_goods_Id);
            if (startBuy.targetShelf != null)
            {
                startBuy.targetPoint = startBuy.targetShelf.wayPoint;
            }
            // The exit waypoint is looked up by object name with GameObject.Find.
            startBuy.currentPoint = GameObject.Find(npcUnit.quitWayPoint).GetComponent<MarketPathWaypoint>();
            startBuy.transform.localPosition = npcUnit.localPos;
            startBuy.startState = npcUnit.buyerState;
            startBuy.hasPay = npcUnit.hasPay;

            // A restored buyer in the Null state stays inactive, so the pool can reuse it. Any
            // other buyer is shown and counted in NpcBuyerNumber_SelfMarket.
            if (startBuy.startState == BuyState.Null)
            {
                startBuy.gameObject.SetActive(false);
            }
            else
            {
                startBuy.gameObject.SetActive(true);
                MarketTools.NpcBuyerNumber_SelfMarket++;
            }
        }
    }

    /// <summary>
    /// The player's own spawner. It compares NpcBuyerNumber_SelfMarket with the cap for the current
    /// mode and adds at most one buyer per tick, reusing an inactive pooled buyer first.
    /// </summary>
    IEnumerator GenNpcBuyerRandomly()
    {
        while (true)
        {
            #region 生成消费者
            if (mode == MarketMode.Normal)//普通模式下生成具体数量的顾客
            {
                if (MarketTools.NpcBuyerNumber_SelfMarket < normal_npc_num)
                {
                    MarketNpcBuyer buyer = TryGetOneBuyer();
                    if (buyer == null)
                    {
                        buyersPool.Add(GenNpc<MarketNpcBuyer>(this.buyer));
                    }
                    else
                    {
                        buyer.PopOutPool();
                    }

                }

            }
            if (mode == MarketMode.Burst)//暴走模式下生成顾客
            {
                if (MarketTools.NpcBuyerNumber_SelfMarket < burst_npc_num)
                {
                    MarketNpcBuyer buyer = TryGetOneBuyer();
                    if (buyer == null)
                    {
                        buyersPool.Add(GenNpc<MarketNpcBuyer>(this.buyer));
                    }
                    else
                    {
                        buyer.PopOutPool();
                    }
                }
            }
            #endregion

            #region yield return

            // Unlike the visitor's spawner, this waits 2 to 4 seconds in both modes.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
            #endregion

        }
    }

    /// <summary>
    /// Returns the first inactive buyer. It returns null when the pool is empty or every buyer is
    /// active, and the caller then instantiates a new one.
    /// </summary>
    MarketNpcBuyer TryGetOneBuyer()
    {
        if (buyersPool.Count == 0)
        {
            return null;
        }
        return buyersPool.Find(v => !v.gameObject.activeSelf);
    }

    /// <summary>
    /// Same rule as TryGetOneBuyer for pedestrians: the first inactive one, or null.
    /// </summary>
    private MarketNpcPedestrain TryGetOnePedestrain()
    {
        if (PedestriansPool.Count == 0)
        {
            return null;
        }
        return PedestriansPool.Find(v => !v.gameObject.activeSelf);
    }

    /// <summary>
    /// Same rule for trucks. A null result makes DisPlayTruck build a new truck.
    /// </summary>
    private MarketTruckMove TryGetOneTruck()
    {
        if (TruckPool.Count == 0)
        {
            return null;

        }
        return TruckPool.Find(v => !v.gameObject.activeSelf);
    }
    /// <summary>
    /// Recomputes both caps from the stock total every frame, so selling or restocking changes how
    /// many buyers spawn.
    /// </summary>
    IEnumerator InspectorNpcBuyer()
    {
        while (true)
        {
            int marketShelfGoodNum = 0;
            foreach (MarketShelf shelf in shelfList)
            {
                if (shelf.cur_GoodsOffer != null)
                {
                    marketShelfGoodNum += shelf.cur_GoodsOffer.remainNum;
                }
            }
            MarketConfManager.instance.GetNoramlNpcNumByGoodsNum(marketShelfGoodNum,
                    SuperMarketMgr.Instance.mMarketLevel, out normal_npc_num, out burst_npc_num);

            // House_AddNum replaces the AddNum bonus that StartAllLogic applied once.
            normal_npc_num += MarketConst.House_AddNum;
            burst_npc_num += MarketConst.House_AddNum;

            yield return null;
        }
    }



    /// <summary>
    /// Drives the burst bar each frame. burstTime is the full duration, and mBurstRemainTime is
    /// lowered by smoothDeltaTime.
    /// </summary>
    IEnumerator GoAheadBurstTime(float burstTime)
    {
        while (true)
        {
            float remainTime = SuperMarketMgr.Instance.mBurstRemainTime;
            if (remainTime > 0 && MarketHud.Instance != null)
            {
                // For example, a 60-second burst with 15 seconds left gives 0.25. The effect sits
                // at the foreground's x plus a quarter of its x scale, minus 15.
                float remainTimeRatio = remainTime / burstTime;
                UISlider burstCounDown = MarketHud.Instance.burstCounDown;
                burstCounDown.sliderValue = remainTimeRatio;
                Transform trans = MarketHud.Instance.burstEffect.transform;
                trans.localPosition = new Vector3(burstCounDown.foreground.localPosition.x + burstCounDown.foreground.localScale.x * remainTimeRatio - 15, trans.localPosition.y, trans.localPosition.z);
                SuperMarketMgr.Instance.mBurstRemainTime -= Time.smoothDeltaTime;
                if (MarketHud.Instance.burstCounDown != null && !MarketHud.Instance.burstCounDown.gameObject.activeSelf)
                {
                    MarketHud.Instance.burstCounDown.gameObject.SetActive(true);
                }
            }
            else//是否切换模式为普通
            {
                // When time runs out, the bar is hidden, the energy cooldown starts and the mode
                // returns to Normal with a toast, which ends this coroutine.
                if (MarketHud.Instance.burstCounDown != null)
                {
                    MarketHud.Instance.burstCounDown.gameObject.SetActive(false);
                }
                Instance.ShowEnergyCdTips();
                ChangeMode(MarketMode.Normal, true, 0);
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The pedestrian cap is read once when the coroutine starts. Every 4 to 8 seconds at most one
    /// pedestrian is added or reused.
    /// </summary>
    IEnumerator DisPlayPedestrians()
    {
        int PedestrainNum = PedestrianNum();

        while (true)
        {
            if (MarketNpcPedestrain.npcPedestrainrNumber < PedestrainNum)
            {

                MarketNpcPedestrain newPedestrain = TryGetOnePedestrain();
                if (newPedestrain == null)
                {

                    PedestriansPool.Add(GenNpc<MarketNpcPedestrain>(this.Pedestrian));
                }
                else
                    newPedestrain.PopOutPool();
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 8f));
        }
    }
    /// <summary>
    /// The pedestrian cap; it always returns 10.
    /// </summary>
    private int PedestrianNum()
    {
            return 10;
    }
    /// <summary>
    /// Switches the mode and applies it to every NPC group, the HUD and the music pitch. autoChange
    /// only decides whether the end-of-burst toast is shown on the Normal branch.
    /// </summary>
    public void ChangeMode(MarketMode _mode, bool autoChange = true, int addTimes = 0)
    {
        mode = _mode;
        if (mode == MarketMode.Burst)
        {
            // The burst length is arrBurstAheadTime for this level plus addTimes. For example, a
            // table value of 60 with addTimes 10 runs for 70 seconds.
            StartCoroutine(GoAheadBurstTime(MarketConst.arrBurstAheadTime[((int)Instance.marketLevel) - 1] + addTimes));
            MarketHud.DisplayBurst(true);
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZBlackFridayStart"), 1.5f);
            // Starting a burst spends the whole energy bar: the stored value, the slider and the
            // HUD amount are all set to zero.
            SuperMarketMgr.Instance.mEnergy = 0;
            MarketNotifications.RaisePopularityChange(0);
            MarketHud.Instance.normalEnergyProgress.sliderValue = 0f;
            MarketHud.Instance.GetComponent<SVHud>().GetHudDisplayForResourceName("market_energy").tweenedAmount = 0;
            MarketHud.Instance.SetResourceAmount("market_energy", 0, 0);

            // Pooled buyers, the star buyer and every star fan speed up. The player's own buyers
            // get four times the animation speed and a speed of 180; other markets' buyers get 1.5
            // times the animation speed.
            foreach (MarketNpcBuyer b in buyersPool)
            {
                SetBuyerBurst(b);
            }

            if (MarketStarNpcBuyer.instance != null)
            {
                SetBuyerBurst(MarketStarNpcBuyer.instance);
			}

            foreach (MarketStarNpcFans fans in MarketStarNpcManager.instance.GetStarNpcs())
            {
                SetBuyerBurst(fans);
            }

            // Pedestrians get four times their current animation speed and a speed of 180; the
            // robot gets 2 and 200.
            foreach (MarketNpcPedestrain p in PedestriansPool)
            {
                p.animSpeed = p.animSpeed * 4;
                SetCurrentPlayingAnimationClip(p.Anim, p.animSpeed);
                p.speed = 180f;
            }

            if (Robot != null)
            {
                MarketNpcRobot mr = Robot.GetComponent<MarketNpcRobot>();
                if (mr != null)
                {
                    mr.animSpeed = 2f;
                    SetCurrentPlayingAnimationClip(mr.CurAnim, mr.animSpeed);
                    mr.speed = 200f;
                }
            }

            // Only shelves with a good and stock left are offered. Each pooled buyer is sent to a
            // random one of them.
            List<MarketShelf> useable = Instance.shelfList.FindAll(v => v.shelfOffer.cur_goodId != -1 && v.cur_GoodsOffer != null && v.cur_GoodsOffer.remainNum > 0);
            NotiFyAllBuyerBurst(useable, true);
        }
        else//普通
        {
            // Normal mode puts buyers, star NPCs and pedestrians back to animation speed 1 and a
            // speed of 67.5, and the robot back to 1 and 100.
            MarketHud.DisplayBurst(false);
            foreach (MarketNpcBuyer b in buyersPool)
            {
                SetBuyerUnburst(b);
            }

            if (MarketStarNpcBuyer.instance != null)
            {
                SetBuyerUnburst(MarketStarNpcBuyer.instance);
            }

            foreach (MarketStarNpcFans fans in MarketStarNpcManager.instance.GetStarNpcs())
            {
                SetBuyerUnburst(fans);
            }

            foreach (MarketNpcPedestrain p in PedestriansPool)
            {
                p.animSpeed = (p.gender == 0) ? 1f : 1f;
                SetCurrentPlayingAnimationClip(p.Anim, p.animSpeed);
                p.speed = 67.5f;
            }

            if (Robot != null)
            {
                MarketNpcRobot mr = Robot.GetComponent<MarketNpcRobot>();
                if (mr != null)
                {
                    mr.animSpeed = 1f;
                    SetCurrentPlayingAnimationClip(mr.CurAnim, mr.animSpeed);
                    mr.speed = 100f;
                }
            }

            // Clearing the end time keeps GetServerDate from resuming the burst on the next entry.
            SuperMarketMgr.Instance.mBurstEndTime = 0;
            if (autoChange)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZBlackFridayEnd"), 1.5f);
            }
            MarketHud.Instance.normalEnergyProgress.GetComponent<HudEnergyDisplay>().boxCollider.SetActive(false);

        }

        SetBGMusicPitch(_mode);
    }

    /// <summary>
    /// Resets a buyer to the normal animation speed of 1 and a speed of 67.5; the gender test gives
    /// 1 either way.
    /// </summary>
    static void SetBuyerUnburst(MarketNpcBuyer buyer)
    {
        buyer.animSpeed = (buyer.gender == 0) ? 1f : 1f;
        SetCurrentPlayingAnimationClip(buyer.Anim, buyer.animSpeed);
        buyer.speed = 67.5f;
    }

    /// <summary>
    /// Buyers from the player's own market get four times their animation speed and a speed of 180.
    /// Buyers from other markets get 1.5 times the animation speed and keep 67.5.
    /// </summary>
    static void SetBuyerBurst(MarketNpcBuyer buyer)
    {
        if (buyer.InMarket_Self)
        {
            buyer.animSpeed = buyer.animSpeed * 4;
            buyer.speed = 180f;
        }
        else
        {
            buyer.animSpeed = buyer.animSpeed * 1.5f;
            buyer.speed = 67.5f;
        }
        SetCurrentPlayingAnimationClip(buyer.Anim, buyer.animSpeed);
    }




    /// <summary>
    /// Sets the speed of every state in the Animation, not only the one playing; a null Animation
    /// is ignored.
    /// </summary>
    public static void SetCurrentPlayingAnimationClip(Animation ani, float animSpeed = 1)
    {
        if (ani != null)
        {
            foreach (AnimationState state in ani)
            {
                state.speed = animSpeed;
            }
        }
    }
    //计算顾客当前付款排队的位置
    public Vector3 ComputePositionInQueue(MarketNpcBuyer buyer)
    {
        // A lone buyer keeps its current spot. Otherwise buyer i is placed 40*i units from the
        // front buyer along cashierQueueDirection; for example, index 2 is 80 units back.
        if (buyersPayQueue.Count == 1)
        {
            return buyer.transform.localPosition;
        }
        Vector3 pos = Vector3.zero;
        int Index = buyersPayQueue.IndexOf(buyer);
        pos = buyersPayQueue[0].transform.localPosition + MarketConst.cashierQueueDirection * 40f * Index;
        return pos;
    }

    /// <summary>
    /// Appends to the back of the queue; no duplicate check is made.
    /// </summary>
    public void PushNpcInPayQueue(MarketNpcBuyer buyer)
    {
        buyersPayQueue.Add(buyer);
    }

    /// <summary>
    /// Returns and removes the front buyer, or null when the queue is empty or the front entry is
    /// null.
    /// </summary>
    public MarketNpcBuyer PopNpcFromPayQueue()
    {
        if (buyersPayQueue.Count == 0)
        {
            return null;
        }
        MarketNpcBuyer buyer = buyersPayQueue[0];
        if (buyer == null)
        {
            return null;
        }
        // The queue is repositioned before the front is removed. Because it uses index-1, each
        // buyer behind moves one slot up: with A, B, C, B is sent to A's spot and C 40 units
        // behind it, and then A leaves.
        RepositionPayQueue();
        buyersPayQueue.Remove(buyer);
        return buyer;
    }

    public void RepositionPayQueue()
    {
        foreach (MarketNpcBuyer npc in buyersPayQueue)
        {
            // Skips the front buyer and sets the others' queue targets. This casts each buyer's
            // current state to BuyerPayQueue, so every queued buyer must be in that state.
            int index = buyersPayQueue.IndexOf(npc);
            if (index == 0)
            {
                continue;
            }
            ((BuyerPayQueue)npc.cur_State).queueTargetPosition = buyersPayQueue[0].transform.localPosition + MarketConst.cashierQueueDirection * 40f * (index - 1);
        }
    }

    /// <summary>
    /// A buyer may pay when the queue is empty or when it is at the front.
    /// </summary>
    public bool canPayFromPayQueue(MarketNpcBuyer buyer)
    {
        if (buyersPayQueue.Count == 0) return true;
        return buyersPayQueue.IndexOf(buyer) == 0;
    }

    /// <summary>
    /// Returns the first inactive wallet of the player's own market, or null when every wallet is
    /// in use.
    /// </summary>
    public static MarketNpcWallet GetOneWllet()
    {
        return Instance.walletsPool.Find(delegate(MarketNpcWallet wallet) { return !wallet.gameObject.activeSelf; });
    }
    /// <summary>
    /// Adds a wallet to the player's own pool so GetOneWllet can hand it out once it is inactive.
    /// </summary>
    public static void PushOneWllet(MarketNpcWallet wallet)
    {

        Instance.walletsPool.Add(wallet);

    }
    /// <summary>
    /// Sends buyers to a hot-selling shelf. A buyer is redirected only when its path to the shelf
    /// can be recomputed, and the count is checked with &lt;=. For example, with 2 goods left the
    /// counts 0, 1 and 2 pass, so three buyers are redirected before the loop breaks.
    /// </summary>
    public static void NotiFyAllBuyerHotSell(MarketShelf hotSellShlef)
    {
        int sellingRemains = hotSellShlef.cur_GoodsOffer.remainNum;
        int temprestSelling = 0;
        foreach (MarketNpcBuyer b in Instance.buyersPool)
        {
            // ReComputePath is called before the count check, so the path is recomputed for each
            // buyer the loop reaches.
            if (b.ReComputePath(hotSellShlef.wayPoint) && temprestSelling <= sellingRemains)
            {
                b.targetShelf = hotSellShlef;
                b.targetBuy = hotSellShlef.cur_GoodsConf;
                temprestSelling++;
            }
            if (temprestSelling > sellingRemains)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Does nothing unless burst is true and the list has shelves. Each pooled buyer then gets a
    /// random shelf from the list if a path to it can be found.
    /// </summary>
    public static void NotiFyAllBuyerBurst(List<MarketShelf> lstMarketShelf, bool burst)
    {
        if (burst == true && lstMarketShelf != null && lstMarketShelf.Count > 0)
        {
            foreach (MarketNpcBuyer b in Instance.buyersPool)
            {
                int index = UnityEngine.Random.Range(0, lstMarketShelf.Count);
                MarketShelf ms = lstMarketShelf[index];
                if (b.ReComputePath(ms.wayPoint))
                {
                    b.targetShelf = ms;
                    b.targetBuy = ms.cur_GoodsConf;
                }

            }
        }

    }

    /// <summary>
    /// Works out the seconds spent away from the QUIT or HOME timestamp and clears that stamp so
    /// the same absence is not sold twice. A missing stamp ends the call.
    /// </summary>
    public void HandleOfflineSold(OfflineType type)
    {
        if (shelfList == null) return;
        if (type == OfflineType.QUIT)
        {
            if (SuperMarketMgr.Instance.mOfflineTime <= 0) return;
            offlineTimes = (int)(SVTime.CurrentUnix() - SuperMarketMgr.Instance.mOfflineTime);
            LtLog.Info("game", "离线时间QUIT：" + offlineTimes);
            SuperMarketMgr.Instance.mOfflineTime = 0;
        }
        else if (type == OfflineType.HOME)
        {
            if (SuperMarketMgr.Instance.mPauseTime <= 0) return;
            offlineTimes = (int)(SVTime.CurrentUnix() - SuperMarketMgr.Instance.mPauseTime);
            LtLog.Info("离线时间HOME：" + offlineTimes);
            SuperMarketMgr.Instance.mPauseTime = 0;
        }
        if (MarketOfflineManager.Instance != null)
        {
            // One sale attempt is made for each full sellDuration beyond offlineTimeMin. For
            // example, 3700 seconds away with a minimum of 100 and a duration of 60 gives 60
            // attempts. Selling stops early once an attempt finds nothing to sell.
            if (offlineTimes > MarketOfflineManager.Instance.offlineTimeMin)
            {
                int tempTimes = offlineTimes - MarketOfflineManager.Instance.offlineTimeMin;
                int Times = tempTimes / MarketOfflineManager.Instance.sellDuration;
                if (Times > 0)
                {
                    for (int i = 0; i < Times; i++)
                    {
                        if (!OfflineSellByTime())
                        {
                            break;
                        }
                    }
                }
            }
        }

    }

    public bool OfflineSellByTime()
    {
        // Returns true unless nothing could be sold. A roll of 60–99 (40%) skips this minute but
        // still returns true, so HandleOfflineSold keeps going.
        bool sold = false;

        //按照1分钟为单位收入计算 ， 60% 概率销售
        if (UnityEngine.Random.Range(0, 100) >= 60)
        {
            return true;
        }

        List<MarketShelf> shelfNotNull = new List<MarketShelf>();
        List<MarketGoodConf> soldGoods = new List<MarketGoodConf>();
        MarketShelf soldItemShelf = null;
        MarketGoodConf soldGoodConf = null;
        // Collects the stocked shelves. A good stocked on two shelves is listed twice, which
        // doubles its weight in the draw below.
        foreach (var shelf in shelfList)
        {
            if (shelf.shelfOffer.cur_goodId != -1 && shelf.cur_GoodsOffer != null && shelf.cur_GoodsOffer.remainNum > 0)
            {
                shelfNotNull.Add(shelf);
                soldGoods.Add(MarketConfManager.instance.GetGoodDataById(shelf.shelfOffer.cur_goodId));
            }
        }

        if (soldGoods.Count > 0)
        {
            // Weighted draw by categoryRate. With rates 10 and 30, a roll of 25 passes the first
            // cumulative total of 10 and lands on the second at 40.
            int totalRate = 0;
            int rateItem = 0;
            int rateRandom = 0;
            foreach (MarketGoodConf good in soldGoods)
            {
                totalRate += good.categoryRate;
            }
            rateRandom = UnityEngine.Random.Range(0, totalRate);
            foreach (MarketGoodConf good in soldGoods)
            {
                rateItem += good.categoryRate;
                if (rateRandom < rateItem)
                {
                    soldGoodConf = good;
                    break;
                }
            }
            // When all rates are zero, Range(0, 0) gives 0, no cumulative total exceeds it and
            // nothing is chosen, so the minute is skipped.
            if (soldGoodConf == null)
            {
                return true;
            }
            // A random shelf holding the chosen good loses one item. Its praise and sell price go
            // to the offline totals.
            List<MarketShelf> SelectShelfNotNull = shelfNotNull.FindAll(v => v.shelfOffer.cur_goodId == soldGoodConf.id);
            soldItemShelf = SelectShelfNotNull[UnityEngine.Random.Range(0, SelectShelfNotNull.Count)];
            soldItemShelf.cur_GoodsOffer.remainNum -= 1;
            soldItemShelf.RefreshGoodsNum();
            //积分
            MarketDataManager.Instance.offline_prise += soldItemShelf.cur_GoodsConf.rewardPrise;
            //金币
            MarketDataManager.Instance.offline_coins += soldItemShelf.cur_GoodsConf.sellPrice;
            // The last item clears the shelf: its state becomes NONE, the hot-sell bubble and
            // effect are destroyed, and its price and good id are reset.
            if (soldItemShelf.cur_GoodsOffer.remainNum == 0)
            {
                soldItemShelf.shelfOffer.state = MarketShelfState.NONE;
                if (soldItemShelf.cur_HotsellQipao != null)
                {
                    GameObject.DestroyImmediate(soldItemShelf.cur_HotsellQipao);
                }
                if (soldItemShelf.cur_HotsellEffect != null)
                {
                    GameObject.DestroyImmediate(soldItemShelf.cur_HotsellEffect);
                }
                soldItemShelf.cur_GoodsOffer.sellingPrice = 0;
                soldItemShelf.shelfOffer.cur_goodId = -1;
            }
            sold = true;
        }
        else
        {
            // With every shelf empty, an owned robot sells one item straight from storage, taken
            // from the first shelf whose goods are stored. Otherwise false ends offline selling.
            if (SuperMarketMgr.Instance.RobotAlreadyBuy)
            {
                for (int i = 0; i < shelfList.Count; i++)
                {
                    MarketGoodConf goodConf = shelfList[i].GetGoodsHaveStorage();
                    if (goodConf != null)
                    {
                        StoreHouseManager.removeFromStorage(goodConf);
                        MarketDataManager.Instance.offline_prise += goodConf.rewardPrise;
                        MarketDataManager.Instance.offline_coins += goodConf.sellPrice;
                        sold = true;
                        break;
                    }
                }

            }

        }
        return sold;
    }

    /// <summary>
    /// 闲逛的，顾客
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="prefab"></param>
    /// <returns></returns>
    public T GenNpc<T>(GameObject prefab) where T : MonoBehaviour
    {
        T ret = null;
        // The NPC is added under this object with NGUITools and then moved under PathMgr.Huojia.
        // The child transforms are listed first, every one is put on the UI layer, and the scale
        // is reset to one.
        ret = NGUITools.AddChild(this.gameObject, prefab).GetComponent<T>();
        Transform[] list = ret.GetComponentsInChildren<Transform>();
        ret.transform.parent = PathMgr.Huojia;
        foreach (Transform child in list)
        {
            child.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        ret.transform.localScale = Vector3.one;
        return ret;
    }
    /// <summary>
    /// Static shortcut to the mode of the player's own market.
    /// </summary>
    public static MarketMode Mode()
    {
        return Instance.mode;
    }

    /// <summary>
    /// Energy may grow only in Normal mode, below the burst threshold and after any cooldown has
    /// finished.
    /// </summary>
    public static bool CanAddEnergy()
    {
        return (Instance.mode == MarketMode.Normal)
                    && (SuperMarketMgr.Instance.mEnergy < MarketConst.burstNeedEnergy)
                    && Instance.energyCdComplete;
    }
    /// <summary>
    /// Sets the cooldown length for this market's level and starts the countdown.
    /// </summary>
    public void ShowEnergyCdTips()
    {
        energyCdTime = MarketConst.arrEnergyCdTime[((int)marketLevel) - 1];
        StartCoroutine(EnergyTimeDowmDelay());
    }

    /// <summary>
    /// Updates the label once per second. For example, 3 shows 3, 2 and 1 before energy can be
    /// gained again. A starting value of zero or less restores the HUD at once.
    /// </summary>
    IEnumerator EnergyTimeDowmDelay()
    {
        while (energyCdTime > 0)
        {
            energyCdComplete = false;
            MarketHud.Instance.energyCdTips.SetActive(true);
            MarketHud.Instance.normalEnergyProgress.gameObject.GetComponent<HudEnergyDisplay>().AmountLabel.gameObject.SetActive(false);
            MarketHud.Instance.energyCdTips.transform.Find("label").gameObject.GetComponent<UILabel>().text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZSecondRefill"), energyCdTime);
            MarketHud.Instance.energyCdTips.transform.Find("label_tips").gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
            energyCdTime--;
        }
        energyCdComplete = true;
        MarketHud.Instance.energyCdTips.SetActive(false);
        MarketHud.Instance.normalEnergyProgress.gameObject.GetComponent<HudEnergyDisplay>().AmountLabel.gameObject.SetActive(true);
    }



    /// <summary>
    /// Loads the clip from Resources at path plus name. A missing clip is skipped without playing
    /// anything.
    /// </summary>
    public void PlaySound(string soundName, string path = "Sounds/TinyFarmSound/")
    {
        AudioClip audio = Resources.Load(path + soundName) as AudioClip;
        if (audio != null) NGUITools.PlaySound(audio);
    }

    /// <summary>
    /// After 0.5 seconds the coin sound plays five times, 0.2 seconds apart, so the last one plays
    /// at 1.5 seconds.
    /// </summary>
    public IEnumerator PlayCoinSoundDealy()
    {
        yield return new WaitForSeconds(0.5f);
        int index = 0;
        while (index < 5)
        {
            yield return new WaitForSeconds(0.2f);
            PlaySound("jinbi");
            index++;
        }
    }
    public void PlayCoinSound()
    {
        StartCoroutine(PlayCoinSoundDealy());
    }

    /// <summary>
    /// Caches the SoundManager object under key 0, so GameObject.Find runs only once.
    /// </summary>
    private Dictionary<int, GameObject> soundManagerPool = new Dictionary<int, GameObject>();
    /// <summary>
    /// Raises the pitch of the two named ambience clips to 1.2 in Burst mode and returns it to 1 in
    /// Normal mode; other sources are left alone.
    /// </summary>
    private void SetBGMusicPitch(MarketMode marketMode)
    {
        GameObject SoundManagerObj = null;
        if (soundManagerPool.Count > 0)
        {
            SoundManagerObj = soundManagerPool[0];
        }
        else
        {
            SoundManagerObj = GameObject.Find("SoundManager").gameObject;
            soundManagerPool.Add(0, SoundManagerObj);
        }
        List<AudioSource> audiosource = new List<AudioSource>();
        audiosource.AddRange(SoundManagerObj.GetComponents<AudioSource>());
        if (audiosource == null || audiosource.Count == 0)
        {
            return;
        }
        foreach (AudioSource audio in audiosource)
        {
            if (audio.clip != null)
            {
                if (audio.clip.name.Equals("FV2M_Music_Ambience_Short_Mono") || audio.clip.name.Equals("FV2M_Music_Ambience_Short_Mono_kor"))
                {
                    audio.pitch = (MarketMode.Normal == marketMode) ? 1f : 1.2f;
                }
            }
        }
    }

    /// <summary>
    /// 每次打开市场的时候，就把力一带进去
    /// </summary>
    private void InitLiyiGirl()
    {
        // Needs the parent set in the inspector. A new copy is instantiated each time the player's
        // own market starts, keeping the prefab's scale.
        if (m_LiyiParent == null)
        {
            return;
        }
        GameObject obj = SVAssetManager.Load<GameObject>("prefabs/characters/Role_Liyi_Girl");
        m_LiyiGirlObj = GameObject.Instantiate(obj);
        m_LiyiGirlObj.transform.parent = m_LiyiParent;
        m_LiyiGirlObj.transform.localPosition = Vector3.zero;
        m_LiyiGirlObj.transform.localScale = obj.transform.localScale;
        m_LiyiGirlObj.transform.localRotation = Quaternion.identity;
        m_LiyiGirlObj.SetActive(true);
    }
    /// <summary>
    /// Spawns the robot once, with the same parenting, layer and scale steps as GenNpc.
    /// </summary>
    public void RobotLoad()
    {
        if (Robot != null)
        {
            return;
        }
        Robot = NGUITools.AddChild(this.gameObject, NpcRobot);
        Robot.transform.parent = PathMgr.Huojia;
        Transform[] list = Robot.GetComponentsInChildren<Transform>();
        foreach (Transform child in list)
        {
            child.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        Robot.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Rebuilds the auto-restock list. The robot check afterwards does nothing further.
    /// </summary>
    public void RobotRestock()
    {
        InitAutoRestockDetails();
        if (Robot == null)
        {
            return;
        }
    }
    /// <summary>
    /// A random entry, or null when the list is empty.
    /// </summary>
    public AutoRestockDetail GetAutoRestockDetail()
    {
        if (autoRestockDetails == null || autoRestockDetails.Count == 0)
        {
            return null;
        }
        return autoRestockDetails[UnityEngine.Random.Range(0, autoRestockDetails.Count)];
    }

    /// <summary>
    /// Picks the entry with the fewest path nodes from currentPoint. An entry replaces the current
    /// best when its count is less than or equal, so ties go to the later entry. Each iteration
    /// runs two path searches.
    /// </summary>
    public AutoRestockDetail GetAutoRestockDetailNear(ICharacter character, MarketPathWaypoint currentPoint)
    {


        if (autoRestockDetails == null || autoRestockDetails.Count == 0)
        {
            return null;
        }
        AutoRestockDetail detail = autoRestockDetails[0];
        for (int i = 0; i < autoRestockDetails.Count; i++)
        {
            List<MarketPathWaypoint> oldway = MarketPathFinder.GetPathNodes(character, currentPoint, (MarketPathWaypoint)autoRestockDetails[i].TargetShelf.wayPoint, minPath: true);
            List<MarketPathWaypoint> way = MarketPathFinder.GetPathNodes(character, currentPoint, (MarketPathWaypoint)detail.TargetShelf.wayPoint, minPath: true);
            if (oldway.Count <= way.Count)
            {
                detail = autoRestockDetails[i];
            }
        }
        return detail;
    }

    /// <summary>
    /// Lists every shelf that is empty and idle and whose goods are in storage. It fills
    /// autoRestockDetails and returns a separate list holding the same entries.
    /// </summary>
    public List<AutoRestockDetail> InitAutoRestockDetails()
    {

        autoRestockDetails.Clear();
        List<AutoRestockDetail> canUse = new List<AutoRestockDetail>();
        if (shelfList != null && shelfList.Count > 0)
        {
            for (int i = 0; i < shelfList.Count; i++)
            {
                if (shelfList[i].shelfOffer != null && shelfList[i].shelfOffer.cur_goodId == -1 && shelfList[i].shelfOffer.state == MarketShelfState.NONE)
                {
                    MarketGoodConf goodConf = shelfList[i].GetGoodsHaveStorage();
                    if (goodConf != null)
                    {
                        AutoRestockDetail detail = new AutoRestockDetail();
                        detail.TargetShelf = shelfList[i];
                        detail.TargetGoods = goodConf;
                        autoRestockDetails.Add(detail);
                        canUse.Add(detail);
                    }
                }
            }
        }
        return canUse;
    }

    /// <summary>
    /// Sets autoRestockTime to now, so LateUpdate shows the auto-restock button on its next check.
    /// </summary>
    void setAutoRestockTime()
    {
        

            autoRestockTime = SVTime.CurrentUnix();
    }
    /// <summary>
    /// Player input sets the restock time to now again through setAutoRestockTime.
    /// </summary>
    void PlayerControlCallback()
    {
        setAutoRestockTime();
    }
    /// <summary>
    /// Buying the robot spawns it at once; RobotLoad ignores a second call.
    /// </summary>
    void BuyRobotCallback()
    {
        RobotLoad();
    }
    /// <summary>
    /// After Destroy, Unity compares the object as null, so a later RobotLoad can spawn a new
    /// robot.
    /// </summary>
    void RobotExpireCallback()
    {
        if (Robot != null)
        {
            Destroy(Robot);
        }
    }
    /// <summary>
    /// A random point from this list, or null when it is empty.
    /// </summary>
    public List<MarketWaypoint> robotWalkWayPoints = new List<MarketWaypoint>();
    public MarketWaypoint GetRobotWalkWayPoint()
    {
        if (robotWalkWayPoints != null && robotWalkWayPoints.Count > 0)
        {
            return robotWalkWayPoints[UnityEngine.Random.Range(0, robotWalkWayPoints.Count)];
        }
        return null;
    }

    public void CameraFollow(GameObject target, float second = 0.5f, bool lockTarget = false, Action callback = null, bool changeCameraSize = false, float oldCameraSize = 2f, float targetCameraSize = 1.1f)
    {
        // Adds MarketSpringBg to the first MarketDragBg found when none exists yet. The market
        // mask is raised even when no spring background could be set up.
        if (MarketSpringBg.instance == null)
        {
            MarketDragBg bg = GameObject.FindObjectOfType(typeof(MarketDragBg)) as MarketDragBg;
            if (bg != null)
            {
                bg.gameObject.AddComponent<MarketSpringBg>();
            }
        }
        if (MarketSpringBg.instance != null)
        {
            MarketSpringBg.instance.DoAction(target, second, lockTarget, callback, changeCameraSize, oldCameraSize, targetCameraSize);
        }
        MarketNotifications.RaiseMarketMask(true);
    }

    /// <summary>
    /// 获取出生点
    /// </summary>
    /// <returns></returns>
    public MarketWaypoint GetBornPoint()
    {
        // On a roll of 0–79 out of 0–99 (80%), or when no house is built, a random BornPos is
        // used. Otherwise a random built house's waypoint is used; for example, a roll of 85 with
        // two built houses picks one of them.
        MarketWaypoint bornPoint = null;

        List<MarketWaypoint> bornWayPoint = new List<MarketWaypoint>();
        List<MarketWaypoint> houseList = new List<MarketWaypoint>();

        for (int i = 0; i < BornPos.Count; i++)
        {
            bornWayPoint.Add(BornPos[i]);
        }

        if (MarketHousesManager.Instance != null)
        {
            List<MarketHouseControl> houses = MarketHousesManager.Instance.GetMarketHouses();
            if (houses != null && houses.Count > 0)
            {
                for (int k = 0; k < houses.Count; k++)
                {
                    if (houses[k].HouseData.level > 0)
                    {
                        houseList.Add(houses[k].wayPoint);
                    }
                }
            }
        }

        if ((UnityEngine.Random.Range(0, 100) < 80) || houseList.Count == 0)
            bornPoint = bornWayPoint[UnityEngine.Random.Range(0, bornWayPoint.Count)];
        else
            bornPoint = houseList[UnityEngine.Random.Range(0, houseList.Count)];


        return bornPoint;
    }

    /// <summary>
    /// Picks only from houses with a level above zero, read from MarketHousesManager when it
    /// exists.
    /// </summary>
    public MarketWaypoint GetBornPointOnlyHouse()
    {
        MarketWaypoint bornPoint = null;
        List<MarketWaypoint> houseList = new List<MarketWaypoint>();
        if (MarketHousesManager.Instance != null)
        {
            List<MarketHouseControl> houses = MarketHousesManager.Instance.GetMarketHouses();
            if (houses != null && houses.Count > 0)
            {
                for (int k = 0; k < houses.Count; k++)
                {
                    if (houses[k].HouseData.level > 0)
                    {
                        houseList.Add(houses[k].wayPoint);
                    }
                }
            }
        }
        bornPoint = houseList[UnityEngine.Random.Range(0, houseList.Count)];
        return bornPoint;
    }

    /// <summary>
    /// Set by StartAllLogic while the first restock quest holds the setup back.
    /// </summary>
    private bool outFromFtue = false;
    
    /// <summary>
    /// 升级的时候直接销毁市场
    /// </summary>
    public void DestroyMarket(float duration)
    {
        // Closes the market dialog after the delay. WaitForSeconds uses scaled time, so a paused
        // time scale delays the close.
        StartCoroutine(destroyMarketDelay(duration));
    }

    private IEnumerator destroyMarketDelay(float duration)
    {
        yield return new WaitForSeconds(duration);
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }

    /// <summary>
    /// Every 14 to 18 seconds either builds a new truck, whose Setup starts its first trip, or
    /// sends an idle pooled truck along a random path.
    /// </summary>
    private IEnumerator DisPlayTruck()
    {

        while (true)
        {
            MarketTruckMove truck = TryGetOneTruck();
            if (truck == null)
            {
                TruckPool.Add(GenerateTruck());
            }
            else
            {
                GameObject[] points = truckpath[UnityEngine.Random.Range(0, truckpath.Length)].pathitems;
                truck.popTruck(points);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(14f, 18f));
        }
    }
    /// <summary>
    /// Random prefab and random path. The truck starts at the local position of the path's first
    /// point under TruckParent.
    /// </summary>
    private MarketTruckMove GenerateTruck()
    {
        MarketTruckMove truck = UnityEngine.Object.Instantiate(truckPrefab[UnityEngine.Random.Range(0, truckPrefab.Length)]).GetComponent<MarketTruckMove>();
        GameObject[] points = truckpath[UnityEngine.Random.Range(0, truckpath.Length)].pathitems;
        truck.Setup(points);
        truck.transform.SetParent(TruckParent);
        truck.transform.localScale = Vector3.one;
        truck.transform.localPosition = points[0].transform.localPosition;
        return truck;
    }


    /// <summary>
    /// 获取空货架
    /// </summary>
    /// <param name="conf"></param>
    /// <returns></returns>
    public MarketShelf GetShelfEmpty(MarketGoodConf conf)
    {
        // Returns null in visit mode. Otherwise it returns the first shelf of the good's kind that
        // is idle and has no good, or null when there is none.
        if (MarketHud.isVisitMode)
        {
            return null;
        }
        MarketShelf useShelf = null;
        if (shelfList != null && shelfList.Count > 0)
        {
            for (int i = 0; i < shelfList.Count; i++)
            {
                MarketShelfData shelfData = shelfList[i].shelfOffer;
                if (shelfData != null
                    && shelfData.kind.Equals(conf.kind)
                    && shelfData.state == MarketShelfState.NONE
                    && shelfData.cur_goodId == -1)
                {
                    useShelf = shelfList[i];
                    break;
                }
            }
        }
        return useShelf;
    }


    /// <summary>
    /// Returns null in visit mode. Among shelves that can be upgraded, it prefers the first one at
    /// level targetLevel-1 and falls back to the first upgradable shelf; for example, targetLevel 3
    /// prefers a level-2 shelf. It returns null when none can be upgraded.
    /// </summary>
    public MarketShelf GetShelfUpGrade(int targetLevel)
    {
        if (MarketHud.isVisitMode)
        {
            return null;
        }
        MarketShelf useShelf = null;
        List<MarketShelf> upgradeList = new List<MarketShelf>();
        if (shelfList != null && shelfList.Count > 0)
        {
            for (int i = 0; i < shelfList.Count; i++)
            {
                if (shelfList[i].CanUpGrade())
                {
                    upgradeList.Add(shelfList[i]);
                }
            }
        }
        if (upgradeList != null && upgradeList.Count > 0)
        {
            for (int i = 0; i < upgradeList.Count; i++)
            {
                if ((int)upgradeList[i].shelfOffer.level == targetLevel - 1)
                {
                    useShelf = upgradeList[i];
                    break;
                }

            }
            if (useShelf == null)
            {
                useShelf = upgradeList[0];
            }
        }
        return useShelf;
    }
}
