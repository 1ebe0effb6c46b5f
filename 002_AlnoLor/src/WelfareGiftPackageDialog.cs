/*
 * Shows one welfare gift package offer and handles buying it or claiming its daily reward. SetUp
 * stores the gift, its type, the award data and the layout. It then fills the labels and switches
 * the buy, bought and already-claimed objects according to the layout, and the Horzion layout also
 * builds one cell per current item. OnConfirmClick either collects today's reward of a bought
 * monthly gift or starts a charge, and the charge's callback grants the rewards and reports the
 * purchase to the server. The static OnGiftPayEvent and OnCollectEvent let other components react
 * to any instance's purchase or claim.
 */
using System;
using System.Collections.Generic;
using FarmLib;
using AlnoLor;
using UnityEngine;

public class WelfareGiftPackageDialog : MonoBehaviour
{
	private WelfareGift _WelfareGift;

	private WelfareGiftType _giftType;

	private WelfareDialog_GiftPackage _parent;

	private GiftLayout _giftLayout;

	/// <summary>
	/// Items granted on purchase, when giftRewards is called with true; the Horzion layout also
	/// draws one cell for each of them.
	/// </summary>
	private List<WelfareGift.GiftItem> _listGiftItemsNow;

	/// <summary>
	/// Items granted when a bought monthly gift's daily reward is collected, when giftRewards is
	/// called with false.
	/// </summary>
	private List<WelfareGift.GiftItem> _listGiftItemNext;

	public UILabel gift_title_label;

	public UILabel gift_desc_label;

	public UILabel btn_buy_label;

	public UILabel btn_alreadyGet_label;

	public UILabel[] prve_price_label;

	public UILabel cur_price_label;

	public UILabel leftDays_label;

	public GameObject buy_obj;

	public GameObject buyed_obj;

	public GameObject unbuyed_obj;

	public GameObject alreadyGet_obj;

	public GameObject tejia_obj;

	public GameObject leftDays_obj;

	public GameObject Horizon_cell;

	public GameObject Horizon_cell_root;

	/// <summary>
	/// Award data that supplies the pay id, the gift id, the id used in the purchase log and the
	/// per-currency prices shown on the buy button.
	/// </summary>
	private AwardItem _rwdItem;

	/// <summary>
	/// Static, so subscribers hear every instance's payment callback, not only one dialog's;
	/// WelfareGrowUpDialog refreshes on it.
	/// </summary>
	public static Action<WelfareGift> OnGiftPayEvent;

	/// <summary>
	/// Static event raised after a monthly gift's daily reward is collected through OnConfirmClick.
	/// </summary>
	public static Action<WelfareGift> OnCollectEvent;

	public Transform OverrideFlyFromPos;

	/// <summary>
	/// Returns at once on a null gift, which leaves every field as an earlier call set it.
	/// awardItems is read straight away for its item lists, so a non-null value is required even
	/// though the parameter defaults to null. Center hands all button state to UpdateMessage. Top
	/// handles purchase state only for Chengzhang and Cangku, plus Jingxuan. Horzion only writes
	/// the price and builds the item cells.
	/// </summary>
	public void SetUp(WelfareGift WelfareGift, WelfareGiftType type, WelfareDialog_GiftPackage parent, GiftLayout layout = GiftLayout.Center, AwardItem awardItems = null)
	{
		if (WelfareGift == null)
		{
			return;
		}

		this._rwdItem = awardItems;
		this._WelfareGift = WelfareGift;
		this._giftType = type;
		this._parent = parent;
		this._giftLayout = layout;
		this._listGiftItemsNow = awardItems.nowItmes;
		this._listGiftItemNext = awardItems.nextItems;

		switch (this._giftLayout)
		{
		case GiftLayout.Center:
			// UpdateMessage only sets the buttons, the prices and the days left, so running it
			// before the title and description are written changes nothing.
			this.UpdateMessage();
			this.gift_title_label.text = LanguageConfManager.Instance.GetLanguageStrByKey(this._WelfareGift.name);
			this.gift_desc_label.text = this._WelfareGift.desc;
			break;
		case GiftLayout.Top:
			// In the Top layout the title, description, bought and unbought objects may be absent
			// from the prefab, hence the null checks; buy_obj is used without a check and must be
			// assigned.
			if (this.gift_title_label != null)
			{
				this.gift_title_label.text = LanguageConfManager.Instance.GetLanguageStrByKey(this._WelfareGift.name);
			}
			if (this.gift_desc_label != null)
			{
				this.gift_desc_label.text = this._WelfareGift.desc;
			}
			if (this._giftType == WelfareGiftType.Chengzhang || this._giftType == WelfareGiftType.Cangku)
			{
				if (!this._WelfareGift.IsBuyed)
				{
					this.buy_obj.SetActive(true);
					if (this.buyed_obj != null)
					{
						this.buyed_obj.SetActive(false);
					}
					if (this.unbuyed_obj != null)
					{
						this.unbuyed_obj.SetActive(true);
					}
					if (this.btn_buy_label != null)
					{
						// Setting TextFormat to a bare placeholder makes the formatted label show
						// the price string exactly as it is assigned below.
						if (this.btn_buy_label is UILabel_Formated)
						{
							(this.btn_buy_label as UILabel_Formated).TextFormat = "{0}";
						}
						// On the Windows editor or on Android with GoogleSymble.isGoogle set, the
						// US price is shown whatever the language. Otherwise the currency follows
						// the game language, and any language not listed falls back to dollars.
						if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android) && global::GoogleSymble.isGoogle)
						{
							if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
							{
								this.btn_buy_label.text = "$ " + this._rwdItem.PayEn_USPrise;
							}
							else
							{
								this.btn_buy_label.text = "$ " + this._rwdItem.PayEn_USPrise;
							}
						}
						else if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
						{
							this.btn_buy_label.text = string.Format("￥{0}", this._rwdItem.PayPrice);
						}
						else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
						{
							this.btn_buy_label.text = string.Format("￥{0}", this._rwdItem.Pay_JPNPrice);
						}
						else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
						{
							this.btn_buy_label.text = string.Format("￦{0}", this._rwdItem.Pay_KORPrice);
						}
						else
						{
							this.btn_buy_label.text = string.Format("${0}", this._rwdItem.PayEn_USPrise);
						}
					}
					if (this.alreadyGet_obj != null)
					{
						this.alreadyGet_obj.SetActive(false);
					}
				}
				else
				{
					// The purchased state: buy_obj is hidden and the already-claimed object shows
					// the localized purchased text.
					this.buy_obj.SetActive(false);
					if (this.buyed_obj != null)
					{
						this.buyed_obj.SetActive(true);
					}
					if (this.unbuyed_obj != null)
					{
						this.unbuyed_obj.SetActive(false);
					}
					if (this.alreadyGet_obj != null)
					{
						this.alreadyGet_obj.SetActive(true);
					}
					if (this.btn_alreadyGet_label != null)
					{
						this.btn_alreadyGet_label.text = LanguageConfManager.Instance.GetLanguageStrByKey("WAlready purchased");
					}
				}
			}
			else if (this._giftType == WelfareGiftType.Jingxuan)
			{
				// Jingxuan gifts only have their buy object shown; its label is not written in
				// this branch.
				this.buy_obj.SetActive(true);
			}
			else
			{
				// Any other gift type hides both objects, so buy_obj and alreadyGet_obj must both
				// be assigned.
				this.buy_obj.SetActive(false);
				this.alreadyGet_obj.SetActive(false);
			}
			break;
		case GiftLayout.Horzion:
			if (this.btn_buy_label is UILabel_Formated)
			{
				(this.btn_buy_label as UILabel_Formated).TextFormat = "{0}";
			}
			// The Horzion layout writes the price with a currency word after the number instead of
			// a symbol before it, except for the dollar fallback, and it has no platform check.
			if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
			{
				this.btn_buy_label.text = string.Format("{0}元购买", this._rwdItem.PayPrice);
			}
			else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
			{
				this.btn_buy_label.text = string.Format("{0}円", this._rwdItem.Pay_JPNPrice);
			}
			else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
			{
				this.btn_buy_label.text = string.Format("{0}원", this._rwdItem.Pay_KORPrice);
			}
			else
			{
				this.btn_buy_label.text = string.Format("${0}", this._rwdItem.PayEn_USPrise);
			}
			this.CreateHorizonItems();
			break;
		}
	}

	/// <summary>
	/// A monthly gift that is bought and whose CollectToday is true is claimed without payment:
	/// today's server date is stamped, OnCollectEvent is raised, and _listGiftItemNext is granted.
	/// Every other case, including a monthly gift not yet bought, logs the purchase and starts a
	/// charge; the rewards arrive later in OnPayMentGiftCallBack.
	/// </summary>
	private void OnConfirmClick()
	{
		if (this._WelfareGift.isMonth)
		{
			bool isBuyed = this._WelfareGift.IsBuyed;
			bool flag = this._WelfareGift.CollectToday();
			if (isBuyed && flag)
			{
				if (!this._WelfareGift.IsBuyed)
				{
					this._WelfareGift.IsBuyed = true;
				}
				if (this._WelfareGift.CollectToday())
				{
					// Server time is stamped rather than device time, as an eight-digit year,
					// month and day string.
					this._WelfareGift.PrevRewardsDate = SVTime.getServerTime().ToString("yyyyMMdd");
				}
				if (WelfareGiftPackageDialog.OnCollectEvent != null)
				{
					WelfareGiftPackageDialog.OnCollectEvent(this._WelfareGift);
				}
				this.giftRewards(false);
				return;
			}
		}
		GameCenter.Instance.SendPageTypeLog(2, 24.ToString(), "礼包购买type=" + this._rwdItem.giftId + "&id=" + this._rwdItem.id, string.Empty);
		// The callback is assigned before doCharge so that the charge's result reaches this
		// instance. It is a single static slot, so a charge started from another dialog replaces
		// it.
		PaymentUnityManager.PaymentCallback = new Action(this.OnPayMentGiftCallBack);
		PaymentSDK.getInstance.doCharge(this._rwdItem.PayId, 1);
	}

	/// <summary>
	/// Reached through PaymentUnityManager.PaymentCallback. A monthly gift is first marked bought
	/// so that the refresh inside giftRewards shows the owned state. Then the purchase items are
	/// granted, OnGiftPayEvent listeners are told, alerts are refreshed, and the purchase is
	/// reported.
	/// </summary>
	private void OnPayMentGiftCallBack()
	{
		if (this._WelfareGift.isMonth && !this._WelfareGift.IsBuyed)
		{
			this._WelfareGift.IsBuyed = true;
		}
		this.giftRewards(true);
		if (WelfareGiftPackageDialog.OnGiftPayEvent != null)
		{
			WelfareGiftPackageDialog.OnGiftPayEvent(this._WelfareGift);
		}
		SVEngineNotifications.RaiseAlertManagerUpdate();
		// Sends three values in this order: the pay id as text, the local price, and the channel
		// id.
		FmRequest.Send(723351u, "sfs", new object[]
		{
			this._rwdItem.PayId.ToString(),
			this._rwdItem.PayPrice,
			GameCenter.ChannelId
		});
	}

	/// <summary>
	/// rewardsBuying selects the list: true grants the purchase items, false the daily monthly
	/// items. Each item becomes a MarketReward shown through MarketRewardsManager. An empty list
	/// shows nothing, but the user blob is still saved.
	/// </summary>
	private void giftRewards(bool rewardsBuying)
	{
		List<WelfareGift.GiftItem> list = (!rewardsBuying) ? this._listGiftItemNext : this._listGiftItemsNow;
		int count = list.Count;
		if (count > 0)
		{
			List<MarketReward> list2 = new List<MarketReward>();
			for (int i = 0; i < list.Count; i++)
			{
				list2.Add(new MarketReward(list[i].key, list[i].amount, false));
			}
			MarketRewardsManager.Instance.ShowRewards(list2, false);
		}
		SVGameManager.Instance.SaveUserBlob(true, false);
		if (this._WelfareGift.isMonth)
		{
			this.UpdateMessage();
		}
		// These three types are one-time offers: once granted they stay marked bought, the buy
		// button is hidden, and the purchased text is shown.
		if (this._giftType == WelfareGiftType.Chengzhang || this._giftType == WelfareGiftType.Xinshou || this._giftType == WelfareGiftType.Meigui)
		{
			this._WelfareGift.IsBuyed = true;
			this.buy_obj.SetActive(false);
			this.alreadyGet_obj.SetActive(true);
			this.btn_alreadyGet_label.text = LanguageConfManager.Instance.GetLanguageStrByKey("WAlready purchased");
		}
	}

	/// <summary>
	/// Sets the button state from the kind of gift. A bought monthly gift shows the claim button
	/// only while CollectToday is true, and otherwise the already-claimed label; its days left are
	/// shown too. A monthly gift not yet bought, and any other gift, shows the price, except
	/// Xinshou and Meigui gifts that are already bought, which show the purchased state.
	/// </summary>
	private void UpdateMessage()
	{
		if (this._WelfareGift.isMonth)
		{
			bool isBuyed = this._WelfareGift.IsBuyed;
			bool flag = this._WelfareGift.CollectToday();
			int leftDays = this._WelfareGift.LeftDays;
			if (isBuyed)
			{
				this.buy_obj.SetActive(flag);
				if (this.buyed_obj != null)
				{
					this.buyed_obj.SetActive(true);
				}
				if (this.unbuyed_obj != null)
				{
					this.unbuyed_obj.SetActive(false);
				}
				this.alreadyGet_obj.SetActive(!flag);
				if (flag)
				{
					this.btn_buy_label.text = LanguageConfManager.Instance.GetLanguageStrByKey("Claim Now");
				}
				else
				{
					this.btn_alreadyGet_label.text = LanguageConfManager.Instance.GetLanguageStrByKey("Already Claim");
				}
				if (this.leftDays_obj != null)
				{
					this.leftDays_obj.SetActive(true);
				}
				if (this.leftDays_label != null)
				{
					// LeftDays fills the {0} slot of the localized template for days remaining.
					this.leftDays_label.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("WMonth Card Valid for X days"), this._WelfareGift.LeftDays);
				}
			}
			else
			{
				this.buy_obj.SetActive(true);
				if (this.buyed_obj != null)
				{
					this.buyed_obj.SetActive(false);
				}
				if (this.unbuyed_obj != null)
				{
					this.unbuyed_obj.SetActive(true);
				}
				this.alreadyGet_obj.SetActive(false);
				if (this.btn_buy_label is UILabel_Formated)
				{
					(this.btn_buy_label as UILabel_Formated).TextFormat = "{0}";
				}
				// The same platform rule as the buy label in SetUp, except that Chinese here gets
				// the US price with a currency word after the number rather than a "$ " prefix.
				if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android) && global::GoogleSymble.isGoogle)
				{
					if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
					{
						this.btn_buy_label.text = this._rwdItem.PayEn_USPrise + "美元";
					}
					else
					{
						this.btn_buy_label.text = "$ " + this._rwdItem.PayEn_USPrise;
					}
				}
				else if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
				{
					this.btn_buy_label.text = string.Format("{0}元购买", this._rwdItem.PayPrice);
				}
				else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
				{
					this.btn_buy_label.text = string.Format("{0}円", this._rwdItem.Pay_JPNPrice);
				}
				else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
				{
					this.btn_buy_label.text = string.Format("{0}원", this._rwdItem.Pay_KORPrice);
				}
				else
				{
					this.btn_buy_label.text = string.Format("${0}", this._rwdItem.PayEn_USPrise);
				}
				if (this.leftDays_obj != null)
				{
					this.leftDays_obj.SetActive(false);
				}
			}
		}
		else
		{
			// Only Xinshou and Meigui are treated as one-time here; any other bought non-monthly
			// gift still shows its price.
			if ((this._giftType == WelfareGiftType.Xinshou || this._giftType == WelfareGiftType.Meigui) && this._WelfareGift.IsBuyed)
			{
				this.buy_obj.SetActive(false);
				this.alreadyGet_obj.SetActive(true);
				this.btn_alreadyGet_label.text = LanguageConfManager.Instance.GetLanguageStrByKey("WAlready purchased");
			}
			else
			{
				this.buy_obj.SetActive(true);
				this.alreadyGet_obj.SetActive(false);
				if (this.btn_buy_label is UILabel_Formated)
				{
					(this.btn_buy_label as UILabel_Formated).TextFormat = "{0}";
				}
				if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android) && global::GoogleSymble.isGoogle)
				{
					if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
					{
						this.btn_buy_label.text = this._rwdItem.PayEn_USPrise + "美元";
					}
					else
					{
						this.btn_buy_label.text = "$ " + this._rwdItem.PayEn_USPrise;
					}
				}
				else if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
				{
					this.btn_buy_label.text = string.Format("{0}元购买", this._rwdItem.PayPrice);
				}
				else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
				{
					this.btn_buy_label.text = string.Format("{0}円", this._rwdItem.Pay_JPNPrice);
				}
				else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean)
				{
					this.btn_buy_label.text = string.Format("{0}원", this._rwdItem.Pay_KORPrice);
				}
				else
				{
					this.btn_buy_label.text = string.Format("${0}", this._rwdItem.PayEn_USPrise);
				}
			}
		}
	}

	/// <summary>
	/// Creates one WelfareHorizoncell under Horizon_cell_root for each current item through the
	/// shared WelfareDialog_GiftPackage.Instance, then lets the root's UITable lay them out.
	/// Existing cells are not cleared, so each call adds a further set.
	/// </summary>
	private void CreateHorizonItems()
	{
		for (int i = 0; i < this._listGiftItemsNow.Count; i++)
		{
			GameObject gameObject = WelfareDialog_GiftPackage.Instance.CreatCell(this.Horizon_cell, this.Horizon_cell_root.transform, Vector3.one);
			gameObject.GetComponent<WelfareHorizoncell>().SetUp(this._listGiftItemsNow[i]);
		}
		this.Horizon_cell_root.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// Spawns a flying reward icon at loc that pauses for one second and then flies to a fixed HUD
	/// position.
	/// </summary>
	private void DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0)
	{
		GameObject gameObject = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0f, false, doorAmount, index, true);
		MyDoober component = gameObject.GetComponent<MyDoober>();
		component.gameObject.transform.position = loc;
		component.pauseTime = 1f;
		component.enableDooberSize = true;
		component.inMarketHud = true;
		component.flyPos = new Vector3(0.6f, -0.1f, -1f);
		component.sysLanguage = GameCenter.Instance.GameLanguage;
		// An id with no inventory item is parsed as a market good id, and a non-numeric id makes
		// Convert.ToInt32 throw a FormatException. When the good exists, its icon and name go on
		// the icon and the amount is added straight to storage, while addInventory is turned off.
		if (FarmLib.SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item) == null)
		{
			component.addInventory = false;
			MarketGoodConf goodDataById = MarketConfManager.instance.GetGoodDataById(Convert.ToInt32(item));
			if (goodDataById != null)
			{
				component.spriteName = goodDataById.IconForCurrentLanguage();
				component.customDesc = goodDataById.NameForCureentLanguage();
				StoreHouseManager.addToStorage(goodDataById, amount);
			}
		}
	}
}
