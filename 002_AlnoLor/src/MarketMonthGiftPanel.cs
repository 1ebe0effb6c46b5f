/*
 * Drives the month-gift panel in the market: shows the gift's reward slots, picks which of the
 * buy, claim and already-claimed buttons to show, prints the price and turns a purchase or a daily
 * claim into granted items. SetUp stores the gift, then updateMsg fills the reward slots and asks
 * the server for a heartbeat before any button appears. Buying sets the payment callback and then
 * starts the charge; the callback and the claim button both end in giftRewards. giftRewards grants
 * items, stamps today's server date on the gift, refreshes the buttons and saves the user blob.
 */
using UnityEngine;
using DalsaVan;
using System.Collections.Generic;
using LitJson;

public class MarketMonthGiftPanel : MonoBehaviour {
	/// <summary>
	/// Stays null until SetUp gets a non-null gift; every later method reads it.
	/// </summary>
	private MarketGift marketGift;
	/// <summary>
	/// One slot per entry of marketGift.buyingItems, matched by index.
	/// </summary>
	public MonthGiftReward[] arrRewards;
	public GameObject btnBuy;
	public GameObject btnEarn;
	/// <summary>
	/// Shown instead of btnEarn once today's reward has been claimed.
	/// </summary>
	public GameObject btnAlerayEarn;
	public UILabel lblPrevPrice;
	public UILabel lblCurPrice;
	public GameObject details;
	public GameObject details_CN;
	public GameObject details_EN;

	/// <summary>
	/// A null gift is ignored, so the panel keeps whatever gift it already had.
	/// </summary>
	public void SetUp(MarketGift gift){
		if (gift == null)
			return;
		marketGift = gift;
		updateMsg();
		setDetails ();
	}

	void updateMsg(){
		setRewards ();
		setButtons ();
	}

	void setRewards(){
		if (marketGift == null)
						return;
		List<Currency.Item> rewards = marketGift.buyingItems;
		// Slots are filled only when the counts match exactly; with 3 slots and 4 items, nothing
		// is drawn at all.
		if (arrRewards != null && rewards != null && arrRewards.Length == rewards.Count) {
						for (int i = 0; i < rewards.Count; i++) {
				// Items in the inventory prototype table use the item's own icon; any other key is
				// treated as a market good id.
				ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem> (rewards[i].key);
				if(item!=null){
					arrRewards[i].icon.SetSprite(rewards[i].Icon);
					arrRewards[i].lblCount.text = string.Format("x{0}",rewards[i].amount);
				}else{
					// A "robot" entry has no prototype and no numeric good id, so its slot is left
					// as set up in the scene.
					if(rewards[i].key!="robot"){
						MarketGoodConf conf = MarketConfManager.instance.GetGoodDataById(System.Convert.ToInt32(rewards[i].key));
						if(conf!=null){
							arrRewards[i].icon.SetSprite(conf.IconForCurrentLanguage());
							arrRewards[i].lblCount.text = string.Format("x{0}",rewards[i].amount);
						}
					}
				}
			}
				}

	}

	void setButtons(){
		btnBuy.SetActive(false);
		btnEarn.SetActive (false);
		btnAlerayEarn.SetActive (false);
		// All three buttons were hidden first, so none shows until the heartbeat answers. A failed
		// call or a non-1 status leaves them all hidden.
		CustomRequest.Instance.HeartBeat(delegate(int state, string msg, string resultStr) {
			if(state == 1){
				int netState = (int)JsonMapper.ToObject(resultStr)["status"] ;
				if(netState != 1)
					return;
				LtLog.Info("MonthGiftValidate_setButtons:"+GameCenter.MonthGiftValidate);
				// A valid month gift means it is already owned, so only a claim button or the
				// already-claimed button is shown.
				if(GameCenter.MonthGiftValidate){
					btnBuy.SetActive(false);
					string prev = marketGift.PrevRewardsDate;
					string cur = SVTime.getServerTime().ToString("yyyyMMdd");
					// Both sides are yyyyMMdd strings from server time, so the rule resets when
					// the server's calendar day changes.
					if(prev == cur){
						btnEarn.SetActive (false);
						btnAlerayEarn.SetActive (true);
					}else{
						btnEarn.SetActive(true);
						btnAlerayEarn.SetActive (false);
					}
				}else{
					btnBuy.SetActive (true);
					btnEarn.SetActive (false);
					btnAlerayEarn.SetActive (false);
					setPrice();
				}
			}
		});
	}

	void setPrice(){
		if(lblCurPrice!=null){
			// The pound prices apply only on Android or the Windows editor when
			// GoogleSymble.isGoogle is set; all other cases pick a currency by game language, and
			// US dollars are the fallback.
			if((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) && GoogleSymble.isGoogle){
				if(GameCenter.Instance.GameLanguage == SystemLanguage.Chinese){
					lblPrevPrice.text = marketGift.prev_price_UK+"英镑";
					lblCurPrice.text = marketGift.price_UK+"英镑";
				}else{
					lblPrevPrice.text = "￡ "+marketGift.prev_price_UK;
					lblCurPrice.text = "￡ "+marketGift.price_UK;
				}
			}else{
				if(GameCenter.Instance.GameLanguage == SystemLanguage.Chinese){
					lblPrevPrice.text = string.Format("{0}元",marketGift.prev_price);
					lblCurPrice.text = string.Format("{0}元",marketGift.price);
				}else if(GameCenter.Instance.GameLanguage == SystemLanguage.Japanese){
					lblPrevPrice.text = string.Format("{0}円",marketGift.prev_price_JPN);
					lblCurPrice.text = string.Format("{0}円",marketGift.price_JPN);
				}else if(GameCenter.Instance.GameLanguage == SystemLanguage.Korean){
					lblPrevPrice.text = string.Format("{0}원",marketGift.prev_price_KOR);
					lblCurPrice.text = string.Format("{0}원",marketGift.price_KOR);
				}else{
					lblPrevPrice.text = string.Format("${0}",marketGift.prev_price_US);
					lblCurPrice.text = string.Format("${0}",marketGift.price_US);
				}
			}
		}
		
	}

	void OnBuy(){
		// The callback is set before the charge starts, so a completed payment reaches
		// OnPayMentGiftCallBack.
		PaymentUnityManager.PaymentCallback = OnPayMentGiftCallBack;
		PaymentSDK.getInstance.doCharge(marketGift.payId,1);
	}

	void OnEarn(){
		giftRewards();
	}

	void OnPayMentGiftCallBack(){
		// The owned flag, buy time and validity are written here only under GoogleSymble.isGoogle.
		if (GoogleSymble.isGoogle) {
			saveData();	
		}
		giftRewards ();
		// Sent after the rewards are granted, carrying the gift's pay id, price and channel id.
		AlnoLor.FmRequest.Send(723351,"sfs",marketGift.payId.ToString(),marketGift.price,GameCenter.ChannelId);
	}

	private void saveData(){
		GameCenter.MonthGiftBought = 1;
		long now = SVTime.toTimeUnix (System.DateTime.Now);
		string savenow = now.ToString ();
		GameCenter.PrevBuyMonthGiftTime = savenow;
		GameCenter.MonthGiftValidate = true;
	}

	private void giftRewards(){
		// Non-robot items go to the rewards display in one call; each robot entry then goes
		// through DooberReward, which extends robot time.
		List<Currency.Item> rewards = marketGift.buyingItems.FindAll(v => v.key != "robot");
		MarketRewardsManager.Instance.ShowRewards(rewards, false);
		foreach (Currency.Item robot in marketGift.buyingItems.FindAll(v => v.key == "robot"))
			DooberReward(Vector3.zero, robot.key, robot.amount);
		// Setting the date before updateMsg makes the refreshed buttons show the already-claimed
		// state.
		marketGift.PrevRewardsDate =  SVTime.getServerTime().ToString("yyyyMMdd");
		updateMsg();
		SVGameManager.Instance.SaveUserBlob (true);
	}

	private void DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0){
		// Integer Random.Range excludes its upper bound, so x and y each fall in -0.50 to 0.49, at
		// depth -8.
		Vector3 pos = new Vector3(Random.Range(-50, 50) * 0.01f, Random.Range(-50, 50) * 0.01f, -8);
		var toss = SVUIManager.Instance.CreateDooberForResource(item, amount, pos, 0, 0, true).GetComponent<SVDoober>();
		toss.transform.position = pos;
		toss.PauseTime = 1f;
		toss.DisperseOnMap = false;
		toss.EnableDooberSize = true;
		toss.DefaultPaticleName = "Doober_Sparkle_01"; 
		toss.inMarketHud = true;
		toss.sysLanguage = GameCenter.Instance.GameLanguage;

		ProtoInventoryItem item1 = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
		// Only items missing from the prototype table get custom sprite and text, and they are
		// kept out of the inventory.
		if (item1 == null){
			toss.addInventory = false;
			if(item.Equals("robot")){
				toss.spriteNames = "icon_robot";
				toss.customDesc = LanguageConfManager.Instance.GetLanguageStrByKey("Day");
					// A first robot purchase counts from now; otherwise the days are added to the
					// existing end time. For example, 30 days adds 2,592,000 seconds.
					if (!DalsaVan.Singleton<SuperMarketMgr>.Instance.RobotAlreadyBuy)
					{
						// BuyRobot is raised only on this first-purchase path.
						DalsaVan.Singleton<SuperMarketMgr>.Instance.RobotEndTime = SVTime.CurrentUnix() + amount*86400;
						//设置机器人到期
						MarketNotifications.RaiseBuyRobot();
					}
					else
					{
						DalsaVan.Singleton<SuperMarketMgr>.Instance.RobotEndTime += amount * 86400;
					}
			}else{
				// The key is read as a market good id; when the config is found, the amount goes
				// straight to storage.
				MarketGoodConf conf = MarketConfManager.instance.GetGoodDataById(System.Convert.ToInt32(item));
				if(conf!=null){
					toss.spriteNames = conf.IconForCurrentLanguage();
					toss.customDesc = conf.NameForCureentLanguage();
					StoreHouseManager.addToStorage(conf,amount);
				}
			}
		}
	}

	private void setDetails(){
		// The details object is always hidden here; details_CN and details_EN are not touched.
		details.SetActive (false);
	}

	void OnUserProvision(){
		 Application.OpenURL("https://terms.example/view/user-provision");
	}
	
	void OnPrivacy(){
		 Application.OpenURL("https://terms.example/view/privacy");
	}
}

/// <summary>
/// Serializable so each slot's sprite and label can be set in the inspector.
/// </summary>
[System.Serializable]
public class MonthGiftReward {
	public UISprite icon;
	public UILabel lblCount;
}
