/*
 * Shows one seafarer trade offer in the buy panel and handles buying it. Setup stores the panel
 * and the offer, subscribes to buy and delete notifications, and forwards drag and press on the
 * buy button to the panel's scroll area. It then calls FinalizeOffer, which picks one of the Set*
 * visual states from the offer status and item lock. OnBuy checks the cost and storage space, or
 * offers a premium-currency top-up, before PurchaseOffer tells the panel and marks the cell as
 * bought.
 */
using UnityEngine;
using System.Collections.Generic;
using LT.Zdk.ZLocalization;

public class TradeBuyOfferCell_New : MonoBehaviour {
  public UILabel ItemName;
  public UISprite ItemIcon;

  public UILabel Count;
  public UILabel Price;

  public UIButton BuyButton;
  public UISprite Lock;

  public GameObject EmptyState;
  public GameObject CellBackground;
  public SVLabelFit RibbonText;

  public UISprite RibbonSold;
  public UISprite RibbonLocked;
  public UISprite RibbonBought;

  public SVTooltip LeftTooltipPrefab;
  public SVTooltip RightTooltipPrefab;
  public GameObject tooltipContainer;
  private SeafarerOffer _offer;
  private TradeBuyPanel_New _panel;
  private SVTooltip _tooltip;

    //检查是否溢出并提示
    private bool CheckStorage(Dictionary<string, int> itemsToAdd)
    {
        StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(itemsToAdd);

        if (!result.success)
        {
            FarmStorageManager.ShowUpgradeDialog(result);
        }

        return result.success;
    }

    /// <summary>
    /// Status 3 shows the buy button, or the locked state when the item is still locked. Status 1
    /// shows "bought" when the current user is the buyer and "sold out" otherwise. Any other
    /// status, or a missing item definition, leaves the current display unchanged.
    /// </summary>
    private void FinalizeOffer()
  {
    if (_offer == null)
    {
      SetEmpty();
    }
    else
    {
      ProtoInventoryItem item = ItemManager.Instance.GetItem(_offer.itemId);
      ProtoInventoryItem item1 = ItemManager.Instance.GetItem(_offer.costItem);
      if ((null != item) && (null != item1))
      {
        ItemName.text = item.GetItemName();
        // Shows the total cost, not the unit price. For example, price 20 for amount 3 shows 60.
        Price.text = LocaleFormatter.formatNumber((double)(_offer.price * _offer.amount), "number", false);
        Count.text = "x" + _offer.amount;

        UIHelper.SetIcon(item.icon, this.ItemIcon);

        if (_offer.status == 3)
        {
          if (item.locked())
          {
            SetLocked();
          }
          else
          {
            SetAvailable();
          }
        }
        else if (_offer.status == 1)
        {
          if (_offer.buyer == SocialNet.UserID.ToString())
          {
            SetSold();
          }
          else
          {
            SetSoldOut();
          }
        }
      }
    }
  }

  /// <summary>
  /// Each Set* state calls this first so that only its own ribbon and button stay on. With false,
  /// the name, price, count, icon and background are hidden as well, which the empty state needs.
  /// </summary>
  private void HideAll(bool showItemInfo = true)
  {
    RibbonText.label.text = string.Empty;
    RibbonBought.gameObject.SetActive(false);
    RibbonSold.gameObject.SetActive(false);
    RibbonLocked.gameObject.SetActive(false);
    BuyButton.gameObject.SetActive(false);
    if (Lock != null)
    {
      Lock.gameObject.SetActive(false);
    }
    EmptyState.SetActive(false);
    ItemName.gameObject.SetActive(showItemInfo);
    Price.gameObject.SetActive(showItemInfo);
    Count.gameObject.SetActive(showItemInfo);
    ItemIcon.gameObject.SetActive(showItemInfo);
    CellBackground.gameObject.SetActive(showItemInfo);
  }

  /// <summary>
  /// Runs only for an unlocked item when the currency inventory and panel exist. With enough cost
  /// currency, it buys after the storage check. Otherwise it shows a toaster whose confirm callback
  /// checks whether the hard currency covers cost before buying.
  /// </summary>
  private void OnBuy()
  {
    if (_offer != null)
    {
      ProtoInventoryItem item = (_offer.itemId == null) ? null : ItemManager.Instance.GetItem(_offer.itemId);
      if (item != null && !item.locked())
      {
        var inventory = InventoryHelper.Currency;
        if (inventory != null && _panel != null)
        {
          var ingredients = new Dictionary<string, int>();
          if (_offer.costItem != null)
          {
            ingredients[_offer.costItem] = _offer.price * _offer.amount; // 购买的时候的花费。

              Dictionary<string, int> itemsToAdd = new Dictionary<string, int>
              {
                  { _offer.itemId, _offer.amount },
              };

            if (InventoryHelper.CheckItems(ingredients, inventory))
            {
                if (CheckStorage(itemsToAdd))
                {
                    PurchaseOffer(ingredients, inventory);
                }
            }
            else
            {
                // This amount of hard currency is what the toaster callback later checks in place
                // of the missing cost items.
                int cost = InventoryHelper.GetRemainingItemsCost(ingredients, inventory);

              // 提示不足
              string localizedAlertStr = string.Empty;
              ProtoInventoryItem currencyItem = ItemManager.Instance.GetItem(_offer.costItem);
              string hintStr = ZLoc.T2("Dialogs", "NeedMoreItems", new object[] { "itemNum", MillStage.GetRemainingItems(ingredients, inventory), "itemName", currencyItem.GetItemNameToken(2)})
                + "\n" + currencyItem.GetHintText();
              ToasterHelper.ShowRequirementsToaster(
                currencyItem.id, 
                _offer.price * _offer.amount, 
                hintStr, 
                localizedAlertStr, 
                delegate
                {
                  // The toaster can call back after this cell has been destroyed, and Unity's
                  // overloaded == makes a destroyed component compare equal to null.
                  if (this == null)
                  {
                    ToasterHelper.ShowInfoToaster("购买失败！");
                    return;
                  }

                  if (inventory != null && this != null)
                  {
                    if (InventoryHelper.CheckItems(new Dictionary<string, int>() { { SVProtoDatabase.GetSetting("HardCostCurrency"), cost } }, inventory))
                    {
                        if (CheckStorage(itemsToAdd))
                        {
                            InventoryHelper.GetRemainingItems(ingredients, inventory);
                            this.PurchaseOffer(ingredients, inventory);
                        }
                    }
                    else
                    {
                      // Reports the missing premium currency amount so the game can offer a
                      // purchase.
                      SVEngineNotifications.RaiseNeedMorePremiumCurrency("seafarer", "buy_offer", cost, null, true);
                    }
                  }
                });
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Tapping a cell whose item is locked shows a level tooltip. The side comes from the offer's
  /// column within groups of four: index 5 gives 5 % 4 = 1, so the left prefab is used, and index 6
  /// gives 2, so the right prefab is used.
  /// </summary>
  private void OnClick()
  {
    if (_offer != null)
    {
      ProtoInventoryItem item = (_offer.itemId == null) ? null : ItemManager.Instance.GetItem(_offer.itemId);
      if (item != null && item.locked())
      {
        string text = "等级不足，无法购买！";
        SVTooltip prefab = (_offer.index % 4 < 2) ? LeftTooltipPrefab : RightTooltipPrefab;
        _tooltip = SVTooltip.AddTooltip(tooltipContainer, prefab.gameObject, text);
      }
    }
  }

  private void HideTooltip()
  {
    if (_tooltip != null)
    {
      _tooltip.Hide();
      _tooltip = null;
    }
  }

  /// <summary>
  /// Removes the handlers added in Setup so that notifications stop reaching a destroyed cell.
  /// </summary>
  private void OnDestroy()
  {
    HideTooltip();
    SVGameNotifications.SeafarerBuy -= OnSeafarerOfferChange;
    SVGameNotifications.SeafarerDelete -= OnSeafarerOfferChange;
  }

  private void OnSeafarerOfferChange(string id)
  {
    // Both notifications pass an offer id, and only a matching id redraws this cell.
    if (_offer != null && _offer.id == id)
    {
      FinalizeOffer();
    }
  }

  /// <summary>
  /// Notifies the panel first, then shows the bought ribbon and plays the cell's Animation when it
  /// has one.
  /// </summary>
  private void PurchaseOffer(Dictionary<string, int> ingredients, SVInventory inventory)
  {
    _panel.SetSold(this,_offer);
    SetSold();
    if (GetComponent<Animation>() != null)
    { 
        GetComponent<Animation>().Play();
    }
  }

  private void SetAvailable()
  {
    HideAll();
    BuyButton.gameObject.SetActive(true);
  }

  private void SetEmpty()
  {
    HideAll(false);
    EmptyState.SetActive(true);
  }

  private void SetLocked()
  {
    HideAll();
    RibbonText.label.text = "未解锁"; 
    RibbonLocked.gameObject.SetActive(true);
    if (Lock != null)
    {
      Lock.gameObject.SetActive(true);
    }
    // Hides the count as well, leaving only the name, price and icon next to the lock ribbon.
    Count.gameObject.SetActive(false);
  }

  private void SetSold()
  {
    HideAll();
    RibbonText.label.text = ZLoc.T("Dialogs", "seafarer_slot_bought");
    RibbonBought.gameObject.SetActive(true);
  }

  private void SetSoldOut()
  {
    HideAll();
     RibbonText.label.text = ZLoc.T("Dialogs", "seafarer_slot_soldout");
    RibbonSold.gameObject.SetActive(true);
  }

  public void Setup(TradeBuyPanel_New panel, SeafarerOffer offer)
  {
    _panel = panel;
    _offer = offer;
    SVGameNotifications.SeafarerBuy += OnSeafarerOfferChange;
    SVGameNotifications.SeafarerDelete += OnSeafarerOfferChange;
    // Forwarding drag and press lets the player scroll the list even when the touch starts on the
    // buy button.
    var forwardObj = BuyButton.gameObject.AddComponent<UIForwardEvents>();
    forwardObj.onDrag = forwardObj.onPress = true;
    forwardObj.target = panel.DragPanel;

    FinalizeOffer();
  }

  void Start(){
  
  }
  
}
