/*
 * Hosts the build screen: a title tab bar whose handlers show one of four part panels (expand,
 * decorate, theme, box). The choice is kept in static fields that the next opening and the part
 * panels read back. On decoration selection or level-up it closes itself without resetting the HUD
 * tween, while an ordinary Close makes OnDestroy reset it. Red points on the expand, theme and box
 * tabs are refreshed on start and on each red-point event.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketBuildPanel : MonoBehaviour {
	public static MarketBuildPanel Instance;
	public List<GameObject> parts;
	public TabController uiTab;

	/// <summary>
	/// Static, so the last title tab survives the panel being destroyed and is reselected by Start.
	/// </summary>
	public static int titleTab = (int)BuildTitle.Theme;
	/// <summary>
	/// Holds one saved secondary tab per title tab, indexed by title tab id through
	/// SetSeconddaryTab; the part panels read their slot in Start.
	/// </summary>
	public static int[] secondaryTab = new int[]{0,0,0,(int)BoxBuildSecondaryTab.Theme};

	/// <summary>
	/// Decides in OnDestroy whether the dispersed HUD is restored; only Close sets it to true.
	/// </summary>
	private bool HudReset = false;

	public void Awake() {
		Instance = this;
		MarketNotifications.MarketShelfDecorateSelect+=MarketDecorateSelectCallback;
		MarketNotifications.MarketDecorateSelect+=MarketDecorateSelectCallback;
		MarketNotifications.MarketLevelUp += MarketLevelUpCallback;
		MarketBuildRedPointMgr.BuildRedPointEvent += RedPointCallBack;
	}
	
	public void Start() {
		MarketHudTween.RaiseTween(HUDTweenType.disperse);
		// 新手引导时，一直展示扩张面板。
		if(FTUEManager.IsOnRails()) {
			uiTab.SetSelect((int)BuildTitle.Expand,false);
		}
		else {
			uiTab.SetSelect(MarketBuildPanel.titleTab,false);
		}
		CheckRedPoint();
	}

	public void OnDestroy() {
		if(HudReset){
			MarketHudTween.RaiseReset(HUDTweenType.disperse);
		}
		MarketNotifications.MarketShelfDecorateSelect-=MarketDecorateSelectCallback;
		MarketNotifications.MarketDecorateSelect-=MarketDecorateSelectCallback;
		MarketNotifications.MarketLevelUp -= MarketLevelUpCallback;
		MarketBuildRedPointMgr.BuildRedPointEvent -= RedPointCallBack;
	}

	private void RedPointCallBack() {
		CheckRedPoint();
	}

	public void CheckRedPoint() {
		UITab expandTab = uiTab.GetTabById((int)BuildTitle.Expand);
		// Same rule as ExpandPartPanel: the badge is on when curPriseLevel is above the next
		// level's priseLevel, and unchanged when the lookup returns null.
		MarkeLevelConf levelConf = MarketConfManager.instance.GetMarketLevelConf((MarketLevel)((int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel +1));
		if(levelConf != null) {
			if(DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel > (levelConf.priseLevel)) {
				expandTab.redPoint.alpha = 1;
			}
			else {
				expandTab.redPoint.alpha = 0;
			}
		}

		UITab themeTab = uiTab.GetTabById((int)BuildTitle.Theme);
		themeTab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Theme)?1:0;

		UITab boxTab = uiTab.GetTabById((int)BuildTitle.Box);
		boxTab.redPoint.alpha = MarketBuildRedPointMgr.CheckActive(BuildTitle.Box)?1:0;
	}
	
	public static void SetSeconddaryTab(int titileTab, int tab) {
		secondaryTab[titileTab] = tab;
	}

	private void MarketDecorateSelectCallback(MarketShelveDecorateConf Conf) {
		// Null selections are ignored; a real one closes the panel and leaves the HUD dispersed,
		// since HudReset stays false.
		if(Conf != null) {
			CloseWithOutHudReset();
		}
	}
	
	private void MarketDecorateSelectCallback(MarketDecorateConf Conf) {
		if(Conf != null) {
			CloseWithOutHudReset();
		}
	}

	private void MarketLevelUpCallback(MarketLevel level) {
		CloseWithOutHudReset();
	}
	
	private void CloseWithOutHudReset() {
		HudReset = false;
		if(SVUIManager.Instance != null) {
			SVUIManager.Instance.CloseDialog(gameObject, false,false);
		}
	}

	public void Close(){
		HudReset = true;
		SVUIManager.Instance.CloseDialog(gameObject, false,false);
	}
	
	public void OnOpenTheme()
	{
		OpenPart(2);
		SetTitleTab(2);
	}
	
	public void OnOpenDecorate() {
		OpenPart(1);
		SetTitleTab(1);
	}
	
	public void OnOpenExpand() {
		OpenPart(0);
		SetTitleTab(0);
	}

	public void OnOpenBox() {
		OpenPart(3);
		SetTitleTab(3);
	}

	public void SetTitleTab(int index) {
		titleTab = index;
	}

	/// <summary>
	/// Activates only the part at index and deactivates the rest; an index outside the list hides
	/// them all.
	/// </summary>
	public void OpenPart(int index)
	{
		for(int i = 0; i < parts.Count; i++)
		{
			if(i == index) 
			{
				parts[i].SetActive(true);
			}
			else
			{
				parts[i].SetActive(false);
			}
		}	
	}
}
