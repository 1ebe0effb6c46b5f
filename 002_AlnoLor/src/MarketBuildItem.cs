/*
 * Drives one card in the build screen lists, for either a shelf theme decoration or a placed
 * decoration. SetUp stores one config, clears the other and sets the mode. In box mode the card
 * shows stock with sell and use buttons; otherwise it shows a price with a buy button, or a lock
 * for a shelf decoration above the player's level. The sell button opens DecorateSellDialog with
 * Refresh as its callback, which removes the sold stock and raises the sell event the box panel
 * listens to. Use and buy raise a decorate-select event, which closes MarketBuildPanel, and switch
 * editor mode on.
 */
using UnityEngine;
using DalsaVan;

public class MarketBuildItem : MonoBehaviour {
	
	public UILabel itemName;
	public UISprite itemIcon;
	public UISprite costIcon;
	public UILabel itemPrice;
    public UILabel addition;
	public UILabel stockCount;
	public UISprite lockIcon;
	public UILabel lockText;

	public GameObject deleteObj;
	public GameObject useObj;
	public GameObject buyObj;
	public GameObject lockObj;

    public string path = "supermarket/FingerGuide";
    private GameObject finger;
	
	/// <summary>
	/// After SetUp only one of these two is non-null, and the button handlers branch on which.
	/// </summary>
	private MarketShelveDecorateConf marketShelveDecorate;
	private MarketDecorateConf marketDecorate;
	/// <summary>
	/// Set by SetUp; sell and use do nothing outside box mode.
	/// </summary>
	private bool isBox = false;

	void Start () {
		
	}
	
	public void SetUp(MarketShelveDecorateConf conf,bool isBox=false) {
		marketShelveDecorate = conf;
		marketDecorate = null;
		this.isBox = isBox;
		itemName.text = marketShelveDecorate.name;
		itemIcon.SetSprite(conf.image, false, true, false, null);
		// 解锁需求
		if(!isBox && marketShelveDecorate.unlockLevel > DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel) {
			addition.text = string.Empty;
			stockCount.text = string.Empty;
			itemIcon.alpha = 0.5f;
			// Levels are shown in bands of five, each with its own lock sprite and the level
			// within the band. For example, unlockLevel 7 shows 2 with the second sprite. Above
			// 25, the text and sprite are not set.
			if(marketShelveDecorate.unlockLevel <= 5) {
				lockText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"),marketShelveDecorate.unlockLevel);
				lockIcon.spriteName = "hongxin";
			}
			else if(marketShelveDecorate.unlockLevel <= 10) {
				lockText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"),marketShelveDecorate.unlockLevel - 5);
				lockIcon.spriteName = "zuanshi";
			}
			else if(marketShelveDecorate.unlockLevel <= 15) {
				lockText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"),marketShelveDecorate.unlockLevel - 10);
				lockIcon.spriteName = "yinguang";
			}
			else if(marketShelveDecorate.unlockLevel <= 20) {
				lockText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"),marketShelveDecorate.unlockLevel - 15);
				lockIcon.spriteName = "huangguan";
			}
			else if(marketShelveDecorate.unlockLevel <= 25) {
				lockText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"),marketShelveDecorate.unlockLevel - 20);
				lockIcon.spriteName = "ziguan";
			}
			deleteObj.SetActive(false);
			useObj.SetActive(false);
			buyObj.SetActive(false);
			lockObj.SetActive(true);
		}
		else {
			itemPrice.text = string.Format("{0}",marketShelveDecorate.cost.amount);
			// Any cost key other than "coin" shows the key icon.
			costIcon.SetSprite(marketShelveDecorate.cost.key == "coin" ? "coin" : "key", false, true, false, null);
			
			ShelveAddition shelfAddition = conf.shelveAddition;
			string additionStr = string.Empty;		
			// Adds one line per addition type, formatted with the value at the same index of
			// additionValue, so the two arrays must line up.
			for(int i=0;i<shelfAddition.additionType.Length;i++)
			{
				ShelveAdditionType shelfType = shelfAddition.additionType[i];
				additionStr += string.Format(LanguageConfManager.Instance.GetLanguageStrByKey(shelfType.ToString()),shelfAddition.additionValue[i].ToString());
                additionStr += '\n';
			}
			addition.text = additionStr;
            // The stock count is shown only in box mode.
            stockCount.text = isBox?DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(marketShelveDecorate.id).num.ToString():string.Empty;
			deleteObj.SetActive(isBox);
			useObj.SetActive(isBox);
			buyObj.SetActive(!isBox);
			lockObj.SetActive(false);
		}
	}
	
	public void SetUp(MarketDecorateConf conf,bool isBox=false) {
		marketDecorate = conf;
		marketShelveDecorate = null;
		this.isBox = isBox;
		itemName.text = marketDecorate.name;
		itemIcon.SetSprite(conf.icon, false, true, false, null);
		itemPrice.text = string.Format("{0}",marketDecorate.cost.amount);
		costIcon.SetSprite(marketDecorate.cost.key == "coin" ? "coin" : "key", false, true, false, null);
		stockCount.text = isBox?DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(marketDecorate.id).ToString():string.Empty;
		addition.text = string.Empty;
		// Restores full opacity, since only the shelf overload dims the icon.
		itemIcon.alpha = 1;
		deleteObj.SetActive(isBox);
		useObj.SetActive(isBox);
		buyObj.SetActive(!isBox);
		lockObj.SetActive(false);
	}
	
	/// <summary>
	/// 出售
	/// </summary>
	public void OnDelete() {
		if(!isBox) {
			return;
		}
		GameObject dialog = SVUIManager.Instance.OpenDialog(MarketHud.Instance.sellWindow,false);
		DecorateSellDialog sellDialog = dialog.GetComponent<DecorateSellDialog>();
		if(marketShelveDecorate != null) {
			sellDialog.m_MarketShelfDecorate = marketShelveDecorate;
		}
		else if(marketDecorate != null) {
			sellDialog.m_MarketDecorate = marketDecorate;
		}
		// After a confirmed sale, the dialog calls back here with the chosen count.
		sellDialog.confirmCallback = Refresh;
		// Must follow the config and callback assignments, since SetUp reads the config to fill
		// the labels.
		sellDialog.SetUp();
	}
	
	/// <summary>
	/// 卖出后的数量刷新
	/// </summary>
	/// <param name="sellCount">Sell count.</param>
	public void Refresh(int sellCount) {
		if(marketShelveDecorate != null) {
			DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveShelfDecorate(marketShelveDecorate.id, sellCount);
			// Theme decorations report the box theme tab, and other decorations report their kind,
			// so BoxPartPanel.SellCallBack selects the matching tab.
			MarketNotifications.RaiseMarketSellEvent((int)BoxBuildSecondaryTab.Theme);
		}
		else if(marketDecorate != null) {
			DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveDecorate(marketDecorate.id, sellCount);
			MarketNotifications.RaiseMarketSellEvent(marketDecorate.kind);
		}
	}

	/// <summary>
	/// 使用
	/// </summary>
	public void OnUse() {
		if(!isBox) {
			return;
		}
		// 进入布置模式
		if(marketShelveDecorate != null) {
			MarketDecorationSetting.Instance.m_DecorateConf = null;
			// Sets the editor to place from box stock; in the decoration branch the flag is
			// cleared again when the editor tools close.
			MarketDecorationSetting.onlyDecorateInBox = true;
			EditExitView.lastcheck = ()=>{
			};
			// Raising the select event makes MarketBuildPanel close itself without resetting the
			// HUD.
			MarketNotifications.RaiseMarketDecorateSelect(marketShelveDecorate);
			MarketNotifications.RaiseDecorateEditorMode(true,false);
			// Of the objects the editor hides, those named Huojia are switched back on for shelf
			// decorations.
			for (int i = 0; i < SuperMarket.Instance.arryEditorHideObj.Length; i++)
            {
                if (SuperMarket.Instance.arryEditorHideObj[i].name == "Huojia") {
                    SuperMarket.Instance.arryEditorHideObj[i].SetActive(true);
                }
            }
		}
		else if(marketDecorate != null) {
			MarketDecorationSetting.onlyDecorateInBox = true;
			MarketNotifications.RaiseMarketDecorateSelect(marketDecorate);
			MarketNotifications.RaiseDecorateEditorMode(true,false);
			MarketDecorateEditorTools.instance.actClose += ()=>{
				MarketDecorationSetting.onlyDecorateInBox = false;
			};
			EditExitView.lastcheck += ()=>{
			};
		}
	}

	/// <summary>
	/// 进入商铺编辑模式
	/// </summary>
	public void OnBuy() {
		// 进入布置模式
		if(marketDecorate != null) {
			// Same entry into edit mode as OnUse, but onlyDecorateInBox is left untouched.
			MarketNotifications.RaiseMarketDecorateSelect(marketDecorate);
			MarketNotifications.RaiseDecorateEditorMode(true,false);
			MarketDecorateEditorTools.instance.actClose += ()=>{
			};
			EditExitView.lastcheck += ()=>{
			};
		}
		else if(marketShelveDecorate != null) {
			MarketDecorationSetting.Instance.m_DecorateConf = null;
			EditExitView.lastcheck = ()=>{
			};
			MarketNotifications.RaiseMarketDecorateSelect(marketShelveDecorate);
			MarketNotifications.RaiseDecorateEditorMode(true,false);
			for (int i = 0; i < SuperMarket.Instance.arryEditorHideObj.Length; i++)
			{
				if (SuperMarket.Instance.arryEditorHideObj[i].name == "Huojia") {
					SuperMarket.Instance.arryEditorHideObj[i].SetActive(true);
				}
			}
		}
	}

	public void ShowFingerTips()
	{
		// The finger is loaded from path and added under the buy button only once; later calls
		// just reset its local position.
		if (finger == null)
        {
            finger = NGUITools.AddChild(buyObj, Resources.Load<GameObject>(path));
        }
        finger.transform.localPosition = new Vector3(50, -10, -10);
	}
}
