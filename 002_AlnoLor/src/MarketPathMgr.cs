/*
 * Scene component that registers itself as the shared instance for path lookups. From a
 * context-menu command it also spawns a character and sets it looping along a tween path between
 * two waypoints.
 */
using UnityEngine;
using System.Collections.Generic;
using DalsaVan;

public class MarketPathMgr : MonoBehaviour {
    
    public TextAsset market;
    public static MarketPathMgr Instance;
	public List<MarketWaypoint> targetPoints;
	public List<MarketTransferpoint> transferPoints;
	public MarketWaypoint sourcePoint;
	public MarketWaypoint targetPoint;
	public Transform Huojia;
	
	void Awake() {
		// In visit mode Instance is left unchanged, so code that reads MarketPathMgr.Instance
		// keeps whatever value was set before.
		if (!MarketHud.isVisitMode) {
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	/// <summary>
	/// 生成一条路径
	/// </summary>
	[ContextMenu ("生成一条路径")]
	public void Gen() {
		var avatar = (GameObject) Instantiate(Resources.Load("prefabs/characters/nan-jichu_ui"));
		Gen(avatar, sourcePoint, targetPoint);
	}
	
	public void Gen(GameObject avatar, MarketWaypoint source, MarketWaypoint target) {
		
		// The container's name joins the avatar, source and target names in lower case, and the
		// container sits under the avatar's parent.
		var go = new GameObject(string.Format("{0},{1},{2}", avatar.name, source.gameObject.name, target.gameObject.name).ToLower());
		
		go.transform.parent = avatar.transform.parent;
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		
		MarketPathFinder.GetOneTweenPath(source, target, go);
          
        var path = go.GetComponent<iTweenPath>();
        // The container's path is registered under its pathName so that iTweenPath.GetPath can
        // look it up below.
        iTweenPath.paths.Add(path.pathName, path);
		
		avatar.transform.parent = go.transform;
		avatar.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		avatar.transform.localPosition = Vector3.zero;
		//人物朝向转向
		avatar.transform.localRotation = Quaternion.Euler(0, 180, 0);
        // The avatar, now a child of the container, moves along the path at constant speed and
        // turns to face its direction around the y axis. It starts from its current spot instead
        // of first moving to the path, and it loops.
        iTween.MoveTo(avatar, iTween.Hash("easeType", iTween.EaseType.linear, "orienttopath", true, "axis", "y",
          "path", iTweenPath.GetPath(path.pathName), "speed", 0.2f,
          "movetopath", false, "loopType", "loop"));
	}
}
