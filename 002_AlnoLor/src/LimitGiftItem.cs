/*
 * A shop entry that can be bought or claimed once per server day. Init looks up its config by id
 * and shows either the buy button or the already-taken sign, depending on isCanBuy. Buying,
 * whether paid or free, ends in OnPayMentGiftCallBack. That callback stores today's server date in
 * PlayerPrefs, shows the rewards and calls Init again, which locks the entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class LimitGiftItem : MonoBehaviour
{
	public static string LimitGiftRecord = "Key_LimitGiftRecord";
	public int id;

	private MarketGift gift;

	public GameObject BtnBuy;
	public GameObject HaveGetSign;
	public UILabel priceLabel;

	public bool isFree;

	public void Awake ()
	{  
		Init();
	}

	public void Init ()
	{
		// With id 0 the config is not looked up and gift stays unset.
		if (id != 0)
		{
			gift = MarketGiftManager.Instance.GetMarketGiftConf(id);
		}

		if (isCanBuy)
		{
			BtnBuy.SetActive(true);
			HaveGetSign.SetActive(false);
			if (isFree)
			{
				priceLabel.text = LanguageConfManager.Instance.GetLanguageStrByKey("Cgetupreward");
			}
			else
			{
				UpdatePrice();
			}
		}
		else
		{
			BtnBuy.SetActive(false);
			HaveGetSign.SetActive(true);
		}
	}

	public void UpdatePrice()
	{
		if (GoogleSymble.isGoogle)
		{
			priceLabel.text = "$" + gift.price_US;
		}
		else
		{
			priceLabel.text = "￥" + gift.price;
		}
	}

	public void OnBtnBuyClick()
	{
		if (!isCanBuy)
		{
			return;
		}
		if (isFree)
		{
			OnPayMentGiftCallBack();
		}
		else
		{
			PaymentUnityManager.PaymentCallback = OnPayMentGiftCallBack;
			PaymentSDK.getInstance.doCharge(gift.payId, 1);
		}
	}
	public void OnPayMentGiftCallBack()
	{
		RecordBuyTime(); 
		List<Currency.Item> list = gift.buyingItems;
		MarketRewardsManager.Instance.ShowRewards(list, false);
		Init();
	}

	public bool isCanBuy
	{
		get
		{
			System.DateTime time = GetBuyTime();
			// The stored value has no time part, so a purchase on day D blocks buying until the
			// server date reaches D+1. With nothing stored, MinValue comes back and buying is
			// allowed.
			if (time < SVTime.getServerTime().Date)
			{ 
				return true;
			}
			else
			{ 
				return false;
			}
		}
	}

	public void RecordBuyTime()
	{
		System.DateTime dt = SVTime.getServerTime().Date;
		PlayerPrefs.SetString(LimitGiftRecord + id, dt.ToString("yyyy-MM-dd"));
		PlayerPrefs.Save();
	}

	public System.DateTime GetBuyTime()
	{
		string key = LimitGiftRecord + id;
		string time;
		time = PlayerPrefs.GetString(key, System.DateTime.MinValue.ToString("yyyy-MM-dd"));
		System.DateTime lastBuyTime = System.DateTime.Parse(time);
		return lastBuyTime;
	}
}
