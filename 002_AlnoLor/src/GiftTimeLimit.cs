/*
 * Shows a time-limited gift offer. OnEnable loads the gift config for CurType and fills the price
 * labels. Update counts down to SuperMarketMgr's LimitEndTime and closes the dialog when time runs
 * out. OnConfirm starts a payment whose callback grants the items, raises a bought notification,
 * sends a payment event and saves the user blob.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LT.Zdk.ZLocalization;

public class GiftTimeLimit : MonoBehaviour
{
	public LimitType CurType;
	
	private MarketGift m_Gift;
	
	//title
	public GameObject btnBuy;
	
	public UILabel lblTitle;
	public UILabel lblTimeLeft;
	public UILabel lblPrevPrice;
	public UILabel lblCurPrece;
	public UILabel lblBtnBuy;
	
	public Transform spriteBg;
	
	/// <summary>
	/// Uniform x and y scale applied to the background on wide screens.
	/// </summary>
	public float spriteBgParam;

	private void OnEnable()
	{
		init ();
	}

	void Start()
	{
		//适配
		if(SVUIManager.Instance.isWideScreen()) {
			spriteBg.transform.localScale = Vector3.Scale(spriteBg.transform.localScale, new Vector3(spriteBgParam,spriteBgParam,1));
		}
	}
	
	private void Update()
	{
		// Seconds left, truncated toward zero by the int cast.
		int time = (int)(DalsaVan.Singleton<SuperMarketMgr>.Instance.LimitEndTime - SVTime.CurrentUnix());

		lblTimeLeft.text = SVTime.SecondsAsFormattedNormal(time);

		// Hides the countdown, raises a limit change for CurType and closes the shared
		// TimeLimitMgr dialog.
		if(time <= 0) {
			lblTimeLeft.gameObject.SetActive(false);
			MarketNotifications.RaiseLimitChange(CurType);
			OnClose();
		}
	}
	
	private void OnDestroy()
	{
	}
	
	private void init()
	{
		m_Gift = MarketGiftManager.Instance.GetMarketGiftConf((int)CurType);	
		updateMsg ();
	}
	
	private void updateMsg ()
	{

		// In the Windows editor or on Android, a Google build shows US dollar prices, worded in
		// Chinese or with a $ sign. Every other case picks the price set by game language and
		// falls back to US dollars.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android ) {
#region GoogleDollarVersion
				if ( GoogleSymble.isGoogle )
				{
					if(GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
					{
						lblPrevPrice.text = m_Gift.prev_price_US + "美元";
						lblCurPrece.text = m_Gift.price_US+ "美元";
						lblBtnBuy.text = "购买";
					}
					else
					{
						lblPrevPrice.text = "$ "+m_Gift.prev_price_US;
				     	lblCurPrece.text = "$ "+m_Gift.price_US;
				    	lblBtnBuy.text = "Buy";
					}
					
				}
			#endregion
				else
				{
					if(GameCenter.Instance.GameLanguage==SystemLanguage.Chinese)
					{
						lblPrevPrice.text = m_Gift.prev_price + "元";
						lblCurPrece.text = m_Gift.price +" 元";
						lblBtnBuy.text = string.Format("仅需{0}元", m_Gift.price);
					}
                    else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
					{
						lblPrevPrice.text = m_Gift.prev_price_JPN + "円";
                        lblCurPrece.text = m_Gift.price_JPN + "円";
						lblBtnBuy.text = "購入";
					}
					else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
					{
						lblPrevPrice.text = m_Gift.prev_price_KOR + "원";
						lblCurPrece.text = m_Gift.price_KOR + "원";
						lblBtnBuy.text = "구입하다";
					}
					else
					{
						lblPrevPrice.text = "$ "+m_Gift.prev_price_US;
						lblCurPrece.text = "$ "+m_Gift.price_US;
						lblBtnBuy.text = "Buy";
					}
					
				}
		}
		else
		{
			if(GameCenter.Instance.GameLanguage==SystemLanguage.Chinese)
			{
				lblPrevPrice.text = m_Gift.prev_price + "元";
				lblCurPrece.text = m_Gift.price +" 元";
				lblBtnBuy.text = string.Format("仅需{0}元", m_Gift.price);
			}
            else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
			{
				lblPrevPrice.text = m_Gift.prev_price_JPN + "円";
				lblCurPrece.text = m_Gift.price_JPN + "円";
				lblBtnBuy.text = "購入";
			}
			else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
			{
				lblPrevPrice.text = m_Gift.prev_price_KOR + "원";
				lblCurPrece.text = m_Gift.price_KOR + "원";
				lblBtnBuy.text = "구입하다";
			}
			else
			{
				lblPrevPrice.text = "$ "+m_Gift.prev_price_US;
				lblCurPrece.text = "$ "+m_Gift.price_US;
				lblBtnBuy.text = "Buy";
			}
		}
		
	}
	
	private void OnConfirm()
	{
		// The callback is registered before the charge starts, for one unit of the gift's payId.
		PaymentUnityManager.PaymentCallback = OnPayMentGiftCallBack;

		PaymentSDK.getInstance.doCharge(m_Gift.payId,1);
	}
	
	private void OnPayMentGiftCallBack()
	{
		lblTimeLeft.gameObject.SetActive(false);
		
		// Granting the items also closes the dialog, and the notification, report and save still
		// follow.
		giftRewards();

		MarketNotifications.RaiseLimitBuyed(CurType);

		//统计支付
		AlnoLor.FmRequest.Send (723351, "sfs", m_Gift.payId.ToString(), m_Gift.price, GameCenter.ChannelId);

		SVGameManager.Instance.SaveUserBlob(true,false);
		SocialNet.SendUserInfo();
	}
	
	
	private void giftRewards()
	{
		List<Currency.Item> itemConsts = m_Gift.buyingItems;
		// With no items nothing is shown, but the labels are refreshed and the dialog still
		// closes.
		if (itemConsts.Count > 0)
		{
			TimeLimitMgr.Instance.MarketHudReset = false;
			MarketRewardsManager.Instance.ShowRewards( itemConsts, true );
		}
		updateMsg ();
		OnClose ();
	}

	/// <summary>
	/// Spawns a doober for an item. If no inventory proto matches the id, the id is parsed as an
	/// integer market-good id (Convert throws if it isn't numeric). A found good supplies the
	/// doober's icon and name and its amount goes straight to storage, and the doober's own
	/// inventory add is turned off.
	/// </summary>
	private void DooberReward (Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0)
	{
		GameObject obj = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0f, false, doorAmount, index, false);
		
		MyDoober my = obj.GetComponent<MyDoober>();
		my.transform.position = loc;
		
		my.pauseTime = 1f;
		my.enableDooberSize = true;

		my.sysLanguage = LanguageMgr.Instance.CurLanguageType;
		
		ProtoInventoryItem iProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
		
		if(iProto==null){
			
			my.addInventory = false;
			
			MarketGoodConf conf = MarketConfManager.instance.GetGoodDataById(Convert.ToInt32(item));
			if(conf!=null){
				
				my.spriteName =  conf.IconForCurrentLanguage();
				
				my.customDesc = conf.NameForCureentLanguage();
				
				StoreHouseManager.addToStorage(conf,amount);
				
			}
		}
	}
	
	private void OnClose()
	{
		// Closes TimeLimitMgr's object rather than this one, so the whole hosting dialog goes.
		SVUIManager.Instance.CloseDialog(TimeLimitMgr.Instance.gameObject);
	}

	public String ProgressStr(int time)
	{
		// Formats a count of seconds through LocaleFormatter.formatDuration.
		return LocaleFormatter.formatDuration(time,true,true);
	}
}
