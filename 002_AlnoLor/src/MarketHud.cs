using System.Collections;
using UnityEngine;

/// <summary>
/// 超市HUD: the market's heads-up display. It opens the player's market (or a friend's in visit
/// mode), shows energy, the black-friday countdown and pop-ups, and opens the market's panels.
/// The static fields are the market's session state, kept across HUD reloads.
/// </summary>
public class MarketHud : MonoBehaviour
{
    /// <summary>Kept when the HUD is destroyed (it then compares equal to null), so the panels destroyed with it at quit still reach it.</summary>
    public static MarketHud Instance;

    public static bool isVisitMode;
    public static bool upgrade;
    public static bool AtHome = true;
    public static bool isCreateNew;
    public static bool showAllDoober = true;
    public static MarketLevel cur_level = MarketLevel.Market_LV_1;
    public static int cur_Prise;
    public static int cur_Energy;
    public static Vector3 backMarketPos;
    public static float backCamSize = 2f;

    public const string MarketPrefabPath = "prefab_res/Resources/supermarket/";

    public UISlider normalEnergyProgress;
    public UISlider burstCounDown;
    public GameObject burstEffect;
    public GameObject energyCdTips;
    public GameObject LevelUpShow;
    public GameObject StarNpcIncomming;
    public GameObject StarNpcRelation;
    public GameObject StarNpcUnlock;
    public GameObject upgradeSpeedEffect;
    public GameObject upgradeSpeedEffect2;
    public GameObject guitarPickPrefab;
    public GameObject skillInfoTipsPrefab;
    public SVDialog sellWindow;
    public SVDialog buildDialog;
    public SVDialog jzPanelDialog;
    public SVDialog skillDialog;
    public SVDialog starNpcDialog;
    public SVDialog carDialog;
    public SVDialog friendDialog;
    public SVDialog limitGiftDialog;
    /// <summary>The build button; its red-point keeper reads the tables, so it shows once they are loaded.</summary>
    public GameObject buildButton;
    public SVDialog rankDialog;
    /// <summary>The store (currency packs, limited gifts, the way to the welfare dialog).</summary>
    public SVDialog storeDialog;
    /// <summary>The missions panel (main and daily tabs).</summary>
    public SVDialog missionDialog;
    /// <summary>The player's avatar, its red point (icons not yet looked at) and the avatar panel a tap opens.</summary>
    public UISprite userIcon;
    public GameObject iconRedPoint;
    public SVDialog iconDialog;
    public bool openMarketOnStart = true;

    [HideInInspector]
    public SuperMarket cur_Market;
    [HideInInspector]
    public SuperMarket friend_Market;
    [HideInInspector]
    public float clickCDTime;

    void Awake()
    {
        Instance = this;
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnGameLoaded;
    }

    /// <summary>
    /// Opens the player's market, at its saved level, once the user blob is loaded (its shops, houses and
    /// decorations read the saved data; the config tables are loaded before it), and enters the market's
    /// game state; a new player gets the free goods of the storehouse. All in that frame: the market's
    /// tutorial, which starts the next frame, hides the HUD, and that would stop this coroutine. The wait
    /// ends at the end of the load's frame, before the next frame's Update can save the game (a stock
    /// order that ended while away arrives then) while MarketDataManager has no market to save.
    /// </summary>
    IEnumerator Start()
    {
        if (normalEnergyProgress != null)
        {
            HudEnergyDisplay display = normalEnergyProgress.GetComponent<HudEnergyDisplay>();
            if (display != null && display.boxCollider != null)
            {
                UIEventListener.Get(display.boxCollider).onClick += go => OnBurst();
            }
        }
        while (!SVEntityChunkManager.AllEntitiesLoaded) yield return new WaitForEndOfFrame();
        if (!openMarketOnStart || isVisitMode || cur_Market != null) yield break;
        OpenSuperMarket(SuperMarketMgr.Instance.mMarketLevel);
        Init();
        if (buildButton != null) buildButton.SetActive(true);
        ShowUserIcon();
        StoreHouseManager.freeItem();
    }

    void OnEnable()
    {
        MarketNotifications.MarketPopularityChange += OnEnergyChange;
        MarketNotifications.MarketLevelUp += OnMarketLevelUp;
        SVEngineNotifications.NeedMorePremiumCurrency += OnNeedMore;
        MarketIconManager.IconUsed += ShowUserIcon;
        MarketIconManager.IconSigned += OnIconSigned;
    }

    void OnDisable()
    {
        MarketNotifications.MarketPopularityChange -= OnEnergyChange;
        MarketNotifications.MarketLevelUp -= OnMarketLevelUp;
        SVEngineNotifications.NeedMorePremiumCurrency -= OnNeedMore;
        MarketIconManager.IconUsed -= ShowUserIcon;
        MarketIconManager.IconSigned -= OnIconSigned;
    }

    void OnDestroy()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameLoaded;
    }

    /// <summary>The avatar the player uses, and the red point while an unlocked icon is still unseen.</summary>
    void ShowUserIcon()
    {
        MarketIconManager.SetUserIcon(userIcon);
        if (iconRedPoint != null) iconRedPoint.SetActive(MarketIconManager.GetIconRedPointTipNums() > 0);
    }

    void OnIconSigned(UserIcon icon)
    {
        ShowUserIcon();
    }

    /// <summary>A refusal for want of an item: the player is told, and the store opens when it sells that item.</summary>
    void OnNeedMore(string source, string action, int amount, System.Action onPurchased, bool isBenefit, string item)
    {
        ProtoInventoryItem proto = ItemManager.Instance.GetItem(item);
        string name = proto != null ? proto.GetItemName() : item;
        MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZXNotEnouth"), name), 1.5f);
        if (IAPManager_New.Instance.StoreCurrencyList.Exists(v => v.items.Exists(i => i.key == item))) OnStore();
    }

    /// <summary>扩建: the expansion is paid; the market of the next level replaces this one.</summary>
    void OnMarketLevelUp(MarketLevel level)
    {
        MarketLevel next = level + 1;
        if (isVisitMode || Resources.Load<SVDialog>(MarketPrefabPath + next.ToString()) == null) return;
        ReopenMarket(next);
    }

    /// <summary>The player's market, if open, makes way for the market of that level.</summary>
    void ReopenMarket(MarketLevel level)
    {
        if (cur_Market != null) Destroy(cur_Market.gameObject);
        cur_Market = null;
        OpenSuperMarket(level);
        Init();
    }

    /// <summary>
    /// A later load (the cloud save at login) refills the market's data with new entries: the player's
    /// market, opened on the old ones, is replaced by the market of the loaded level (away visiting, OnBack opens it),
    /// and the HUD that a tutorial of the old data hid comes back (the new market's tutorial hides it again if it is still on).
    /// </summary>
    void OnGameLoaded()
    {
        if (cur_Market == null) return;
        Destroy(cur_Market.gameObject);
        cur_Market = null;
        // The employee badges went with the old market's shops; the work info asked for below places them again.
        if (EmployeeManager.Instance != null) EmployeeManager.Instance.Clear();
        if (isVisitMode) return;
        gameObject.SetActive(true);
        ReopenMarket(SuperMarketMgr.Instance.mMarketLevel);
        CustomRequest.Instance.GetWorkInfo(SocialNet.UserID.ToString(), cur_Market.DisposeGetWorkInfo);
    }

    void OnEnergyChange(int energy)
    {
        if (!isVisitMode) SetResourceAmount("market_energy", energy, 0);
    }

    void Update()
    {
        if (clickCDTime > 0) clickCDTime -= Time.deltaTime;
    }

    /// <summary>Shows the resources of the market now open (own or friend's).</summary>
    public void Init()
    {
        int energy = isVisitMode ? cur_Energy : SuperMarketMgr.Instance.mEnergy;
        SetResourceAmount("market_energy", energy, 0);
        // The player's coins and keys, as the loaded save holds them.
        foreach (string currency in new[] { "coin", "key" })
        {
            SVHudResourceDisplay display = GetComponent<SVHud>().GetHudDisplayForResourceName(currency);
            if (display != null) display.SetDisplayAmount(currency, InventoryHelper.Currency.GetCount(currency), 0);
        }
        if (burstCounDown != null) burstCounDown.gameObject.SetActive(false);
        if (energyCdTips != null) energyCdTips.SetActive(false);
    }

    /// <summary>
    /// Opens the market view of the level (the player's, or in visit mode a friend's) under the
    /// dialog root. It is the screen the dialogs open over, so it is not one of the open dialogs
    /// that queued dialogs wait for.
    /// </summary>
    public void OpenSuperMarket(MarketLevel level)
    {
        SVDialog prefab = Resources.Load<SVDialog>(MarketPrefabPath + level.ToString());
        GameObject go = Instantiate(prefab.gameObject, SVUIManager.Instance.dialogRoot);
        go.name = prefab.name;
        SuperMarket market = go.GetComponent<SuperMarket>();
        if (isVisitMode) friend_Market = market;
        else cur_Market = market;
        // The market takes the player's gestures (pan, pinch) while it is open.
        SVGameStateManager.Instance.PushGameState(MarketHudState.Instance);
    }

    /// <summary>Back home from a friend's market, with the HUD.</summary>
    public void OnBack()
    {
        if (friend_Market != null)
        {
            SVUIManager.Instance.CloseDialog(friend_Market.gameObject);
            friend_Market = null;
        }
        isVisitMode = false;
        AtHome = true;
        showAllDoober = true;
        // The HUD, moved aside for the visit, comes back.
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
        if (cur_Market != null)
        {
            SVDialog dialog = cur_Market.GetComponent<SVDialog>();
            dialog.dialogContainer.transform.localPosition -= new Vector3(10000, 0, 0);
            cur_Market.transform.localPosition = backMarketPos;
            SVUIManager.Instance.HudCamera.orthographicSize = backCamSize;
        }
        else
        {
            OpenSuperMarket(SuperMarketMgr.Instance.mMarketLevel);
        }
        Init();
    }

    #region 能量 暴走
    public void SetResourceAmount(string resourceName, int amount, int tweenFrom)
    {
        if (resourceName == "market_energy" && normalEnergyProgress != null)
        {
            normalEnergyProgress.sliderValue = Mathf.Clamp01((float)amount / MarketConst.burstNeedEnergy);
            HudEnergyDisplay display = normalEnergyProgress.GetComponent<HudEnergyDisplay>();
            if (display != null && display.AmountLabel != null)
            {
                display.AmountLabel.text = amount + "/" + MarketConst.burstNeedEnergy;
            }
            if (display != null && display.boxCollider != null)
            {
                display.boxCollider.SetActive(amount >= MarketConst.burstNeedEnergy);
            }
        }
    }

    /// <summary>
    /// 黑色星期五: a full energy bar starts the rush; its end time is kept so that a rush still
    /// running resumes when the market opens again.
    /// </summary>
    public void OnBurst()
    {
        SuperMarket market = SuperMarket.Instance;
        if (isVisitMode || market == null || market.mode == MarketMode.Burst) return;
        if (SuperMarketMgr.Instance.mEnergy < MarketConst.burstNeedEnergy) return;
        int duration = MarketConst.arrBurstAheadTime[(int)market.marketLevel - 1];
        SuperMarketMgr.Instance.mBurstRemainTime = duration;
        SuperMarketMgr.Instance.mBurstEndTime = SVTime.ServerTimeUnix() + duration;
        market.ChangeMode(MarketMode.Burst, true, 0);
    }

    public static void DisplayBurst(bool burst)
    {
        if (Instance == null) return;
        if (Instance.burstCounDown != null) Instance.burstCounDown.gameObject.SetActive(burst);
        if (Instance.burstEffect != null) Instance.burstEffect.SetActive(burst);
        if (Instance.normalEnergyProgress != null) Instance.normalEnergyProgress.gameObject.SetActive(!burst);
    }
    #endregion

    #region 提示
    /// <summary>Puts the empty-shelf pick over a shelf.</summary>
    public static MarketGuitarPick AddGuitarPick2Shelf(GameObject parent)
    {
        return NGUITools.AddChild(parent, Instance.guitarPickPrefab).GetComponent<MarketGuitarPick>();
    }

    /// <summary>Shows, beside target, how much a learnt skill speeds up or adds to that effect.</summary>
    public void ShowSkillInfoTips(GameObject target, SkillEffectType type, Vector3 offset, float delay)
    {
        int rate = MarketSkillManager.Instance.GetRate(type);
        if (rate <= 0 || skillInfoTipsPrefab == null) return;
        GameObject tips = NGUITools.AddChild(target, skillInfoTipsPrefab);
        tips.transform.localPosition = offset;
        UILabel label = tips.GetComponentInChildren<UILabel>();
        if (label != null) label.text = "+" + rate + "%";
        Destroy(tips, delay + 2f);
    }

    /// <summary>Dialogs opened from the market take the HUD camera's layer and depth.</summary>
    public static void SetCurHudCamera(SVDialog dialog)
    {
        if (dialog == null) return;
        NGUITools.SetLayer(dialog.gameObject, LayerMask.NameToLayer("UI"));
    }

    public void SetLevelUpShowLayer(string layer)
    {
        if (LevelUpShow != null) NGUITools.SetLayer(LevelUpShow, LayerMask.NameToLayer(layer));
    }

    public void SetStarNpcIncommingLayer(string layer)
    {
        if (StarNpcIncomming != null) NGUITools.SetLayer(StarNpcIncomming, LayerMask.NameToLayer(layer));
    }

    /// <summary>How long a celebrity's notice stays on the HUD before it hides itself.</summary>
    public const float StarNpcNoticeSeconds = 3f;

    public void ShowStarNpcIncomming(MarketStarNpcTaskItem item)
    {
        ShowNotice(StarNpcIncomming, item.npcConfig);
    }

    public void ShowStarNpcRelation(MarketStarNpcConf conf)
    {
        ShowNotice(StarNpcRelation, conf);
    }

    public void ShowStarNpcUnlock(MarketStarNpcConf conf)
    {
        ShowNotice(StarNpcUnlock, conf);
    }

    /// <summary>The celebrity's notice: its head, name, favourite good, and its name in the description.</summary>
    void ShowNotice(GameObject notice, MarketStarNpcConf conf)
    {
        if (notice == null) return;
        notice.SetActive(true);
        StarNpcIncommingShow show = notice.GetComponent<StarNpcIncommingShow>();
        show.CancelInvoke("LevelUpShowOver");
        show.Setup(conf, 0);
        show.Description.text = conf.name;
        show.Invoke("LevelUpShowOver", StarNpcNoticeSeconds);
    }

    /// <summary>A family red packet reached the player (the world chat has read the packet).</summary>
    public void SGotRedPacket(LTNet.DataStream reader)
    {
        MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("FamilyRedPacket"), 1.5f);
    }
    #endregion

    #region 面板
    GameObject Open(SVDialog prefab)
    {
        if (prefab == null) return null;
        GameObject go = SVUIManager.Instance.OpenDialog(prefab);
        SetCurHudCamera(go.GetComponent<SVDialog>());
        return go;
    }

    public void OpenMarketBuildDialog()
    {
        Open(buildDialog);
    }

    public void OnBuid()
    {
        OpenMarketBuildDialog();
    }

    public void OnJz(MarketJzCategory category)
    {
        GameObject go = Open(jzPanelDialog);
        if (go != null) go.GetComponent<MarketJzUpGradePanel>().SetUp(category);
    }

    public void OpenJzPanel<T>(MarketJzCategory category, T data)
    {
        GameObject go = Open(jzPanelDialog);
        if (go != null) go.GetComponent<MarketJzUpGradePanel>().SetUp<T>(category, data);
    }

    public void OnSkill()
    {
        Open(skillDialog);
    }

    public void OnStarNpcClick()
    {
        // The celebrities have been seen: the button's tip (StarNpcUnlockEnabledTip) goes.
        MarketTools.ViewStarNpc = true;
        SVEngineNotifications.RaiseAlertManagerUpdate();
        Open(starNpcDialog);
    }

    public void OpenCarDialog()
    {
        Open(carDialog);
    }

    public void OpendFriendDialog()
    {
        Open(friendDialog);
    }

    public void OnLimitGiftBtnClick()
    {
        Open(limitGiftDialog);
    }

    public void OnStore()
    {
        if (StorePanel.Instance == null) Open(storeDialog);
    }

    /// <summary>The rankings, opened from the market HUD (RanklistPanel starts on the market tabs).</summary>
    public void OnRank()
    {
        Open(rankDialog);
    }

    public void OnMission()
    {
        Open(missionDialog);
    }

    /// <summary>The epic pass entry: its panel opens while the season runs (EpicGiftManager.ShowDialog).</summary>
    public void OnEpicGift()
    {
        EpicGiftManager.ShowDialog();
    }

    public void OnUserIcon()
    {
        Open(iconDialog);
    }
    #endregion
}

/// <summary>The energy bar of the market HUD: its amount label and the collider that opens black friday.</summary>
public class HudEnergyDisplay : MonoBehaviour
{
    public UILabel AmountLabel;
    public GameObject boxCollider;
}
