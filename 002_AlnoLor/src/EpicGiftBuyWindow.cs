/*
 * Payment window for the epic gift. Start loads the diamond gift config by diamondGiftID,
 * subscribes Refresh to EpicGiftManager.OnUnlockEvent, and shows the bought state and price. Each
 * purchase stores a callback on PaymentUnityManager and then starts the charge. That callback
 * shows the rewards, tells the manager and closes. OnDestroy unsubscribes and runs closeCallBack.
 */
using UnityEngine;
using System;
//大师礼包付费窗口
public class EpicGiftBuyWindow : MonoBehaviour
{
    public GameObject diamondBtn;
    public GameObject diamondBuyedBtn;
    MarketGift goldGift;        //金团购
    MarketGift diamondGift;     //牛团购
    public int diamondGiftID = 67;
    public UILabel payCashText;

    public Action closeCallBack;
    void Start()
    {
        diamondGift = MarketGiftManager.Instance.GetMarketGiftConf(diamondGiftID);
        EpicGiftManager.OnUnlockEvent += Refresh;
        Refresh();
        LogAnalyticsManager.instance.SendShowPageLog(2030, true);
    }

    private void OnDestroy()
    {
        EpicGiftManager.OnUnlockEvent -= Refresh;
        if (closeCallBack != null)
        {
            closeCallBack();
        }
    }

    void Refresh()
    {
        diamondBtn.SetActive(!EpicGiftManager.instance.IsBuyedDiamond);
        diamondBuyedBtn.SetActive(EpicGiftManager.instance.IsBuyedDiamond);

        if (diamondGift != null)
        {
            // LocalCashSign serves as the format string, with the price as its argument.
            payCashText.text = string.Format(diamondGift.LocalCashSign, diamondGift.LoaclPrice);
        }

    }

    public void OnBuyGold()
    {
        if (goldGift == null)
        {
            return;
        }
        Action callback = () =>
        {
            MarketRewardsManager.Instance.ShowRewards(goldGift.buyingItems, false);
            EpicGiftManager.instance.BuyGoldGift();
            OnClose();
        };

        PaymentUnityManager.PaymentCallback = callback;

        PaymentSDK.getInstance.doCharge(goldGift.payId, 1);
    }

    public void OnBuyDiamond()
    {
        if (diamondGift == null)
        {
            return;
        }

        // Without an open EpicGiftPanel, it opens the epic gift dialog instead and closes this
        // window, clearing closeCallBack so OnDestroy does not run it.
        if (EpicGiftPanel.instance == null)
        {
            EpicGiftManager.ShowDialog();
            closeCallBack = null;
            OnClose();
            return;
        }
        Action callback = () =>
        {
            MarketRewardsManager.Instance.ShowRewards(diamondGift.buyingItems, false);
            EpicGiftManager.instance.BuyDiamondGift();
            OnClose();
        };

        PaymentUnityManager.PaymentCallback = callback;

        PaymentSDK.getInstance.doCharge(diamondGift.payId, 1);
    }

    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false, false);
    }
}
