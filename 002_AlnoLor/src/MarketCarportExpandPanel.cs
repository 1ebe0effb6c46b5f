/*
 * Dialog that offers one more garage slot for a price. It shows the current and next capacity and
 * checks the local balance before asking the server to raise capacity. On success it stores the
 * new limit, deducts the cost and refreshes the open cars panel.
 */
using UnityEngine;
using DalsaVan;
using LitJson;

public class MarketCarportExpandPanel : MonoBehaviour {
    private CarportExpand carportExpand;

    public UILabel lblCurCapacity;
    public UILabel lblNextCapacity;
    public UISprite spCostIcon;
    public UILabel lblCost;

    public void SetUp(CarportExpand data) {
        if(data == null) {
            return;
        }
        carportExpand = data;
        updateMsg();
    }
    private void updateMsg() {
        lblCurCapacity.text = carportExpand.curCapacity.ToString();
        // The next value is shown as current + 1, but the stored limit comes from the server's
        // carCount.
        lblNextCapacity.text = (carportExpand.curCapacity + 1).ToString();
        UISpriteExtensions.SetSprite(spCostIcon, carportExpand.cost.Icon, false, false, true);
        lblCost.text = carportExpand.cost.amount.ToString();
    }
    void OnExpand() {
        if(InventoryHelper.Currency.GetCount(carportExpand.cost.key) >= carportExpand.cost.amount) {
            CustomRequest.Instance.IncreaseGarageCapacity(DisposeIncreaseGarageCapacity);
        } else {
            // With too little currency no request is sent.
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, carportExpand.cost.amount, null, false, carportExpand.cost.key);
        }
    }

    public void DisposeIncreaseGarageCapacity(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1) { return; }
            int count = (int)JsonMapper.ToObject(resultStr)["data"]["carCount"];

            ParkSystemManager.Instance.CarCountLimit = count;
            // The cost is deducted locally only after both state and status are 1.
            InventoryHelper.Currency.Remove(carportExpand.cost.key, carportExpand.cost.amount, "CarportExpand");
            OnClose();
            if (MarketCarsPanel.Instance != null)
            {
                MarketCarsPanel.Instance.UpdateCapacityMsg();
            }
        }
    }
    void OnClose() {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
