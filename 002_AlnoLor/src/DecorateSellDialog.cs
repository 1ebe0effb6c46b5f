/*
 * Runs the quantity picker of the sell dialog that MarketBuildItem.OnDelete opens for an owned
 * item. The caller sets one of the two config fields and the confirm callback, then calls SetUp.
 * The plus and minus buttons step the count between 1 and the owned stock, wrapping at both ends.
 * The total shown is the count times fixedUnitSellPrice (100). Confirm passes the count to the
 * callback, which removes the stock, and then closes the dialog.
 */
using UnityEngine;
using DalsaVan;

public class DecorateSellDialog : MonoBehaviour {

	public UILabel decorateName;
	public UILabel decorateNum;
	public UILabel decorateTotalPrice;
	public UISprite sellSprite;

	/// <summary>
	/// OnDelete sets only one of these two fields; SetUp falls back to m_MarketShelfDecorate
	/// whenever this one is null.
	/// </summary>
	public MarketDecorateConf m_MarketDecorate ;
	public MarketShelveDecorateConf m_MarketShelfDecorate;

	public System.Action<int> confirmCallback;

	private int price;
	private int sellCount = 1;

	private string decName =  string.Empty;
	private string costtype = string.Empty;
	
	private int fixedUnitSellPrice = 100;
	private string fixedSellSprite = "coin";

	private int coin = 1;
	private int key = 1;
	private string desc = string.Empty;

	/// <summary>
	/// Must run after a config field is set, since it reads the name and cost from it. The dialog
	/// starts at a count of 1, so the total starts at 1 × 100 = 100.
	/// </summary>
	public void SetUp()
	{
		decName = m_MarketDecorate != null ? m_MarketDecorate.name : m_MarketShelfDecorate.name;
		costtype = m_MarketDecorate != null ? m_MarketDecorate.cost.key : m_MarketShelfDecorate.cost.key;
		price = m_MarketDecorate != null ? m_MarketDecorate.cost.amount : m_MarketShelfDecorate.cost.amount;
		decorateName.text = decName;
		decorateNum.text = sellCount.ToString();
		// The total uses fixedUnitSellPrice, not the config's cost amount read into price.
		coin = sellCount * fixedUnitSellPrice;
		decorateTotalPrice.text = coin.ToString();
		sellSprite.SetSprite(fixedSellSprite, true, false, false, null);
	}

	private void OnAdd()
	{
		if(m_MarketDecorate != null)
		{
			// At the owned stock the count wraps back to 1. For example, with 3 owned, pressing
			// add at 3 shows 1 and a total of 100.
			if(sellCount >= DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(m_MarketDecorate.id)) {
				sellCount = 1;
				decorateNum.text = sellCount.ToString();
				coin = sellCount*fixedUnitSellPrice;
				decorateTotalPrice.text = coin.ToString();
				return;
			}
		}
		else if(sellCount >= DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(m_MarketShelfDecorate.id).num)
		{
			sellCount = 1;
			decorateNum.text = sellCount.ToString();
			coin = sellCount*fixedUnitSellPrice;
			decorateTotalPrice.text = coin.ToString();
			return;
		}

		sellCount++;
		desc = coin.ToString()+LanguageConfManager.Instance.GetLanguageStrByKey(costtype);
		coin = sellCount*fixedUnitSellPrice;
		decorateTotalPrice.text = coin.ToString();
		decorateNum.text = sellCount.ToString();
	}
	
	private void OnReduce()
	{
		// At 1, pressing reduce wraps the count to the owned stock: with 5 owned it shows 5 and a
		// total of 500. With none owned it becomes 0, which OnConfirm rejects.
		if(sellCount == 1) {
			if(m_MarketDecorate != null)
			{
				sellCount = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(m_MarketDecorate.id);
			}
			else
			{
				sellCount = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(m_MarketShelfDecorate.id).num;
			}
			decorateNum.text = sellCount.ToString();
			coin = sellCount*fixedUnitSellPrice;
			decorateTotalPrice.text = coin.ToString();
			return;
		}

		sellCount--;
		desc = coin.ToString()+LanguageConfManager.Instance.GetLanguageStrByKey(costtype);
		coin = sellCount*fixedUnitSellPrice;
		decorateTotalPrice.text = coin.ToString();
		decorateNum.text = sellCount.ToString();
	}
	
	private void OnCancle()
	{
		SVUIManager.Instance.CloseDialog(gameObject,false,false);
	}

	private void OnConfirm()
	{
		// Guards the zero count that OnReduce's wrap produces when the stock is empty.
		if(sellCount <= 0) {
			MarketTools.ShowMarketToaster("[8D7B78]至少卖出一个[-]",1.5f);
			return;
		}
		// Shows the coin reward for the total before the callback removes the sold stock.
		MarketRewardsManager.Instance.ShowRewards("coin",coin,false);
		
		if(confirmCallback != null) {
			confirmCallback(sellCount);
		}
		SVUIManager.Instance.CloseDialog(gameObject,false,false);
	}

	private void CollectAward(string item, int count, Vector3 pos, System.Action reachAction=null) {
		// Spawns a resource doober and places it at pos's x and y, with z fixed at -2.
		GameObject go = SVUIManager.Instance.CreateDooberForResource(item, count, Vector3.zero, 0, 0, true);
		SVDoober tmpdoober = go.GetComponent<SVDoober>();
		tmpdoober.inStoreBuy=true;
		tmpdoober.inMarketHud = true;
		tmpdoober.transform.position = new Vector3(pos.x, pos.y, -2f);
		tmpdoober.PauseTime = 1.0f;
		tmpdoober.DisperseOnMap = false;
		tmpdoober.EnableDooberSize = true;
		tmpdoober.DefaultPaticleName = "Doober_Sparkle_01";
		tmpdoober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
		
		tmpdoober.customDesc = LanguageConfManager.Instance.GetLanguageStrByKey(item);
		tmpdoober.reachOutAction = reachAction;
	}
}
