/*
 * Shows one gift offer and handles buying it or claiming its daily reward. SetUp stores the gift
 * and refreshes the buttons through UpdateMsg, which lays out month cards only. OnConfirm either
 * claims today's daily items or starts a payment, whose callback marks the card as bought and
 * grants the purchase items. Both paths end in giftRewards, which spawns reward doobers, saves the
 * user blob and refreshes the buttons. The HUD is dispersed on Start and reset on OnDestroy.
 */
using LTFamily;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特惠礼包界面
/// </summary>
public class MarketGiftPanel : MonoBehaviour
{
    public static MarketGiftPanel Instance;

    private MarketGift m_MarketGift;

    public GameObject BtnBuy;
    public GameObject BtnAlreadyGet;
    public GameObject OjbLeft;

    public UILabel lblBtnBuy;
    public UILabel lblLeftDays;

    private void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start() {
        MarketHudTween.RaiseTween(HUDTweenType.disperse);
	}

    void OnDestroy()
    {
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
    }

    public void SetUp(MarketGift data)
    {
        // A null gift leaves the panel untouched.
        if (data == null)
            return;

        m_MarketGift = data;

        UpdateMsg();
    }

    void UpdateMsg()
    {
        //月卡
        if(m_MarketGift.isMonth)
        {
            bool isBuyed = m_MarketGift.IsBuyed;
            bool canGet = m_MarketGift.CollectToday();
            int leftDay = m_MarketGift.LeftDays;
            if(isBuyed)
            {
                // Owned card: the buy button becomes the claim button while today's reward is
                // unclaimed; otherwise the already-got marker shows.
                BtnBuy.SetActive(canGet);
                BtnAlreadyGet.SetActive(!canGet);
                if (canGet)
                {
                    lblBtnBuy.GetComponent<LanguageLocalization>().key = "Claim Now";
                }

                if (OjbLeft != null)
                {
                    OjbLeft.SetActive(true);
                }
                if (lblLeftDays != null)
                {
                    lblLeftDays.text = m_MarketGift.LeftDays.ToString();
                }
            }
            else //还没购买月卡
            {
                BtnBuy.SetActive(true);
                BtnAlreadyGet.SetActive(false);

                // Card not owned: the buy label shows price with a yuan suffix in Chinese, and
                // with a dollar sign in any other language.
                if (LanguageMgr.Instance.CurLanguageType == SystemLanguage.Chinese)
                {
                    lblBtnBuy.text = string.Format("{0}元购买", m_MarketGift.price);
                }
                else
                {
                    lblBtnBuy.text = String.Format("$ {0}", m_MarketGift.price);
                }

                if (OjbLeft != null)
                {
                    OjbLeft.SetActive(false);
                }
            }
        }
    }

    void OnConfirm()
    {
        if(m_MarketGift.isMonth && m_MarketGift.CollectToday())
        {
            // The claim date is stored before the items are granted, so CollectToday is already
            // false when giftRewards refreshes the buttons.
            m_MarketGift.PrevRewardsDate = SVTime.getServerTime().ToString("yyyyMMdd");
            giftRewards(false);
        }
        else
        {
            // The callback is registered before charging, so the payment result reaches this
            // panel.
            PaymentUnityManager.PaymentCallback = new Action(OnPayMentGiftCallBack);
            PaymentSDK.getInstance.doCharge(m_MarketGift.payId, 1);
        }
    }

    void OnPayMentGiftCallBack()
    {
        // Buying again while the card is still owned keeps the existing end date.
        if(m_MarketGift.isMonth && !m_MarketGift.IsBuyed)
        {
            m_MarketGift.IsBuyed = true;
        }
        giftRewards(true);
    }

    void giftRewards(bool rewardsBuying)
    {
        // true grants the purchase items; false grants the daily items.
        List<Currency.Item> items = rewardsBuying ? m_MarketGift.buyingItems : m_MarketGift.dailyItems;

        int dooberAmount = items.Count;
        // All doobers start at (0, 0, 5), and each one receives the total count and its own index.
        Vector3 dooberPosition = new Vector3(0f, 0f, 5f);
        for (int i = 0; i < dooberAmount; i++)
        {
            DooberReward(dooberPosition, items[i].key, items[i].amount, dooberAmount, i);
        }
        // The user blob is saved once, after all rewards are created.
        SVGameManager.Instance.SaveUserBlob(true, false);

        UpdateMsg();
    }

    void DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0)
    {
        GameObject newMyDoober = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0f, false, doorAmount, index, false);
        MyDoober myDoober = newMyDoober.GetComponent<MyDoober>();
        myDoober.transform.position = loc;
        myDoober.pauseTime = 1f;
        myDoober.enableDooberSize = true;
        myDoober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
    }

    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false, false);
    }
}
