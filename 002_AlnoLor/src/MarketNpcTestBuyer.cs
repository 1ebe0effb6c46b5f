/*
 * Moves a test buyer from a born waypoint toward a target waypoint. StartMove places it at
 * bornPoint, shows a bubble naming both points, and enters a BuyerMoveState. Update passes the
 * buyer to that state's Process each frame, and OnDestroy calls its Exit.
 */
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class MarketNpcTestBuyer : MonoBehaviour, ICharacter
{
	public static int npcBuyerNumber = 0;

	public string name = string.Empty;
	//是否为皮对象
	public bool isNPC = true;
	//行走速度
	public float speed = 20f;

	//我要购买的
	public List<ICommodity> allGoods;
	//JoyId
	public ulong joyId;
	//想买的商品
	public MarketGoodConf targetBuy;

	//我
	public Transform Tran;
	//动画组件
	public Animation Anim;
	//动画父节点
	public Transform AvatarParent;
	//气泡
	public MarketNpcBubble Bubble;
	
	public int gender { get; set; }

	public GameObject AnimAvatar = null;

	public IBuyerState cur_State;
	public string suitStr;

	/// <summary>
	/// Adds an inspector context-menu entry that repeats the StartMove steps.
	/// </summary>
	[ContextMenu("重新行走")]
	void Restart()
	{
		if (bornPoint != null && targetPoint != null)
		{
			transform.position = bornPoint.transform.position;
			Bubble.ShowTip(string.Format("从{0}到{1}", bornPoint.name, targetPoint.name));
			MarketTools.TweenIn(Bubble.gameObject, Bubble.transform.localScale);
			cur_State = new BuyerMoveState();
			cur_State.Enter(this);
		}
	}

	public MarketPathWaypoint bornPoint;      //出生点
	public MarketWaypoint currentPoint;           //当前点
	public MarketPathWaypoint targetPoint;      //目标点
	
	/// <summary>
	/// Unity calls OnValidate when inspector values change, so editing the waypoints restarts the
	/// walk.
	/// </summary>
	void OnValidate()
	{
		StartMove();
	}

	public void StartMove()
	{
		// Both waypoints are needed; otherwise no state is entered and Update does nothing.
		if (bornPoint != null && targetPoint != null)
		{
			transform.position = bornPoint.transform.position;
			Bubble.ShowTip(string.Format("从{0}到{1}", bornPoint.name, targetPoint.name));
			MarketTools.TweenIn(Bubble.gameObject, Bubble.transform.localScale);
			cur_State = new BuyerMoveState();
			cur_State.Enter(this);
		}
		else
		{
		}
	}

	void Awake()
	{
		
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (cur_State != null)
		{
			cur_State.Process(this);
		}
	}

	void OnDestroy()
	{
		// Exit runs only if a state was ever entered.
		if (cur_State != null)
		{
			cur_State.Exit(this);
		}
	}
}
