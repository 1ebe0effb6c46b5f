/*
 * Runs a hired restocking robot frame by frame: with no path it picks a job, then walks the
 * waypoint path one node at a time and does the job on reaching the last node. ChooseWork stores
 * the chosen restock or rubbish in fields that DoWork reads after the walk, so the two work as a
 * pair. Jobs are tried in order: a restock (near the current point when one is known), then the
 * first rubbish in the pool, then a walk point. While the robot is not bought, Update raises the
 * expire notice and does nothing else.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 补货机器人: while hired it walks to empty shelves whose goods are in the storehouse and
/// restocks them, picks up rubbish, and otherwise strolls between its walk points.
/// </summary>
public class MarketNpcRobot : MonoBehaviour, ICharacter
{
    public Animation CurAnim;
    public float speed = 100f;
    public float animSpeed = 1f;

    MarketPathWaypoint currentPoint;
    List<MarketPathWaypoint> path = new List<MarketPathWaypoint>();
    AutoRestockDetail restock;
    MarketRubbish rubbish;

    void Start()
    {
        currentPoint = SuperMarket.Instance.robotBornPos;
        if (currentPoint != null) transform.position = currentPoint.transform.position;
    }

    void Update()
    {
        if (!SuperMarketMgr.Instance.RobotAlreadyBuy)
        {
            MarketNotifications.RaiseRobotExpire();
            return;
        }
        if (path.Count == 0)
        {
            ChooseWork();
            return;
        }
        Vector3 to = path[0].transform.position;
        // The target takes the robot's own z, so both the move and the arrival test happen in the
        // x-y plane only.
        to.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, to, speed * Time.deltaTime);
        // Arrival means within 0.01 units (squared distance below 0.0001). The reached node
        // becomes currentPoint, which is where the next path search starts.
        if ((transform.position - to).sqrMagnitude < 0.0001f)
        {
            currentPoint = path[0];
            path.RemoveAt(0);
            if (path.Count == 0) DoWork();
        }
    }

    void ChooseWork()
    {
        SuperMarket market = SuperMarket.Instance;
        market.RobotRestock();
        // Without a current point there is nothing to search near, so any restock detail is taken.
        restock = currentPoint == null ? market.GetAutoRestockDetail() : market.GetAutoRestockDetailNear(this, currentPoint);
        rubbish = null;
        MarketPathWaypoint target = null;
        if (restock != null)
        {
            target = restock.TargetShelf.wayPoint;
        }
        else if (market.marketRubbishPool.Count > 0)
        {
            rubbish = market.marketRubbishPool[0];
            target = rubbish.wayPoint;
        }
        else
        {
            target = market.GetRobotWalkWayPoint();
        }
        if (target == null) return;
        // A path is searched only from a known point to a different one. If the finder throws
        // ArgumentOutOfRangeException, the path stays empty and the robot heads straight for the
        // target.
        if (currentPoint != null && currentPoint != target && MarketPathMgr.Instance != null)
        {
            try
            {
                path.AddRange(MarketPathFinder.GetPathNodes(this, currentPoint, target));
            }
            catch (System.ArgumentOutOfRangeException)
            {
            }
        }
        // The target is always appended last, so the path is never empty after a choice and DoWork
        // runs when the robot reaches it.
        path.Add(target);
        if (CurAnim != null) CurAnim.CrossFade("Walk");
    }

    void DoWork()
    {
        if (restock != null)
        {
            MarketShelf shelf = restock.TargetShelf;
            MarketGoodConf conf = restock.TargetGoods;
            // The shelf is checked again on arrival: it is restocked only if it is still empty
            // (good id -1) and the storehouse still holds the good. Either way the job is cleared.
            if (shelf.shelfOffer.cur_goodId == -1 && StoreHouseManager.IsHaveStorage(conf))
            {
                int count = StoreHouseManager.removeFromStorage(conf, shelf.shelfConf.restockNum);
                shelf.RestockFromStorage(conf, SuperMarketMgr.GetGoodData2ShelfData(conf.id, shelf.shelfId), count);
            }
            restock = null;
        }
        if (rubbish != null)
        {
            rubbish.Clean();
            rubbish = null;
        }
        if (CurAnim != null) CurAnim.CrossFade("idle_char");
    }
}
