/*
 * Walks one NPC back and forth along its waypoint list. Start plays a looping idle, marks every
 * node unvisited, puts the NPC on the first node and picks a target. After the delay set by SetUp
 * runs out, FixedUpdate switches to a looping walk and moves toward the target each physics step.
 * When the NPC comes within 5 units of the target, it marks the node visited and chooses the next
 * unvisited one. Once every node is visited, Restart reverses the list so the NPC walks the route
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGShowNpc : MonoBehaviour
{
	public List<Transform> path;

	/// <summary>
	/// 目标点
	/// </summary>
	Transform orientPoint = null;
	
	/// <summary>
	/// 上一个点
	/// </summary>
	Transform passPoint = null;
	
	/// <summary>
	/// 记录是否已经走过
	/// </summary>
	Dictionary<Transform, bool> nodesArrived = new Dictionary<Transform, bool>();
	
	public bool moveEnd = true;
	
	/// <summary>
	/// 下一点的单位方向向量
	/// </summary>
	public Vector3 direction = Vector3.zero;

	Animation Anim;
	float delay = 0;
	float tick = 0;
	bool move = false;
	
	public void SetUp(float _delay)
	{
		delay = _delay;
	}

	void Start(){
		Anim = GetComponent<Animation>();
		Anim.CrossFade("idle_char");
		Anim["idle_char"].wrapMode = WrapMode.Loop;
		Anim["idle_char"].speed = 9f;
		
		// `path` must hold at least one node and no repeated Transform, since `path[0]` is read
		// and Dictionary.Add throws on a duplicate key.
		foreach (Transform node in path)
		{
			nodesArrived.Add(node, false);
		}
		passPoint = path[0];
		
		SelectNode();
		transform.transform.localPosition = passPoint.localPosition;

		// Prefab scales below 2 become 1, and any other scale becomes 100.
		if(transform.localScale.x < 2f)
		{
			transform.localScale = Vector3.one;
		}
		else
		{
			transform.localScale = new Vector3(100f, 100f, 100f);
		}
	}
	
	/// <summary>
	/// The target is the first unvisited key found while enumerating the dictionary. When none is
	/// left, the route is rebuilt through OnBuyEnd and Restart, which call back into this method.
	/// </summary>
	void SelectNode()
	{		
		moveEnd = true;
		foreach (Transform key in nodesArrived.Keys)
		{
			if (!nodesArrived[key])
			{
				orientPoint = key;
				moveEnd = false;
				break;
			}
		}
		//计算移动方向
		if (moveEnd)
		{
			OnBuyEnd();
			return;
		}
		
		ComputeDirection();
	}
	
	/// <summary>
	/// 计算两个点之间的方向向量
	/// </summary>
	void ComputeDirection()
	{
		// The configured value for the Market_LV_5 level, looked up by the names of the last and
		// next node, is applied as Euler angles to face the NPC. This local variable hides the
		// `direction` field, which Move sets on its own.
		Vector3 direction = MarketConfManager.GetPathDirectionBylevel(MarketLevel.Market_LV_5, passPoint.gameObject.name, orientPoint.gameObject.name);
		transform.localRotation = Quaternion.Euler(direction);
	}
	
	/// <summary>
	/// 结束购物
	/// </summary>
	void OnBuyEnd()
	{
		Restart();
	}

	void Restart()
	{
		//清除所有列表，然后重新用配置的点来生成。
		nodesArrived.Clear ();

		// Reversing makes the node just reached the new start. For example, A,B,C becomes C,B,A,
		// so the NPC snaps to C, which is within 5 units of where it stands, and heads back to B.
		path.Reverse ();

		foreach(Transform node in path)
		{
			nodesArrived.Add(node, false);
		}

		passPoint = path [0];
		
		SelectNode ();

		transform.transform.localPosition = passPoint.localPosition;
	}

	void FixedUpdate()
	{
		if(delay > 0 && tick < delay)
		{
			tick += Time.fixedDeltaTime;
		}
		else
		{
			// The `move` flag makes the walk cross-fade happen once rather than on every step.
			if(move == false && (delay <= 0 || tick > 0))
			{
				Anim.CrossFade("Walk");
				Anim["Walk"].wrapMode = WrapMode.Loop;
				Anim["Walk"].speed = 9f;
				move = true;
			}

			Move();
		}
	}

	/// <summary>
	/// 移动
	/// </summary>
	void Move()
	{
		//抵达
		if (!nodesArrived[orientPoint] && ArrivedPoint())
		{
			nodesArrived[orientPoint] = true;
			passPoint = orientPoint;
			SelectNode();
		}
		
		if (!moveEnd)
		{
			direction = (orientPoint.localPosition - transform.localPosition).normalized;
			// Speed is 45 * 4 * 1.5 = 270 local units per second, which is 5.4 units per step at
			// Unity's default 0.02 s fixed step.
			transform.localPosition += direction * Time.fixedDeltaTime * 45f * 4f * 1.5f;
		}
	}
	
	/// <summary>
	/// 到达目标节点
	/// </summary>
	/// <returns><c>true</c>, if point was arrived, <c>false</c> otherwise.</returns>
	bool ArrivedPoint()
	{
		return Vector3.Distance(transform.localPosition, orientPoint.localPosition)<=5;
	}
}
