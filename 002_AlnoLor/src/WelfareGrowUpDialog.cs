/*
 * Shows one growth reward tier and lets the player collect it. SetUp stores the reward, sets the
 * buttons and builds one cell per item. Which button shows depends on whether the player's prise
 * level reaches the tier's level and whether the Chengzhang gift is bought. The handler subscribed
 * to the static OnGiftPayEvent between Start and OnDestroy refreshes the tier after any gift
 * purchase, so buying the Chengzhang gift turns the locked get button into the collect button at
 * once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WelfareGrowUpDialog : MonoBehaviour
{
	private GrowUpReward _growUpReward;

	private WelfareDialog_GiftPackage _parent;

	private List<WelfareGift.GiftItem> _listGiftItems;

	public UILabel desc_label;

	public GameObject btn_needLevel;

	public GameObject btn_Get_obj;

	public GameObject btn_Get_obj_NeedUnlock;

	public GameObject Horizon_cell;

	public GameObject Horizon_cell_root;

	public GameObject already_collect_obj;

	public UISprite[] priseIcons;

	/// <summary>
	/// Raised after a tier has been collected, before the row is refreshed and saved.
	/// </summary>
	public static event Action onGetGrowupReward;

	private void Start()
	{
		WelfareGiftPackageDialog.OnGiftPayEvent += this.OnGiftPayEvtCall;
	}

	private void OnDestroy()
	{
		WelfareGiftPackageDialog.OnGiftPayEvent -= this.OnGiftPayEvtCall;
	}

	private void OnGiftPayEvtCall(WelfareGift gift)
	{
		this.UpdateMessage();
	}

	public void SetUp(GrowUpReward growUpReward, WelfareDialog_GiftPackage parent)
	{
		this._growUpReward = growUpReward;
		this._parent = parent;
		this._listGiftItems = this._growUpReward.items;
		this.UpdateMessage();
		this.CreateHorizonItems();
	}

	private void CreateHorizonItems()
	{
		for (int i = 0; i < this._listGiftItems.Count; i++)
		{
			GameObject gameObject = WelfareDialog_GiftPackage.Instance.CreatCell(this.Horizon_cell, this.Horizon_cell_root.transform, Vector3.one);
			gameObject.GetComponent<WelfareHorizoncell>().SetUp(this._listGiftItems[i]);
		}
		this.Horizon_cell_root.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// The required level comes from SuperMarketMgr's mPrise through GetPriseLevel. A tier of level
	/// 3 counts as reached at prise level 3 or more; at prise level 2 only btn_needLevel shows. A
	/// reached tier that is already collected hides its whole row and repositions the parent's
	/// UITable, so the parent must carry one.
	/// </summary>
	private void UpdateMessage()
	{
		int mPrise = SuperMarketMgr.Instance.mPrise;
		int priseLevel = MarketConfManager.instance.GetPriseLevel(mPrise);
		string text = (GameCenter.Instance.GameLanguage != SystemLanguage.Chinese) ? "Lv.{0}" : "{0}级奖励";
		this.desc_label.text = string.Format(text, this._growUpReward.level);
		this.SetNeedPriseIcons(this._growUpReward.level);
		if (this._growUpReward.level <= priseLevel)
		{
			this.btn_needLevel.SetActive(false);
			WelfareGift giftByType = WelfareGiftManager.Instance.GetGiftByType(WelfareGiftType.Chengzhang);
			bool isBuyed = giftByType.IsBuyed;
			if (this._growUpReward.AlreadyGet)
			{
				this.btn_Get_obj.SetActive(false);
				this.btn_Get_obj_NeedUnlock.SetActive(false);
				this.already_collect_obj.SetActive(true);
				base.gameObject.SetActive(false);
				base.transform.parent.GetComponent<UITable>().Reposition();
			}
			else
			{
				// Until the Chengzhang gift is bought, the locked variant of the get button is
				// shown instead of the working one.
				this.btn_Get_obj.SetActive(isBuyed);
				this.btn_Get_obj_NeedUnlock.SetActive(!isBuyed);
				this.already_collect_obj.SetActive(false);
			}
		}
		else
		{
			this.btn_needLevel.SetActive(true);
			this.btn_Get_obj_NeedUnlock.SetActive(false);
			this.btn_Get_obj.SetActive(false);
			this.already_collect_obj.SetActive(false);
		}
	}

	/// <summary>
	/// Shows a toaster and stops when the Chengzhang gift is not bought. Each item becomes a
	/// MarketReward; the Treasure_01 key is replaced by a draw from AwardManager. Afterwards the
	/// tier is marked collected, listeners are told, and UpdateMessage hides the row, then the game
	/// is saved and user info sent.
	/// </summary>
	private void OnCollect()
	{
		WelfareGift giftByType = WelfareGiftManager.Instance.GetGiftByType(WelfareGiftType.Chengzhang);
		if (!giftByType.IsBuyed)
		{
			MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZToaster_Grow"), 1.5f);
			return;
		}
		List<MarketReward> list = new List<MarketReward>();
		foreach (WelfareGift.GiftItem current in this._listGiftItems)
		{
			// These starting values are kept when AwardManager returns no award.
			string id = "key";
			int amount = 1;
			if (current.key.Equals("Treasure_01"))
			{
				Award award = AwardManager.Instance.reward();
				if (award != null)
				{
					id = award.itemId;
					amount = award.amount;
				}
			}
			else
			{
				id = current.key;
				amount = current.amount;
			}
			list.Add(new MarketReward(id, amount, false));
		}
		if (list.Count > 0)
		{
			MarketRewardsManager.Instance.ShowRewards(list, false);
		}
		this._growUpReward.AlreadyGet = true;
		if (WelfareGrowUpDialog.onGetGrowupReward != null)
		{
			WelfareGrowUpDialog.onGetGrowupReward();
		}
		SVEngineNotifications.RaiseAlertManagerUpdate();
		this.UpdateMessage();
		SVGameManager.Instance.SaveUserBlob(true, false);
		SocialNet.SendUserInfo();
	}

	/// <summary>
	/// Shows the first smallLevel icons with the tier's level icon and hides the rest; with
	/// smallLevel 3 and five icons, icons 0 to 2 show and 3 to 4 are hidden.
	/// </summary>
	private void SetNeedPriseIcons(int needLevel)
	{
		MarketPriseLevelConf marketPriseLevelConfByPriseLevel = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(needLevel);
		for (int i = 0; i < this.priseIcons.Length; i++)
		{
			if (i < marketPriseLevelConfByPriseLevel.smallLevel)
			{
				this.priseIcons[i].gameObject.SetActive(true);
				this.priseIcons[i].gameObject.GetComponent<UISprite>().spriteName = marketPriseLevelConfByPriseLevel.icon;
			}
			else
			{
				this.priseIcons[i].gameObject.SetActive(false);
			}
		}
	}
}
