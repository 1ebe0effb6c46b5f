/*
 * Shows a shelf's current level next to its next level before an upgrade. Init stores the shelf,
 * reads its decoration config and cost, and adds one copy of the kind's item prefab under left and
 * one under right. Show then fills in the icons, level text and restock counts. Start handles the
 * first-restock quest and disperses the HUD, and OnDestroy restores the HUD once no dialog is
 * open. OnConfirm and OnCancle call onOk and onCancle when they are set.
 */
using UnityEngine;
using DalsaVan;

public class MarketUpgradepanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static MarketUpgradepanel Instance;

	public MarketUpgradeItem bingxiang_upgradePrefab;
	public MarketUpgradeItem binggui_upgradePrefab;
	public MarketUpgradeItem lingshi_upgradePrefab;
	public MarketUpgradeItem riyongpin_upgradePrefab;
	public MarketUpgradeItem shuiguo_upgradePrefab;
	public MarketShelf cur_shelf;
	public Transform left;
	public Transform right;
	public  UILabel needCost;
    public GameObject FtueBiaoshi;
    public UISprite needCostSprite;
	public System.Action onOk;
	public System.Action onCancle;
	public MarketShelveDecorateConf conf;

    public void Awake()
    {
        Instance = this;
    }

	void Start()
	{
       


        // During the first restock quest, every collider including the scrim is disabled so that
        // only the guided flow can move on. The cost label then shows a free notice in the four
        // supported languages. Later quests leave the panel as it is outside them.
        if (MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_04"))
        {
            base.GetComponent<SVDialog>().dialogScrim.GetComponent<BoxCollider>().enabled = false;
            var colliders = GetComponentsInChildren<Collider>();
            foreach (var c in colliders)
            {
                c.enabled = false;
            }
            // Unity calls Start before the object's first Update, so if Init runs right after the
            // panel is created, the free notice below overwrites the cost text that Init set.
            FtueBiaoshi.SetActive(true);
            if (GameCenter.Instance.GameLanguage == SystemLanguage.English)
            {
                needCost.text = "Free for this time";
            }
            else if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
            {
                needCost.text = "本次免费";
            }
            else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
            {
                needCost.text = "今回は無料です";
            }
            else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
            {
                needCost.text = "무상 무료";
            }

        }




		
        // Paired with RaiseReset in OnDestroy.
        MarketHudTween.RaiseTween(HUDTweenType.disperse, null);
        GMGSDKAssist.ShowCommonDomobVideo(5);
	}

    private void OnDestroy()
    {
        Instance = null;
        // The HUD is restored only when no other dialog is still open, so it stays dispersed while
        // another dialog remains.
        if (!SVUIManager.Instance.AnyOpenDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
        } 
    }

	void OnConfirm ()
	{
		if (onOk != null) {
			onOk();
		}
	}

	void OnCancle()
	{
		if (onCancle != null) {
			onCancle();
		}
	}

	public void Init(MarketShelf shelf)
	{
		cur_shelf = shelf;
		// Without a decoration entry for the offer type, conf keeps whatever value it already had.
		if (MarketConfManager.instance.marketshelveDecorateDic.ContainsKey(cur_shelf.shelfOffer.type)) {
			conf = MarketConfManager.instance.marketshelveDecorateDic[cur_shelf.shelfOffer.type];
		}

		// upgradeCostItem is read as currency|amount, e.g. "coin|500" shows 500 with the current
		// sprite, and any other currency shows its amount next to the key sprite. The string must
		// contain '|' so that cost[1] exists.
		string[] cost = cur_shelf.shelfConf.upgradeCostItem.Split('|');
		if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese) {
			if (cost[0].Equals("coin")) {
				needCost.text = string.Format("{0}", cost[1]);
			}else{
				needCost.text = string.Format("{0}", cost[1]);
				needCostSprite.spriteName = "key";
			}
		} else {
			if (cost[0].Equals("coin")) {
				needCost.text = string.Format("{0}", cost[1]);
			} else {
				needCost.text = string.Format("{0}", cost[1]);
				needCostSprite.spriteName = "key";
			}
		}

		MarketUpgradeItem leftItem = null;
		MarketUpgradeItem rightItem = null;
		// Each of the five kinds adds one prefab copy under left and one under right. Show uses
		// both copies, so shelf.Kind must be one of these kinds.
		if (shelf.Kind == MarketShelfType.Drink) {
			leftItem = NGUITools.AddChild(left.gameObject, bingxiang_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem>();
			rightItem = NGUITools.AddChild(right.gameObject, bingxiang_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem>();
		}
		if(shelf.Kind == MarketShelfType.Freezer) {
			leftItem = NGUITools.AddChild(left.gameObject, binggui_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem>();
			rightItem = NGUITools.AddChild(right.gameObject, binggui_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem>();
		}

		if (shelf.Kind == MarketShelfType.SackFood)
		{
			leftItem = NGUITools.AddChild (left.gameObject, lingshi_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem> ();
			rightItem = NGUITools.AddChild (right.gameObject, lingshi_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem> ();
		}
		if (shelf.Kind == MarketShelfType.DailyUse) {
			leftItem = NGUITools.AddChild (left.gameObject, riyongpin_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem> ();
			rightItem = NGUITools.AddChild (right.gameObject, riyongpin_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem> ();
		}
		if(shelf.Kind == MarketShelfType.Fruits){
			leftItem = NGUITools.AddChild(left.gameObject, shuiguo_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem>();
			rightItem = NGUITools.AddChild(right.gameObject, shuiguo_upgradePrefab.gameObject).GetComponent<MarketUpgradeItem>();
		}
		// Sets the config image on the icon child under both state parents of both items, so both
		// sides show the same shelf art.
		if (conf != null) {
			leftItem.unLevelParent.transform.Find ("icon").GetComponent<UISprite> ().spriteName = conf.image;
			rightItem.unLevelParent.transform.Find ("icon").GetComponent<UISprite> ().spriteName = conf.image;
			leftItem.upLevelParent.transform.Find ("icon").GetComponent<UISprite> ().spriteName = conf.image;
			rightItem.upLevelParent.transform.Find ("icon").GetComponent<UISprite> ().spriteName = conf.image;
		}
		Show (cur_shelf.Kind, leftItem, rightItem);
	}

	void Show (MarketShelfType shlefKind, MarketUpgradeItem _left, MarketUpgradeItem _right)
	{
		// The left item shows the current level in its not-upgraded state, and the right item
		// shows the next level in its upgraded state.
		_left.unLevelParent.SetActive (true);
		_left.upLevelParent.SetActive (false);
		_right.unLevelParent.SetActive (false);
		_right.upLevelParent.SetActive (true);
		// Icon names are the level number plus "b" for freezers and "a" for all other kinds, e.g.
		// a level 2 freezer shows "2b" on the left and "3b" on the right.
		string leftIconName = ((int)cur_shelf.shelfOffer.level).ToString () + (shlefKind == MarketShelfType.Freezer ? "b" : "a");
		_left.unLevelIcon.SetSprite (leftIconName);
		// ZLevel is a format string that takes the level number as {0}.
		_left.levelLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZLevel"),(int)cur_shelf.shelfOffer.level);
		_left.restockNumLabel.text = cur_shelf.shelfConf.restockNum.ToString();

		int uplevel = (int)cur_shelf.shelfOffer.level+1;

		string rightIconName = uplevel.ToString () + (shlefKind == MarketShelfType.Freezer ? "b" : "a");
		_right.upLevelIcon.SetSprite (rightIconName);
		_right.levelLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZLevel"),uplevel);
        // Both right-side labels are tinted cyan to mark the values after the upgrade.
        Color c = new Color(0, 0.94509804f, 0.94509804f, 1);
        _right.levelLabel.color = c;

		// Looks up next-level data by shelf id and level, and its restockNum goes on the right.
		// The left side uses the shelf's current conf.
		MarketShelfLevelConf shelfConf = MarketConfManager.instance.GetShelfLevelDataByIdLevel(cur_shelf.shelfId,uplevel);
		_right.restockNumLabel.text = shelfConf.restockNum.ToString();
        _right.restockNumLabel.color = c;

		// Both names use the key "LevleUp_" plus the kind, e.g. "LevleUp_Fruits", and each is set
		// only if its label has a LanguageLocalization.
		if (_left.shelfNameLabel.GetComponent<LanguageLocalization> () != null) {
			_left.shelfNameLabel.GetComponent<LanguageLocalization> ().key = "LevleUp_"+shlefKind.ToString ();
		}
		if (_right.shelfNameLabel.GetComponent<LanguageLocalization> () != null) {
			_right.shelfNameLabel.GetComponent<LanguageLocalization> ().key = "LevleUp_"+shlefKind.ToString ();
		}
	}
}
