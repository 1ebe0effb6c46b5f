/*
 * Lists the supermarket expansion levels above the current one, each as a MarketExpandItem card,
 * and sets the badge on its single tab from whether curPriseLevel exceeds the next level's
 * priseLevel. Load clears and refills the grid, then resets the scroll to the origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExpandPartPanel : MonoBehaviour {
	
	public TabController uiTab;
	public UIGrid grid;
	public GameObject expandPrefab;
	public GameObject hitZone;

	private void OnEnable() {
		LogAnalyticsManager.instance.SendShowPageLog(1090,false);
	}

	public void Start()
	{
		uiTab.SetDefault(0,false);
	}

	public void OpenExpand() {
		Load();
	}

	public void RedPointCallBack() {
		CheckRedPoint();
	}

	public void CheckRedPoint() {
		UITab uitab = uiTab.GetTabById(0);
		// Looks up the level one above the current one; if the lookup returns null, the badge is
		// left as it was. For example, at level 2 with curPriseLevel 6, and level 3 having
		// priseLevel 5, the badge is shown.
		MarkeLevelConf levelConf = MarketConfManager.instance.GetMarketLevelConf((MarketLevel)((int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel +1));
		if(levelConf != null) {
			if(DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel > (levelConf.priseLevel)) {
				uitab.redPoint.alpha = 1;
			}
			else {
				uitab.redPoint.alpha = 0;
			}
		}
	}

	public void Load() {
		// 先清空
		while (grid.transform.childCount > 0) {
			NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
		}
		List<MarkeLevelConf> levelConfs = MarketConfManager.instance.markeLevels;
		int level = (int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel;
		foreach(var levelConf in levelConfs) {
			// Only levels above the current market level get a card.
			if(levelConf.level > level) {
				var child = NGUITools.AddChild(grid.gameObject,expandPrefab);
				MarketExpandItem item = child.GetComponent<MarketExpandItem>();
				item.SetUp(levelConf);
				
				UIForwardEvents forward = child.GetComponent<UIForwardEvents>();
				if(forward == null) {
					forward = child.AddComponent<UIForwardEvents>();
				}
				forward.target = hitZone;
			}
		}
		grid.Reposition();
		// Springs the hit zone back to the origin so a refilled list starts from its beginning.
		SpringPanel.Begin(hitZone, Vector3.zero, 10);
	}
}
