/*
 * Drives one shop building in the market scene. On Awake it binds a MarketShopData record by
 * ShopID, using the player's own list or the visited player's list and creating a record when none
 * is found; a quest check may reset that record first. Update waits for the server-time flag,
 * sending a heartbeat every three seconds until the flag is set. After that, once a shop above
 * level 0 in state 1 has run a full output period, it spawns a reward bubble whose callback
 * restarts the output clock. Upgrade events for this shop's id log the change, advance missions
 * and, after one second, refresh the star-based model, collider and effects and play an animation.
 */
using UnityEngine;
using System.Collections;
using DalsaVan;
using System;
using System.Collections.Generic;


public class MarketShopControl : MonoBehaviour
{
    //单例对象
    public static MarketShopControl Instance;

    /// <summary>
    /// Matched against MarketShopData.id in init and CheckFtueQuest, and passed to
    /// SuperMarketMgr.AddShopData when no record exists.
    /// </summary>
    [CNName("商铺ID")]
    public int ShopID;

    /// <summary>
    /// Passed as an int category to AddShopData when a new record has to be created.
    /// </summary>
    [CNName("商铺类型")]
    public ShopCategory shopCategory;
    /// <summary>
    /// Bound in Awake. Update returns early while it is null, but updateMsg, GetShopOutput and the
    /// upgrade handler read it directly.
    /// </summary>
    public MarketShopData ShopData;

    //泡泡预设
    public GameObject bubblePrefab;
    //泡泡容器
    public GameObject bubbleContainer;
    /// <summary>
    /// setBubblePos uses this only when it holds exactly three entries, and even then it takes only
    /// the first one.
    /// </summary>
    public Vector3[] containerPos;
    BoxCollider boxCollider;
    Animation anim;
    public Transform root;
    /// <summary>
    /// Replaced in updateMsg by 80% of root's x scale. It multiplies the build model's position and
    /// scale when the collider is sized.
    /// </summary>
    float rootScale = 1.0f;
    //对象
    public GameObject Lock;
    //建造弹出框
    public SVDialog ShopBuildDialog;
    //升级弹出框
    public SVDialog ShopUpGradeDialog;
    public GameObject build_lv_1;
    public GameObject build_lv_2;
    public GameObject build_lv_3;

    //表演工作的人数
    public int WorkCount;

    //表演金币的百分比加成
    public int CoinAddition;

    //表演研究点的百分比加成
    public int PointAddition;

    //总共的工作时间(单位：工作周期)
    public int AllTime;

    #region 解锁效果和升级效果
    private string unlockAniName = string.Empty;
    /// <summary>
    /// Clip that playAnim plays once after a level or star change.
    /// </summary>
    private string animName = "generic_tap_react_01";
    /// <summary>
    /// ait reopens the upgrade panel this many seconds plus one after a star change.
    /// </summary>
    private float animTime = 1.0f;

    //解锁等级
    private int shopUnlockLevel = 7;
    private string PriceUnlockNeddTip = "PriceUnlockNeedTip";
    #endregion

    #region onclick
    void Awake()
    {
        // Every Awake overwrites Instance, so with several shops in a scene it refers to the last
        // one awakened.
        Instance = this;

        // Runs before init, so a reset made here is already in place when init looks the data up
        // again. The data is looked up here so that it is there for the employee badges' Start.
        CheckFtueQuest();
        init();
    }
    // Use this for initialization
    void Start()
    {
        // Runs after Awake's init has bound ShopData, which updateMsg reads without checking.
        updateMsg();
        // Removed again in OnDestroy. The handler ignores events for other shop ids.
        MarketNotifications.MarketShopUpGrade += MarketShopUpGradeCallback;

        // The coroutine only yields each frame until the server-time flag is set, then ends
        // without doing anything further.
        StartCoroutine(CheckServerTime());

        
    }

    private IEnumerator CheckServerTime()
    {
        while (!MarketShopsManager.Instance.gotServerTime)
        {
            yield return null;
        }

    }

    //心跳状态
    private float timeSend = 0f;
    // Update is called once per frame
    void Update()
    {
        if (ShopData == null)
        {
            return;
        }
        // A locked shop (level 0) does no timing or output.
        if (ShopData.curLevel.Equals(0))
        {
            return;
        }
        // The flag lives on MarketShopsManager.Instance and is shared by all shops. A reply with
        // state 1 and JSON status 1 sets it.
        if (!MarketShopsManager.Instance.gotServerTime)
        {
            if (timeSend <= 0f)
            {
                LtLog.Info("住宅发送心跳！");
                CustomRequest.Instance.HeartBeat((int state, string msg, string resultStr) => { 
                   
                    LtLog.Info("住宅发送心跳！");
                    if (state == 1)
                    {
                        int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
                        if (status == 1)
                        {
                            MarketShopsManager.Instance.gotServerTime = true;
                        }
                    }
                });
                // timeSend starts at 0, so the first heartbeat goes out on the first eligible
                // frame. After that it is reset to 3 and counted down by frame time.
                timeSend = 3f;
            }
            timeSend -= Time.deltaTime;
            return;
        }

        // State 1 marks a producing shop. A bubble is due once a whole outputTime has passed since
        // outputStartTime: with a start of 1000 and an outputTime of 600, that is from server time
        // 1600 on.
        if (ShopData.state == 1)
        {
            if (SVTime.ServerTimeUnix() - ShopData.outputStartTime >= ShopData.CurShopConf.outputTime)
            {
                // bubbleReward limits the shop to one bubble at a time. Only the bubble's callback
                // clears it and restarts the clock, so the next bubble needs another full period.
                // No bubble appears in visit mode.
                if (!bubbleReward && !MarketHud.isVisitMode)
                {
                    bubbleReward = true;
                    GameObject go = NGUITools.AddChild(bubbleContainer, bubblePrefab);
                    setBubblePos();

                    MarketShopBubble bubble = go.GetComponent<MarketShopBubble>();
                    // If the prefab has no MarketShopBubble, bubbleReward stays true and this shop
                    // creates no further bubbles.
                    if (bubble != null)
                    {
                        bubble.init(this, ShopData, () =>
                        {
                            bubbleReward = false;
                            setOutputStartTime();
                        });
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        MarketNotifications.MarketShopUpGrade -= MarketShopUpGradeCallback;
    }
    #endregion 

    #region common API
    /// <summary>
    /// 初始化
    /// </summary>
    private void init()
    {
        //设置拖动框体
        UIForwardEvents forward = GetComponent<UIForwardEvents>();
        // A forward target already set in the scene is kept. Otherwise drags go to the friend
        // market's background when one exists, and to the own market's drag background when not.
        if (forward != null && forward.target == null)
        {
            if (MarketHud.Instance.friend_Market == null)
            {
                forward.target = MarketDragBg.instance.gameObject;
            }
            else
            {
                forward.target = MarketHud.Instance.friend_Market.Bg.gameObject;
            }
        }
        if (anim == null)
        {
            anim = gameObject.GetComponent<Animation>();
        }

        // The own market searches shopDatas and visit mode searches someoneShopDatas. In both
        // cases a missing id gets a fresh record from AddShopData.
        if (!MarketHud.isVisitMode)
        {
            //查询出对应的ShopData

            ShopData = SuperMarketMgr.Instance.shopDatas.Find(v => v.id == ShopID);


            //读取用户原来保存的数据，若没有，进行数据的初始化
            if (ShopData == null)
            {
                ShopData = SuperMarketMgr.AddShopData(ShopID, (int)shopCategory);
            }
            

        }
        else //访问别人的超市
        {
            ShopData = SuperMarketMgr.Instance.someoneShopDatas.Find(v => v.id == ShopID);
            if (ShopData == null)
            {
                ShopData = SuperMarketMgr.AddShopData(ShopID, (int)shopCategory);
            }
            

        }


        // Any shop above level 0 is marked as producing so that Update times its output.
        if (ShopData != null && ShopData.curLevel > 0)
            ShopData.state = 1;

    } //end function
    #endregion

    #region button click
    void OnClick()
    {
        // Clicks are ignored in decorate mode, in the decoration editor and while visiting.
        if (SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate)
        {
            return;
        }
        if (MarketDecorationSetting.Instance.isEditor.Value || MarketHud.isVisitMode)
            return;

        // The panel opens only from supermarket level shopUnlockLevel (7). Below that, a
        // 1.5-second toaster shows the required level.
        if (SuperMarketMgr.Instance.curPriseLevel < shopUnlockLevel)
        {
            ToasterHelper.ShowUnockInfoToaster(shopUnlockLevel, 1.5f);
            return;
        }

        OpenUpGradePanel();

        OnTap();
    }

    void PlayYanhuoEffect()
    {
        SVSoundManager.Instance.PlaySoundEvent("starNpcUpgrade");

        if (ParticleEffect != null)
            ParticleEffect.Play(true);
    }

    /// <summary>
    /// Same as OnClick but without its mode and level checks.
    /// </summary>
    void OnShop()
    {
        OpenUpGradePanel();
        OnTap();
    }
    #endregion

    #region output
    /// <summary>
    /// 原有的产出更新时间
    /// </summary>
    void setNextOutputTime()
    {
        // Sets outputEndTime one period ahead. Update and GetShopOutput time output from
        // outputStartTime instead.
        ShopData.outputEndTime = SVTime.ServerTimeUnix() + ShopData.CurShopConf.outputTime;
    }

    /// <summary>
    /// 开始产出时间
    /// </summary>
    void setOutputStartTime()
    {
        // Restarts the output clock at server time. Called when a bubble completes and on unlock.
        ShopData.outputStartTime = SVTime.ServerTimeUnix();
    }

    /// <summary>
    /// Builds the reward list from elapsed time plus the work bonus. Each item is a "key,amount"
    /// string, and a total of zero adds no item.
    /// </summary>
    public List<Currency.Item> GetShopOutput()
    {
        List<Currency.Item> outputItems = new List<Currency.Item>();

        //领取奖励需要经过的时间
        int time = (int)(SVTime.ServerTimeUnix() - ShopData.outputStartTime);
        // At most 7200 seconds (two hours) of elapsed time count.
        if (time > 7200)
            time = 7200;

        //完成循环的个数
        int countNumber = time / ShopData.CurShopConf.outputTime;
        if (countNumber > 0)
        {
            //表演工作的产出
            float yanisOutCoin = 0;
            float yanisOutPoint = 0;
            
            // Each iteration adds one period's currency and rolls 0–99 against probability for
            // research points. WorkCount 2, AllTime 3 and currency 50 give 6 × 50 = 300 coins
            // before the percentage.
            for (int i = 0; i < WorkCount * AllTime; i++)
            {
                yanisOutCoin += ShopData.CurShopConf.currency;
                int random = UnityEngine.Random.Range(0, 100);
                if (random < ShopData.CurShopConf.probability)
                {
                    yanisOutPoint += ShopData.CurShopConf.yanJiuDianCount;
                }
            }
            LtLog.Info("game", "FGold   " + yanisOutCoin + "   " + CoinAddition);
            int shopCoin = Mathf.CeilToInt(yanisOutCoin  * CoinAddition / 100f);
            int shopPoint = Mathf.CeilToInt(yanisOutPoint * PointAddition / 100f);


            //超市其他时候产出
            for (int i = 0; i < countNumber; i++)
            {
                shopCoin += ShopData.CurShopConf.currency;
                int random = UnityEngine.Random.Range(0, 100);
                if (random < ShopData.CurShopConf.probability)
                {
                    shopPoint += ShopData.CurShopConf.yanJiuDianCount;
                }
            }
            // Once paid, the work bonus is not paid again until WorkCount is set anew.
            WorkCount = 0;
            AlnoLor.FmRequest.Send(657780u);

            if (shopCoin > 0)
                outputItems.Add(new Currency.Item("coin," + shopCoin));
            // Research points use the id taken from the yanJiuDian config of the current level.
            if (shopPoint > 0)
                outputItems.Add(new Currency.Item(MarketConfManager.instance.GetYanJiuDianConf(ShopData.CurShopConf.yanJiuDian).id + "," + shopPoint));
        }
        return outputItems;
    }
    #endregion

    /// <summary>
    /// 升级更新
    /// </summary>
    private void updateMsg()
    {
        // Without root, rootScale keeps its previous value, which starts at 1.
        if (root != null)
        {
            rootScale = root.localScale.x * 0.8f;
        }
        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }

        // Star 0 shows the level-1 model with the lock, no lights, and the open effect off.
        if (ShopData.CurShopConf.star.Equals(0))//未升级
        {
            if (Lock != null)
                Lock.SetActive(true);

            build_lv_1.SetActive(true);
            build_lv_2.SetActive(false);
            build_lv_3.SetActive(false);


            foreach (var item in Openlight)
            {
                item.SetActive(false);
            }


            setBoxCollider(boxCollider, build_lv_1, rootScale);

            setOpenEffect(false);

        }
        else
        {
            // Only the light at index star − 1 is lit, so star 2 lights Openlight[1]. A star
            // beyond the array's length lights none.
            if (Openlight.Length > 0)
            {
                for (int i = 0; i < Openlight.Length; i++)
                {
                    Openlight[i].SetActive(i == (ShopData.CurShopConf.star - 1));
                }
            }

            if (Lock != null)
                Lock.SetActive(false);
            // Stars 1 and 2 select their own model. Any higher star shows the level-3 model.
            if (ShopData.CurShopConf.star.Equals(1))
            {
                build_lv_1.SetActive(true);
                build_lv_2.SetActive(false);
                build_lv_3.SetActive(false);

                setBoxCollider(boxCollider, build_lv_1, rootScale);
            }
            else if (ShopData.CurShopConf.star.Equals(2))
            {
                build_lv_1.SetActive(false);
                build_lv_2.SetActive(true);
                build_lv_3.SetActive(false);

                setBoxCollider(boxCollider, build_lv_2, rootScale);
            }
            else
            {
                build_lv_1.SetActive(false);
                build_lv_2.SetActive(false);
                build_lv_3.SetActive(true);

                setBoxCollider(boxCollider, build_lv_3, rootScale);
            }

            setOpenEffect(true);
        }
    }

    /// <summary>
    /// 设置碰撞体
    /// </summary>
    /// <param name="collider"></param>
    /// <param name="obj"></param>
    private void setBoxCollider(BoxCollider collider, GameObject obj, float scale, int depth = 0)
    {
        // Center and size follow the model's local position and scale times scale. Center z is
        // depth and size z is fixed at 1. A model at (100, 50) scaled (200, 150) with scale 0.8
        // gives center (80, 40, 0) and size (160, 120, 1).
        if (collider != null && obj != null)
        {
            collider.center = new Vector3(obj.transform.localPosition.x * scale, obj.transform.localPosition.y * scale, depth);
            collider.size = new Vector3(obj.transform.localScale.x * scale, obj.transform.localScale.y * scale, 1);
        }
    }


    /// <summary>
    /// Length of the unlock clip. ait reopens the panel this many seconds plus one after an unlock.
    /// </summary>
    private float UnlockTime;
    #region 解锁和升级后的动画效果
    void PlayUnlockAnim()
    {
        if (anim != null)
        {
            // Clip names are collected in the Animation's enumeration order, and the second one is
            // used as the unlock clip. With fewer than two clips nothing plays.
            System.String[] clips = new System.String[anim.GetClipCount()];
            int i = 0;
            foreach (AnimationState state in anim)
            {
                clips[i++] = state.name;
            }
            if (clips.Length > 1 && clips[1] != string.Empty)
            {
                UnlockTime = anim.GetClip(clips[1]).length;

                anim.Play(clips[1]);
                anim[clips[1]].wrapMode = WrapMode.Once;
                // Invoked by name one second after the clip starts, whatever the clip's length;
                // renaming PlayDoneEffect breaks this call.
                Invoke("PlayDoneEffect", 1.0f);
            }
        }
    }

    public void PlayDoneEffect()
    {
        // The effect goes on the UI layer at (-200, 150) under this shop, with its scale
        // multiplied by 500.
        GameObject eff = SVParticleEffectManager.Instance.Play(this.transform, MarketHud.Instance.upgradeSpeedEffect2, Vector3.zero);
        eff.layer = LayerMask.NameToLayer("UI");
        eff.transform.localPosition = new Vector3(-200, 150, 0);
        eff.transform.localScale *= 500;
    }

    void playAnim()
    {
        if (anim != null)
        {
            anim.Play(animName);
            anim[animName].wrapMode = WrapMode.Once;
        }
    }

    public int BuyerIncome()
    {
        int sumCoins = 0;

        if (ShopData != null)
        {
            // Random.Range's int upper bound is exclusive, hence the +1. Star 2 gives 20–40 coins;
            // star 0 or missing data gives 0.
            sumCoins = UnityEngine.Random.Range(ShopData.CurShopConf.star * 10, ShopData.CurShopConf.star * 20 + 1);
        }
     
        return sumCoins;
    }
    /// <summary>
    /// Waits one second before acting. For an unlock, it restarts the output clock, marks the shop
    /// as producing and plays the unlock clip. The panel then reopens after the clip if the shops
    /// quest is complete and no FTUE is on rails; otherwise the market mask is lowered. Other types
    /// refresh the visuals and play the tap clip, and only a star change reopens the panel.
    /// </summary>
    IEnumerator ait(MarketShopData data, JzUpgradeType type)
    {
        yield return new WaitForSeconds(1.0f);

        string shopName = LanguageConfManager.Instance.GetLanguageStrByKey(ShopData.CurShopConf.name);
        if (type == JzUpgradeType.Unlock)
        {
            setOutputStartTime();
            ShopData.state = 1;
            updateMsg();
            PlayUnlockAnim();

            MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ShopUnlockTips"), shopName), 1.5f);
            
            if (!FTUEManager.IsOnRails() && MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_Shops"))
            {
                Invoke("OpenUpGradePanel", UnlockTime + 1f);
            }
            else
            {
                MarketNotifications.RaiseMarketMask(false);
            }
        }
        else
        {
            if (type == JzUpgradeType.Star)
            {
                MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StarLevelUpTips"), shopName), 1.5f);
            }

            updateMsg();
            playAnim();
            if (type == JzUpgradeType.Star)
            {
                Invoke("OpenUpGradePanel", animTime + 1f);
            }
        }
    }
    /// <summary>
    /// For this shop's id only, it logs the new level, forwards it to missions, adds one completion
    /// to the daily mission of type 9 when one exists, and then starts ait.
    /// </summary>
    private void MarketShopUpGradeCallback(MarketShopData data, JzUpgradeType type)
    {
        if (data.id.Equals(ShopData.id))
        {
            GameCenter.Instance.SendPageTypeLog(2, "18", string.Format("商铺:{0} 等级:{1}", LanguageConfManager.Instance.GetStrByLanguage(ShopData.CurShopConf.name, SystemLanguage.Chinese), ShopData.curLevel), string.Empty);

            ShopsMissionProcessChanged(ShopData);
            RandomMission randomMission = RandomMissionManager.instance.dailyMissionDatas.Find(v => (int)v.missionType == 9);

            if (randomMission != null)
            {
                randomMission.completeNum++;
            }

            StartCoroutine(ait(data, type));
        }
    }

    /// <summary>
    /// Called by name through Invoke in ait, so renaming it breaks those calls.
    /// </summary>
    void OpenUpGradePanel()
    {
        if (MarketHud.Instance != null)
        {
            MarketHud.Instance.OpenJzPanel<MarketShopData>(MarketJzCategory.Shop, ShopData);
        }
    }
    /// <summary>
    /// Plays only the first animation component's default clip and the first particle system.
    /// Always returns true.
    /// </summary>
    bool OnTap()
    {
        TapReactionAnimation animation = GetComponent<TapReactionAnimation>();
        if (animation != null)
        {
            if (animation.animComponents.Length > 0 && animation.animComponents[0] != null && animation.defaultAnimation != null)
            {
                animation.animComponents[0].Play(animation.defaultAnimation.name);
            }
            if (animation.particleSystems.Length > 0 && animation.particleSystems[0] != null)
            {

                animation.particleSystems[0].Play();

            }
        }

        return true;
    }

    private void setOpenEffect(bool open)
    {
        if (openEffect != null)
        {
            openEffect.SetActive(open);
        }
    }

    private void setBubblePos()
    {
        if (containerPos != null && containerPos.Length == 3)
        {
            if (ShopData.CurShopConf.star >= 1)
            {
                bubbleContainer.transform.localPosition = containerPos[0];
            }
        }
    }

    #endregion

    void CheckFtueQuest()
    {
        // Runs only while the shops quest is incomplete, and only on the own list. Nothing happens
        // when no record exists.
        if (!MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_Shops"))
        {
            ShopData = SuperMarketMgr.Instance.shopDatas.Find(v => v.id == ShopID);
            //读取用户原来保存的数据，若没有，进行数据的初始化
            if (ShopData != null)
            {
                ShopData.Reset();
            }
        }
    }

    #region openLight
    /// <summary>
    /// Shown for shops that have stars and hidden at star 0; a null value is skipped.
    /// </summary>
    public GameObject openEffect;
    /// <summary>
    /// One entry per star. updateMsg iterates it without a null check, so it must be assigned.
    /// </summary>
    public GameObject[] Openlight;
    #endregion

    #region wEffect
    public ParticleSystem ParticleEffect;
    #endregion

    private void ShopsMissionProcessChanged(MarketShopData data)
    {
        if (data == null)
        {
            return;
        }

        // The category and current level go to the mission manager; a null record is ignored.
        MarketMissionManager.instance.OnMissionShopsLevelUp((ShopCategory)data.category, data.curLevel);
    }

    #region 装修模式的数据

    /// <summary>
    /// 商铺真正使用的出发点
    /// </summary>
    public MarketWaypoint shopPoint;

    /// <summary>
    /// 玩家群寻路的结束点
    /// </summary>
    public MarketWaypoint endPoint;
    #endregion


    #region 泡泡领取奖励的时间
    [CNName("领取奖励剩余时间")]
    public long rewardRemainTime;

    /// <summary>
    /// Set while a reward bubble is showing; see Update.
    /// </summary>
    [HideInInspector]
    public bool bubbleReward = false;

    #endregion
}
