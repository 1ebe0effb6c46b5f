using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 顾客: a shopper of the market. It loads its avatar, then runs its visit as states: enter,
/// walk to a stocked shelf and take one unit, queue at the cashier, pay (coins, praise, energy)
/// and leave back into SuperMarket's pool.
/// </summary>
public class MarketNpcBuyer : MonoBehaviour, ICharacter
{
    public Animation Anim;
    public GameObject AvatarParent;
    public MarketNpcBubble Bubble;
    public MarketNpcWallet wallet;

    public float speed = 67.5f;
    public float animSpeed = 1f;
    public int gender;
    public string RoleBuyerPrefab = string.Empty;

    public MarketWaypoint BornPoint;
    public MarketPathWaypoint currentPoint;
    public MarketPathWaypoint targetPoint;
    public MarketShelf targetShelf;
    public MarketGoodConf targetBuy;

    public IBuyerState cur_State;
    public BuyState startState = BuyState.Null;
    public bool hasPay;
    public bool payQueue;
    public bool InMarket_Self = true;
    public SuperMarket CurMarket;

    public bool isOnClickBubble;
    public bool isNpcInMarket;
    protected float bubbleShowTick;

    public virtual void Awake()
    {
        if (CurMarket == null) CurMarket = SuperMarket.Instance;
    }

    public virtual void Start()
    {
        if (CurMarket == null) CurMarket = GetComponentInParent<SuperMarket>();
        if (BornPoint == null && CurMarket != null) BornPoint = CurMarket.GetBornPoint();
        if (currentPoint == null)
        {
            currentPoint = BornPoint;
            if (BornPoint != null) transform.position = BornPoint.transform.position;
        }
        // A shopper restored from the save was counted by SuperMarket's restore.
        if (startState == BuyState.Null) CountIn();
        else counted = true;
        StartProcedure(RoleBuyerPrefab);
    }

    /// <summary>Counted once a visit (a pooled shopper's first Start follows its PopOutPool), and no longer once gone.</summary>
    bool counted;

    void CountIn()
    {
        if (counted) return;
        counted = true;
        if (InMarket_Self) MarketTools.NpcBuyerNumber_SelfMarket++;
        else MarketTools.NpcBuyerNumber_OthersMarket++;
    }

    void CountOut()
    {
        if (!counted) return;
        counted = false;
        if (InMarket_Self) MarketTools.NpcBuyerNumber_SelfMarket--;
        else MarketTools.NpcBuyerNumber_OthersMarket--;
    }

    /// <summary>A shopper destroyed with its market (a later load reopens the market) leaves the count;
    /// at quit SuperMarket has set it to 0.</summary>
    void OnDestroy()
    {
        if (!MarketHudTween.isQuitting) CountOut();
    }

    /// <summary>Loads the avatar (prefab given or one picked by gender), then starts the visit.</summary>
    public void StartProcedure(string rolePrefab)
    {
        if (!string.IsNullOrEmpty(rolePrefab)) RoleBuyerPrefab = rolePrefab;
        LoadNpcBuyer();
    }

    protected virtual void LoadNpcBuyer()
    {
        if (string.IsNullOrEmpty(RoleBuyerPrefab))
        {
            gender = Random.Range(0, 2);
            RoleBuyerPrefab = MarketTools.GetNpcAssetNameByGender(gender);
        }
        LoadComplete(SVAssetManager.Load<GameObject>("prefabs/characters/" + RoleBuyerPrefab));
    }

    public void LoadComplete(GameObject prefab)
    {
        if (prefab != null && AvatarParent != null)
        {
            GameObject avatar = NGUITools.AddChild(AvatarParent, prefab);
            Animation anim = avatar.GetComponent<Animation>();
            if (anim != null) Anim = anim;
        }
        ModelInitEnd();
    }

    /// <summary>Called when the avatar is in place; a shopper starts its visit here.</summary>
    protected virtual void ModelInitEnd()
    {
        if (SuperMarket.Instance != null && SuperMarket.Mode() == MarketMode.Burst && InMarket_Self)
        {
            speed = 180f;
            animSpeed *= 4;
        }
        ChangeState(new BuyerEnter());
    }

    protected virtual void Update()
    {
        if (cur_State != null)
        {
            cur_State.Process(this);
        }
        if (bubbleShowTick > 0)
        {
            bubbleShowTick -= Time.deltaTime;
            if (bubbleShowTick <= 0 && Bubble != null)
            {
                Bubble.gameObject.SetActive(false);
                isOnClickBubble = false;
            }
        }
    }

    public void ChangeState(IBuyerState state)
    {
        if (cur_State != null) cur_State.Exit(this);
        cur_State = state;
        if (cur_State != null) cur_State.Enter(this);
    }

    #region 移动
    /// <summary>Steps toward a world position at speed; true once there.</summary>
    public bool MoveTowards(Vector3 target)
    {
        target.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        return (transform.position - target).sqrMagnitude < 0.0001f;
    }

    public bool MoveTowardsLocal(Vector3 target)
    {
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);
        return (transform.localPosition - target).sqrMagnitude < 0.0001f;
    }

    public void PlayAnim(string clip)
    {
        if (Anim != null && Anim[clip] != null)
        {
            Anim[clip].speed = animSpeed;
            Anim.CrossFade(clip);
        }
    }

    /// <summary>
    /// Sends a buyer still on its way to a shelf to another shelf's waypoint; false when it has
    /// already taken its goods or no path leads there.
    /// </summary>
    public bool ReComputePath(MarketWaypoint target)
    {
        BuyerGotoBuy going = cur_State as BuyerGotoBuy;
        if (going == null && !(cur_State is BuyerEnter)) return false;
        if (currentPoint != null && currentPoint != target && MarketPathMgr.Instance != null)
        {
            try
            {
                if (MarketPathFinder.GetPathNodes(this, currentPoint, target).Count == 0) return false;
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return false;
            }
        }
        targetPoint = target;
        if (going != null) going.Retarget(target);
        return true;
    }
    #endregion

    #region 购物
    /// <summary>
    /// Picks a shelf to buy from: one of shelves (or the market's) that has stock left, weighted by
    /// the good's categoryRate. Leaves targetShelf null when nothing is for sale.
    /// </summary>
    public void DetermineTargetWayPoint(List<MarketShelf> shelves, List<MarketShelf> competitorShelves)
    {
        List<MarketShelf> source = shelves;
        if (source == null || source.Count == 0) source = CurMarket != null ? CurMarket.shelfList : new List<MarketShelf>();
        List<MarketShelf> stocked = source.FindAll(v => v.shelfOffer != null && v.shelfOffer.cur_goodId != -1
            && v.cur_GoodsOffer != null && v.cur_GoodsOffer.remainNum > 0);
        targetShelf = null;
        if (stocked.Count == 0)
        {
            // The star NPC walks to a shelf of its good's kind even when it is empty.
            if (shelves != null && shelves.Count > 0) targetShelf = shelves[0];
            return;
        }
        int total = 0;
        foreach (MarketShelf shelf in stocked) total += Mathf.Max(1, shelf.cur_GoodsConf.categoryRate);
        int roll = Random.Range(0, total);
        foreach (MarketShelf shelf in stocked)
        {
            roll -= Mathf.Max(1, shelf.cur_GoodsConf.categoryRate);
            if (roll < 0)
            {
                targetShelf = shelf;
                break;
            }
        }
        targetBuy = targetShelf.cur_GoodsConf;
        targetPoint = targetShelf.wayPoint;
    }

    /// <summary>
    /// Takes one unit from the target shelf. The sale is recorded as unpaid until Pay, so the
    /// market settles it if the game ends first.
    /// </summary>
    public bool TakeGoods()
    {
        if (targetShelf == null || targetShelf.cur_GoodsOffer == null || targetShelf.cur_GoodsOffer.remainNum <= 0)
        {
            return false;
        }
        targetBuy = targetShelf.cur_GoodsConf;
        targetShelf.SellOne();
        if (InMarket_Self)
        {
            SuperMarketMgr.Instance.soldUnitDatas.Add(new MarketSoldUnit(GetInstanceID(), targetShelf.shelfId, targetBuy.id));
        }
        hasPay = false;
        return true;
    }

    /// <summary>
    /// 结账: the unit's price in coins, its praise and one energy. In a friend's market nothing is
    /// paid to the player.
    /// </summary>
    public virtual void Pay()
    {
        hasPay = true;
        if (!InMarket_Self || targetBuy == null)
        {
            return;
        }
        int instanceId = GetInstanceID();
        MarketSoldUnit unit = SuperMarketMgr.Instance.soldUnitDatas.Find(v => v.IntanceID == instanceId && v.sold_goods_Id == targetBuy.id);
        if (unit != null) SuperMarketMgr.Instance.soldUnitDatas.Remove(unit);

        int coin = targetBuy.sellPrice;
        InventoryHelper.AddItem("currency", "coin", coin, "SaleGoods");
        // The market's sales coins go to analytics in batches (page 1000; a pause sends what is held).
        LogAnalyticsManager.instance.GainLog(2, coin, 1000, InventoryHelper.Currency.GetCount("coin"));
        SuperMarketMgr.AddIncome(coin);
        SuperMarketMgr.AddPrise(targetBuy.rewardPrise, true);
        MarketMissionManager.instance.OnMissionSellGoods(targetBuy.kind, 1);
        if (SuperMarket.CanAddEnergy())
        {
            SuperMarketMgr.AddEnergy(1, true);
        }
        MarketNotifications.RaiseNpcPayMarket();
        PlayCollectCoinAnim();
    }

    public void PlayCollectCoinAnim()
    {
        PlayAnim("pay");
    }

    public void PlayCollectEnergy_PriseAnim()
    {
        PlayAnim("Walk");
    }
    #endregion

    #region 池
    /// <summary>A pooled buyer comes back for a new visit from a born point.</summary>
    public void PopOutPool()
    {
        BornPoint = CurMarket.GetBornPoint();
        currentPoint = BornPoint;
        transform.position = BornPoint.transform.position;
        targetShelf = null;
        targetBuy = null;
        hasPay = false;
        payQueue = false;
        gameObject.SetActive(true);
        CountIn();
        ChangeState(new BuyerEnter());
    }

    /// <summary>Ends the visit: pooled buyers wait hidden, others are destroyed.</summary>
    public void PushInPool()
    {
        ChangeState(null);
        CountOut();
        if (CurMarket != null && CurMarket.buyersPool.Contains(this))
        {
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    #endregion

    #region 气泡
    public virtual void ShowBubble(NpcBubbleType npcType, NpcBubbleKey key, bool showText, string spriteName, bool showIcon, int odds = 40, float bubbleExitsTime = 3f, string xxxContent = "")
    {
        if (Bubble == null || Random.Range(0, 100) >= odds) return;
        bubbleShowTick = bubbleExitsTime;
        Bubble.gameObject.SetActive(true);
        string content = LanguagePart(MarketConfManager.instance.GetBubbleContent(npcType, key));
        // An empty xxxContent keeps the XXX for the caller to fill (the fans put in their star's name).
        Bubble.ShowTip(string.IsNullOrEmpty(xxxContent) ? content : content.Replace("XXX", xxxContent), showText);
        Bubble.ShowIcon(spriteName, showIcon);
    }

    /// <summary>The bubble text's part for the game's language (Chinese|default|Japanese|Korean), as MarketCashier.ShowTip picks it.</summary>
    public static string LanguagePart(string content)
    {
        string[] parts = content.Split('|');
        if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese) return parts[0];
        if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese && parts.Length >= 3) return parts[2];
        if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean && parts.Length >= 4) return parts[3];
        return parts.Length >= 2 ? parts[1] : parts[0];
    }

    public virtual void TryShowClickBubble()
    {
        ShowClickBubble();
    }

    public void ShowClickBubble()
    {
        isOnClickBubble = true;
        ShowBubble(NpcBubbleType.Buyer, NpcBubbleKey.Click, true, string.Empty, false, 100);
    }
    #endregion
}
