/*
 * Spawns `num` walking NPC characters when the scene starts. Each one gets a prefab for a random
 * gender, is placed at the origin of `npcParent` on the MarketHud layer, and is dressed if it
 * carries a suit component. It is then given a `CGShowNpc` with a staggered start delay and its
 * own copy of one of five waypoint lists, chosen by spawn index modulo 5. The component stores
 * itself in the static `isntance` field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGShowDialog : MonoBehaviour
{
	public List<Transform> CGWanderList_A;

	public List<Transform> CGWanderList_B;

	public List<Transform> CGWanderList_C;

	public List<Transform> CGWanderList_D;

	public List<Transform> CGWanderList_E;

	public int time = 2;

	public int num = 20;

	public Dictionary<Animation, List<Transform>> allNPCs;

	public Transform npcParent;

	public static CGShowDialog isntance;

	// Use this for initialization
	void Start()
	{
		isntance = this;
		allNPCs = new Dictionary<Animation, List<Transform>>();
		LoadCompleteEnu();
	}

	void LoadCompleteEnu()
	{
		for (int i = 0; i < num; i++)
		{
			LoadComplete(i);
		}
	}

	protected void LoadComplete(int index)
	{
		// Each gender has a 50% chance.
		var gender = UnityEngine.Random.Range(0, 100) < 50 ? 0 : 1;
		string name = MarketTools.GetRolePrefabByGender(gender);
		var prefab = SVAssetManager.Load<GameObject>("prefabs/characters/" + name);
		var role = Instantiate(prefab);
		role.transform.parent = npcParent;
		role.transform.localPosition = Vector3.zero;
		role.transform.localScale = prefab.transform.localScale;
		role.transform.localEulerAngles = new Vector3(3f, 0f, 0f);
		Animation anim = role.GetComponent<Animation>();
		role.name += "_" + num;
		NGUITools.SetLayer(role, LayerMask.NameToLayer("MarketHud"));
		var custom = role.GetComponent<PlayerSuitClothHelper.PlayerSuitCloth>();
		if (custom != null)
		{
			MarketTools.SetNpcSuit(custom, (PlayerSuitClothHelper.Gender)gender);
		}

		CGShowNpc npc = role.AddComponent<CGShowNpc>();
		// The delay in seconds grows by 0.4 per index and is handed to CGShowNpc's FixedUpdate
		// timer. Index 0 gets 0 and walks at once, index 4 gets 1.6, and index 7 gets 7 / 5 * 2 =
		// 2.8.
		npc.SetUp(index / 5f * 2f);

		// Each NPC gets a fresh copy of its list because CGShowNpc reverses `path` in place at
		// every restart. Sharing the inspector list would flip the route for every NPC on it.
		// Indices 0, 5, 10 and so on take list A, indices 1, 6 and so on take list B.
		switch(index % 5)
		{
		case 0:
			npc.path = new List<Transform>();
			npc.path.AddRange(CGWanderList_A);
			break;
		case 1:
			npc.path = new List<Transform>();
			npc.path.AddRange(CGWanderList_B);
			break;
		case 2:
			npc.path = new List<Transform>();
			npc.path.AddRange(CGWanderList_C);
			break;
		case 3:
			npc.path = new List<Transform>();
			npc.path.AddRange(CGWanderList_D);
			break;
		case 4:
			npc.path = new List<Transform>();
			npc.path.AddRange(CGWanderList_E);
			break;
		}
	}
}
