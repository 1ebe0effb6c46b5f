/*
 * Moves a buyer entity step by step toward waypoints held in a map of reached flags. This is one
 * state of the buyer's state machine. Enter takes the entity, sets its walk speed and queues its
 * targetPoint. Each Process call runs Move, which steps toward the current waypoint and, on
 * arrival, marks it reached and lets SelectNode pick the next unreached one. buyEnd turns true
 * once no waypoint is left. StateChange only reports canStateChange, which this class never sets.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class BuyerMoveState : IBuyerState
{
    private MarketNpcTestBuyer buyerentity;

    private Transform orientPoint;
    private Transform passPoint;
    public Vector3 direction;
    public float animSpeed = 1.5f;
    public float wanderProbability = 50;//闲逛

    //记录节点是否已到达
    private Dictionary<Transform, bool> nodesArrived = new Dictionary<Transform, bool>();

    public bool buyEnd = true;

    public bool canStateChange { get; set; }

    public BuyState state
    {
        get { return BuyState.BuyerPayEnd; }
    }

    public bool StateChange(ICharacter buyer, float stateLast)
    {
        return canStateChange;
    }

    public void Enter(ICharacter buyer)
    {
        buyerentity = (MarketNpcTestBuyer)buyer;
        buyerentity.Anim["Walk"].speed = animSpeed;
        // passPoint holds the last waypoint passed; ComputeDirection turns the avatar from it
        // toward orientPoint.
        passPoint = buyerentity.bornPoint.transform;

        //离开节点
        nodesArrived.Add(buyerentity.targetPoint.transform, false);

        SelectNode();
    }

    public void Process(ICharacter buyer)
    {
        //实体是否为空
        if (buyerentity != null)
        {
            Move();
        }
    }

    public void Exit(ICharacter buyer)
    {
        nodesArrived.Clear();
        nodesArrived = null;
        buyerentity.cur_State = null;
    }

    #region 移动相关

    public void Move()
    {
        //移动至目标节点
        if (!nodesArrived[orientPoint] && ArrivedPoint())
        {
            nodesArrived[orientPoint] = true;
            passPoint = orientPoint;
            buyerentity.currentPoint = orientPoint.GetComponent<MarketWaypoint>();
            SelectNode();
        }
        // Normalizing makes speed mean local units per second, whatever the distance.
        direction = (orientPoint.localPosition - buyerentity.transform.localPosition).normalized;
        buyerentity.transform.localPosition += direction * Time.deltaTime * buyerentity.speed;
    }

    public void SelectNode()
    {
        buyEnd = true;
        foreach (Transform t in nodesArrived.Keys)
        {
            if (!nodesArrived[t])
            {
                orientPoint = t;
                buyEnd = false;
                break;
            }
        }
    }

    public bool ArrivedPoint()
    {
        // Arrival is any distance of 5 local units or less, so a waypoint 4.9 away counts as
        // reached.
        return Vector3.Distance(buyerentity.transform.localPosition, orientPoint.localPosition) <= 5f;
    }

    public void ComputeDirection()
    {
        Vector3 curPos = passPoint.transform.localPosition;
        Vector3 tarPos = orientPoint.transform.localPosition;
        Vector3 newPos = new Vector3(tarPos.x, tarPos.y, curPos.z);
        Quaternion rotation = Quaternion.LookRotation((newPos - curPos).normalized);
        Vector3 leftDirection = Quaternion.AngleAxis(30, Vector3.up) * Vector3.right;
        // Turns the avatar by +45° or −45° around y depending on the diagonal quadrant; if x or y
        // are equal, neither branch runs and the rotation stays as it was.
        if ((newPos.x > curPos.x && newPos.y < curPos.y) || (newPos.x < curPos.x && newPos.y > curPos.y))
        {
            buyerentity.AvatarParent.transform.localRotation = Quaternion.Euler(0, rotation.eulerAngles.y + 45, 0);
        }
        if ((newPos.x > curPos.x && newPos.y > curPos.y) || (newPos.x < curPos.x && newPos.y < curPos.y))
        {
            buyerentity.AvatarParent.transform.localRotation = Quaternion.Euler(0, rotation.eulerAngles.y - 45, 0);
        }
    }
    #endregion
}
