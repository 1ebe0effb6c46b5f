using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Anything that walks the market's paths (buyers, fans, the test shopper).</summary>
public interface ICharacter
{
}

/// <summary>Anything a shopper may want to buy.</summary>
public interface ICommodity
{
}

/// <summary>A visitor that strolls for a while after shopping.</summary>
public interface INPCStroll
{
    float StrollTime { get; set; }
}

/// <summary>
/// One step of a shopper's visit. The owner calls Enter once, Process every frame, Exit when it
/// switches to another state.
/// </summary>
public interface IBuyerState
{
    bool canStateChange { get; set; }
    BuyState state { get; }
    bool StateChange(ICharacter buyer, float stateLast);
    void Enter(ICharacter buyer);
    void Process(ICharacter buyer);
    void Exit(ICharacter buyer);
}

/// <summary>
/// Walks a buyer along a list of path nodes and then to its target; derived states act on
/// arrival.
/// </summary>
public abstract class BuyerWalkState : IBuyerState
{
    protected MarketNpcBuyer buyer;
    protected List<MarketPathWaypoint> path = new List<MarketPathWaypoint>();
    protected int pathIndex;
    protected bool arrived;

    public bool canStateChange { get; set; }
    public abstract BuyState state { get; }

    public bool StateChange(ICharacter character, float stateLast)
    {
        return canStateChange;
    }

    public virtual void Enter(ICharacter character)
    {
        buyer = (MarketNpcBuyer)character;
        buyer.PlayAnim("Walk");
    }

    /// <summary>Sets the way to target: the corridor nodes between, then target itself.</summary>
    protected void WalkTo(MarketPathWaypoint target)
    {
        path.Clear();
        pathIndex = 0;
        arrived = false;
        if (target == null)
        {
            return;
        }
        if (buyer.currentPoint != null && buyer.currentPoint != target && MarketPathMgr.Instance != null)
        {
            try
            {
                path.AddRange(MarketPathFinder.GetPathNodes(buyer, buyer.currentPoint, target));
            }
            catch (ArgumentOutOfRangeException)
            {
                // No corridor joins the two points: walk straight.
            }
        }
        path.Add(target);
    }

    public void Process(ICharacter character)
    {
        if (arrived || path.Count == 0)
        {
            OnProcess();
            return;
        }
        MarketPathWaypoint next = path[pathIndex];
        if (buyer.MoveTowards(next.transform.position))
        {
            buyer.currentPoint = next;
            pathIndex++;
            if (pathIndex >= path.Count)
            {
                arrived = true;
                OnArrived();
            }
        }
    }

    protected virtual void OnProcess() { }
    protected abstract void OnArrived();

    public virtual void Exit(ICharacter character)
    {
        path.Clear();
    }
}

/// <summary>进店: choose a stocked shelf, or leave when nothing is for sale.</summary>
public class BuyerEnter : BuyerWalkState
{
    public override BuyState state { get { return BuyState.BuyerEnter; } }

    public override void Enter(ICharacter character)
    {
        base.Enter(character);
        MarketNotifications.RaiseNpcEnterMarket();
        if (buyer.targetShelf == null || buyer.targetShelf.cur_GoodsOffer == null || buyer.targetShelf.cur_GoodsOffer.remainNum <= 0)
        {
            buyer.DetermineTargetWayPoint(null, null);
        }
        if (buyer.targetShelf == null)
        {
            MarketNotifications.RaiseNpcNpcCannotBuyGood();
            buyer.ChangeState(new BuyerLeave());
            return;
        }
        buyer.ChangeState(NextState());
    }

    protected virtual IBuyerState NextState() { return new BuyerGotoBuy(); }

    protected override void OnArrived() { }
}

/// <summary>去货架: walk to the target shelf and take one unit from it.</summary>
public class BuyerGotoBuy : BuyerWalkState
{
    /// <summary>Raised when a buyer takes goods from a shelf.</summary>
    public static event Action OnBuyerVisitEvt;

    public override BuyState state { get { return BuyState.BuyerGotoBuy; } }

    public override void Enter(ICharacter character)
    {
        base.Enter(character);
        buyer.targetPoint = buyer.targetShelf.wayPoint;
        WalkTo(buyer.targetPoint);
    }

    /// <summary>Used by ReComputePath: a buyer still on its way may go to another shelf.</summary>
    public void Retarget(MarketPathWaypoint target)
    {
        WalkTo(target);
    }

    protected override void OnArrived()
    {
        if (buyer.TakeGoods())
        {
            buyer.ChangeState(NextState());
            if (OnBuyerVisitEvt != null) OnBuyerVisitEvt();
        }
        else
        {
            // Someone took the last one: try another shelf, else leave.
            buyer.DetermineTargetWayPoint(null, null);
            if (buyer.targetShelf != null) buyer.ChangeState(new BuyerGotoBuy());
            else buyer.ChangeState(new BuyerLeave());
        }
    }

    protected virtual IBuyerState NextState() { return new BuyerPayQueue(); }
}

/// <summary>排队: walk to the cashier and wait in line until first.</summary>
public class BuyerPayQueue : BuyerWalkState
{
    public Vector3 queueTargetPosition;
    bool queued;

    public override BuyState state { get { return BuyState.BuyerPayQueue; } }

    public override void Enter(ICharacter character)
    {
        base.Enter(character);
        buyer.payQueue = true;
        WalkTo(MarketPathFinder.GetWaypoint(MarketLocation.Cashier));
    }

    protected override void OnArrived()
    {
        SuperMarket market = buyer.CurMarket;
        market.PushNpcInPayQueue(buyer);
        queued = true;
        queueTargetPosition = market.ComputePositionInQueue(buyer);
        buyer.PlayAnim("idle_char");
    }

    protected override void OnProcess()
    {
        if (!queued) return;
        buyer.MoveTowardsLocal(queueTargetPosition);
        if (buyer.CurMarket.canPayFromPayQueue(buyer))
        {
            buyer.ChangeState(new BuyerPay());
        }
    }
}

/// <summary>付款: the cashier counts for MarketConst.CashierTime, then the buyer pays.</summary>
public class BuyerPay : IBuyerState
{
    MarketNpcBuyer buyer;
    float remain;

    public bool canStateChange { get; set; }
    public BuyState state { get { return BuyState.BuyerPay; } }
    public bool StateChange(ICharacter character, float stateLast) { return canStateChange; }

    public virtual void Enter(ICharacter character)
    {
        buyer = (MarketNpcBuyer)character;
        remain = MarketConst.CashierTime;
        if (MarketCashier.Instance != null && buyer.InMarket_Self)
        {
            MarketCashier.Instance.ShowSellTimer();
        }
    }

    public void Process(ICharacter character)
    {
        remain -= Time.deltaTime;
        if (remain > 0) return;
        buyer.Pay();
        if (buyer.payQueue) buyer.CurMarket.PopNpcFromPayQueue();
        buyer.ChangeState(new BuyerLeave());
    }

    public void Exit(ICharacter character) { }
}

/// <summary>离店: walk to an exit and go back into the pool.</summary>
public class BuyerLeave : BuyerWalkState
{
    public override BuyState state { get { return BuyState.BuyerLeave; } }

    public override void Enter(ICharacter character)
    {
        base.Enter(character);
        buyer.payQueue = false;
        List<MarketWaypoint> back = buyer.CurMarket.BackPos;
        WalkTo(back.Count > 0 ? back[UnityEngine.Random.Range(0, back.Count)] : buyer.BornPoint);
    }

    protected override void OnArrived()
    {
        MarketNotifications.RaiseNpcLeaveMarket();
        buyer.PushInPool();
    }
}

/// <summary>明星进店: the star walks in, then goes to buy.</summary>
public class StarBuyerEnter : BuyerEnter
{
    public override void Enter(ICharacter character)
    {
        MarketStarNpcManager.CreateStarNpcFans();
        MarketStarNpcManager.ResetFansTarget(Vector3.zero);
        base.Enter(character);
        // The star says its line as it comes in, or its failure line when its good is sold out.
        MarketStarNpcBuyer star = (MarketStarNpcBuyer)character;
        star.ShowBubble(buyer.targetShelf == null ? star.getNpcConfig().OutDoorTextFail : star.getNpcConfig().InDoorText);
    }

    protected override IBuyerState NextState() { return new StarBuyerGotoBuy(); }
}

/// <summary>明星购物: the star walks to its preferred shelf.</summary>
public class StarBuyerGotoBuy : BuyerGotoBuy
{
    protected override IBuyerState NextState() { return new StarBuyerPay(); }
}

/// <summary>明星付款: the star pays at the counter and gives its coins, heat and energy; the visit is a success.</summary>
public class StarBuyerPay : BuyerPay
{
    public override void Enter(ICharacter character)
    {
        base.Enter(character);
        MarketStarNpcBuyer star = (MarketStarNpcBuyer)character;
        MarketStarNpcConf conf = star.getNpcConfig();
        InventoryHelper.AddItem("currency", "coin", conf.addCoinValue, "StarNpc");
        SuperMarketMgr.AddPrise(conf.addHeartValue, true);
        if (SuperMarket.CanAddEnergy()) SuperMarketMgr.AddEnergy(conf.addEnergyValue, true);
        star.SetTaskState(StarNpcTaskState.DoneSuccess);
        star.ShowBubble(conf.OutDoorTextSuccess);
    }
}

/// <summary>粉丝到来: a fan follows its star at its offset.</summary>
public class StarNpcFanComming : IBuyerState
{
    MarketStarNpcFans fan;

    public bool canStateChange { get; set; }
    public BuyState state { get { return BuyState.BuyerEnter; } }
    public bool StateChange(ICharacter character, float stateLast) { return canStateChange; }

    public void Enter(ICharacter character)
    {
        fan = (MarketStarNpcFans)character;
        fan.PlayAnim("idle_char");
    }

    public void Process(ICharacter character)
    {
        if (fan.curStar == null)
        {
            // The star has gone: its fans go with it.
            MarketStarNpcManager.instance.GetStarNpcs().Remove(fan);
            fan.PushInPool();
            return;
        }
        fan.MoveTowards(fan.curStar.transform.position + fan.starOffset);
    }

    public void Exit(ICharacter character) { }
}
