/*
 * Connects the game to its platform services through two back ends. On a Google Play build
 * (GoogleSymble.isGoogle) calls go to GMGSDK and CommonRank; otherwise they go to Android Java
 * classes through AndroidJavaClass.CallStatic, often passing the name of a method on this object
 * for the Java side to call back. Start picks the branch. Initialisation then flows InitAPIT →
 * initCallback → GetUid, getPacksList and registration, and a non-null status marks it finished,
 * which Register waits on. packsCallback turns the server's JSON parameters into public flags and
 * caches month-card state in PlayerPrefs, so that later failed or empty answers fall back to the
 * cached values. The class also handles CD keys, mail and ad pages, rewards from item strings,
 * analytics logs, rank boards and the re-granting of recovered purchase orders when a market
 * opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DalsaVan;
using System;
using LT.Zdk;
using LT.Zdk.ZMiniJSON;
using URankModule;

/// <summary>
/// Reached through the static Instance, which Start assigns. Many values live in PlayerPrefs behind
/// properties, so they survive restarts rather than living in fields.
/// </summary>
public class GameCenter : MonoBehaviour
{
    /// <summary>
    /// One of the conditions IsCMCC requires before the mobile month card applies.
    /// </summary>
    public bool OpenMonthCardMobile = false;

	/// <summary>
	/// The four Java handles are assigned only in Start's non-Google branch. Methods that use them
	/// without a GoogleSymble check depend on that branch having run.
	/// </summary>
	private AndroidJavaClass mJavaClass;
	private AndroidJavaClass mLogClass;
    private AndroidJavaClass mWXClass;
    private AndroidJavaClass mRankClass;
    /// <summary>
    /// The static activity handle is passed as the first argument to Java calls such as initAPIT,
    /// shareToWx and checkWXShare.
    /// </summary>
    private static AndroidJavaClass unityPlayer = null;
    private static AndroidJavaObject curActivity = null;

    /// <summary>
    /// Pay id sent to GMGSDK.CheckMonthValidate by UpdateMonthValidateGP.
    /// </summary>
    private static int monthPayId = 30;
    /// <summary>
    /// Set by packsCallback to true only when the server's GeneralControl parameter equals "0".
    /// </summary>
    public static bool isClear = true;

    #region 对外常量
    /// <summary>
    /// Searched by getItemIdByName with a prefix match; it starts empty, so lookups return 9999
    /// until something fills it.
    /// </summary>
    public static List<Items> items = new List<Items>();
    #endregion

    /// <summary>
    /// These package identifiers are compared with Application.identifier by AppId and itunesID.
    /// </summary>
    public const string wholePeopleMarket = "com.lv.supermaket";
    public const string dreamMarket = "com.obbedor.dreammarket";
    public const string dreamMarketGP = "com.my.sim.supermarket";
    /// <summary>
    /// Assigned in Start rather than Awake, so code running before this object's Start sees null
    /// here.
    /// </summary>
    public static GameCenter Instance = null;

    /// <summary>
    /// Set to the literal "token" when GetUid finds a cached id; IsJoyIdTokenValide only needs it
    /// to be non-empty.
    /// </summary>
    public string token = string.Empty;
	/// <summary>
	/// The two video reward defaults stay in force until packsCallback reads video_reward_key and
	/// video_reward_coin from the server.
	/// </summary>
	public int video_reward_key = 2;
	public int video_reward_coin = 200;
	[HideInInspector]
	public string isShowUnicomGift = "false";
    
	[HideInInspector]
	public string isShowMobileGift = "false";

	/// <summary>
	/// Holds the text "true" or "false" as sent by the server, not a bool.
	/// </summary>
	public string showRoleBuyDialog = "true";
    /// <summary>
    /// packsCallback overwrites it from the ShowBtUI parameter, which defaults to 1 when the key is
    /// missing.
    /// </summary>
    public int ShowBtUI = 1;//远程控制是否显示运营按钮（规避乱的运营按钮）
    /// <summary>
    /// null means initialisation has not answered yet. Start and InitAPIT reset it to null,
    /// initCallback stores the answer, Register polls for non-null and CheckStatus requires exactly
    /// "1".
    /// </summary>
    public string status;
    [HideInInspector]
    public string ShowGiftsbox = string.Empty;
	[HideInInspector]
	public string Youlechang = "0";

    /// <summary>
    /// The inverse of the server's SpecialControl parameter, which defaults to true, so this
    /// becomes false when the key is absent.
    /// </summary>
    [HideInInspector] public bool isSpecialUserFromServer = true;
    /// <summary>
    /// Two numbers in the form "low,high", parsed by both InCMPriceRange overloads as inclusive
    /// bounds.
    /// </summary>
    [HideInInspector] public string monthGiftPriceRange = "0,0";

    /// <summary>
    /// Server parameter dictionary. packsCallback replaces it only on a non-empty answer, and
    /// creates an empty one if it is still null, so once filled it survives later failed refreshes.
    /// </summary>
    public Dictionary<string, object> param;

    [HideInInspector]
    public bool isTodayGiftCanRecieve = false;
    [HideInInspector]
    public bool isMonthCardBuyed = false;
    [HideInInspector]
    public bool FriendComeBack_switchOn = false;
    [HideInInspector]
    public int theMonthCardLeftDay = 0;
    /// <summary>
    /// Returns false whatever the server sent; isSpecialUserFromServer is not consulted here.
    /// </summary>
    public bool IsSpecialUser
    {
        get { return false; }
    }

    [HideInInspector]
    public bool isTodayGiftCanRecieve2 = false;
    //新版本优惠卡包
    [HideInInspector]
    public bool isMonthCardBuyed2 = false;
    [HideInInspector]
    public int theMonthCardLeftDay2 = 0;
    [HideInInspector]
    public bool isTodayGiftCanRecieveMobile = false;
    //新版本优惠卡包,移动平台上的
    [HideInInspector]
    public int theMonthCardLeftDayMobile = 0;

    [HideInInspector]
    public int RandomControl = 0;
    [HideInInspector]
    public int isCode = 0;

    /// <summary>
    /// Used only once: cdkeyCallback invokes it with the success flag and then clears it, so
    /// callers must set it again before each ExchangeCDKey.
    /// </summary>
    public System.Action<bool> ExchangeCDkeyCallback;

    /// <summary>
    /// Invoked by GetNeverReadMailNum with the count and left set afterwards, unlike
    /// ExchangeCDkeyCallback.
    /// </summary>
    public System.Action<int> MailNeverReadAmountCallback;

    /// <summary>
    /// 自然量烘培月卡开关,玩家规定天数之内版本的用户不可以购买月卡
    /// </summary>
    [HideInInspector]
    public bool IsShowCMMonthlyGift = false;
    /// <summary>
    /// Re-entry guard for initialisation. InitAPIT sets it, and it is cleared either in
    /// initCallback or in the WebRegist completion delegate.
    /// </summary>
    public bool IsInitAPITing = false;
    [HideInInspector]
    public bool OpenChat = false;
    /// <summary>
    /// Called at the end of every packsCallback, after all month-card fields and flags have been
    /// updated.
    /// </summary>
    public System.Action packageRefreshCallBack;
    private string url = string.Empty;
    private int appId = 100046;
    private int channelId = 9000000;
    private int version = 8;
    public bool UseLocalTime = true;
    #region
    /// <summary>
    /// 是否海外特包
    /// </summary>
    public static bool iOSAboard
    {
        get
        {
            // Stored as a string rather than a bool; any value other than "true" reads as false.
            string value = PlayerPrefs.GetString("isAborad", "false");
            // Even when "true" is stored, the getter returns false on any platform other than
            // iPhone.
            return value.Equals("true") && Application.platform == RuntimePlatform.IPhonePlayer;
        }
        set
        {
            // Every assignment is saved to disk immediately.
            if (value)
            {
                PlayerPrefs.SetString("isAborad", "true");
            }
            else
            {
                PlayerPrefs.SetString("isAborad", "false");
            }
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 是否安卓国内渠道上包
    /// </summary>
    public static bool isAndroidDomestic
    {
        get
        {
            // Depends only on the build flag; it does not check that the platform is Android.
            return !GoogleSymble.isGoogle;
        }
    }

    private ulong uid = 0;
    /// <summary>
    /// Persisted under "LtAddressKey" and copied into SocialNet.UserID by GetUid.
    /// </summary>
    public ulong joyId = 0ul;
    /// <summary>
    /// GP渠道通过服务器加密返回的id
    /// </summary>
    public ulong realUid = 0;
    int score = 0;
    #endregion
    /// <summary>
    /// True while a GameRegister.PlayerRegister request is running; WebRegist uses it to avoid
    /// starting a second one.
    /// </summary>
    public bool webRegisting = false;

    /// <summary>
    /// Set only in the non-Google branch of Start, so it stays false on the Google build.
    /// </summary>
    public bool isShowWXShare = false;
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // Must come first, because GetUid (reached from both branches) calls
        // GameCenter.Instance.SendPageTypeLog.
        Instance = this;

        if (GoogleSymble.isGoogle)
        {
            LtLog.Info("sdk", "cid "+ChannelId);
            // The Google branch reuses IsInitAPITing so that a second start during initialisation
            // does not repeat SDK init or add the event handlers twice.
            if (IsInitAPITing) return;

            // status is cleared and then set at once by initCallback("1"), so on this build
            // Register waiters are released in the same frame.
            status = null;
            GMGSDK.init(new Impy_GMGSSDK());
            initCallback("1");
            // MissionOrders removes itself after its first call, so only one order report is
            // stored per session.
            GMGSDK.OnGMGMissOrderEvent += MissionOrders;
            // Runs for the lifetime of this object and re-grants stored orders each time a new
            // market instance appears.
            StartCoroutine(MissionOrdersOnMarketOpen());
            UpdateMonthValidateGP();
            
           
            // OnGotPackageListData unsubscribes once it gets a non-zero status, or a payload that
            // does not parse.
            GMGSDK.OnGotPackageListDataEvent += OnGotPackageListData;
        }
        else
        {

            // The Java handles are created before InitAPIT, because InitAPIT and the calls after
            // it use mJavaClass and curActivity.
            unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            curActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            mJavaClass = new AndroidJavaClass("com.dorteza.gamecenter.sdk.offline.api.SdkAPI");
            mLogClass = new AndroidJavaClass("com.dorteza.gamecenter.sdk.offline.api.LogAPI");
            mWXClass = new AndroidJavaClass("com.dorteza.wxsdk.api.WXApi");
            mRankClass = new AndroidJavaClass("com.dorteza.gamecenter.sdk.offline.api.RankAPI");
            if (mRankClass != null)
            {
                LtLog.Info("sdk", "mRankClass init success");
            }
            else
            {
                LtLog.Info("sdk", "mRankClass init failed");
            }

            //国内渠道关掉骆驼的推送
            if (GameCenter.isAndroidDomestic)
            {
                LT.Zdk.LTLocalNotifications.needLocalNotifications = false;
            }

            // InitAPIT answers later through initCallback; getPacksList and GetUid also run here
            // at once, and initCallback runs them again once the SDK answers.
            InitAPIT();
            getPacksList();
            GetUid();
            isShowWXShare = checkWXShare();
        }
    }

    void Update()
    {
    }

    public void InitAPIT()
    {
        // A second call during initialisation is ignored until initCallback or the WebRegist
        // completion clears the flag.
        if (IsInitAPITing) return;

        IsInitAPITing = true;
        
        status = null;
        // On the Google build this returns with IsInitAPITing left true; nothing in this method
        // clears it again.
        if (GoogleSymble.isGoogle) return;

        LtLog.Info("sdk", "InitAPIT");

        // Passes the activity, a numeric app argument and the name of the method the Java side
        // answers on.
        mJavaClass.CallStatic("initAPIT",curActivity,340,"initCallback");
    }

    public static string ChannelId{
        get{
            // The Google build reports a fixed channel; Android reads it from NearByManager; any
            // other platform, such as the editor, gets the last fallback value.
            if(GoogleSymble.isGoogle) return "9000000";
            if(Application.platform == RuntimePlatform.Android)
            {
                return NearByManager.Instance.ChannelId;
            }
            return "9999999";
        }
    }

    public static string AppId{
        get{
            // Chosen by exact package identifier; any identifier not listed gets an empty string.
            if(Application.identifier.Equals("com.mysupermarketstory.storetycoonsimulation")) return "100059";
            if(Application.identifier.Equals(dreamMarketGP))return "100046";
            if(Application.identifier.Equals(wholePeopleMarket))return "340";
            return string.Empty;
        }
    }

    /// <summary>
    /// Receives the init status from Java as a string, or "1" when called directly on the Google
    /// build.
    /// </summary>
    void initCallback(string str)
    {
        LtLog.Info("sdk", "cid " + ChannelId);
        if (!GoogleSymble.isGoogle)
        {
            LtLog.Info("sdk", "Uni : " + PaymentSDK.getInstance.IsUnicom());
            LtLog.Info("sdk", "cid : " + NearByManager.Instance.ChannelId);
        }

        // status is stored before GetUid and getPacksList so that CheckStatus already reflects the
        // answer when those run.
        this.status = str;
        GetUid();
        getPacksList();

        if (!GoogleSymble.isGoogle)
        {
            NearByManager.Instance.GetQrCodeFilePath();  
        }

        // IsWebRegisted returns true, so this call takes the else branch and clears IsInitAPITing
        // directly.
        if (!IsWebRegisted())
        {
            WebRegist();
        }
        else
        {
            IsInitAPITing = false;
        }
    }

    /// <summary>
    /// Uses the cached ids when one exists; otherwise it fetches a uid from the SDK or Java, logs a
    /// registration date and persists both ids so the next call takes the cached path.
    /// </summary>
    public void GetUid()
    {
        //GP生成id模式重置
        bool GPRestIDMode = false;
        // Reset mode is on only on the Google build when IsNeedGenerateID reads 0, which includes
        // the key being absent. On a first run the key is absent, so this reads 0 and reset mode
        // is on; the write at the end then stores 1, and later runs skip reset mode.
        if (GoogleSymble.isGoogle &&
            PlayerPrefs.GetInt("IsNeedGenerateID", 0) == 0)
        {
            GPRestIDMode = true;
        }

        // Both keys default to "-1", which ulong.TryParse rejects, leaving the out value at 0. So
        // with nothing stored, realUid is 0 and the cached path is skipped.
        ulong.TryParse(PlayerPrefs.GetString("LtUid", "-1"), out realUid);
        ulong.TryParse(PlayerPrefs.GetString("LtAddressKey", "-1"), out joyId);

        // The cache is used only when a positive uid is stored and reset mode is off. The token is
        // then marked non-empty so IsJoyIdTokenValide can pass.
        if (realUid > 0 && !GPRestIDMode)
        {
            SocialNet.UserID = joyId;
            this.token = "token";
            LtLog.Info("sdk",
                "GameCenter GetUid1: uid=" + realUid + ", joyId=" + joyId + ", token=" + this.token);
            return;
        }
        

        LtLog.Info("sdk",
            "GameCenter GetUid2: uid=" + realUid + ", joyId=" + joyId + ", token=" + this.token);

        if (GoogleSymble.isGoogle)
        {
            // An empty SDK uid leaves realUid and joyId as they were loaded from PlayerPrefs,
            // which is 0 when nothing was stored.
            string googleNowUid = GMGSDK.user.getUid();
            if (!string.IsNullOrEmpty(googleNowUid))
            {
                ulong.TryParse(googleNowUid, out realUid);
                joyId = realUid;
            }
            // Reading with a default of 1 and writing the value back turns an absent key into 1,
            // so reset mode holds only until this first pass.
            int isNeedGenerateID = PlayerPrefs.GetInt("IsNeedGenerateID", 1);
            // The id is generated once: later calls keep it and its token (a reconnect needs it).
            PlayerPrefs.SetInt("IsNeedGenerateID", isNeedGenerateID);
        }
        else
        {
            // On the Java side the uid arrives as text; a non-numeric answer leaves realUid at 0
            // through TryParse.
            string uidstr = mJavaClass.CallStatic<string>("getUid");
            LtLog.Info("sdk","uidstr : " + uidstr);
            if (!string.IsNullOrEmpty(uidstr))
            {
                ulong.TryParse(uidstr, out realUid);
                // joyId mirrors realUid on both back ends, so both keys are persisted with the
                // same value.
                joyId = realUid;
            }
        }

        PlayerPrefs.SetInt("LTServerRegister",1);
		
        LtLog.Info("sdk",
            "GameCenter GetUid3: uid=" + realUid + ", joyId=" + joyId + ", token=" + this.token);
        SocialNet.UserID = joyId;

        // The date is logged as a page event of type 2 each time the uncached path runs, not just
        // once per install.
        string strNow = System.DateTime.Now.ToString("yyyy-MM-dd");
        GameCenter.Instance.SendPageTypeLog(2, 5.ToString(), "注册时间:" + strNow, string.Empty);
        // Persisting here is what lets the next GetUid return early from the cached branch when
        // realUid is positive.
        PlayerPrefs.SetString("LtAddressKey", joyId.ToString());
        PlayerPrefs.SetString("LtUid", realUid.ToString());
        PlayerPrefs.Save();
    }

    public bool IsWebRegisted()
    {
        // Returns true regardless of state, so initCallback never calls WebRegist.
        return true;
    }

    /// <summary>
    /// If a registration is already running, call is invoked at once, without waiting for that
    /// registration to finish.
    /// </summary>
    public void WebRegist(System.Action call = null)
    {
        if (webRegisting)
        {
            if (call != null)
                call();
            return;
        }

        webRegisting = true;

        // The completion delegate clears both webRegisting and IsInitAPITing before running the
        // caller's action.
        GameRegister.PlayerRegister(
            delegate
            {
                webRegisting = false;
                IsInitAPITing = false;
                if (call != null)
                    call();
            }
            );
    }
    public bool IsJoyIdTokenValide()
    {
        // Both parts are needed: a positive joyId and a non-empty token, which GetUid sets only on
        // its cached path.
        return joyId > 0 && this.token != string.Empty;
    }

    /// <summary>
    /// Opens the settings page on the Java side and returns true whatever that call does.
    /// </summary>
    public bool ShowWifiSettingPage()
    {
        mJavaClass.CallStatic("showWifiSettingPage");
        return true;
    }

    /// <summary>
    /// Defers acion until status is non-null, that is until initCallback has answered.
    /// </summary>
    public void Register(System.Action acion)
    {
        StartCoroutine(waitForInitApit(acion));
    }
    /// <summary>
    /// Checks status once per frame; if initialisation never answers, the coroutine keeps running
    /// and acion is never called.
    /// </summary>
    IEnumerator waitForInitApit(System.Action acion)
    {
        while (status == null)
        {
            yield return null;
        }
        if (acion != null)
            acion();
    }
    # region 相信玩家接口
    /// <summary>
    /// Only the exact answer "1" counts; null or any other code reads as false.
    /// </summary>
    public bool CheckStatus()
    {
        return status != null && status.Equals("1");
    }

    #endregion

    #region 月卡接口实现
    /// <summary>
    /// Holds the last "status" value parsed from a package-list answer; _status reports whether it
    /// is positive.
    /// </summary>
    private int statuss = 0;
    void getPacksList()
    {
        // The Google build feeds packsCallback an empty string directly instead of asking the Java
        // side, which answers later on packsCallback.
        if (GoogleSymble.isGoogle)
        {
            packsCallback(String.Empty);
        }
        else
        {
            mJavaClass.CallStatic("getPacksListT", "packsCallback");
        }
    }

    IEnumerator getDate()
    {
        int Game_ID = 5065;
        if (Application.identifier.Equals(GameCenter.wholePeopleMarket))
        {
            Game_ID = 5065;
        }

        if (GoogleSymble.isGoogle)
        {
            Game_ID = 100046;
        }
        Game_ID = 120010;
        WWW url = new WWW("http://users.example:8100/" + "bigbear/getPacksList" + "?app_id=" + Game_ID +"&channel_id=9999999");

        while (!url.isDone)
        {
            yield return url;
        }

        if (string.IsNullOrEmpty(url.error))
        {
            string result = url.text;

            packsCallback(result);

        }
    }

    public bool _status
    {
        get { return statuss > 0; }
    }

    /// <summary>
    /// Turns the package-list answer into month-card and feature flags. An answer that does not
    /// parse, or a status of 0 on the Java back end, restores the cached "days_flag" values; any
    /// other answer reads the server parameters and rewrites that cache.
    /// </summary>
    void packsCallback(string param)
    {
        LtLog.Info("sdk","packsCallback" + param);

        Dictionary<string, object> dict = null;
        if (param != null)
        {
            dict = (Dictionary<string, object>)Json.Deserialize(param);
        }

        if (dict != null)
        {
            statuss = dict.GetOrDefault("status", 0);
            // On the Google build a status of 0 still goes to the parameter branch; only the Java
            // back end treats 0 as "use the cache".
            if (!GoogleSymble.isGoogle && statuss == 0)
            {
                // The cache holds "days_flag": "12_1" gives 12 days left, card bought and today's
                // gift collectable, while the default "0_0" clears all three. int.Parse requires
                // both parts to be integers.
                string[] userStat = PlayerPrefs.GetString("MonthcardBuy", "0_0").Split("_"[0]);
                theMonthCardLeftDay = int.Parse(userStat[0]);
                isMonthCardBuyed = theMonthCardLeftDay > 0 ? true : false;
                isTodayGiftCanRecieve = int.Parse(userStat[1]) > 0 ? true : false;

                string[] userStat2 = PlayerPrefs.GetString("MonthcardBuy2", "0_0").Split('_');
                theMonthCardLeftDay2 = int.Parse(userStat2[0]);
                isMonthCardBuyed2 = theMonthCardLeftDay2 > 0 ? true : false;
                isTodayGiftCanRecieve2 = int.Parse(userStat2[1]) > 0 ? true : false;
            }
            else
            {
                
                // Replaces the stored parameters with the server's, which later readers such as
                // OnGotPackageListData and the flags below use.
                this.param = dict.GetDictionary("param");

                string commentCountStr = GMGSDKAssist.getServerParams(this.param, "commentCount", "-1");
                // Stored as text, with "-1" when the server omits the key.
                PlayerPrefs.SetString("commentCount", commentCountStr);

                theMonthCardLeftDay = GMGSDKAssist.getServerParams(this.param, "IsMonthcardbuyed", 0);
                isMonthCardBuyed = theMonthCardLeftDay > 0 ? true : false;

                isTodayGiftCanRecieve = GMGSDKAssist.getServerParams(this.param, "MonthcardCollect", false);

                // Written back in the same "days_flag" form that the cached branches read, so a
                // later failed refresh restores these values.
                PlayerPrefs.SetString("MonthcardBuy", theMonthCardLeftDay + "_" + (isTodayGiftCanRecieve ? 1 : 0));
               
                // The second card has its own keys with the Cu suffix and its own cache entry,
                // MonthcardBuy2.
                theMonthCardLeftDay2 = GMGSDKAssist.getServerParams(this.param, "IsMonthcardbuyedCu", 0);
                isMonthCardBuyed2 = theMonthCardLeftDay2 > 0 ? true : false;

                isTodayGiftCanRecieve2 = GMGSDKAssist.getServerParams(this.param, "MonthcardCollectCu", false);

                PlayerPrefs.SetString("MonthcardBuy2", theMonthCardLeftDay2 + "_" + (isTodayGiftCanRecieve2 ? 1 : 0));


                FriendComeBack_switchOn = GMGSDKAssist.getServerParams(this.param, "comeBackFromFriend", false);
				ShowBtUI = GMGSDKAssist.getServerParams (this.param, "ShowBtUI", 1);//默认需要运营按钮
				showRoleBuyDialog = GMGSDKAssist.getServerParams (this.param, "showRoleBuy","true");
				isShowUnicomGift = GMGSDKAssist.getServerParams (this.param, "isShowUnicomGift","false");
                RandomControl = GMGSDKAssist.getServerParams(this.param, "RandomControl", 0);
                isCode = GMGSDKAssist.getServerParams(this.param, "iscode", 0);

                ShowGiftsbox = GMGSDKAssist.getServerParams (this.param, "ShowGiftsbox", string.Empty);
				string generalCon = GMGSDKAssist.getServerParams (this.param, "GeneralControl","0");
				Youlechang = 	GMGSDKAssist.getServerParams (this.param, "Youlechang","0");
				isClear = generalCon.Equals ("0");
				// The server sends a percentage: 100 gives a ratio of 1.0 and 50 gives 0.5; the
				// missing-key default of 100 leaves the ratio at 1.0.
				CatchCow.ratio = GMGSDKAssist.getServerParams (this.param, "CatchCowRatio", 100) / 100f;

                //巨款大坏蛋监测
                isSpecialUserFromServer = !GMGSDKAssist.getServerParams(this.param, "SpecialControl", true);

                //自然量烘培月卡控制
                IsShowCMMonthlyGift = GMGSDKAssist.getServerParams(this.param, "IsShowCMMonthlyGift", 0).Equals(1) ? true : false;

                //月卡每日优惠包
                monthGiftPriceRange = GMGSDKAssist.getServerParams(this.param, "monthGiftPriceRange", "0,0");
                // Both video reward values fall back to their field defaults when the keys are
                // missing.
                video_reward_key = GMGSDKAssist.getServerParams(this.param, "video_reward_key", 2);
                video_reward_coin = GMGSDKAssist.getServerParams(this.param, "video_reward_coin", 200);
            }
        }
        else
        {
            LtLog.Info("sdk","www");
            // Answer did not parse: restore both cards from the PlayerPrefs cache so the UI keeps
            // the last known state.
            string[] userStat = PlayerPrefs.GetString("MonthcardBuy", "0_0").Split("_"[0]);
            theMonthCardLeftDay = int.Parse(userStat[0]);
            isMonthCardBuyed = theMonthCardLeftDay > 0 ? true : false;
            isTodayGiftCanRecieve = int.Parse(userStat[1]) > 0 ? true : false;

            string[] userStat2 = PlayerPrefs.GetString("MonthcardBuy2", "0_0").Split('_');
            theMonthCardLeftDay2 = int.Parse(userStat2[0]);
            isMonthCardBuyed2 = theMonthCardLeftDay2 > 0 ? true : false;
            isTodayGiftCanRecieve2 = int.Parse(userStat2[1]) > 0 ? true : false;
        }
        // Runs only while no server parameters have ever been stored. The cache is restored again
        // and an empty dictionary is installed, so later readers of param get a dictionary rather
        // than null.
        if (this.param == null)
        {
            LtLog.Info("sdk","eee");
            this.param = new Dictionary<string, object>();
            string[] userStat = PlayerPrefs.GetString("MonthcardBuy", "0_0").Split("_"[0]);
            theMonthCardLeftDay = int.Parse(userStat[0]);
            isMonthCardBuyed = theMonthCardLeftDay > 0 ? true : false;
            isTodayGiftCanRecieve = int.Parse(userStat[1]) > 0 ? true : false;

            string[] userStat2 = PlayerPrefs.GetString("MonthcardBuy2", "0_0").Split('_');
            theMonthCardLeftDay2 = int.Parse(userStat2[0]);
            isMonthCardBuyed2 = theMonthCardLeftDay2 > 0 ? true : false;
            isTodayGiftCanRecieve2 = int.Parse(userStat2[1]) > 0 ? true : false;

        
        }
        // Listeners are told only after every field above has been written, whichever branch ran.
        if (packageRefreshCallBack != null)
        {
            LtLog.Info("sdk","rrr");
            packageRefreshCallBack();
        }
    }

    /// <summary>
    /// Asks the Java side to deliver today's reward; the answer arrives on ReceiveCallBack, which
    /// refreshes the package list so the collect flags update.
    /// </summary>
    public void ReceiveTodayMonthCard()
    {
        mJavaClass.CallStatic("commonMethodT", "game/getVipReward", string.Empty, "ReceiveCallBack");
    }
    //新版本的月卡包和优惠包
    public void ReceiveTodayMonthCard2()
    {
        // The same request for the second card, using its own endpoint but the same callback.
        mJavaClass.CallStatic("commonMethodT", "game/getVipRewardCu", string.Empty, "ReceiveCallBack");
    }
    void ReceiveCallBack()
    {
        getPacksList();
    }

    /// <summary>
    /// Public form of the refresh callback that accepts a payload; the payload is only logged
    /// before the package list is requested again.
    /// </summary>
    public void ReceiveCallBacks(string param)
    {
        UnityEngine.Debug.Log("Param datas:" + param);
        getPacksList();
    }
    #endregion

    #region 兑奖接口实现

    /// <summary>
    /// The result arrives on cdkey_GP_Callback on the Google build, or on cdkeyCallback from Java.
    /// </summary>
    public void ExchangeCDKey(string cdkey)
    {
        if (GoogleSymble.isGoogle)
        {
            GMGSDK.user.getCDKey(cdkey, cdkey_GP_Callback);
        }
        else
        {
            mJavaClass.CallStatic("getCDKeyT", cdkey, "cdkeyCallback");
        }
    }

    /// <summary>
    /// The parsed reward list in arg2 is ignored; rewards come only from the "data" field of the
    /// message JSON.
    /// </summary>
    void cdkey_GP_Callback(string message, List<GRewardItem> arg2)
    {
        UnityEngine.Debug.Log("message:" + message);
        cdkeyCallback(message);
    }
    // status  1 成功  2 格式不正确  3 已使用 4 已过期 5 请求服务器失败  6 你已经使用同渠道CDKey  100 匹配不到cdkey
    void cdkeyCallback(string message)
    {
        LtLog.Info("sdk","message:" + message);
        Dictionary<string, object> dict = null;
        if (message != null)
        {
            dict = (Dictionary<string, object>)Json.Deserialize(message);
        }
        // A message that does not parse leaves status at 0, which is not one of the listed codes
        // and counts as failure.
        int status = 0;
        if (dict != null)
        {
            status = dict.GetOrDefault("status", 0);
        }
        LtLog.Info("sdk","status:" + status);
        // On success "data" must be a list of strings in the form "x_itemId_count"; DooberReward
        // grants them and shows them on screen.
        if (status == 1)
        {
            List<string> strList = dict.GetList<string>("data");
            DooberReward(strList);
        }
        // The listener receives true only for status 1 and is cleared afterwards.
        if (ExchangeCDkeyCallback != null)
        {
            ExchangeCDkeyCallback(status == 1);
            ExchangeCDkeyCallback = null;
        }
    }
    #endregion

    #region 邮件接口实现
    /// <summary>
    /// On the Java back end the player snapshot (level, daily and total charge, friends, currency
    /// counts, unlocked icons) is pushed before the page opens, so the page sees current values.
    /// </summary>
    public void ShowEmailPage()
    {
        if (GoogleSymble.isGoogle)
        {
            GMGSDK.user.showMailDialog();
        }
        else
        {
            mJavaClass.CallStatic("setPlayerLevel", SVLevelManager.CurLevel);
            mJavaClass.CallStatic("setPlayerDayCharge", IAPManager_New.Instance.GetDayCharge());
            mJavaClass.CallStatic("setPlayerTotalPrice", PlayerPrefs.GetInt("LtRecharge", 0));
            mJavaClass.CallStatic("setPlayerScore", getFriendAmount());
            mJavaClass.CallStatic("setPlayerDropCount", getDropCount());
            mJavaClass.CallStatic("setPlayerData", getHasRole());
            mJavaClass.CallStatic("getMailPage");
        }
    }

    /// <summary>
    /// Forwards the Java callback to giveUserReward, which expects JSON with a comma-separated
    /// "data" field.
    /// </summary>
    void addUserItem(string message)
    {
        giveUserReward(message);
    }

    /// <summary>
    /// The count is returned synchronously by either back end and handed to
    /// MailNeverReadAmountCallback if one is set.
    /// </summary>
    public void GetNeverReadMailNum()
    {
        int mailNum = 0;
        if (GoogleSymble.isGoogle)
        {
            mailNum = GMGSDK.user.getNeverReadMailNum();
        }
        else
        {
            mailNum = mJavaClass.CallStatic<int>("getNeverReadMailNum");
        }
        if (MailNeverReadAmountCallback != null)
        {
            MailNeverReadAmountCallback(mailNum);
        }

    }

    #endregion

    #region 活动及广告接口实现
    /// <summary>
    /// Pushes the same player snapshot as the mail page and then opens the web page with the stored
    /// player key, or "-1" when none is saved.
    /// </summary>
    public void ShowWebPage()
    {
        mJavaClass.CallStatic("setPlayerLevel", SVLevelManager.CurLevel);
        mJavaClass.CallStatic("setPlayerDayCharge", IAPManager_New.Instance.GetDayCharge());
        mJavaClass.CallStatic("setPlayerTotalPrice", PlayerPrefs.GetInt("LtRecharge", 0));
        mJavaClass.CallStatic("setPlayerScore", getFriendAmount());
        mJavaClass.CallStatic("setPlayerDropCount", getDropCount());
        mJavaClass.CallStatic("setPlayerData", getHasRole());
        mJavaClass.CallStatic("showWebPage", PlayerPrefs.GetString(SocialNet.playerKey, "-1"));
    }

    /// <summary>
    /// Only the Java branch sends the player snapshot; GMGSDK opens its ad page without it.
    /// </summary>
    public void ShowAdPage()
    {
        if (GoogleSymble.isGoogle)
        {
            GMGSDK.user.getAdPage();
        }
        else
        {
            mJavaClass.CallStatic("setPlayerLevel", SVLevelManager.CurLevel);
            mJavaClass.CallStatic("setPlayerDayCharge", IAPManager_New.Instance.GetDayCharge());
            mJavaClass.CallStatic("setPlayerTotalPrice", PlayerPrefs.GetInt("LtRecharge", 0));
            mJavaClass.CallStatic("setPlayerScore", getFriendAmount());
            mJavaClass.CallStatic("setPlayerDropCount", getDropCount());
            mJavaClass.CallStatic("setPlayerData", getHasRole());
            mJavaClass.CallStatic("getAdPage");
        }
    }

    public void ShowActivityPage()
    {
        mJavaClass.CallStatic("setPlayerLevel", SVLevelManager.CurLevel);
        mJavaClass.CallStatic("setPlayerDayCharge", IAPManager_New.Instance.GetDayCharge());
        mJavaClass.CallStatic("setPlayerTotalPrice", PlayerPrefs.GetInt("LtRecharge", 0));
        mJavaClass.CallStatic("setPlayerScore", getFriendAmount());
        mJavaClass.CallStatic("setPlayerDropCount", getDropCount());
        mJavaClass.CallStatic("setPlayerData", getHasRole());
        // The bool returned by the Java call is discarded.
        mJavaClass.CallStatic<bool>("getActivityPage");
    }


    /// <summary>
    /// Starts a payment when the JSON carries a positive chargeId. The items in its comma-separated
    /// "data" field are granted only when PaymentUnityManager.PaymentCallback fires, and the
    /// closure keeps the parsed dictionary for that moment.
    /// </summary>
    void discount(string message)
    {
        Dictionary<string, object> dict = null;
        if (message != null)
        {
            dict = (Dictionary<string, object>)Json.Deserialize(message);
        }
        if (dict != null)
        {
            int chargeId = dict.GetOrDefault("chargeId", -1);
            if (chargeId > 0)
            {
                PaymentSDK.getInstance.doCharge(chargeId, 52);
                PaymentUnityManager.PaymentCallback = () =>
                {
                    ToasterHelper.ShowInfoToaster("支付成功！");
                    string[] datas = dict.GetOrDefault("data", string.Empty).Split(',');
                    foreach (string data in datas)
                    {
                        addInventory(data, "Discount");
                    }
                };
            }
        }
    }

    /// <summary>
    /// Grants each comma-separated entry in the JSON "data" field. With no data, Split yields a
    /// single empty entry that addInventory skips, although it still saves.
    /// </summary>
    void giveUserReward(string message)
    {
        Dictionary<string, object> dict = null;
        if (message != null)
        {
            dict = (Dictionary<string, object>)Json.Deserialize(message);
        }
        if (dict != null)
        {

            string[] datas = dict.GetOrDefault("data", string.Empty).Split(',');
            foreach (string data in datas)
            {
                addInventory(data, "GiveUserReward_Add");
            }

        }
    }

    /// <summary>
    /// Unlike the add path, entries here have only two fields, "itemId_count". Unparseable numbers
    /// become 0 and unknown item ids are skipped.
    /// </summary>
    void reduceUserItems(string message)
    {
        if (message == null) return;

        string[] datas = message.Split(',');

        foreach (string data in datas)
        {
            string[] idAndCount = data.Split('_');
            if (idAndCount.Length >= 2)
            {
                int itemId = 0;
                int.TryParse(idAndCount[0], out itemId);

                int count = 0;
                int.TryParse(idAndCount[1], out count);
                Items item = null;
                IAPManager_New.Instance.ItemsList.TryGetValue(itemId, out item);
                if (item != null)
                {
                    InventoryHelper.Currency.Remove(item.id, count, "GiveUserReward_Remove");
                }
            }
        }
    }

    /// <summary>
    /// Entry format "x_itemId_count": the first field is ignored, so "7_45_10" grants 10 of item
    /// 45. Entries with fewer than three fields grant nothing, but the user blob is saved in every
    /// case.
    /// </summary>
    void addInventory(string data, string reason)
    {
        string[] time_ID_Amount = data.Split('_');
        if (time_ID_Amount.Length >= 3)
        {
            int itemId = 0;
            int.TryParse(time_ID_Amount[1], out itemId);

            int count = 0;
            int.TryParse(time_ID_Amount[2], out count);
            Items item = null;
            IAPManager_New.Instance.ItemsList.TryGetValue(itemId, out item);
            if (item != null)
            {
                // A "buyrole" item unlocks the role whose id equals the numeric suffix and ignores
                // count. The suffix must be an integer for int.Parse.
                if (item.id.StartsWith("buyrole"))
                {
                    List<Role> roleList = JueseDataManager.GetRoleList();
                    foreach (Role role in roleList)
                    {
                        if (role.id == int.Parse(item.id.Replace("buyrole", string.Empty)))
                        {
                            role.IsLock = false;
                        }
                    }
                }
                else if (item.id.Equals("levelup"))
                {
                    // Grants exactly the XP missing to reach the next level. With the current
                    // level needing 100, the next 250 and 180 XP held: residue is 80, the span is
                    // 150, so 70 XP is added, bringing the total to 250.
                    int curXP = SVLevelManager.XPCount;
                    int curLevel = SVLevelManager.CurLevel;
                    ProtoLevel curProtoLv = SVProtoDatabase.GetProtoLevelForLevel(curLevel);
                    ProtoLevel nextProtoLv = SVProtoDatabase.GetProtoLevelForLevel(curLevel + 1);
                    int residueXP = curXP - curProtoLv.xpRequirement;
                    int needAmount = nextProtoLv.xpRequirement - curProtoLv.xpRequirement;
                    int xp = needAmount - residueXP;
                    InventoryHelper.Currency.Add("xp", xp, string.Empty);
                }
                else
                {
                    // Any other item is added in the stated count, tagged with the caller's
                    // reason.
                    InventoryHelper.Currency.Add(item.id, count, reason);
                }
            }
        }
        SVGameManager.Instance.SaveUserBlob();
    }

    /// <summary>
    /// Grants the CD-key reward list and shows it. Each "x_itemId_count" entry is resolved through
    /// ItemsList; roles (unlocked as pets here) and levelups are applied at once, while other
    /// items, including unlocked icons, are summed per id and shown as one floating reward each.
    /// </summary>
    void DooberReward(List<string> dataList)
    {
        if (dataList == null) return;
        Dictionary<string, int> itemDic = new Dictionary<string, int>();
        LtLog.Info("sdk", "dataListCount:" + dataList.Count);
        foreach (string data in dataList)
        {
            string[] time_ID_Amount = data.Split('_');
            if (time_ID_Amount.Length < 3) continue;
            int itemId = 0;
            int.TryParse(time_ID_Amount[1], out itemId);

            int count = 0;
            int.TryParse(time_ID_Amount[2], out count);
            Items item = null;
            IAPManager_New.Instance.ItemsList.TryGetValue(itemId, out item);
            if (item == null) continue;

            // Items whose id is the literal text "null" are neither applied nor shown.
            if (item.id != "null")
            {
                if (item.id.StartsWith("buyrole"))
                {

                    Dictionary<int, Pet> petDic = PetManager.allPetList;
                    LtLog.Info("petDicCount" + petDic.Count);
                    foreach (Pet pet in petDic.Values)
                    {
                        if (pet.id == int.Parse(item.id.Replace("buyrole", string.Empty)))
                        {
                            LtLog.Info("unlockName:" + pet.name);
                            pet.IsLock = false;
                        }
                    }
                    // Unlocked pets are not added to itemDic, so no floating reward is spawned for
                    // them.
                    continue;
                }
                else if (item.id.Equals("levelup"))
                {
                    int curXP = SVLevelManager.XPCount;
                    int curLevel = SVLevelManager.CurLevel;
                    ProtoLevel curProtoLv = SVProtoDatabase.GetProtoLevelForLevel(curLevel);
                    ProtoLevel nextProtoLv = SVProtoDatabase.GetProtoLevelForLevel(curLevel + 1);
                    int residueXP = curXP - curProtoLv.xpRequirement;
                    int needAmount = nextProtoLv.xpRequirement - curProtoLv.xpRequirement;
                    int xp = needAmount - residueXP;
                    InventoryHelper.Currency.Add("xp", xp, string.Empty);
                    continue;
                }
                else if (item.id.StartsWith("icon"))
                {
                    Dictionary<int, Icon> iconDic = IconManager.allIconList;
                    foreach (Icon icon in iconDic.Values)
                    {
                        if (icon.id == int.Parse(item.id.Replace("icon", string.Empty)))
                        {
                            icon.IsLock = false;
                        }
                    }
                }
                // Entries with the same item id are summed: "1_7_5" and "2_7_3" produce a single
                // reward of 8.
                if (itemDic.ContainsKey(item.id)) itemDic[item.id] += count;
                else itemDic.Add(item.id, count);
            }
        }
        Vector3 loc = new Vector3(0, 0, -2);
        int doorAmount = 0;
        foreach (KeyValuePair<string, int> dic in itemDic)
        {
            // Placement depends on how many distinct ids there are: one sits at x 0, two sit at x
            // -0.25 and 0.25, and three or more get a random x between -0.5 and 0.5.
            if (itemDic.Count == 1)
            {
                loc = new Vector3(0, 0, -2);
            }
            else if (itemDic.Count == 2)
            {
                loc = new Vector3(-0.25f + doorAmount * 0.5f, 0, -2);
            }
            else
            {
                loc = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, -2);
            }

            SVDoober doober = SVUIManager.Instance.CreateDooberForResource(dic.Key, dic.Value, loc, 0, doorAmount).GetComponent<SVDoober>();
            doober.inStoreBuy = false;
            doober.inMarketHud = true;
            doober.transform.position = loc;
            doober.PauseTime = 1.0f;
            doober.DisperseOnMap = false;
            doober.EnableDooberSize = true;
            doober.DefaultPaticleName = "Doober_Sparkle_01";
			doober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
            doorAmount++;
        }
        // Saved once after every reward has been created.
        SVGameManager.Instance.SaveUserBlob();

    }
    #endregion

    #region AD 展示控制
    public void ShowThirdAdView(int site)
    {
    }
    #endregion
    #region 分享
    /// <summary>
    /// Passes the activity, the friend flag, the share type and the content text to the Java share
    /// call.
    /// </summary>
    public void ShareToWX(bool isShareFriend, int shareType, string shareContent = "")
    {
        mWXClass.CallStatic("shareToWx", curActivity, isShareFriend, shareType, shareContent);
    }

    /// <summary>
    /// Called from Start on the Java back end; its answer is stored in isShowWXShare.
    /// </summary>
    public bool checkWXShare()
    {
        return mWXClass.CallStatic<bool>("checkWXShare", curActivity);
    }
    #endregion
    #region 统计接口
    /// <summary>Pages and actions of the page log (SendPageTypeLog).</summary>
    public enum GamePage { DetailPage = 2 }
    /// <summary>
    /// Because this enum is named Action, a bare Action inside this class means the enum.
    /// Action&lt;GameObject&gt; still binds to System.Action&lt;T&gt; because the enum is not
    /// generic, and argument-less delegates are written System.Action.
    /// </summary>
    public enum Action { ShouQuan = 1, JiaSuJinHuo = 2 }

    /// <summary>
    /// The integer values are what the Java log API receives; each send pairs initLogT(type) with
    /// sendLogT(type, null).
    /// </summary>
    private enum LOGTYPE
    {
        DEATH = 1,
        CONSUME = 2,
        CHARGE = 3,
        OUTPUT = 5,
        SNAP = 6,
        CLICK = 7,
        PAGE = 8,
    }

    public void SendDeathTypeLog()
    {
		#region 日志内容
        LtLog.Info("sdk", "发送了 SendDeathTypeLog 日志");
		if (GoogleSymble.isGoogle) {
			int coins = InventoryHelper.Currency.GetCount ("coin");
			int diamond = InventoryHelper.Currency.GetCount ("key");
			int allCoin = MarketOfflineManager.Instance.AllCoin;
			int allCash = MarketOfflineManager.Instance.AllCash;
			int paltform = DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel;
			int marketLevelPred = (int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel;
			// Packs two values into one number: market level 3 with prize level 12 becomes 3012.
			// This relies on the prize level staying below 1000.
			int marketLevel = marketLevelPred * 1000 + paltform;

			GMGSDK.SendGameOverLog (true, coins, diamond, allCoin, allCash, marketLevel);
		} else {
			// The death log sends no fields between init and send.
			mLogClass.CallStatic ("initLogT", (int)LOGTYPE.DEATH);
	        mLogClass.CallStatic("sendLogT", (int)LOGTYPE.DEATH, null);
		}
		#endregion
    }

    public void SendConsumeTypeLog(int id, int coins, int diamonds, int page, int distance = -9999)
    {
        if (GoogleSymble.isGoogle)
        {
            // Sends the larger of the two amounts, with the flag 1 only when coins exceed
            // diamonds; 50 coins and 0 diamonds send 50 with flag 1, and a tie sends flag 0.
            GMGSDK.SendConsumeLog(true, Mathf.Max(coins, diamonds), coins > diamonds ? 1 : 0, 0, distance);
        }
        else
        {
            // Every setter must come between initLogT and sendLogT of the same type to belong to
            // this record.
            mLogClass.CallStatic("initLogT", (int)LOGTYPE.CONSUME);
            mLogClass.CallStatic("setConsumeItemId", id);
            mLogClass.CallStatic("setConsumeDistance", distance);
            mLogClass.CallStatic("setConsumeCardNum", coins);
            mLogClass.CallStatic("setConsumeDiamondNum", diamonds);

            // The current prize level is sent as text in the hero-id field.
            mLogClass.CallStatic("setConsumeHeroId", DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel.ToString());
            mLogClass.CallStatic("setConsumePath", page);

            mLogClass.CallStatic("sendLogT", (int)LOGTYPE.CONSUME, null);
        }
    }

    /// <summary>
    ///发送充值消息
    /// </summary>
    /// <param name="money">充值余额</param>
    /// <param name="chargeID">充值ID</param>
    /// <param name="id">商品ID</param>
    /// <param name="page">物品所在商店的标签入口所在层</param>
    public void SendChargeTypeLog(float money, int chargeID, int id, int page)
    {
        LtLog.Info("sdk", "GameCenter SendChargeTypeLog " + chargeID);
        // The Google build sends nothing for charges; only the log line above is written.
        if (GoogleSymble.isGoogle)
        {
        }
        else
        {
            mLogClass.CallStatic("initLogT", (int)LOGTYPE.CHARGE);
            mLogClass.CallStatic("setChargeMoney", money);
            mLogClass.CallStatic("setChargeId", chargeID);
            mLogClass.CallStatic("setChargeLevel", SVLevelManager.CurLevel);
            mLogClass.CallStatic("setChargePath", page);
            mLogClass.CallStatic("sendLogT", (int)LOGTYPE.CHARGE, null);
        }
    }

    /// <summary>
    /// The Google build drops the type and forwards only from, to and message.
    /// </summary>
    public void SendPageTypeLog(int type, string from, string to, string message = "")
    {
        if (GoogleSymble.isGoogle)
        {
            GMGSDK.SendPageLog(true, from, to, message);
        }
        else
        {
            mLogClass.CallStatic("initLogT", (int)LOGTYPE.PAGE);
            mLogClass.CallStatic("setPageType", type);
            mLogClass.CallStatic("setPageFrom", from);
            mLogClass.CallStatic("setPageTo", to);
            mLogClass.CallStatic("setPageRemark", message);
            mLogClass.CallStatic("sendLogT", (int)LOGTYPE.PAGE, null);
        }
    }
    #endregion
    #region 输出log封装所需要的数据
    string getJueseLevel()
    {
        string jueseLevel = string.Empty;
        jueseLevel += string.Format("{0}_{1},", JueseEnum.bearDa1, JueseDataManager.instance.GetJuese(JueseEnum.bearDa1).level);
        jueseLevel += string.Format("{0}_{1},", JueseEnum.bearEr1, JueseDataManager.instance.GetJuese(JueseEnum.bearEr1).level);
        jueseLevel += string.Format("{0}_{1}", JueseEnum.GTQ1, JueseDataManager.instance.GetJuese(JueseEnum.GTQ1).level);
        return jueseLevel;
    }

    /// <summary>
    /// Three "itemId_count_1" entries joined by commas, for vip, coin and key; for example, vip
    /// level 2 gives the vip item id, then "_2_1".
    /// </summary>
    string getDropCount()
    {
        string vipInfo = string.Format("{0}_{1}_1", getItemIdByName("vip"), PlayerPrefs.GetInt("LtVip", 0));
        string coinInfo = string.Format("{0}_{1}_1", getItemIdByName("coin"), InventoryHelper.Currency.GetCount("coin"));
        string keyInfo = string.Format("{0}_{1}_1", getItemIdByName("key"), InventoryHelper.Currency.GetCount("key"));
        return string.Format("{0},{1},{2}", vipInfo, coinInfo, keyInfo);
    }

    /// <summary>
    /// Ids of unlocked icons, each followed by "_", such as "3_7_". It is empty when none are
    /// unlocked, and a fixed message when the list is null.
    /// </summary>
    string getHasRole()
    {
        if (IconManager.allIconList == null) return "icon list is null";
        string result = string.Empty;
        foreach (Icon value in IconManager.allIconList.Values)
        {
            if (!value.IsLock)
            {
                result += string.Format("{0}_", value.id);
            }
        }
        return result;
    }

    /// <summary>
    /// Non-numeric stored text gives 0 through TryParse.
    /// </summary>
    int getFriendAmount()
    {
        int friendAmount = 0;
        string friendAmountString = PlayerPrefs.GetString("friendCurNum", "0");
        int.TryParse(friendAmountString, out friendAmount);

        return friendAmount;
    }

    int getAgeGroup()
    {
        return PlayerPrefs.GetInt("LtAgeGroup", 0);
    }

    /// <summary>
    /// Returns the id of the first item whose id is a prefix of the argument, so list order decides
    /// ties. It returns -9999 when the list is null and 9999 when nothing matches.
    /// </summary>
    public static int getItemIdByName(string id) {
		if (items == null)
			return -9999;
        foreach (Items item in items)
        {
            if(id.StartsWith(item.id))
            {
                return item.itemId;
            }
        }
        return 9999;
    }

    /// <summary>
    /// Matches by prefix in array order and offsets the index by 18: a name starting "Dairy" (index
    /// 3) gives 21, and no match gives 0.
    /// </summary>
    public static int GetBuildIdByName(string name)
    {
        string[] buildNames = { "Windmill", "Pastry_Oven", "Toolshed", "Dairy", "Stovetop", "Dinner_Oven", "Loom", "Craft_Workstation", "Dollmaking_Table", "Glassworks", "Juice_Maker", "Winery", "Cove_Kettle", "Beachfront_Grill" };
        for (int i = 0; i < buildNames.Length; i++)
        {
            if (name.StartsWith(buildNames[i]))
            {
                return i + 18;
            }
        }
        return 0;
    }
    #endregion
    #region 切换账号充值
    public void LoginQHSuccess()
    {
        // Requires a HUD instance named "HUD(Clone)" in the scene; the same holds for
        // LoginAZSuccess.
        HUD hud = GameObject.Find("HUD(Clone)").GetComponent<HUD>();
        hud.loginBtn360.SetActive(false);
    }

    public void LoginAZSuccess()
    {
        HUD hud = GameObject.Find("HUD(Clone)").GetComponent<HUD>();
        hud.loginBtnAnzhi.SetActive(false);
    }

    #endregion

    #region iOS

    /// <summary>
    /// Bought means days left above 0; setting true stores 365 days and setting false stores 0.
    /// </summary>
    public bool MonthCardMobileBuyed
    {
        get
        {
            return MonthCardCMLeftDays>0;
        }
        set
        {
            if(value)
            {
                MonthCardCMLeftDays = 365;
            }
            else
            {
                MonthCardCMLeftDays = 0;
            }
        }
    }

    /// <summary>
    /// Setting true stores 30 days here, and the day count is saved immediately through
    /// MonthCardMarketLeftDays.
    /// </summary>
    public bool MonthCardMarketBuyed
    {
        get { return MonthCardMarketLeftDays > 0; }
        set
        {
            if (value)
            {
                MonthCardMarketLeftDays = 30;
            }
            else
            {
                MonthCardMarketLeftDays = 0;
            }
        }
    }

    public string MonthCardMobileRewardsPrevDate
    {
        get { return PlayerPrefs.GetString("Prev_Mobile_Rewards_Date"); }
        // This setter does not call PlayerPrefs.Save, unlike the market version below.
        set { PlayerPrefs.SetString("Prev_Mobile_Rewards_Date", value);}
    }

    public string MonthCardMarketRewardsPrevDate
    {
        get { return PlayerPrefs.GetString("Prev_Market_Rewards_Date"); }
        set { PlayerPrefs.SetString("Prev_Market_Rewards_Date",value);PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Collectable at most once per calendar day while the card is bought: true when the stored
    /// date, in yyyyMMdd form, differs from today. The caller must store today's date after
    /// granting.
    /// </summary>
    public bool MonthCardMobileCollectToday()
    {
        string today = System.DateTime.Today.ToString("yyyyMMdd");

        if (MonthCardMobileBuyed)
        {
            if (today != MonthCardMobileRewardsPrevDate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The same daily rule for the market card, compared against its own stored date.
    /// </summary>
    public bool MonthCardMarketCollectToday()
    {
        string today = System.DateTime.Today.ToString("yyyyMMdd");

        if (MonthCardMarketBuyed)
        {
            if (today != MonthCardMarketRewardsPrevDate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    ///CM、CU每日优惠包价格限制
    public bool InCMPriceRange(int price)
    {
        // Inclusive range from monthGiftPriceRange: with "6,30", prices 6 and 30 pass and 31
        // fails; the default "0,0" passes only 0. The string must hold two integers.
        string[] prices = monthGiftPriceRange.Split(',');
        int low = System.Convert.ToInt32(prices[0]);
        int high = System.Convert.ToInt32(prices[1]);
        if (price < low) return false;
        if (price > high) return false;
        return true;
    }

    public bool InCMPriceRange(float price)
    {
        // The same inclusive check with float bounds parsed from the same string.
        string[] prices = monthGiftPriceRange.Split(',');
        float low = float.Parse(prices[0]);
        float high = float.Parse(prices[1]);
        if (price < low) return false;
        if (price > high) return false;
        return true;
    }

    public int MonthCardCMLeftDays
    {
        // Missing keys read as 0 days; this setter does not save explicitly, while the market one
        // does.
        get { return PlayerPrefs.GetInt("MonthCard_CM_LeftDay"); }
        set { PlayerPrefs.SetInt("MonthCard_CM_LeftDay",value); }
    }

    public int MonthCardMarketLeftDays
    {
        get { return PlayerPrefs.GetInt("MonthCard_Market_LeftDay"); }
        set { PlayerPrefs.SetInt("MonthCard_Market_LeftDay", value);PlayerPrefs.Save(); }
    }
    public bool IsCMCC()
    {
        string channelID = NearByManager.Instance.ChannelId;
        // All conditions must hold: a mobile carrier, a channel outside the three excluded ids,
        // and OpenMonthCardMobile switched on.
        return PaymentSDK.getInstance.IsMobile() && channelID != "2000000" && channelID != "0002160" && channelID != "0001582" && OpenMonthCardMobile;
    }

    #endregion

    #region 语言

    public SystemLanguage GameLanguage
    {
        get { return LanguageMgr.Instance.CurLanguageType; }
    }

    #endregion

    #region 战斗周免奖励领取状态存储
    public int BurstCompleted
    {
        // Stored as an int, default 0, and saved on each assignment.
        get {return PlayerPrefs.GetInt("Burst_Complete", 0); }
        set { PlayerPrefs.SetInt("Burst_Complete",value);PlayerPrefs.Save(); }
    }
    #endregion

    #region 限时礼包信息
    public LimitType CurLimit
    {
        // Stored one lower than the enum value: the default 0 reads as (LimitType)1, and assigning
        // a value stores value - 1.
        get { return (LimitType)(PlayerPrefs.GetInt("limit_gift_id", 0) + 1); }
        set { PlayerPrefs.SetInt("limit_gift_id", ((int)value-1));PlayerPrefs.Save(); }
    }

    public bool isBuyed(LimitType _type)
    {
        // The key uses the enum name, so renaming a LimitType member orphans its stored purchase
        // flag.
        return PlayerPrefs.GetInt("buyed_limit_gift_" + _type.ToString(), 0) == 1;
    }

    /// <summary>
    /// Advances to the next enum value. After D it wraps to A, or to B when A has already been
    /// bought.
    /// </summary>
    public LimitType GetNextLimit(LimitType oldType)
    {
        if (oldType == LimitType.D)
        {
            if (isBuyed(LimitType.A))
            {
                return LimitType.B;
            }
            else
            {
                return LimitType.A;
            }
        }
        else
        {
            return (LimitType)((int)oldType + 1);
        }

    }
    #endregion

    #region 排行榜

    public enum CommonRankType
    {
        Android_China,
        Android_GooglePlay,
        iOS_China,
        iOS_Aboard,
    }

    /// <summary>
    /// Rank keys combine this prefix and the rank type name, for example "AF_" plus the name on the
    /// Google build and "A_" plus the name otherwise.
    /// </summary>
    string RankTypePrefix
    {
        get {
            if(GoogleSymble.isGoogle)return "AF";

            return "A";
        }
    }

    #region 统一排行榜
    /// <summary>
    /// Does nothing unless the new rank is enabled in config and the device is online. The Java
    /// branch answers on SetRanksTCallback by name, and the Google branch passes the same method as
    /// a delegate.
    /// </summary>
    public void SetRanksT(RankType rank_type, float score, float score_ext = 0, string black_ext_rules = "")
    {
        if (!GlobalConfigSingleton.config.UseNewRank) return;
        if (!PaymentSDK.getInstance.IsHaveInternet())
        {
            return;
        }
        string key = RankTypePrefix + "_" + rank_type.ToString();
        if(!GoogleSymble.isGoogle)
        {
            
            mRankClass.CallStatic("setRanksT", key, score,score_ext, black_ext_rules, "SetRanksTCallback");
        }
        else if(GoogleSymble.isGoogle)
        {
            // On the Google build the caller's rules are replaced by a JSON object built by
            // concatenation, such as {"level":"12","charge":"30"}, with both values quoted as
            // strings.
            black_ext_rules = "{\"level\":\""+DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel+"\",\"charge\":\""+GMGSDK.TotalPay+"\"}";
            Debug.LogError("RankRunlesMsg:" + black_ext_rules);
            CommonRank.Instance.SetRanks(key, score, score_ext, black_ext_rules, SetRanksTCallback);
        }
    }

    void IOSRankCallback(string data)
    {
        Debug.Log("IOSRankCallback" + data);
    }

    void SetRanksTCallback(float arg1, float arg2, string arg3)
    {
        Debug.Log("SetRanksTCallback : " + arg1+" "+arg2+" "+arg3);
    }

    /// <summary>
    /// Same gating and key scheme as SetRanksT. Results reach GetRanksTCallback(string) by name
    /// from Java, or as a delegate from CommonRank.
    /// </summary>
    public void GetRanksT(RankType rank_type, int limit, string black_ext_rules = "")
    {
        if (!GlobalConfigSingleton.config.UseNewRank) return;
        if (!PaymentSDK.getInstance.IsHaveInternet())
        {
            return;
        }
        string key = RankTypePrefix + "_" + rank_type.ToString();
        if(!GoogleSymble.isGoogle)
        {
            mRankClass.CallStatic("getRanksT", key, limit, black_ext_rules, "GetRanksTCallback");
        }
        else if(GoogleSymble.isGoogle)
        {
            black_ext_rules = "{\"level\":\""+DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel+"\",\"charge\":\""+GMGSDK.TotalPay+"\"}";
            Debug.LogError("RankRunlesMsg:" + black_ext_rules);
            CommonRank.Instance.GetRanks(key, limit, black_ext_rules, GetRanksTCallback);
        }

    }

    /// <summary>
    /// Turns the raw rank JSON into CommonRankData. The raw text is kept in every case; myRank and
    /// ranks are filled only when status is non-zero, and then "myRank" and "data" must both be
    /// present with the expected shapes for the casts.
    /// </summary>
    void GetRanksTCallback(string rankData)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(rankData);
        CommonRankData data = new CommonRankData();
        data.data = rankData;
        if (dict != null)
        {
            int status = dict.GetOrDefault("status", 0);
            if (status != 0)
            {
                data.myRank = new CommonRankItem();
                data.myRank.Parse((Dictionary<string, object>)dict["myRank"]);
                List<object> list = (List<object>)dict["data"];
                List<CommonRankItem> rankItems = new List<CommonRankItem>();

                foreach (object item in list)
                {
                    CommonRankItem itemdata = new CommonRankItem();
                    itemdata.Parse((Dictionary<string,object>)item);
                    rankItems.Add(itemdata);
                }
                data.ranks = rankItems;
            }

        }
        // Resolves to the CommonRankData overload, so results from both back ends end in the same
        // place.
        GetRanksTCallback(data);
    }

    void GetRanksTCallback(CommonRankData obj)
    {
        Debug.Log("CommonRank : " + obj.data);
        
        // Forwarded only while a RanklistPanel exists, tagged with that panel's current type;
        // otherwise the data is just logged.
        if (RanklistPanel.instance != null)
            RanklistPanel.instance.GotRankCallback(RanklistPanel.instance.cur_type, obj);

    }

    #endregion

    /// <summary>
    /// Exposed in the inspector's context menu, so it can be run by hand in the editor.
    /// </summary>
    [ContextMenu("刷新信息")]
    public void UpdateUserInfo()
    {
        UpdateUserInfo(GameRegister.getPlayerName(), string.Empty);
    }


    public void UpdateUserInfo(string nickname, string phone)
	{
        if (!GlobalConfigSingleton.config.UseNewRank) return;
        if (!PaymentSDK.getInstance.IsHaveInternet())
        {
            return;
        }
        // The Java back end does nothing here; only the Google build sends the nickname and phone.
        if (!GoogleSymble.isGoogle)
        {
            ///安卓那里不处理 统一使用谷歌处理
        }
        else if(GoogleSymble.isGoogle)
        {
            GMGSDK.user.updateUserInfo(nickname, phone, UpdateUserInfoCallback);
        }
    }

    void UpdateNicknameCallback(string data)
    {
        Debug.Log("UpdateNicknameCallback : " + data);
    }

    void UpdateUserInfoCallback(bool arg1, string arg2)
    {
        Debug.Log("arg1 : " + arg1 + ", arg2 : " + arg2);
    }

    #endregion

    /// <summary>
    /// 获取APP包名，不区分 Android和Iphone
    /// </summary>
    /// <returns>返回包名</returns>
    public static string GetBundleName()
    {
        string result = string.Empty;

        // On the Google build the result stays empty; otherwise the name comes from a method on
        // the current activity, converted with toString.
        if (GoogleSymble.isGoogle)
        {

		} else {
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject rsl = jo.Call<AndroidJavaObject> ("getGamePackageName");
			result = rsl.Call<string> ("toString");
		}
        LtLog.Info(result);
        return result;
    }

	//获取APP的版本号
	public string GetBundleVersion()
	{
		string result = string.Empty;

		// The same pattern as GetBundleName, for the version string.
		if (GoogleSymble.isGoogle)
		{
		} else {
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject rsl = jo.Call<AndroidJavaObject> ("getGamePackageVersion");
			result = rsl.Call<string> ("toString");
			Debug.Log("package version : " + result);
		}

		return result;
	}

    public bool isGP()
    {
        // Returns false whatever the build flag is.
        return false;
    }

    #region GooglePay Method

    /// <summary>
    /// 生成的任务数据
    /// </summary>
    public string MissionOrdersData
    {
        get {
            
            return PlayerPrefs.GetString("Mission_Orders_Data", String.Empty); }
        // Holds the last order report as JSON and is saved on each assignment; MissionOrdersLogic
        // reads it.
        set { PlayerPrefs.SetString("Mission_Orders_Data",value);PlayerPrefs.Save(); }
    }

    /// <summary>
    /// 生成的任务代理 这个特殊
    /// </summary>
    /// <param name="data"></param>
    void MissionOrders(string data)
    {
        // Unsubscribes so that only the first report of the session is stored. The stamp written
        // next marks that report as new for MissionOrdersLogic.
        if(GoogleSymble.isGoogle)GMGSDK.OnGMGMissOrderEvent -= MissionOrders;
        LtLog.Error("MissionOrders" + data);
        // The unix time is cast to int and written before the data, so MissionOrdersLogic sees a
        // new stamp alongside the new report.
        PlayerPrefs.SetInt("Mission_Orders_Stamp", (int)SVTime.CurrentUnix());
        MissionOrdersData = data;
    }

    /// <summary>
    /// The orders are recovered each time a loaded market opens (their save, MarketDataManager's, reads it): the local
    /// save's, then the login's record's, which replaces the game and gives them again unless it holds them.
    /// </summary>
    IEnumerator MissionOrdersOnMarketOpen()
    {
        SuperMarket market = null;
        while (true)
        {
            // Fires once per new market object. When the instance goes null, market is reset to
            // null, so even the same object reappearing triggers a fresh grant check.
            if (SuperMarket.Instance != market && (market = SuperMarket.Instance) != null) MissionOrdersLogic();
            yield return null;
        }
    }

    /// <summary>
    /// 任务订单恢复逻辑
    /// </summary>
    public void MissionOrdersLogic()
    {
        // Removing a handler that was never added is harmless, so this is safe whichever way the
        // method was reached.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= MissionOrdersLogic;
        string Missioinstr = MissionOrdersData;
        // With no stored report there is nothing to grant.
        if (Missioinstr == String.Empty) return;

        LtLog.Info("sdk", "MissionOrdersLogic" + Missioinstr);
        Dictionary<string, object> MissionDics = MiniJSON.Json.Deserialize(Missioinstr) as Dictionary<string, object>;

        if (MissionDics == null || MissionDics.Count == 0) return;
        // Given once into a save: the save keeps the report's stamp with them, and goes to the server once all are given.
        int stamp = PlayerPrefs.GetInt("Mission_Orders_Stamp");
        // The save's flag records the stamp of the last report granted into it. Equal stamps mean
        // this save already has the items; the flag is set before granting so a repeated call in
        // the same save grants nothing.
        if (InventoryHelper.GetFlag("MissionOrdersGiven") == stamp) return;
        InventoryHelper.SetFlag("MissionOrdersGiven", stamp);

        // Each key is a charge id and each value a count, both of which must parse as integers.
        // {"3":"2"} calls ProcessCoin(3, 2), and non-numeric entries are skipped.
        IEnumerator<string> keys = MissionDics.Keys.GetEnumerator();

        while (keys.MoveNext())
        {
            string key = keys.Current;

            string value = MissionDics[key].ToString();
            int MissionNightDoll = 0;
            int MissionCount = 0;

            if (GoogleSymble.isGoogle)
            {
                if (int.TryParse(key,  out MissionNightDoll) == false) continue;
            }
            else
            {
                if (int.TryParse(key,  out MissionNightDoll) == false) continue;
            }

            // The value is read through ToString, so both a JSON number and a numeric string are
            // accepted.
            if (int.TryParse(value, out MissionCount) == false) continue;
       
            // Charge ids are routed by range: 1–6 coins, 11–16 diamonds, 21–33 welfare gifts,
            // 34–37 limited gifts. 7–10, 17–20 and anything else grant nothing.
            switch (MissionNightDoll)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    //coin
                    ProcessCoin(MissionNightDoll, MissionCount);
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                    /// nothing
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    //dod
                    ProcessDiamond(MissionNightDoll, MissionCount);
                    break;
                case 17:
                case 18:
                case 19:
                case 20:
                    /// nothing
                    break;
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                    /// welfare
                    ProcessWelfare(MissionNightDoll, MissionCount);
                    break;

                case 34:
                case 35:
                case 36:
                case 37:
                    ///Limit welfare
                    ProcessLimiteWelfare(MissionNightDoll, MissionCount);
                    break;
                default:
                    break;
            }
        }
        // One save after all entries have been processed, on top of the saves each handler makes
        // itself.
        SVGameManager.Instance.SaveUserBlob(true, false);


    }

    /// <summary>
    /// 恢复弹窗
    /// </summary>
    private SVDialog recoverPrefab = null;
    /// <summary>
    /// 获取恢复弹窗
    /// </summary>
    /// <returns></returns>
    private SVDialog GetRecoverDialog()
    {
        // Loaded from Resources on first use and cached for later dialogs.
        if (recoverPrefab == null)
        {
            recoverPrefab = Resources.Load<SVDialog>("uiprefabfolder/RecoverOrderDialog");
        }
        return recoverPrefab;
    }
    
	private static System.Action<bool> bbv;
    /// <summary>
    /// 购买金币
    /// </summary>
    /// <param name="chargeId"></param>
    /// <param name="chargeCount"></param>
    void ProcessCoin(int chargeId, int chargeCount)
    {
        int count = 0;
        string buyedName = LanguageMgr.Instance.CurLanguageType == SystemLanguage.Chinese ? "金币" : "Coin";
        // Finds the currency product with this pay id in a tab of 5 or more; with no match,
        // nothing is granted and no dialog is shown.
        StoreCurrency sc = IAPManager_New.Instance.StoreCurrencyList.Find((StoreCurrency v) => { return v.payid == chargeId && v.tab >= 5; });
        if (sc != null)
        {
            // 多个产品共用了相同的payid,需要把等个数的产品都发放
            for (int i = 0; i < chargeCount; i++)
            {
                foreach (StoreCurrency.Item item in sc.items)
                {
                    count += item.amount;
                    InventoryHelper.Currency.Add(item.key, item.amount, "restoreBuyCoin",false);
                }
            }
            // The dialog text is filled when the queued dialog is created, using the totals
            // captured by this closure.
            Action<GameObject> onClicked = (go) =>
            {
                RecoverOrderDialog ordDialog = go.GetComponent<RecoverOrderDialog>();
                ordDialog.title.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("HRecoverOrder"), buyedName);
                ordDialog.orderName.text = (count / chargeCount) + " " + buyedName;
                ordDialog.orderAmount.text = chargeCount.ToString();
            };
            SVUIManager.Instance.QueueDialog(GetRecoverDialog(), onClicked);

            //保存数据
            SVGameManager.Instance.SaveUserBlob();

        }
    }

    /// <summary>
    /// 购买钻石
    /// </summary>
    /// <param name="chargeId"></param>
    /// <param name="chargeCount"></param>
    void ProcessDiamond(int chargeId, int chargeCount)
    {
        int count = 0;
        // The display name is fixed rather than chosen by language as in ProcessCoin.
        string buyedName = "钻石";

        StoreCurrency sc = IAPManager_New.Instance.StoreCurrencyList.Find((StoreCurrency v) => { return v.payid == chargeId && v.tab >= 5; });
        if (sc != null)
        {
            // 多个产品共用了相同的payid,需要把等个数的产品都发放
            for (int i = 0; i < chargeCount; i++)
            {
                // Same grant rule as ProcessCoin: every item once per purchase, with count summed
                // for the per-purchase figure in the dialog.
                foreach (StoreCurrency.Item item in sc.items)
                {
                    count += item.amount;
                    InventoryHelper.Currency.Add(item.key, item.amount, "restoreBuyDiamond",false);
                }
            }
            Action<GameObject> onClicked = (go) =>
            {
                RecoverOrderDialog ordDialog = go.GetComponent<RecoverOrderDialog>();
                ordDialog.title.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("HRecoverOrder"), buyedName);
                ordDialog.orderName.text = (count / chargeCount) + " " + buyedName;
                ordDialog.orderAmount.text = chargeCount.ToString();
            };
            SVUIManager.Instance.QueueDialog(GetRecoverDialog(), onClicked);
            //保存数据
            SVGameManager.Instance.SaveUserBlob();
        }
    }

    /// <summary>
    /// 购买福利礼包
    /// </summary>
    /// <param name="chargeId"></param>
    /// <param name="chargeCount"></param>
    void ProcessWelfare(int chargeId, int chargeCount)
    {
        // All award entries with this pay id are collected; the gift and its rewards come from the
        // first one.
        var awdItems = WelfareGiftManager.Instance.AwardItemsList.FindAll((AwardItem v) => { return v.PayId == chargeId; });

        WelfareGift wfgif = WelfareGiftManager.Instance.WelfareGiftList.Find((WelfareGift v) => { return v.id == awdItems[0].giftId; });

        if (wfgif != null && awdItems != null)
        {
            // 多个产品共用了相同的payid,需要把等个数的产品都发放
            for (int i = 0; i < chargeCount; i++)
            {
                // A month gift is marked bought on the first repetition; the rewards are still
                // granted once per purchase.
                if (wfgif.isMonth && wfgif.IsBuyed == false)
                {
                    wfgif.IsBuyed = true;
                }
                giftRewards(wfgif, true, awdItems[0]);
            }

            string buyedName = LanguageConfManager.Instance.GetLanguageStrByKey(wfgif.name);

            Action<GameObject> onClicked = (go) =>
            {
                RecoverOrderDialog ordDialog = go.GetComponent<RecoverOrderDialog>();
                ordDialog.title.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("HRecoverOrder"), buyedName);
                ordDialog.orderName.text = buyedName;
                ordDialog.orderAmount.text = chargeCount.ToString();
            };
            SVUIManager.Instance.QueueDialog(GetRecoverDialog(), onClicked);

            //保存数据
            SVGameManager.Instance.SaveUserBlob();
        }
    }

    /// <summary>
    /// rewardsBuying picks the purchase rewards (nowItmes) or the follow-up rewards (nextItems).
    /// Each is spawned at the origin with its index and the total count, for layout.
    /// </summary>
    void giftRewards(WelfareGift _WelfareGift, bool rewardsBuying,AwardItem awdItem)
    {
        List<WelfareGift.GiftItem> rewardItems = rewardsBuying ? awdItem.nowItmes : awdItem.nextItems;
        int doorAmount = rewardItems.Count;
        Vector3 loc = Vector3.zero;
        for (int i = 0; i < doorAmount; i++)
        {
            DooberReward(loc, rewardItems[i].key, rewardItems[i].amount, doorAmount, i);
        }
    }

    /// <summary>
    /// 购买限时礼包
    /// </summary>
    /// <param name="chargeId"></param>
    /// <param name="chargeCount"></param>
    void ProcessLimiteWelfare(int chargeId, int chargeCount)
    {
        MarketGift wfgif = MarketGiftManager.Instance.MarketGiftList.Find((MarketGift v) => { return v.payId == chargeId; });

        if (wfgif != null)
        {
            // 多个产品共用了相同的payid,需要把等个数的产品都发放
            for (int i = 0; i < chargeCount; i++)
            {
                // Buying the gift with id 1 also sets the isBuyedXSA flag. Every purchase raises
                // the purchase notification with the gift id cast to LimitType.
                if (wfgif.id == 1)
                {
                    InventoryHelper.SetFlag(GameRegister.isBuyedXSA, 1);
                }
                MarketNotifications.RaiseLimitBuyed((LimitType)(wfgif.id));
                List<Currency.Item> itemList = wfgif.buyingItems;
                int doorAmount = itemList.Count;
                // Rewards for limited gifts spawn at z 5, unlike the origin used for welfare
                // gifts.
                Vector3 loc = new Vector3(0, 0, 5);
                for (int j = 0; j < doorAmount; j++)
                {
                    DooberReward(loc, itemList[j].key, itemList[j].amount, doorAmount, j);
                }
            }

            string buyedName = LanguageConfManager.Instance.GetLanguageStrByKey(wfgif.name);

            Action<GameObject> onClicked = (go) =>
            {
                RecoverOrderDialog ordDialog = go.GetComponent<RecoverOrderDialog>();
                ordDialog.title.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("HRecoverOrder"), buyedName);
                ordDialog.orderName.text = buyedName;
                ordDialog.orderAmount.text = chargeCount.ToString();
            };
            SVUIManager.Instance.QueueDialog(GetRecoverDialog(), onClicked);

            //保存数据
            SVGameManager.Instance.SaveUserBlob();
        }
    }

    /// <summary>
    /// Spawns a single floating reward; doorAmount and index let the UI manager place it among its
    /// siblings.
    /// </summary>
    void DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0)
    {
        var _go = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0, false, doorAmount, index, false);
        MyDoober _md = _go.GetComponent<MyDoober>();
        _md.transform.position = loc;
        _md.pauseTime = 1.0f;
        _md.enableDooberSize = true;
		_md.sysLanguage = LanguageMgr.Instance.CurLanguageType;
    }

    #region GP VIP Gift
    public void CheckMonthValidate(int payId, System.Action<bool> callback = null)
    {
        // Only the Google build answers; on the Java back end the callback is never invoked.
        if (GoogleSymble.isGoogle)
        {
            GMGSDK.CheckMonthValidate(payId, delegate(bool validate)
            {
                if (callback != null)
                    callback(validate);
            });
        }
    }

    /// <summary>
    /// Window compared with the time since PrevBuyMonthGiftTime, in the units of SVTime.toTimeUnix.
    /// </summary>
    static int timeDuration = 900;
    /// <summary>
    /// 更新违约的月卡状态
    /// </summary>
    public static void UpdateMonthValidateGP()
    {
        // The callback trusts the SDK answer once the local window has expired; otherwise it uses
        // the locally recorded purchase flag.
        GMGSDK.CheckMonthValidate(monthPayId, delegate(bool validate)
        {
            if (GetValidateStateFromSDK())
            {
                MonthGiftValidate = validate;
            }
            else
            {
                MonthGiftValidate = MonthGiftBought.Equals(1);
            }
            Debug.LogError("MonthGiftValidate_GP:" + MonthGiftValidate);
        });
        // Set false after the request is issued; the callback assigns the real value when it runs.
        MonthGiftValidate = false;

    }

    public static bool MonthGiftValidate = false;

    /// <summary>
    /// Returns true (use the SDK) once at least timeDuration has passed since the last recorded
    /// purchase. It then clears the local flag and resets the time to the epoch, so later calls
    /// keep returning true until a purchase time is written again.
    /// </summary>
    public static bool GetValidateStateFromSDK()
    {
        long _timePrev = Convert.ToInt64(PrevBuyMonthGiftTime);
        if (SVTime.toTimeUnix(DateTime.Now) - _timePrev >= timeDuration)
        {
            MonthGiftBought = 0;
            PrevBuyMonthGiftTime = SVTime.toTimeUnix(SVTime.Epoch).ToString();
            LtLog.Error("GetValidateStateFromSDK......");
            return true;
        }
        else
        {
            LtLog.Error("GetValidateStateLocal......");
            return false;
        }
    }

    public static string PrevBuyMonthGiftTime
    {
        // The default is the epoch, so with no purchase ever recorded the elapsed time is large
        // and the SDK answer is used.
        get { return PlayerPrefs.GetString("Prev_MonthCard_Buyed_Time", SVTime.toTimeUnix(SVTime.Epoch).ToString()); }
        set { PlayerPrefs.SetString("Prev_MonthCard_Buyed_Time", value);PlayerPrefs.Save(); }
    }

    public static int MonthGiftBought
    {
        // 1 means a purchase was recorded locally inside the window; other values read as not
        // bought.
        get { return PlayerPrefs.GetInt("Month_Gift_Bought", 0); }
        set { PlayerPrefs.SetInt("Month_Gift_Bought", value);PlayerPrefs.Save(); }
    }
    #endregion

    public static string itunesID
    {
        get
        {
            string itunesID = string.Empty;

            // Set only for one package identifier; every other build gets an empty string.
            if (Application.identifier.Equals(GameCenter.wholePeopleMarket))
            {
                itunesID = "1313665591";
            }
            return itunesID;
        }
    }

    /// <summary>
    /// Stores the status and parameters from the SDK's package list without rereading the flags
    /// that packsCallback derives. It unsubscribes after a non-zero status or a payload that does
    /// not parse, and stays subscribed after a status of 0 so a later answer is still taken.
    /// </summary>
    private void OnGotPackageListData(string data)
    {
        LtLog.Info("onGotPackListData"+data);
        Dictionary<string, object> dict = null;
        if (data != null)
        {
            dict = (Dictionary<string, object>)Json.Deserialize(data);
        }
        if (dict != null)
        {
            statuss = dict.GetOrDefault("status", 0);
            if (statuss!=0)
            {
                
                this.param = dict.GetDictionary("param");
            } else {
                return;
            }
        }
      GMGSDK.OnGotPackageListDataEvent-=OnGotPackageListData;
    }
    #endregion
}
