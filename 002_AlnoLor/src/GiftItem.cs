/*
 * Shows one timed gift offer in the UI and sells it. OnEnable sends a page-show analytics event
 * chosen by the inspector id. Init binds a Gift and a countdown label and fills in the title,
 * discount and price. Update then redraws the time left each frame from the gift's stored appear
 * time. A buy click hands the charge to the payment SDK, and the payment callback records the
 * purchase on the Gift, shows the configured rewards and saves the user data.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftItem : MonoBehaviour
{
	public int id;
	public UILabel titleLabel;
	public UILabel priceLabel;
	public UILabel discountLabel;
	[HideInInspector]
	public UILabel countdownLabel;

	public Gift gift;

    void OnEnable()
    {
        // Only ids 61 to 67 send an event, each with its own page code; any other id sends
        // nothing.
        switch (id)
        {
            case 61:
                //限时礼包
                LogAnalyticsManager.instance.SendShowPageLog(2020, true);
                break;
            case 62:
                //幻想礼包
                LogAnalyticsManager.instance.SendShowPageLog(2021, true);
                break;
            case 63:
                //钻石超值礼包弹出
                LogAnalyticsManager.instance.SendShowPageLog(2022, true);
                break;
            case 64:
                //商业街礼包弹出
                LogAnalyticsManager.instance.SendShowPageLog(2023, true);
                break;
            case 65:
                //科技城礼包弹出
                LogAnalyticsManager.instance.SendShowPageLog(2024, true);
                break;
            case 66:
                //超值礼包弹出
                LogAnalyticsManager.instance.SendShowPageLog(2025, true);
                break;
            case 67:
                //周年礼包弹出
                LogAnalyticsManager.instance.SendShowPageLog(2026, true);
                break;
            default:
                break;
        }
    }	

	/// <summary>
	/// Must run before the first Update, which reads both gift and countdownLabel.
	/// </summary>
	public void Init(Gift _gift,UILabel _countdownLabel)
	{  
		gift = _gift;
		countdownLabel = _countdownLabel;
		titleLabel.text = _gift.giftCfg.name;
		discountLabel.text = "+" + _gift.giftCfg.discount + "%";
		UpdatePrice();
	}

	public void UpdatePrice()
	{
		if (GoogleSymble.isGoogle)
		{
			priceLabel.text = "$" + gift.giftCfg.price_US;
		}
		else
		{
			priceLabel.text = "￥"+gift.giftCfg.price;
		}
	}

	public void Update()
	{ 
		// Example: a gift that appeared at 10:00:00 with showDuration 3600, at server time
		// 10:59:30, has 30 seconds left. With no stored appear time, GetAppearTime returns the
		// current server time, so the full duration is shown.
		System.DateTime disappearTime = gift.GetAppearTime().AddSeconds(gift.giftCfg.showDuration);
		System.TimeSpan leftTime = disappearTime - SVTime.getServerTime();

		if (leftTime.TotalSeconds > 0)
		{ 
			countdownLabel.text = SVTime.SecondsAsFormattedNormal((int)leftTime.TotalSeconds);
		}
		else
		{
			countdownLabel.text = "该礼包即将消失！";
		}
	}

	public void OnBuyBtnClick()
	{
		// The payment callback is one static slot, so whichever gift's button was pressed last
		// receives the result.
		PaymentUnityManager.PaymentCallback = OnPayMentGiftCallBack;
        PaymentSDK.getInstance.doCharge(gift.giftCfg.payId,1);
	}

	void OnPayMentGiftCallBack()
    {
		giftRewards();
		MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZAlreadyBuyGift"), gift.giftCfg.name), 1.5f);
        SVGameManager.Instance.SaveUserBlob(true, false);
        SocialNet.SendUserInfo();
    }

	void giftRewards()
	{ 
		// The BuyCD reason makes Gift.IsCanShow wait buyCD seconds before offering the gift again,
		// and the buy count feeds its limitNum check.
		gift.RecordDisappear(LimitGiftConstant.String_BuyCD);
		gift.RecordBuyNum();
		EarnRewards.isNeedCloseAllDialog = true;

		List<Currency.Item> list = gift.giftCfg.buyingItems;
		MarketRewardsManager.Instance.ShowRewards(list, false);
	}
}
