/*
 * One stock-queue slot, with the slot index as its grid parameter. Setup binds the slot to the
 * StockProgress at that index in StoreHouseManager's list. Update then refreshes every frame:
 * while the slot holds stock it shows the remaining time, the speed-up price and a repeating drop
 * animation, and otherwise it shows the empty view. On stock start, only the cell for the newest
 * list entry takes the stock. On stock end, the bound cell empties itself and hands itself to the
 * parent StoreHouseStockSlotPanel for the finish animation. OnClickUpgrade spends key currency to
 * finish the stock at once, and UnRegister stops both event handlers and the per-frame refresh.
 */
using UnityEngine;
using System;

public class StoreHousePanelCell_Stock : GridItemCreatorCellBase<int>, IComparable<StoreHousePanelCell_Stock>
{

	public RangeFloat dropAniDelay;
	public Animation dropAnimation;

	public GameObject haveItem;
	public GameObject emptyItem;
	public UILabel Text;
	public UILabel SpUpText;
	public UISprite Sp;
    public UISprite[] Sps;
    public UISprite  Progress;
    public UILabel stockCountText;

    public GameObject skillTipsContainer;

	/// <summary>
	/// Set once by UnRegister; it also stops Update from refreshing.
	/// </summary>
	private bool UnRegistered = false;
	private StoreHouseManager.StockProgress stock;
	private int upSpeedCost;//加速价格

    public Animation RootAnimation;
    public string FinishAnimation;
    public string CreateAnimation;
    public AnimationCurve MoveCurve;

    public float MoveTime = 2;
    public void Awake()
    {
        if(Progress!=null)
        {
            Progress.fillAmount = 0;
        }       
            
	}


	public void Start ()
	{
		StoreHouseManager.OnStoreHouseStockGoods += StoreHouseManager_OnStoreHouseStockGoods;
		StoreHouseManager.OnStoreHouseStockEnds += StoreHouseManager_OnStoreHouseStockEnds;
	}

	public void OnDestroy ()
    {
		UnRegister ();
	}

    private void UnRegister ()
	{
		if (!UnRegistered) {
			UnRegistered = true;
			StoreHouseManager.OnStoreHouseStockGoods -= StoreHouseManager_OnStoreHouseStockGoods;
			StoreHouseManager.OnStoreHouseStockEnds -= StoreHouseManager_OnStoreHouseStockEnds;
		}
	}

	public override void GridItemCellSetUp (int slot)
	{
		base.GridItemCellSetUp (slot);

        // A slot past the end of the list leaves stock unset and shows as empty.
        if (slot < StoreHouseManager.StoreHouseStockList.Count) {
			stock = StoreHouseManager.StoreHouseStockList [slot];
		}

        Refresh();

	}

    /// <summary>
    /// -1 means the drop timer has not started yet; UpdateDrop seeds it on its first call.
    /// </summary>
    private float dropTime = -1f;

	/// <summary>
	/// Update passes false, so the goods icons are set at setup and on stock start but not every
	/// frame.
	/// </summary>
	private void Refresh (bool init = true)
	{
		if (stockCountText != null) {
			stockCountText.text = StoreHouseManager.StockCount.ToString ();
		}

        bool showStock = stock != null;

        haveItem.SetActive(showStock);
        emptyItem.SetActive(!showStock);

        if (showStock)
        {
			int time = (int)stock.StockEndLeftSec;

            if (Progress!=null && stock.finishBySpeedUp == 1)
            {
               Progress.fillAmount =( stock.StockCostTimeSec - stock.StockEndLeftSec) /stock.StockCostTimeSec;
            }

			string timeText = SVTime.SecondsAsFormattedString (time);

            // 国际化时间格式
            if (GameCenter.Instance.GameLanguage != SystemLanguage.Chinese)
            {
				// The Chinese hour and minute words are first cut to one character, so the later
				// replaces turn hours, minutes and seconds into h, m and s.
				timeText = timeText.Replace("小时","时").Replace("分钟","分").Replace("时","h").Replace("分","m").Replace("秒","s");
                Text.text = timeText;
            }
            else
            {
                Text.text = timeText;
            }

            // Up to an hour, the price is one key per started 10 minutes plus one: 0 to 599 s
            // costs 1, and 3600 s costs 7. Beyond an hour it is 7 plus one per whole 30 minutes:
            // 5400 s gives 7 + 1 + 1 - 1 = 8.
            if (time <= 3600)
            {
                upSpeedCost = time / 600 + 1;
            }
            else
            {
                upSpeedCost = 7 + (time - 3600) / 1800 + 1;
				upSpeedCost = upSpeedCost - 1;
            }

            if(SpUpText != null)
            {
                SpUpText.text = upSpeedCost.ToString();
            }

            UpdateDrop();
		}
        if (init && showStock)
        {
			MarketGoodConf goods = stock.GetGoods();
            Sp.spriteName = goods.IconForCurrentLanguage();
            foreach (UISprite sp in Sps)
            {
                sp.spriteName = goods.IconForCurrentLanguage();
            }
		}
    }

    void UpdateDrop()
    {
        if (dropTime == -1)
        {
            // The first delay subtracts the range minimum, so the first drop can come sooner than
            // later ones. Sampling the clip at its length poses the object at the clip's end until
            // then.
            dropTime = dropAniDelay.getRandom() - dropAniDelay.min;
            if (dropAnimation != null)
            {
				dropAnimation.clip.SampleAnimation (dropAnimation.gameObject, dropAnimation.clip.length);
				Debug.LogError ("Sample");
            }
        }
        // The timer counts down by frame time; at zero the drop plays and a full random delay is
        // drawn.
        dropTime -= Time.deltaTime;
        if (dropTime <= 0)
        {
            if (dropAnimation != null)
            dropAnimation.Play();
            dropTime = dropAniDelay.getRandom();
        }
    }


	private void StoreHouseManager_OnStoreHouseStockGoods (StoreHouseManager.StockProgress obj)
	{
        // The list must already include the new stock: with two entries, the cell whose m_param is
        // 1 binds it.
        if (StoreHouseManager.StoreHouseStockList.Count == (m_param + 1))
            {
                stock = obj;
                Refresh();
                MarketHud.Instance.ShowSkillInfoTips(gameObject, SkillEffectType.JinhuoShijian, Vector3.zero, 0f);
            }
	}

	private void StoreHouseManager_OnStoreHouseStockEnds (StoreHouseManager.StockProgress obj)
	{
		// This is a reference comparison, so only the cell bound to the finished stock reacts.
		if (obj == stock) {

            stock = null;
            // stock is cleared first, so the next Refresh shows the empty view.
            GetComponentInParent<StoreHouseStockSlotPanel>().DoFinishAni(this, obj.finishBySpeedUp);
            MarketHud.Instance.ShowSkillInfoTips(gameObject, SkillEffectType.JinhuoShuliang, Vector3.zero, 0f);
		}
	}

    public void Update()
    {

        if (!UnRegistered)
        {
            Refresh (false);
        }
    }

    public void OnClickUpgrade(){
		if(stock == null){
			return;
		}

        // Stock that has already finished cannot be sped up.
        if (stock.StockEndLeftSec == 0)
            return;

		// In the storehouse quest's speed-up step it is free and completes at once.
		if (MarketGuideManager.IsQuestRunning ("QST_FTUE_StorageHouse_2")) {
			//加速完成
			stock.finishBySpeedUp = (stock.StockCostTimeSec - stock.StockEndLeftSec) / stock.StockCostTimeSec;
			stock.StockEndLeftSec = 0;
			return;
		}

		// 加速需要消耗现金
		string costType = "key";
		int cost = upSpeedCost;
		// The stock is captured so that the OK callback does nothing if the slot's stock changed
		// or emptied while the dialog was open.
		var speedUpStock = stock;

		var dialog = SVGenericMultifunctionDialog.Open (string.Empty, 
			                          string.Format (LanguageConfManager.Instance.GetLanguageStrByKey ("ZPurchaseFast"), 
				                          cost,
				                          LanguageConfManager.Instance.GetLanguageStrByKey ("ZCash")), 
			                          new string[] {
				LanguageConfManager.Instance.GetLanguageStrByKey ("XCancel"),
				LanguageConfManager.Instance.GetLanguageStrByKey ("OK")
			                          });


		Action clickOKAction = () => {
			SVUIManager.Instance.CloseDialog(dialog.gameObject);

			if (stock != speedUpStock) {
				return;
			}

			// The balance is checked when OK is pressed, not when the dialog opens.
			if (InventoryHelper.Currency.GetCount (costType) < cost) {
				SVEngineNotifications.RaiseNeedMorePremiumCurrency ("StoreHouse","StoreHouseStockSpeedup",cost,null, false,costType);
				return;
			}

			InventoryHelper.Currency.Remove(costType, cost);

			LogAnalyticsManager.instance.SendSpeedUpLog(3000, cost, 0);

			GameCenter.Instance.SendPageTypeLog (
				(int)GameCenter.GamePage.DetailPage, 
				((int)GameCenter.Action.JiaSuJinHuo).ToString (), 
				"加速进货：花费" + cost + "现金", "");

			SpUpText.gameObject.SetActive(false);
			transform.Find("haveItem/anniu").gameObject.SetActive(false);

			//加速完成
			stock.finishBySpeedUp = (stock.StockCostTimeSec - stock.StockEndLeftSec) / stock.StockCostTimeSec;
			stock.StockEndLeftSec = 0;

			// Adds to the running total of cash spent on speed-ups.
			DalsaVan.Singleton<SuperMarketMgr>.Instance.SpeedupByCash += cost;

			SVGameManager.Instance.SaveUserBlob(true, false);
			SocialNet.SendUserInfo ();
		};

		Action clickCancelAction = () => {
			SVUIManager.Instance.CloseDialog(dialog.gameObject);
		};

		// Both buttons close the dialog through their own callbacks, and a tap outside it acts as
		// cancel.
		dialog.DismissOnAnyButton = false;
		dialog.DismissOnFocusOutside = false;
		dialog.SetButtonCallbacks (
			clickCancelAction, clickOKAction);

		if (clickCancelAction != null) {
			dialog.SetOutOfBoundsCallback (clickCancelAction);
		}
	}

	public void OnVideo ()
	{
		MarketVideo.PlayVideo (() =>
		{
			// A finished video moves the stock end time 600 earlier.
			stock.StockEndDateTime -= 600;
		});
	}

    public void OnClickStock()
    {
    }

    public int CompareTo(StoreHousePanelCell_Stock other)
    {
		// Cells sort by slot index, ascending.
		return (m_param - other.m_param);
    }

    internal void ToDestroy()
    {
        UnRegister();
    }

    /// <summary>
    /// Returns the clip length so the caller can wait for it, or 0 without RootAnimation;
    /// ShowCreate works the same way.
    /// </summary>
    internal float PlayFinishAnimation()
    {
        if (RootAnimation != null)
        {
            RootAnimation.Play(FinishAnimation);
            return RootAnimation.GetClip(FinishAnimation).length;
        }
        return 0;
    }

    internal float ShowCreate()
    {
        if (RootAnimation != null)
        {
			RootAnimation.Play(CreateAnimation);
			return RootAnimation.GetClip(CreateAnimation).length;
        }
        return 0;
    }
}
