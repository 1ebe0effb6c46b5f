/*
 * Fills the box tab of the build screen with the items the player owns: shelf theme decorations
 * and four kinds of placed decorations, each shown as a card with sell and use buttons. Each Open
 * handler rebuilds the grid through LoadTheme or LoadDecorate, records the chosen secondary tab in
 * MarketBuildPanel, and reports the click to MarketBuildRedPointMgr. A static array keeps the
 * horizontal scroll offset for each category, so switching tabs or reopening the panel springs
 * back to where that list was left. Sell and red-point events from other classes re-select a tab
 * or refresh the five tab badges.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxPartPanel : MonoBehaviour {

	public TabController uiTab;
	public UIGrid uiGrid;
	public GameObject boxPrefab;
	public GameObject hitZone;
	public GameObject dragPanel;

	/// <summary>
	/// Index into lastDragPos for the list now shown. It holds the tab id for the theme list and
	/// the DecorateType value for the others, so both share one index space bounded by the array's
	/// five slots.
	/// </summary>
	private int currentType = (int)BoxBuildSecondaryTab.Theme;
	/// <summary>
	/// Static, so saved offsets outlive this component and are restored the next time the panel is
	/// built.
	/// </summary>
	private static float[] lastDragPos = new float[5];

	private void Awake() {
		// Both handlers are removed in OnDestroy; the events are static, so without the removal
		// they would keep calling a destroyed panel.
		MarketNotifications.MarketSellEvent += SellCallBack;
		MarketBuildRedPointMgr.BuildRedPointEvent += RedPointCallBack;
	}

	private void OnEnable() {
		LogAnalyticsManager.instance.SendShowPageLog(1093,false);
	}

	private void OnDestroy() {
		MarketNotifications.MarketSellEvent -= SellCallBack;
		MarketBuildRedPointMgr.BuildRedPointEvent -= RedPointCallBack;
	}

	/// <summary>
	/// Raised by MarketBuildItem.Refresh after a sale, with the theme tab id or the sold
	/// decoration's kind, and selects that tab.
	/// </summary>
	private void SellCallBack(int type) {
		uiTab.SetSelect(type,false);
	}

	void Start () {
		// Reopens on the secondary tab last saved in slot 3 of MarketBuildPanel.secondaryTab,
		// which starts as the theme tab.
		uiTab.SetSelect(MarketBuildPanel.secondaryTab[3],false);
		CheckRedPoint();
	}

	private void OnDisable() {
		// Saves the offset of the list being shown so the next build of this category starts
		// there.
		lastDragPos[currentType] = dragPanel.transform.localPosition.x;
	}

	public void RedPointCallBack() {
		CheckRedPoint();
	}

	private void OpenTheme() {
		LoadTheme();
		MarketBuildRedPointMgr.Clicked(BuildTitle.Box,(int)BoxBuildSecondaryTab.Theme);
	}

	private void OpenFloor() {
		LoadDecorate(DecorateType.Floor);
		MarketBuildRedPointMgr.Clicked(BuildTitle.Box,(int)BoxBuildSecondaryTab.Floor);
	}

	private void OpenWallPaper() {
		LoadDecorate(DecorateType.Wall);
		MarketBuildRedPointMgr.Clicked(BuildTitle.Box,(int)BoxBuildSecondaryTab.Wall);
	}

	private void OpenDecoration() {
		LoadDecorate(DecorateType.Baijian);
		MarketBuildRedPointMgr.Clicked(BuildTitle.Box,(int)BoxBuildSecondaryTab.Baijian);
	}

	private void OpenHanging() {
		LoadDecorate(DecorateType.Guajian);
		MarketBuildRedPointMgr.Clicked(BuildTitle.Box,(int)BoxBuildSecondaryTab.Guajian);
	}

	/// <summary>
	/// Each of the five tab badges is shown (alpha 1) when the red-point manager reports that
	/// category active, and hidden (alpha 0) otherwise.
	/// </summary>
	public void CheckRedPoint() {
		UITab uitab = uiTab.GetTabById((int)BoxBuildSecondaryTab.Theme);
		uitab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Box,(int)BoxBuildSecondaryTab.Theme)?1:0;
		uitab = uiTab.GetTabById((int)BoxBuildSecondaryTab.Floor);
		uitab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Box,(int)BoxBuildSecondaryTab.Floor)?1:0;
		uitab = uiTab.GetTabById((int)BoxBuildSecondaryTab.Wall);
		uitab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Box,(int)BoxBuildSecondaryTab.Wall)?1:0;
		uitab = uiTab.GetTabById((int)BoxBuildSecondaryTab.Baijian);
		uitab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Box,(int)BoxBuildSecondaryTab.Baijian)?1:0;
		uitab = uiTab.GetTabById((int)BoxBuildSecondaryTab.Guajian);
		uitab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Box,(int)BoxBuildSecondaryTab.Guajian)?1:0;
	}

	public void LoadTheme()
	{
		//拖拽也
		if(dragPanel != null)
		{
			// Saves the outgoing list's offset before switching. For example, leaving floor at x =
			// -300 stores -300 under floor, and coming back later springs to -300.
			if(currentType != (int)BoxBuildSecondaryTab.Theme)
			{
				lastDragPos[currentType] = dragPanel.transform.localPosition.x;
				currentType = (int)BoxBuildSecondaryTab.Theme;
			}
			
			float tmpLastPos = 0;	
			tmpLastPos = lastDragPos[(int)BoxBuildSecondaryTab.Theme];
			// Springs the drag panel horizontally to the stored offset, which is 0 for a category
			// never scrolled.
			SpringPanel.Begin(dragPanel,Vector3.right*tmpLastPos,10);
		}
		MarketBuildPanel.SetSeconddaryTab((int)BuildTitle.Box,(int)BoxBuildSecondaryTab.Theme);

		// 先清空
		while (uiGrid.transform.childCount > 0) {
			NGUITools.Destroy(uiGrid.transform.GetChild(0).gameObject);
		}
		List<MarketShelveDecorateConf> shelveDecorateList = new List<MarketShelveDecorateConf>();
		foreach(var shelveDecorateConf in MarketConfManager.instance.marketshelveDecorates) {
			// Only owned theme decorations (count above zero) are listed, and entries of type
			// "none" are left out.
			if(DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(shelveDecorateConf.id).num>0 && shelveDecorateConf.type != "none") {
				shelveDecorateList.Add(shelveDecorateConf);
			}
		}
		
		if(shelveDecorateList != null && shelveDecorateList.Count > 0) {
			foreach(var shelveDecorateConf in shelveDecorateList) {
				var child = NGUITools.AddChild(uiGrid.gameObject,boxPrefab);
				MarketBuildItem item = child.GetComponent<MarketBuildItem>();
				if(item != null) {
					// Passing true puts the card in box mode: stock count, sell and use buttons
					// instead of a buy button.
					item.SetUp(shelveDecorateConf,true);
				}
				
				UIForwardEvents forward = child.GetComponent<UIForwardEvents>();
				if(forward == null) {
					forward = child.AddComponent<UIForwardEvents>();
				}
				// Forwards the card's input to hitZone so dragging on a card still scrolls the
				// list.
				forward.target = hitZone;
			}
		}
		// Lays out the new children; NGUITools.AddChild leaves each one at the grid origin.
		uiGrid.Reposition();
	}
	
	// 加载装饰物的函数
	void LoadDecorate(DecorateType type)
	{
		//拖拽也
		if(dragPanel != null)
		{
			if(currentType != (int)type)
			{
				lastDragPos[currentType] = dragPanel.transform.localPosition.x;
				currentType = (int)type;
			}
			SpringPanel.Begin(dragPanel,Vector3.right*lastDragPos[(int)type],10);
		}
		MarketBuildPanel.SetSeconddaryTab((int)BuildTitle.Box,(int)type);
		
		// 先清空
		while (uiGrid.transform.childCount > 0) {
			NGUITools.Destroy(uiGrid.transform.GetChild(0).gameObject);
		}
		List<MarketDecorateConf> decorateList = MarketConfManager.instance.GetDecorations(type);
		int level = (int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel;
		foreach(var decorateConf in decorateList) {
			// Unlike the decorate panel, only decorations with an owned count above zero appear
			// here.
			if(DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(decorateConf.id) > 0) {
				var child = NGUITools.AddChild(uiGrid.gameObject,boxPrefab);
			MarketBuildItem item = child.GetComponent<MarketBuildItem>();
				if(item != null) {
					item.SetUp(decorateConf,true);
				}
				
				UIForwardEvents forward = child.GetComponent<UIForwardEvents>();
				if(forward == null) {
					forward = child.AddComponent<UIForwardEvents>();
				}
				forward.target = hitZone;
			}
		}
		uiGrid.Reposition();
	}
	
}
