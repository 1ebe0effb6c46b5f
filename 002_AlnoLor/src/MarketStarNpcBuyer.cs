/*
 * Drives a single star NPC buyer whose task data comes from a MarketStarNpcTaskItem passed in
 * through Setup. Setup must run before Start, because Start and the config getters read taskItem.
 * Setup picks a target shelf for the NPC's preferred good, Start places the NPC at its spawn
 * waypoint while its task is unfinished, and StartLogic enters either the enter or the pay state.
 * It replaces the base class bubbles with a plain-text bubble, and its Update drives the fan tips
 * kept by MarketStarNpcManager. Decorate mode hides all its child visuals.
 */
using UnityEngine;
using DalsaVan;
/// <summary>
/// MarketStarNpcBuyer market的明星npc的购买者.
/// </summary>
public class MarketStarNpcBuyer : MarketNpcBuyer, INPCStroll
{
    /// <summary>
    /// Set in Awake to the most recently awakened star buyer.
    /// </summary>
    public static MarketStarNpcBuyer instance;
    /// <summary>
    /// 明星NPC的姓名前的icon
    /// 在弹窗前侧
    /// </summary>
    public UISprite NPCNameText;

    /// <summary>
    /// Task data assigned by Setup; most methods read it, so it must be set first.
    /// </summary>
    private MarketStarNpcTaskItem taskItem;

    public Transform[] FanSurround;
    /// <summary>
    ///     start pos 出生点
    /// </summary>
    public string bornPoint = "nearpos1";

    public float FTUESpeedUp = 1f;

    public const string questEndStr = "QST_FTUE_SuperMarket_StarNpc_1";

    /// <summary>
    ///     闲逛时间
    /// </summary>
    public float strollTime = 20f;

    public override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public int getStarNpcId()
    {
        return taskItem.NpcID;
    }

    /// <summary>
    /// Subscribes to decorate mode before the SuperMarket check, so OnDestroy's unsubscribe stays
    /// matched even when the object destroys itself at once. Only unfinished tasks are moved to the
    /// bornPoint waypoint; finished ones keep their current position.
    /// </summary>
    public override void Start()
    {
        MarketNotifications.DecorateEditorMode += DecorateEditorModeCallback;
        if (SuperMarket.Instance == null)
        {
            Destroy(gameObject);
            return;
        }
        if (taskItem.TaskState < StarNpcTaskState.END)
        {
            // 找出生点
            this.currentPoint = GameActionUtils.FindObjectByName(this.bornPoint).GetComponent<MarketPathWaypoint>();
            this.transform.position = this.currentPoint.transform.position;
        }

        StartProcedure(string.Empty);
    }

    /// <summary>
    /// Resets the manager's running flag whenever this NPC is destroyed, including when Start
    /// destroys it because no SuperMarket exists.
    /// </summary>
    public void OnDestroy()
    {
        MarketStarNpcManager.instance.ResetRuning();
        MarketNotifications.DecorateEditorMode -= DecorateEditorModeCallback;
    }

    /// <summary>
    /// Toggles every child Renderer, UISprite and UILabel to hidden while decorating and back to
    /// visible afterwards.
    /// </summary>
    void DecorateEditorModeCallback(bool isDecorate)
    {
        Renderer[] rendererList = transform.GetComponentsInChildren<Renderer>();
        UISprite[] spriteList = transform.GetComponentsInChildren<UISprite>();
        UILabel[] labelList = transform.GetComponentsInChildren<UILabel>();
        foreach (Renderer r in rendererList)
        {
            r.enabled = !isDecorate;
        }
        foreach (UISprite s in spriteList)
        {
            s.enabled = !isDecorate;
        }
        foreach (UILabel l in labelList)
        {
            l.enabled = !isDecorate;
        }
    }

    public MarketStarNpcConf getNpcConfig()
    {
        return taskItem.npcConfig;
    }

    public bool getNpcPaused()
    {
        return taskItem.pause;
    }

    /// <summary>
    ///     Setup the specified item.
    ///     如果在市场在明星NPCTab选择，需要看看老是不是任务前走第一步
    /// </summary>
    /// <param name="item">Item.</param>
    /// 在新的Profile里边点击回来Market也会更新、要保证不会继续播放动画没完
    public void Setup(MarketStarNpcTaskItem item)
    {
        // Loads the name icon from whichever atlas contains it before setting the sprite, then
        // recomputes the target shelf for the new task.
        taskItem = item;
        if (NPCNameText != null)
        {
            NPCNameText.atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.npcConfig.nameIcon);
            NPCNameText.SetSprite(item.npcConfig.nameIcon, false, true);
        }
        RetargetTargetShelf();
    }

    /// <summary>
    /// Looks up the preferred good, then scans the shelves currently offering that exact good. It
    /// keeps the one with the largest remaining stock above zero, e.g. remainNums 3, 7, 7 pick the
    /// first 7 because ties are not replaced. Shelves with 0 left are never chosen. If no shelf
    /// qualifies, the base DetermineTargetWayPoint decides using same-kind shelves, and the target
    /// point is then read from whichever shelf is set.
    /// </summary>
    void RetargetTargetShelf()
    {
        targetBuy =
            MarketConfManager.instance.markeGoods
                .Find(v => v.id == taskItem.npcConfig.preferecesItem);

        var tempShelfList1 =
            SuperMarket.Instance.shelfList.FindAll(v => v.shelfOffer.kind == targetBuy.kind);

        var competitorShelves =
            SuperMarket.Instance.shelfList.FindAll(v => v.shelfOffer.cur_goodId == targetBuy.id);

        targetShelf = null;
        var minCost = 0;
        foreach (var shelf in competitorShelves)
        {
            if (shelf.cur_GoodsOffer != null)
            {
                var remainNum = shelf.cur_GoodsOffer.remainNum;
                if (remainNum > minCost)
                {
                    minCost = remainNum;
                    targetShelf = shelf;
                    this.targetBuy = targetShelf.cur_GoodsConf;
                }
            }
        }
        if (targetShelf == null)
        {
            DetermineTargetWayPoint(tempShelfList1, competitorShelves);
        }
        this.targetPoint = targetShelf.wayPoint;
    }

    public void StartLogic(StarNpcTaskState starNpcTaskState)
    {
        // Deferred to the end of the frame. Both branches clear hasPay and payQueue before
        // entering a fresh state: StarBuyerEnter for unfinished tasks, StarBuyerPay once the task
        // has reached END.
        CoroutineHelper.StartYieldWaitFrameEndCallback(() =>
        {
            if (starNpcTaskState < StarNpcTaskState.END)
            {
                hasPay = false;
                payQueue = false;
                cur_State = new StarBuyerEnter();
                cur_State.Enter(this);
            }
            else
            {
                hasPay = false;
                payQueue = false;
                cur_State = new StarBuyerPay();
                cur_State.Enter(this);
            }
        });
    }

    /// <summary>
    ///     设置NCP的状态
    /// </summary>
    /// <param name="starNpcTaskState">Star npc task state.</param>
    public void SetTaskState(StarNpcTaskState starNpcTaskState)
    {
        taskItem.TaskState = starNpcTaskState;
    }

    protected override void LoadNpcBuyer()
    {
        LoadComplete(SVAssetManager.Load<GameObject>(this.taskItem.npcConfig.prefab));
    }

    /// <summary>
    /// Replaces the default stroll time with the value from this NPC's config.
    /// </summary>
    protected override void ModelInitEnd()
    {
        strollTime = getNpcConfig().strollTime;
        this.speed *= 1f;
        this.animSpeed *= 1f;
    }

    /// <summary>
    /// Intentionally empty, so the base class's randomized, key-based bubbles never appear for the
    /// star NPC.
    /// </summary>
    public override void ShowBubble(NpcBubbleType npcType, NpcBubbleKey key, bool showText, string spriteName, bool showIcon, int odds = 40, float bubbleExitsTime = 3f,string xxxContent = "")
    {

    }

    /// <summary>
    /// Shows the given text as-is with no icon, tweens the bubble in over 0.22 seconds and keeps it
    /// for bubbleExitsTime seconds through bubbleShowTick.
    /// </summary>
    public void ShowBubble(string text, float bubbleExitsTime = 3f)
    {
        this.bubbleShowTick = bubbleExitsTime;
        this.Bubble.gameObject.SetActive(true);
        string contentStr = text;
        this.Bubble.ShowTip(contentStr);
        this.Bubble.ShowIcon(string.Empty, false);
        MarketTools.TweenIn(this.Bubble.gameObject, this.Bubble.transform.localScale, 0.22F, null);
    }

    public override void TryShowClickBubble()
    {
    }

    protected override void Update()
    {
        base.Update();
        // Fan greeting tips update only while the star is away and this buyer is heading to buy;
        // the idle click bubbles update only while the star is in the market.
        if (MarketStarNpcManager.isStarNpcInMarket == false && cur_State is StarBuyerGotoBuy)
        {
            //明星不在市场的话、就不提示FanTalk
            ///粉丝招呼语
            MarketStarNpcManager.UpdateFanTalkTip();
        }

        if (MarketStarNpcManager.isStarNpcInMarket)
        {
            //更新闲暇时间提示语
            MarketStarNpcManager.UpdateFanClickBubble();
        }
    }

    public float StrollTime
    {
        get
        {
            return this.strollTime;
        }

        set
        {
            this.strollTime = value;
        }
    }
}
