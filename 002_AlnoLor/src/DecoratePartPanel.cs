/*
 * Lists every decoration of a chosen kind for purchase in the build screen's decorate tab,
 * skipping those flagged to appear only in the box. Each Open handler starts LoadDecorate, which
 * records the tab in MarketBuildPanel, rebuilds the grid with buy-mode cards, then restores the
 * saved scroll offset for that kind from a static array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecoratePartPanel : MonoBehaviour {
	
	public TabController uiTab;
	public UIGrid decoGrid;
	public GameObject decoPrefab;
	public GameObject decoHitZone;
	public GameObject dragPanel;
	public static int targetId = 0;
	private DecorateType currentType = DecorateType.Floor;
	/// <summary>
	/// Indexed by the DecorateType value; static, so offsets survive the panel being closed and
	/// rebuilt.
	/// </summary>
	private static float[] lastDragPos = new float[4];
	
	void Start() {
		// Reopens on the decoration kind last saved in slot 1 of MarketBuildPanel.secondaryTab.
		uiTab.SetSelect(MarketBuildPanel.secondaryTab[1],false);
	}

	private void OnEnable() {
		LogAnalyticsManager.instance.SendShowPageLog(1091,false);
	}

	public void OnOpenFloor() {
		StartCoroutine(LoadDecorate(DecorateType.Floor));
	}	
	
	public void OnOpenWallPaper() {
		StartCoroutine(LoadDecorate(DecorateType.Wall));
	}
	
	public void OnOpenDecoration() {
		StartCoroutine(LoadDecorate(DecorateType.Baijian));
	}
	
	public void OnOpenHanging() {
		StartCoroutine(LoadDecorate(DecorateType.Guajian));
	}


	public void OnDisable() {
		lastDragPos[(int)currentType] = dragPanel.transform.localPosition.x;
	}

	// 加载装饰物的函数
	IEnumerator LoadDecorate(DecorateType type)
	{
		MarketBuildPanel.SetSeconddaryTab((int)BuildTitle.Decorate,(int)type);

		// 先清空
		while (decoGrid.transform.childCount > 0) {
			NGUITools.Destroy(decoGrid.transform.GetChild(0).gameObject);
		}
		List<MarketDecorateConf> decorateList = MarketConfManager.instance.GetDecorations(type);
		foreach(var decorateConf in decorateList) {
			// Box-only decorations are kept out of the shop list; no owned-count filter applies
			// here.
			if(decorateConf.isOnlyShowInBox){
				continue;
			}
			var child = NGUITools.AddChild(decoGrid.gameObject,decoPrefab);
			MarketBuildItem item = child.GetComponent<MarketBuildItem>();
			if(item != null) {
				// Called without isBox, so each card shows a price and a buy button.
				item.SetUp(decorateConf);
			}
			UIForwardEvents forward = child.GetComponent<UIForwardEvents>();
			if(forward == null) {
				forward = child.AddComponent<UIForwardEvents>();
			}
			forward.target = decoHitZone;
		}
		
		//拖拽也
		if(dragPanel != null)
		{
			// The offset is swapped after the grid is filled: switching kinds stores the old
			// kind's x and springs to the new kind's saved x.
			if(type != currentType)
			{
				lastDragPos[(int)currentType] = dragPanel.transform.localPosition.x;
				currentType = type;
			}
			float tmpLastPos = 0;

			tmpLastPos = lastDragPos[(int)type];
			SpringPanel.Begin(dragPanel,Vector3.right*tmpLastPos,10);
		}
		decoGrid.Reposition();
		// All the work runs synchronously when the coroutine starts; this yield only ends it one
		// frame later.
		yield return 0;
	}
	
}
