/*
 * Handles the farm game's social and network side from a single scene behaviour. Awake registers
 * the "isOnline" expression and subscribes to engine events, and Start publishes the static
 * instance that the static helpers depend on. Update checks the heartbeat every 20 seconds and
 * flushes queued log entries while online. When all entities have loaded, the code uploads player
 * data, starts a chain of shop file downloads, fetches friends for stealing, and starts coroutines
 * that wait for the server and keep resending data. Currency spends become consume-type logs
 * chosen by the reason prefix, and the player's stealable entities are gathered into the shared
 * builder sb.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LT.Zdk;
using LTNet.NetAssist;
using LTNet;
using LTNet.NetMessages;
using FarmLib;
using System.IO;
using LitJson;
using DalsaVan;
/// <summary>
/// 处理和好友请求相关的网络逻辑
/// </summary>
public partial class SocialNet : MonoBehaviour
{
    /// <summary>
    /// Set in Start, not Awake, so the request_* helpers and Request4WebWithWWW, which go through
    /// it to start coroutines, only work after Start has run.
    /// </summary>
    private static SocialNet instance;

    public const int GameID = 5065; //bear:5065，string：10001
    public const int GameID_GP = 100046;
    /// <summary>
    /// Time of the next heartbeat. Start sets it to now so the first Update polls at once, and
    /// later polls come 20 seconds apart.
    /// </summary>
    private DateTime nextPoll;
    /// <summary>
    /// Start puts the first log flush at least 10 seconds after startup. Later flushes come every
    /// 20 seconds, but only while online and while entries are pending.
    /// </summary>
    private DateTime nextLog;

    public static string webip = "game-cn.example";
    public static string webHost = "game-cn.example";

    public static string webipAbroad = "game-global.example";
    public static string webHostAbroad = "game-global.example";
    public static string resUrl = "http://res.example/";

    public const int HTTP_TIME_OUT_SECONDS = 6;
    public static string ip
    {
        get
        {
            if (GoogleSymble.isGoogle || GameCenter.iOSAboard)
            {
                return "http://" + webipAbroad + "";
            }
            return "http://" + webip + ":8080";
        }
    }

    /// <summary>
    /// A static initializer computes this once, so the URL keeps whatever ip returned at that
    /// moment even if the region flags change later.
    /// </summary>
    public static string WEB_URL = ip + "/BearFarm/Bear";
    public static string playerKey = "LtPlayerKey";
    /// <summary>
    /// Zero means not loaded yet, so the first get reads the stored string. If the stored string
    /// fails to parse, TryParse leaves 0 and the read is tried again on each get. The setter
    /// compares through the getter, so the stored value is loaded before comparing, and it writes
    /// and saves PlayerPrefs only when the value really changes.
    /// </summary>
    public static ulong UserID
    {
        get
        {
            if (_userId == default(ulong) && PlayerPrefs.HasKey(playerKey))
            {
                ulong.TryParse(PlayerPrefs.GetString(playerKey, "0"), out _userId);
            }
            return _userId;
        }
        set
        {
            if (UserID != value)
            {
                _userId = value;
                PlayerPrefs.SetString(playerKey, _userId.ToString());
                PlayerPrefs.Save();
            }
        }
    }

    public static bool isOnline; //是否联网
    public static Action ToRegisterEvent;//没有角色时的事件
    public static bool IsOpenPayConfirm = true;//是否打开付款框
    public static bool IsOpenGift = true;

    private static ulong _userId = 0;
    /// <summary>
    /// sendWithCheck resets this to empty, and a non-empty value holds the first failure message.
    /// checkRequestForErrors with isTip false fills it only while it is empty, so an earlier
    /// message is never overwritten.
    /// </summary>
    public static string sendWithCheckResult = string.Empty;//记录Socket发送失败的结果
    public static UInt32 cid; //客户号
    public static UInt32 eid; //账号id
    private DateTime loginTime; //登陆时间

    [HideInInspector]
    public UIAtlas LoadedAtlas;
    private bool isStoreDownloadErrorExist = false;
    private static string helpBuilding = "Windmill_01Pastry_Oven_01Dairy_01Stovetop_01Dinner_Oven_01Loom_01Craft_Workstation_01Dollmaking_Table_01Glassworks_01Juice_Maker_01Cove_Kettle_01Beachfront_Grill_01Winery_01";//记录可以帮助好友的建筑
    /// <summary>
    /// Proto names are run together without separators. entityLoaded tests membership with
    /// string.Contains on the trimmed name, so "Wheat_Crop" from "Wheat_Crop_01" matches because it
    /// appears somewhere in this text.
    /// </summary>
    private static string stealBuilding = "Wheat_Crop_01Apple_Tree_01Corn_Crop_01Carrot_Crop_01Strawberry_Crop_01Peach_Tree_01Tomato_Crop_01Potato_Crop_01Beehive_01Lemon_Tree_01Blueberry_Crop_01Pear_Tree_01Red_Grape_Crop_01White_Grape_Crop_01Mixed_Pepper_Crop_01Crab_Trap_01Shrimp_Pot_01Cow_Basic_01Chicken_Basic_01Goat_Basic_01Sheep_Basic_01Pig_Basic_01";
    /// <summary>
    /// Keyed by the same trimmed proto names that entityLoaded builds by cutting at the last
    /// underscore, and every entry starts at 1.
    /// </summary>
    public static Dictionary<string, int> stealLeftDic = new Dictionary<string, int>() {{"Wheat_Crop", 1},
                {"Apple_Tree", 1},
                {"Corn_Crop", 1},
                {"Carrot_Crop", 1},
                {"Strawberry_Crop", 1},
                {"Peach_Tree", 1},
                {"Tomato_Crop", 1},
                {"Potato_Crop", 1},
                {"Beehive", 1},
                {"Lemon_Tree", 1},
                {"Blueberry_Crop", 1},
                {"Pear_Tree", 1},
                {"Red_Grape_Crop", 1},
                {"White_Grape_Crop", 1},
                {"Mixed_Pepper_Crop", 1},
                {"Crab_Trap", 1},
                {"Shrimp_Pot", 1},
                {"Cow_Basic", 1},
                {"Chicken_Basic", 1},
                {"Goat_Basic", 1},
                {"Sheep_Basic", 1},
                {"Pig_Basic", 1}
    };

    /// <summary>
    /// Keys have the form "ProtoInstanceName|gameObjectName". They stop one entity from being
    /// appended to sb twice when its load event fires again.
    /// </summary>
    private static Dictionary<string, GameObject> stealDic = new Dictionary<string, GameObject>();//个人农场实体缓存
    /// <summary>
    /// Each entity adds four comma-terminated fields: key, remaining time, coin value and start
    /// time. Nothing in this class clears the builder.
    /// </summary>
    public static StringBuilder sb = new StringBuilder();//个人农场的所有实体
    public static Dictionary<string, string> friendEntityDic = new Dictionary<string, string>();//好友农场实体

    /// <summary>
    /// Keyed by log id, so each id holds only one pending value. sendLog serializes the whole map,
    /// and logResponse clears it only after a successful reply.
    /// </summary>
    private static Dictionary<int, string> logInfo = new Dictionary<int, string>();//日志附加信息

    //全局静态onglodslot中心回调
    private static Action setOngoldSlotReadyCallback; //回调
    private static Action setOngoldSlotCloseCallback; //回调
    private static Action setOngoldSlotSucceedCallback; //回调

    //广告推送回调
    private static Action<HTTP.Request> setAdPostCallback;

    //广告关闭回调
    private static Action<int, string, string> setAdCloseback;

    //广告播放成功回调
    private static Action<int, string, string> setAdSucceedback;

    //share回调
    private static Action<int, string, string> setfbShareHandler;

    /// <summary>
    /// Runs before Start, so the expression function and event handlers are in place before the
    /// instance is published.
    /// </summary>
    private void Awake()
    {
        ProtoExpressionInit();
        SVEngineNotifications.EntityDidLoad += entityLoaded;
        SVEngineNotifications.GameDidLoad += gameLoaded;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        SVLevelManager.LevelUp += OnLevelUp;
        SVEngineNotifications.InventoryCurrencyChangedEvent += OnInventoryCurrencyChanged;

    }

    /// <summary>
    /// Only "key" and "coin" changes are logged, with their sign removed by Math.Abs. Commas in the
    /// reason become hyphens, because logged values end up in comma-joined text. Any other currency
    /// leaves both counts at zero, so no consume log is sent.
    /// </summary>
    private void OnInventoryCurrencyChanged(string reason, string currency, int amount)
    {
        int coins = 0;
        int keys = 0;
        if (currency == "key")
        {
            log(11, reason.Replace(",", "-"));
            log(46, currency + "|" + reason.Replace(",", "-") + "|" + amount);
            keys = Math.Abs(amount);
        }
        else if (currency == "coin")
        {
            log(46, currency + "|" + reason.Replace(",", "-") + "|" + amount);
            coins = Math.Abs(amount);
        }

        // The first matching reason picks the consume type. For example, "CraftStart:Loom" with
        // amount -5 keys gives keys 5 and build_name "Loom", then sends type 107 with the id from
        // GetBuildIdByName.
        if (coins != 0 || keys != 0)
        {
            if (reason.Equals("QuestTaskBuyThrough"))
            {
                GameCenter.Instance.SendConsumeTypeLog(112, coins, keys, 5, -9999);//任务系统加速
            }
            else if (reason.Equals("OrderboardBonusBuyThrough"))
            {
                GameCenter.Instance.SendConsumeTypeLog(113, coins, keys, 6, -9999);//订单元宝加速
            }
            else if (reason.StartsWith("FastFinish"))
            {
                GameCenter.Instance.SendConsumeTypeLog(114, coins, keys, 7, -9999);//运输加速
            }
            else if (reason.StartsWith("POIFastFinish"))
            {
                GameCenter.Instance.SendConsumeTypeLog(115, coins, keys, 3, -9999);//POI加速
            }
            else if (reason.StartsWith("FarmSceneBuyRequirements"))
            {
                GameCenter.Instance.SendConsumeTypeLog(107, coins, keys, 3, -9999);//其他物消耗
            }
            else if (reason.StartsWith("PrizedAnimalBuyRequirements"))
            {
                GameCenter.Instance.SendConsumeTypeLog(107, coins, keys, 4, -9999);//神兽需求
            }
            else if (reason.StartsWith("SiloUpgradeDialog") || reason.StartsWith("BarnUpgradeDialog"))
            {
                if (reason.StartsWith("SiloUpgradeDialog"))
                {
                    GameCenter.Instance.SendConsumeTypeLog(116, coins, keys, 8, -9999);//筒仓升级
                }
                else
                {
                    GameCenter.Instance.SendConsumeTypeLog(117, coins, keys, 9, -9999);//谷仓升级
                }
            }
            else if (reason.StartsWith("jueseUpDialog"))
            {
                GameCenter.Instance.SendConsumeTypeLog(108, coins, keys, 1, -9999);//提升等级
            }
            else if (reason.StartsWith("RoleNormalLevelUp"))
            {
                GameCenter.Instance.SendConsumeTypeLog(121, coins, keys, 1, -9999);//升级
            }
            else if (reason.Equals("LandExpansionKeyBuyThrough") ||
                reason.Equals("LandExpansionLevelBuyThrough"))
            {
                GameCenter.Instance.SendConsumeTypeLog(101, coins, keys, 12, -9999);
            }
            else if (reason.StartsWith("MarketPlacementDone"))
            {
                // The name is the text after the first colon, or "default" when there is no colon.
                // For "MarketPlacementDone:Wheat" that is "Wheat". With more colons, only the
                // second segment is used.
                string item_name = "default";
                string[] strArray = reason.Split(':');
                if (strArray.Length >= 2)
                {
                    item_name = strArray[1];
                }
                int itemid = GameCenter.getItemIdByName(item_name);
                GameCenter.Instance.SendConsumeTypeLog(itemid, coins, keys, 2, -9999);
            }
            else if (reason.StartsWith("PrizeWheel_BuyThroughWait"))
            {
                GameCenter.Instance.SendConsumeTypeLog(102, coins, keys, 13, -9999);
            }
            else if (reason.StartsWith("MerchantOfferWaitBuyThrough"))
            {
                GameCenter.Instance.SendConsumeTypeLog(103, coins, keys, 14, -9999);
            }
            else if (reason.StartsWith("TradeRentOfferCell"))
            {
                GameCenter.Instance.SendConsumeTypeLog(104, coins, keys, 15, -9999);
            }
            else if (reason.StartsWith("global_trading_timer_speedup"))
            {
                GameCenter.Instance.SendConsumeTypeLog(105, coins, keys, 15, -9999);
            }
            else if (reason.StartsWith("WholesalerSkipWait"))
            {
                GameCenter.Instance.SendConsumeTypeLog(106, coins, keys, 16, -9999);
            }
            else if (reason.StartsWith("MillInteract"))
            {
                GameCenter.Instance.SendConsumeTypeLog(107, coins, keys, 17, -9999);
            }
            else if (reason.StartsWith("CraftStart"))
            {
                // Same colon parsing as the market branch, but the id comes from the building name
                // instead of the item name.
                string build_name = "default";
                string[] strArray = reason.Split(':');
                if (strArray.Length >= 2)
                {
                    build_name = strArray[1];
                }
                int itemid = GameCenter.GetBuildIdByName(build_name);
                GameCenter.Instance.SendConsumeTypeLog(107, coins, keys, itemid, -9999);
            }
            else if (reason.StartsWith("BuyQueueSlots"))
            {
                string build_name = "default";
                string[] strArray = reason.Split(':');
                if (strArray.Length >= 2)
                {
                    build_name = strArray[1];
                }
                int itemid = GameCenter.GetBuildIdByName(build_name);
                GameCenter.Instance.SendConsumeTypeLog(109, coins, keys, itemid, -9999);
            }
            else if (reason.StartsWith("TrollRequirements"))
            {
                GameCenter.Instance.SendConsumeTypeLog(110, coins, keys, 32, -9999);
            }
            else if (reason.StartsWith("PikesBargeSkipWait"))
            {
                GameCenter.Instance.SendConsumeTypeLog(111, coins, keys, 33, -9999);
            }
            else if (reason.StartsWith("MagicCardRemove"))
            {
                // Only this branch negates the amounts, so a removal with amount 3 is logged as
                // -3.
                GameCenter.Instance.SendConsumeTypeLog(118, -coins, -keys, 53, -9999);
            }
            else if (reason.StartsWith("MoneyTreeScriptCost"))
            {
                GameCenter.Instance.SendConsumeTypeLog(120, coins, keys, 55, -9999);
            }
            else if (reason.StartsWith("UpgradeSumpermarket"))
            {
                //购买超市等级升级
                GameCenter.Instance.SendConsumeTypeLog(360, coins, keys, -1, -9999);
            }
        } //不等于0的情况存在
        // The branch above needs a nonzero amount, so a free supermarket upgrade lands here
        // instead and is still logged with zeros. The two branches never both fire.
        if (coins == 0 && keys == 0 && reason.StartsWith("UpgradeSumpermarket"))
        {
            //超市等级升级零钻石免费升级
            GameCenter.Instance.SendConsumeTypeLog(360, coins, keys, -1, -9999);
        }
    }

    /// <summary>
    /// Entering a visit hides the hero building, changes the truck music and logs id 18. Leaving
    /// restores the building and music and logs nothing.
    /// </summary>
    private void OnVisitModeChanged(bool isVisit)
    {
        if (isVisit)
        {
            BuildingHeroController.Instance.setVisible(false);
            MoveTruckIns.GetInstance().setTruckMusic(isVisit, false);
            log(18, string.Empty);
        }
        else
        {
            BuildingHeroController.Instance.setVisible(true);
            MoveTruckIns.GetInstance().setTruckMusic(isVisit, true);
        }
    }

    /// <summary>
    /// 角色升级请求
    /// </summary>
    /// <param name="levelManager"></param>
    /// <param name="protoLevel"></param>
    private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        // Any level change uploads the full player info, which includes the supermarket praise and
        // income.
        SendUserInfo();
    }

    public static SocialNet Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// The allEntityLoaded subscription goes through instance, which has just been assigned.
    /// allEntityLoaded removes itself on its first call, so it runs once.
    /// </summary>
    void Start()
    {
        instance = this;
        nextPoll = DateTime.Now;
        nextLog = DateTime.Now.AddSeconds(10);

        loginTime = DateTime.Now;
        log(48, string.Empty);

        SVEntityChunkManager.LoadAddedEntitiesComplete += instance.allEntityLoaded;
    }

    /// <summary>
    /// Steal progress is saved before the event handlers are removed.
    /// </summary>
    void OnDestroy()
    {
        HaoYouBangZhuDialog.saveSteal();
        SVEngineNotifications.EntityDidLoad -= entityLoaded;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        SVLevelManager.LevelUp -= OnLevelUp;
    }

    /// <summary>
    /// The order matters here. The socket is marked as quitting and disconnected first. Steal data
    /// is saved, and open supermarket sales are settled before SaveUserBlob so the saved blob
    /// includes them. The final user info and a session log of login time and quit time are sent
    /// last.
    /// </summary>
    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        LTNet.NetSocket.mApplicationQuit = true;
        SocketManager.Instance.Disconnect();

        HaoYouBangZhuDialog.saveSteal();

        // The sales still open are paid before the upload (the login brings this save back).
        if (SuperMarket.Instance != null) SuperMarket.Instance.SettleAccounts();
        SVGameManager.Instance.SaveUserBlob(true, false);
        SendUserInfo();
        log(20, loginTime + "|" + DateTime.Now);
        sendLog();
    }
    /// <summary>
    /// When the device reports no reachability, the heartbeat is skipped and the client is marked
    /// offline at once. An exception from send also marks it offline. Otherwise
    /// CheckHeartRequestCallback decides the flag.
    /// </summary>
    void Update()
    {
        if (DateTime.Now >= nextPoll)
        {
            nextPoll = DateTime.Now.AddSeconds(20);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                isOnline = false;
            }
            else
            {
                try
                {
                    send(CheckHeartRequestCallback, "logic=Heart");
                }
                catch (Exception)
                {
                    isOnline = false;
                }
            }
        }
        if (isOnline && DateTime.Now >= nextLog && logInfo.Count > 0)
        {
            nextLog = DateTime.Now.AddSeconds(20);
            sendLog();
        }
    }

    public static void send(Action<HTTP.Request> requestHandler, string paramStr, params object[] args)
    {
    }

    /// <summary>
    /// 先检测socket是否可用，如果可用就直接socket发送，如果不可用就发送web请求
    /// </summary>
    /// <param name="requestHandler"></param>
    /// <param name="paramStr"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static bool sendWithCheck(Action<HTTP.Request> requestHandler, string paramStr, params object[] args)
    {
        // The previous result is cleared before the attempt. An empty result from TrySendWeb falls
        // back to send. A non-empty result is stored and the handler gets null, which its
        // checkRequestForErrors call treats as a failure. The method returns true whatever the
        // outcome.
        sendWithCheckResult = string.Empty;
        SocketManager.Instance.TrySendWeb(delegate(string result)
        {
            if (result == string.Empty)
            {
                send(requestHandler, paramStr, args);
            }
            else
            {
                sendWithCheckResult = result;
                requestHandler(null);
                LtLog.Info("socket", "TrySendWeb result: " + result);
            }
        });
        return true;
    }

    public static bool checkRequestForErrors(HTTP.Request request, bool isTip = true)
    {
        // True means failure: a null request, one not finished, one without a response, or an HTTP
        // status of 400 or higher. Callers return early on true.
        bool noResponse = request == null || !request.isDone || request.response == null || request.response.status >= 400;
        if (noResponse)
        {
            // With isTip the user sees a toast. Without it the message is only stored, and only if
            // no earlier result is already there.
            if (isTip)
            {
                ToasterHelper.ShowInfoToaster("联网失败，请稍后再试");
            }
            else if (sendWithCheckResult == string.Empty)
            {
                sendWithCheckResult = "联网失败，请稍后再试";
            }
        }
        return noResponse;
    }

    /// <summary>
    /// First step of a download chain: material XML, then store XML, then the icon bundle.
    /// downloadFileRoutine calls back only on success, so a failed download stops the remaining
    /// steps.
    /// </summary>
    private static void request_GetShopMaterailXml()
    {
        string path = Application.persistentDataPath + "/Files/MaterialShop.xml";
        string url = resUrl + GameID + "/MaterialShop.xml";
        instance.StartCoroutine(instance.downloadFileRoutine(url, path, () =>
        {
            request_GetShopStoreXml();
        }));
    }

    private static void request_GetShopStoreXml()
    {
        string path = Application.persistentDataPath + "/Files/StoreShop.xml";
        // The remote file StoreShop2.xml is saved locally as StoreShop.xml.
        string url = resUrl + GameID + "/StoreShop2.xml";
        instance.StartCoroutine(instance.downloadFileRoutine(url, path, () =>
        {
            request_GetShopStoreAtlas();
        }));
    }

    private static void request_GetShopStoreAtlas()
    {
        Bundle bundle = BundleDataManager.getBundleById("UIShopICons");
        string path;
        string url = string.Empty;
        string bundleName = bundle.androidbundle;
        path = Application.persistentDataPath + "//Android//" + bundleName;
        // The local path sits in the Android folder that downloadFileRoutine creates when the
        // response is an asset bundle.
        url = resUrl + GameID + "/" + bundleName;

        instance.StartCoroutine(instance.downloadFileRoutine(url, path, () =>
        {
            // Both store XMLs are read only after the bundle arrives, because the files from the
            // earlier steps are already on disk by then. The atlas prefab is then loaded from the
            // bundle held in memory.
            IAPManager_New.Instance.ReadStoreCurrencyXml();
            IAPManager_New.Instance.ReadStoreMaterialXml();
            LoadedAssetbundle LoadedBundle = AssetBundleManager.Intance.GetBunldeInMemory(bundleName);
            GameObject atlasPerfab = LoadedBundle.m_AssetBundle.LoadAsset(bundle.assetname) as GameObject;
            UIAtlas atlas = atlasPerfab.GetComponent<UIAtlas>();
            // The Contains check stops the atlas from being added to the UI manager's list twice
            // when the chain runs again.
            if (atlas != null)
            {
                instance.LoadedAtlas = atlas;
                if (SVUIManager.Instance != null && SVUIManager.Instance.Atlases != null && !SVUIManager.Instance.Atlases.Contains(atlas))
                {
                    SVUIManager.Instance.Atlases.Add(atlas);
                }
            }
        }));
    }

    private static void request_GetShopXml()
    {
        string path = Application.persistentDataPath + "/Files/Shop.xml";
        string url = resUrl + GameID + "/Shop.xml";
        instance.StartCoroutine(instance.downloadFileRoutine(url, path, () =>
        {
            IAPManager_New.Instance.ReadCurrencyXml();
        }));
    }

    private static void request_GetHotsellXml()
    {
        Action<HTTP.Request> action = (req) =>
        {
            // Failures are silent here (isTip false), and the existing Hotsell.xml on disk is left
            // untouched.
            if (SocialNet.checkRequestForErrors(req, false))
            {
                return;
            }
            byte[] data = req.response.Bytes;
            FileInfo fileFile = new FileInfo(Application.persistentDataPath + "/Files/Hotsell.xml");

            Stream stream = null;
            // Deleting before creating makes sure the new bytes fully replace the old file.
            if (!fileFile.Exists)
            {
                stream = fileFile.Create();
            }
            else
            {
                fileFile.Delete();
                stream = fileFile.Create();
            }
            stream.Write(data, 0, data.Length);
            stream.Close();
            stream.Dispose();
            IAPManager_New.Instance.ReadGiftPackageXml();
        };
        new LTNet.NetAssist.HTTP.Request(
                  "GET",
                  string.Format(ip + "/BearFarm/Bear?logic=LoadHotsellsFile&channel={0}", NearByManager.Instance.ChannelId)).Send(action);
    }

    /// <summary>
    /// Acts only when the request finished without an error. Asset bundle responses are also
    /// registered in memory under the main asset name plus ".android.unity3d". Dictionary.Add
    /// throws if that key is already present. The bytes are always written to path before the
    /// callback runs.
    /// </summary>
    IEnumerator downloadFileRoutine(string url, string path, Action callback)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            if (www.assetBundle != null)
            {
                string assetBundleName = www.assetBundle.mainAsset.name;
                string androidBundleName = string.Empty;
                androidBundleName = assetBundleName + ".android.unity3d";
                LoadedAssetbundle mainbundle = new LoadedAssetbundle(www.assetBundle);
                AssetBundleManager.Intance.m_LoadedAssetBundles.Add(androidBundleName, mainbundle);
                // The Android folder must exist before WriteAllBytes writes a bundle into it.
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Android/"))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Android/");
                }
            }
            File.WriteAllBytes(path, www.bytes);
            if (callback != null)
            {
                callback();
            }
        }
    }
    /// <summary>
    /// An error runs Errorcallback. A finished download without an error writes the file and then
    /// runs callback. The error check means both can never run for one download.
    /// </summary>
    private IEnumerator downloadStoreFileRoutine(string url, string path, Action callback, Action Errorcallback)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            if (Errorcallback != null)
            {
                Errorcallback();
            }
        }
        if (www.isDone && www.error == null)
        {
            File.WriteAllBytes(path, www.bytes);
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Online here means only that a response object arrived. A 4xx or 5xx reply still counts as
    /// online, because status is not checked.
    /// </summary>
    private static void CheckHeartRequestCallback(HTTP.Request obj)
    {
        isOnline = obj != null && obj.response != null;
    }

    /// <summary>
    /// Any response saves PlayerPrefs and starts the notice version check when that downloader
    /// exists.
    /// </summary>
    private static void CheckUserBlobRequestCallback(HTTP.Request obj)
    {
        if (obj.response != null)
        {
            PlayerPrefs.Save();
            if (DownloadNoticePic.instance != null)
            {
                DownloadNoticePic.instance.noticeVersionCheck();
            }
        }
    }

    /// <summary>
    /// Runs once, after every added entity has loaded, because its first statement unsubscribes it.
    /// It logs the hard-currency count, loads steal state, uploads user info, starts the shop
    /// download chain and requests the friend list used for stealing.
    /// </summary>
    void allEntityLoaded()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= instance.allEntityLoaded;
        LtLog.showLog = false;
        SVPlayer player = SVPlayer.Instance;
        SVInventory hardCostInventory = player == null ? null : player.GetInventory("currency");
        string hardCostCurrency = (String)SVProtoDatabase.GetSetting("HardCostCurrency");
        int count = hardCostInventory.GetCount(hardCostCurrency);
        log(1, count + string.Empty);

        HaoYouBangZhuDialog.loadSteal();

        SendUserInfo();

        request_GetShopMaterailXml();

        send(loadFrindForSteal, "logic=Friend&type=2");

        if (AlnoLor.NetworkManager.Connector.Socket != null)
        {
            // Callbacks queued by the socket layer before loading finished run here in first-in,
            // first-out order. If the socket is null they stay queued.
            Queue<Action> loginSuccessCallback = SocketManager.Instance.loginSuccessCallback;
            while (loginSuccessCallback.Count > 0)
            {
                loginSuccessCallback.Dequeue()();
            }
        }

        EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.登录游戏);

        GameCenter.Instance.UpdateUserInfo(GameRegister.getPlayerName(), string.Empty);
        // Both coroutines run on this behaviour, so they stop when it is destroyed.
        StartCoroutine(WaitEnterServer());
        StartCoroutine(SendData());
    }

    /// <summary>
    /// Checks the flag once per frame and starts Verification after the server confirms entry.
    /// </summary>
    private IEnumerator WaitEnterServer()
    {
        while (!SocketManager.Game_Enter_Server_Response)
        {
            yield return null;
        }
        StartCoroutine(Verification());
    }

    /// <summary>
    /// Resends the same verification request every 5 seconds with the current supermarket level,
    /// coin and key counts, app id and channel id, until the socket layer sets Game_Verification.
    /// </summary>
    private IEnumerator Verification()
    {
        while (!SocketManager.Game_Verification)
        {
            int level = DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel;
            int coin = FarmLib.InventoryHelper.Currency.GetCount("coin");
            int key = FarmLib.InventoryHelper.Currency.GetCount("key");
            string appid = GameCenter.AppId;
            string channelId = GameCenter.ChannelId;
            AlnoLor.FmRequest.Send(1704449, "hiiws", level, coin, key, appid, channelId);
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// The first upload happens at once and then one follows every 60 seconds, for as long as this
    /// behaviour lives.
    /// </summary>
    private IEnumerator SendData()
    {
        while (true)
        {
            SendUserInfo();
            yield return new WaitForSeconds(60);
        }
        
    }

    static void gameLoaded()
    {
        SVEngineNotifications.GameDidLoad -= gameLoaded;
    }

    /// <summary>
    /// The reply is a JSON object. An "error" key shows a toast. Otherwise each user id in
    /// "userList" is added to friendInfoDic with a null value as a placeholder. Ids already present
    /// are skipped, and a user without an id becomes "-1".
    /// </summary>
    static void loadFrindForSteal(HTTP.Request obj)
    {
        if (checkRequestForErrors(obj, false))
        {
            return;
        }
        Dictionary<string, object> res = (Dictionary<string, object>)LT.Zdk.ZMiniJSON.Json.Deserialize(obj.response.Text);
        if (res == null)
        {
            return;
        }
        object error = null;
        if (res.TryGetValue("error", out error))
        {
            ToasterHelper.ShowInfoToaster(error as string);
            return;
        }
        List<Dictionary<string, object>> list = res.GetList("userList");
        foreach (Dictionary<string, object> dic in list)
        {
            string uid = dic.GetOrDefault("id", "-1");
            if (!Haoyou.friendInfoDic.ContainsKey(uid))
            {
                Haoyou.friendInfoDic.Add(uid, null);
            }
        }
    }

    static void stealHelpResponse(HTTP.Request obj)
    {
        if (checkRequestForErrors(obj, false))
        {
            return;
        }
        // The reply is a JSON array. The dialog opens only for a non-empty list, and the list is
        // stored first so the dialog can read it.
        List<object> list = (List<object>)LT.Zdk.ZMiniJSON.Json.Deserialize(obj.response.Text);
        if (list != null && list.Count > 0)
        {
            HaoYouBangZhuDialog.stealInfoList = list;
            HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
            SVDialog dialog = hud.stealHelpPrefab.GetComponent<SVDialog>();
            SVUIManager.Instance.QueueOrOpenDialog(dialog, true, (gb) =>
            {
                HaoYouBangZhuDialog dialogScript = gb.GetComponent<HaoYouBangZhuDialog>();
                HaoYouBangZhuDialog.initWithData(list, true);
                SVUIManager.Instance.CurrentHud.GetComponent<HUD>().stealInfoPrefab.SetActive(true);
                HaoYouBangZhuDialog.saveSteal();
            });
        }
        // The LoginAfter request is sent whether or not the list was empty, with {0} filled by the
        // user id.
        send(noResponse, "logic=LoginAfter&id={0}" + "", UserID.ToString());
    }

    static void noResponse(HTTP.Request obj)
    {
        if (checkRequestForErrors(obj, false))
        {
            return;
        }
        // The reply is comma-separated, and "1" in a field means enabled. For example, "1,0" turns
        // the pay confirmation on and gifts off. A reply with fewer than two fields leaves both
        // flags as they were.
        string[] response = obj.response.Text.Split(',');
        if (response != null && response.Length >= 2)
        {
            IsOpenPayConfirm = response[0].Equals("1");
            IsOpenGift = response[1].Equals("1");
        }
    }

    /// <summary>
    /// Only the player's own farm is recorded, not one being visited. The trimmed name cuts at the
    /// last underscore, so "Wheat_Crop_01" becomes "Wheat_Crop" for the membership test.
    /// </summary>
    static void entityLoaded(GameObject go)
    {
        SVDataScript svScript = go.GetComponent<SVDataScript>();
        if (svScript == null || svScript.Data == null)
        {
            return;
        }
        int nameIndex = svScript.ProtoInstanceName.LastIndexOf('_');
        string protoInstanceName = svScript.ProtoInstanceName.Substring(0, nameIndex);
        string protoAndChunkName = svScript.ProtoInstanceName + "|" + go.name;

        if (!SVGameManager.VisitMode)
        {
            if (stealBuilding.Contains(protoInstanceName))
            {
                if (stealDic.ContainsKey(protoAndChunkName))
                {
                    return;
                }
                stealDic.Add(protoAndChunkName, go);
                ProtoMill proto = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(svScript.Data.id);
                MillStage millStage = go.GetComponent<MillStage>();
                long reaminTime = millStage.remainTime();
                ProtoLootTable proto1 = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(proto.lootTableId);
                int coin = 0;
                int stealNum = 0;
                HaoYouBangZhuDialog.stealNum.TryGetValue(protoAndChunkName, out stealNum);
                // Without steals, coin is the first fixed drop amount. With steals, coin starts at
                // 0 and goes down by the smaller of stealNum and that amount. An amount of 3 with
                // 1 steal gives -1, and with 5 steals gives -3.
                if (stealNum > 0)
                {
                    int num1 = 0;
                    stealLeftDic.TryGetValue(protoInstanceName, out num1);
                    int num = proto1.fixedDrops[0].amount;
                    if (num > 0)
                    {
                        if (num - stealNum > 0)
                        {
                            coin -= stealNum;
                        }
                        else
                        {
                            coin -= num;
                        }
                    }
                }
                else
                {
                    coin = proto1.fixedDrops[0].amount;
                }
                // Appends one four-field entry to the shared builder, which keeps growing as more
                // entities load.
                sb.Append(protoAndChunkName).Append(",").Append(reaminTime).Append(",").Append(coin).Append(",").Append(millStage.getStartTime()).Append(",");
            }
        }
    }

    #region ProtoExpressions
    /// <summary>
    /// CheckArgCount checks the arguments passed to "isOnline" before the current flag is returned.
    /// </summary>
    static object exprIsOnline(object[] args)
    {
        ProtoExpression.CheckArgCount("isOnline", args);
        return isOnline;
    }

    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("isOnline", null, exprIsOnline);
    }

    #endregion

    public static void log(int logId, string info)
    {
    }

    static void sendLog()
    {
        // This local builder hides the static sb field, so building the log text does not touch
        // the entity list.
        StringBuilder sb = new StringBuilder();
        Dictionary<int, string>.Enumerator es = logInfo.GetEnumerator();
        while (es.MoveNext())
        {
            // Each pending entry becomes "id,value,". For example, {1:"40", 18:""} gives
            // "1,40,18,,".
            sb.Append(es.Current.Key + ",").Append(es.Current.Value).Append(",");
        }
        string info = sb.ToString();
        // Nothing is sent when no entries are pending.
        if (info != string.Empty)
        {
            send(logResponse, "logic=Log&id={0}&vip={1}&level={2}&info={3}&channelid={4}",
                UserID.ToString(),
                PlayerPrefs.GetInt("LtVip", 0),
                SVLevelManager.Instance.Level.ToString(),
                info,
                NearByManager.Instance.ChannelId);
        }
    }

    static void logResponse(HTTP.Request obj)
    {
        if (checkRequestForErrors(obj, false))
        {
            return;
        }
        // The first successful log reply marks "ltLog1_login" with "-", and later replies leave it
        // alone.
        if (PlayerPrefs.GetString("ltLog1_login", string.Empty).Equals(string.Empty))
        {
            PlayerPrefs.SetString("ltLog1_login", "-");
        }
        // Pending entries are cleared only on success, so a failed flush keeps them for the next
        // try.
        logInfo.Clear();
    }

    public static void Request4WebWithWWW(MonoBehaviour CoroutineAttach, string path, Action<Dictionary<string, object>> result, Action netError = null)
    {
        // The coroutine is attached to the caller's behaviour, so it stops if that behaviour is
        // destroyed. The body still runs through Instance.
        CoroutineAttach.StartCoroutine(Instance.IENURequest4WebWithWWW(path, result, netError));
    }

    private IEnumerator IENURequest4WebWithWWW(string path, Action<Dictionary<string, object>> result, Action netError = null)
    {
        //测试服目前使用8080端口
        if (!ServerManager.instance.Server.ToString().Contains("Test"))
        {
            path = path.Replace("8080", "8084");
        }
        float timeOutCounter = 10f;
        WWW req = new WWW(path);
        // The time limit is 10 seconds of game time taken from Time.deltaTime. At 60 fps that is
        // about 600 frames. After that, an unfinished request goes to netError.
        while (!req.isDone && (timeOutCounter -= Time.deltaTime) > 0)
        {
            yield return null;
        }
        if (req != null && req.isDone && req.error == null)
        {
            // The parsed object is passed to result as is, even when it is null.
            var data = (Dictionary<string, object>)LT.Zdk.ZMiniJSON.Json.Deserialize(req.text);
            if (result != null)
            {
                result(data);
            }
        }
        else
        {
            if (netError != null)
            {
                netError();
            }
        }
    }

    /// <summary>
    /// Acts only when state is 1 and the reply's status is 1. A missing "works" array becomes an
    /// empty list. int.Parse and long.Parse throw on non-numeric fields, and nothing here catches
    /// that for the shop list.
    /// </summary>
    public static void DisposeGetWorkInfo(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            int num = (int)JsonMapper.ToObject(resultStr)["status"];
            if (num != 1)
            {
                return;
            }
            JsonData js = JsonMapper.ToObject(resultStr)["data"]["works"];
            string json = js == null ? "[]" : js.ToJson();
            List<Work> works = JsonMapper.ToObject<List<Work>>(json);

            List<ShopWorkInfo> list = new List<ShopWorkInfo>();
            foreach (Work item in works)
            {
                // EndTime is the number of milliseconds left until the server end time. An endTime
                // 90 seconds after the current server time gives 90000.
                ShopWorkInfo workInfo = new ShopWorkInfo
                {
                    EndTime = ((item.endTime - SVTime.ServerTimeUnix()) * 1000),
                    CoinAddition = int.Parse(item.coinUp),
                    CoinAward = int.Parse(item.coin),
                    PointAddition = int.Parse(item.spUp),
                    PointAward = int.Parse(item.sp),
                    WorkerUid = long.Parse(item.uid),
                    WorkerName = item.name,
                    WorkerFace = item.face,
                    WorkerLevel = item.level,
                    WorkerBirthday = item.birthday,
                    ShopId = int.Parse(item.id),
                    WorkTime = int.Parse(item.time)
                };
                list.Add(workInfo);
            }
            long shopFriendId = long.Parse((string)JsonMapper.ToObject(resultStr)["data"]["friendId"]);

            EmployeeManager.Instance.EmployeeInit(list, shopFriendId);
            EmployeeNetAssist.isConnect = true;
            // A visitor only receives the shop's workers. The player's own work award is built
            // only outside visit mode.
            if (MarketHud.isVisitMode) { return; }
            SelfWorkInfo selfWork = new SelfWorkInfo();
            // Any missing or malformed workAward field falls back to FriendId 0, ShopId 0 and
            // EndTime -1.
            try
            {
                selfWork.FriendId = long.Parse((string)JsonMapper.ToObject(resultStr)["data"]["workAward"]["workFriends"]);
                selfWork.ShopId = int.Parse((string)JsonMapper.ToObject(resultStr)["data"]["workAward"]["shopId"]);
                js = JsonMapper.ToObject(resultStr)["data"]["workAward"]["workTime"];
                json = js.ToJson();
                long select = long.Parse(json);
                // workTime is read as seconds since the epoch and compared with the local clock
                // measured from a local-time epoch. A value 30 seconds ahead gives 30000
                // milliseconds.
                selfWork.EndTime = (long)(select - (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds) * 1000;
            }
            catch (Exception)
            {
                selfWork.FriendId = 0;
                selfWork.ShopId = 0;
                selfWork.EndTime = -1;
            }
            EmployeeManager.Instance.UpdateAward(selfWork);
        }
    }

    /// <summary>
    /// Uploads player info, supermarket praise and today's income, each with its own logging
    /// callback. The reply status is read only when state is 1.
    /// </summary>
    public static void SendUserInfo()
    {
        CustomRequest.Instance.UploadUserInfo((state, msg, resultStr) =>
        {
            if (state == 1)
            {
                int num = (int)JsonMapper.ToObject(resultStr)["status"];
                if (num != 1)
                {
                    LtLog.Info("上传玩家信息未成功");
                }
                else
                {
                    LtLog.Info("上传玩家基本信息成功");
                }
            }
        });
        CustomRequest.Instance.UpdateMarketLevel(SuperMarketMgr.Instance.mPrise.ToString(), (state, msg, resultStr) =>
        {
            if (state == 1)
            {
                int num = (int)JsonMapper.ToObject(resultStr)["status"];
                if (num != 1)
                {
                    LtLog.Info("上传好评未成功！");
                }
                else
                {
                    LtLog.Info("上传好评成功！");
                }
            }
        });
        CustomRequest.Instance.UpdateMarketMoney(SuperMarketMgr.Instance.mTodayIncome.ToString(), (state, msg, resultStr) =>
        {
            if (state == 1 && (int)JsonMapper.ToObject(resultStr)["status"] != 1)
            {
                LtLog.Info("上传营业额未成功！");
            }
        });
        // Work info is requested, and handled by DisposeGetWorkInfo, only outside visit mode.
        if (MarketHud.isVisitMode) { return; }
        CustomRequest.Instance.GetWorkInfo(UserID.ToString(), DisposeGetWorkInfo);
    }
}
