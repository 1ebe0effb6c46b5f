/*
 * Drives one row of the market's car list, either a car offered in the store (built from a
 * CarConf) or a car the player owns (built from a Car in storage). SetUp stores the data for its
 * origin, and updateMsg picks which of the three sub-panels is shown: lock, idle or parked. Button
 * handlers then buy, sell, park, visit or end parking through CustomRequest and update the shared
 * state in ParkSystemManager. For a parked car, parkTimes and isUpdate, inherited from
 * MarketParkTimer, feed a per-frame countdown in updateParkMsg, and each server-time notification
 * resets parkTimes from parkTimeStart. Store handlers read carConf and storage handlers read
 * carData, so each must only run for its own origin.
 */
using UnityEngine;
using DalsaVan;
using LitJson;
using System.Collections.Generic;
using System;
using System.Linq;

public class MarketCarItem : MarketParkTimer {
    /// <summary>
    /// Set only when origin is Store, while carData is set only when origin is Storage; the field
    /// for the other origin stays null.
    /// </summary>
    private CarConf carConf;
    private Car carData;
    private MarketCarsPanel parent;
    private CarsOrigin origin = CarsOrigin.Store;
    // Panel
    public UILabel lblName;
    public UISprite icon;
    public GameObject CarLock;
    public UILabel lblSellPrice;
    public UISprite iconSell;
    public GameObject CarIdel;
    public UILabel lblIncomeDesc;
    public UISprite iconIncomeDesc;
    public GameObject CarPark;
    public UILabel lblIncomeCurrent;
    public UISprite iconIncomeCurrent;
    public UILabel lblTimeRemain;
    public GameObject introduceContent;
    public GameObject introduceContainer;
    public GameObject btnViewPark;
    public GameObject btnEndPark;

    /// <summary>
    /// Runs every frame; updateParkMsg does nothing unless the inherited isUpdate flag is on.
    /// </summary>
    void Update() {
        updateParkMsg();
    }
    /// <summary>
    /// Subscribed in Start and removed in OnDestroy, so the static event holds no handler for a
    /// destroyed item.
    /// </summary>
    void Start() {        
        SVGameNotifications.GetServerTime += GetServerTime;
    }
    void OnDestroy() {
        SVGameNotifications.GetServerTime -= GetServerTime;
    }
    /// <summary>
    /// Recomputes elapsed parking seconds as server time minus parkTimeStart, e.g. 1000 − 400 =
    /// 600. For a store item carData is null, so the subtraction throws and the empty catch leaves
    /// parkTimes as it was.
    /// </summary>
    private void GetServerTime(long serverTime)
    {
        try
        {
            this.parkTimes = (int)(SVTime.ServerTimeUnix() - this.carData.parkTimeStart);
        }
        catch (System.Exception)
        {
 
        }       
    }

    /// <summary>
    /// Callers must pass a CarConf for Store and a Car for Storage; the as cast yields null for any
    /// other type, and updateMsg then reads that null field.
    /// </summary>
    public void SetUp<T>(MarketCarsPanel parent, CarsOrigin carOrigin, T data) {        
        this.parent = parent;
        this.origin = carOrigin;
        if(carOrigin == CarsOrigin.Store) {
            this.carConf = data as CarConf;
        } else if(carOrigin == CarsOrigin.Storage) {
            this.carData = data as Car;
        }        
        updateMsg();
    }
    private void updateMsg() {
        // Store rows show only the lock panel, with price, name and the introduce content.
        if(origin == CarsOrigin.Store) {
            CarLock.SetActive(true);
            CarIdel.SetActive(false);
            CarPark.SetActive(false);
            UISpriteExtensions.SetSprite(this.icon, carConf.image);
            // Config ids 11 and 12 get the alternate SetSprite flags and are then scaled and
            // shifted relative to their current transform; other ids keep the plain sprite.
            if (carConf.id == 11)
            {
                UISpriteExtensions.SetSprite(this.icon, carConf.image,false, true);
                this.icon.gameObject.transform.localScale = this.icon.gameObject.transform.localScale * 0.5f;
                this.icon.gameObject.transform.localPosition = this.icon.gameObject.transform.localPosition + new Vector3(0, 15f, 0);
            }
            if (carConf.id == 12)
            {
                UISpriteExtensions.SetSprite(this.icon, carConf.image, false, true);
                this.icon.gameObject.transform.localScale = this.icon.gameObject.transform.localScale * 0.65f;
                this.icon.gameObject.transform.localPosition = this.icon.gameObject.transform.localPosition + new Vector3(-5f, 11f, 0);
            }
            // The price shown is the purchase cost in upgradeCurrency, the same amount OnBuyCar
            // checks and deducts.
            lblSellPrice.text = carConf.upgradeCurrency.amount.ToString();
            UISpriteExtensions.SetSprite(this.iconSell, carConf.upgradeCurrency.Icon);
            lblName.text = carConf.name;
            introduceContent.SetActive(true);
        } else if(origin == CarsOrigin.Storage) {
            // Storage rows read their display data from the config for the owned car's id and
            // level.
            CarConf car = MarketConfManager.instance.GetCarConf(carData.id, carData.level);
            UISpriteExtensions.SetSprite(this.icon, car.image);
            if (car.id == 11)
            {
                UISpriteExtensions.SetSprite(this.icon, car.image, false, true);
                this.icon.gameObject.transform.localScale = this.icon.gameObject.transform.localScale * 0.5f;
                this.icon.gameObject.transform.localPosition = this.icon.gameObject.transform.localPosition + new Vector3(0, 15f, 0);
            }
            if (car.id == 12)
            {
                UISpriteExtensions.SetSprite(this.icon, car.image, false, true);
                this.icon.gameObject.transform.localScale = this.icon.gameObject.transform.localScale * 0.65f;
                this.icon.gameObject.transform.localPosition = this.icon.gameObject.transform.localPosition + new Vector3(-5f, 11f, 0);
            }
            lblName.text = car.name;           
            introduceContent.SetActive(false);
            // An idle car shows the EarnMin text formatted with preEarn; a car in use shows its
            // current earnings and starts the countdown.
            if(!carData.isUse) {
                this.CarLock.SetActive(false);
                this.CarIdel.SetActive(true);
                this.CarPark.SetActive(false);
                lblIncomeDesc.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("EarnMin"),carData.preEarn);
                UISpriteExtensions.SetSprite(iconIncomeDesc, car.earn.Icon);
            } else {
                this.CarLock.SetActive(false);
                this.CarIdel.SetActive(false);
                this.CarPark.SetActive(true);
                lblIncomeCurrent.text = car.earn.amount.ToString();
                UISpriteExtensions.SetSprite(this.iconIncomeCurrent, car.earn.Icon);
                // Seeds the elapsed time before ParkTimer starts, so the first frame already shows
                // the right remaining time.
                this.parkTimes = (int)(SVTime.ServerTimeUnix() - carData.parkTimeStart);
                // ParkTimer, inherited, is given the total park duration, and updateParkMsg then
                // measures parkTimes against parkTimeMax.
                ParkTimer(carData.parkTimeMax);
            }
        }
    }
    /// <summary>
    /// A purchase is checked three times: the local garage count against CarCountLimit, the local
    /// currency balance inside the confirm, and the server's state code.
    /// </summary>
    void OnBuyCar() {
        if(ParkSystemManager.Instance.GetStorageCarsNum() >= ParkSystemManager.Instance.CarCountLimit) {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("CarMaxNum"), 1.5f);
            return;
        }
        SVGenericMultifunctionDialog dialog = null;
        // The dialog is assigned before either lambda can run, so both close the instance captured
        // through this variable.
        dialog = SVGenericMultifunctionDialog.Open(string.Empty, LanguageConfManager.Instance.GetLanguageStrByKey("BuyCarConfirm"), new string[] { LanguageConfManager.Instance.GetLanguageStrByKey("XCancel"), LanguageConfManager.Instance.GetLanguageStrByKey("OK") });
        Action cancelAction = () => { SVUIManager.Instance.CloseDialog(dialog.gameObject); };
        Action confirmAction = () => {
            // With too little currency the confirm sends no request, leaves the dialog open and
            // raises the need-more-currency event.
            if(InventoryHelper.Currency.GetCount(carConf.upgradeCurrency.key) >= carConf.upgradeCurrency.amount) {
                CustomRequest.Instance.BuyCar(carConf.id.ToString(), (int state,string msg,string resultStr) => {
                    // State 1 is success and 86 gets the garage-full message; any other state gets
                    // the generic failure toast. In both failure cases the dialog stays open.
                    if(state == 1) {
                        SVUIManager.Instance.CloseDialog(dialog.gameObject);
                        // Spending is tallied on SuperMarketMgr by substring match on the currency
                        // key, then the balance is reduced locally once the server has accepted
                        // the purchase.
                        if(carConf.upgradeCurrency.key.Contains("coin")) {
                            SuperMarketMgr.Instance.carChargeCoin += carConf.upgradeCurrency.amount;
                        } else if(carConf.upgradeCurrency.key.Contains("key")) {
                            SuperMarketMgr.Instance.carChargeKey += carConf.upgradeCurrency.amount;
                        }
                        InventoryHelper.Currency.Remove(carConf.upgradeCurrency.key, carConf.upgradeCurrency.amount, "BuyCar");
                        int keyCost = 0;
                        int coinCost = 0;
                        // The analytics log matches keys exactly, so a key matching neither leaves
                        // both costs at 0; its id adds 50000 to the car id, e.g. id 3 gives 50003.
                        if(carConf.upgradeCurrency.key == "key") {
                            keyCost = carConf.upgradeCurrency.amount;
                        } else if(carConf.upgradeCurrency.key == "coin") {
                            coinCost = carConf.upgradeCurrency.amount;
                        }
                        LogAnalyticsManager.instance.SendBuyCarLog(50000 + carConf.id, keyCost, coinCost);
                        MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("BuyCarTips"),carConf.name), 1.5f);
                    }
                    else if(state == 86) {
                        MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("CarsNumToMax"), 1.5f);
                    } else {
                        MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("BuyCarFail"), 1.5f);
                    }
                });
            } else {
                SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, carConf.upgradeCurrency.amount, null, false, carConf.upgradeCurrency.key);
            }
        };

        // Both dismissals are off, so the dialog closes only through the callbacks, which lets the
        // confirm keep it open on failure.
        dialog.DismissOnAnyButton = false;
        dialog.DismissOnFocusOutside = false;

        // Callback order matches the button labels: cancel first, OK second.
        Action[] buttonCallbacks = { cancelAction, confirmAction };
        dialog.SetButtonCallbacks(buttonCallbacks);
        // cancelAction is a lambda assigned just above, so this check always passes and a tap
        // outside the dialog cancels.
        if(cancelAction != null) {
            dialog.SetOutOfBoundsCallback(cancelAction);
        }
    }
    /// <summary>
    /// Selling looks up the store config by car id alone; if no store entry has that id, nothing
    /// happens.
    /// </summary>
    void OnSellCar() {
        CarConf carInStore = MarketConfManager.instance.marketCarsStore.Find((CarConf v) => v.id == carData.id);
        if(carInStore == null) {
            return;
        }
        // The refund is a tenth of the store price, truncated: 250 gives 25, 15 gives 1, 9 gives
        // 0.
        int priceCount = (int)(carInStore.upgradeCurrency.amount * 0.1f);
        string currencyName = LanguageConfManager.Instance.GetLanguageStrByKey(carInStore.upgradeCurrency.key);

        SVGenericMultifunctionDialog dialog = null;
        // The confirm text is formatted with the refund amount and the localized currency name.
        dialog = SVGenericMultifunctionDialog.Open(string.Empty, string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("SellCarConfirm"), priceCount, currencyName), new string[] { LanguageConfManager.Instance.GetLanguageStrByKey("XCancel"), LanguageConfManager.Instance.GetLanguageStrByKey("OK") }); Action cancelAction = () => { SVUIManager.Instance.CloseDialog(dialog.gameObject); };
        Action confirmAction = () =>
        {
            // The server is sent both id and buyTime; buyTime is also what picks the entry to
            // remove from SelfCars below.
            CustomRequest.Instance.SaleCar(carData.id.ToString(), carData.buyTime.ToString(), (int state, string msg, string resultStr) =>
            {
                if (state == 1)
                {
                    // Both the transport state and the body status must be 1; otherwise the dialog
                    // stays open with no message.
                    int status = (int)JsonMapper.ToObject(resultStr)["status"];
                    if (status != 1) { return; }
                    SVUIManager.Instance.CloseDialog(dialog.gameObject);
                    MarketRewardsManager.Instance.ShowRewards(carInStore.upgradeCurrency.key, priceCount, false);
                    MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("SellCarTips"), carInStore.name), 1.5f);
                    // The sold car is removed from the local list rather than refetched, and
                    // RaiseSellCar then lets listeners refresh.
                    Car condRemoveCar = ParkSystemManager.Instance.SelfCars.Find((Car item) => { return item.buyTime == this.carData.buyTime; });
                    if (condRemoveCar != null) {
                        ParkSystemManager.Instance.SelfCars.Remove(condRemoveCar);
                    }
                    MarketNotifications.RaiseSellCar();
                }
            });
        };

        dialog.DismissOnAnyButton = false;
        dialog.DismissOnFocusOutside = false;

        Action[] buttonCallbacks = { cancelAction, confirmAction };
        dialog.SetButtonCallbacks(buttonCallbacks);
        if (cancelAction != null)
        {
            dialog.SetOutOfBoundsCallback(cancelAction);
        }
    }
    /// <summary>
    /// Closes the cars panel without the HUD reset tween, then opens the friend dialog if the HUD
    /// exists.
    /// </summary>
    void OnPark() {
        parent.tweenRest = false;
        this.parent.Close();

        if(MarketHud.Instance != null) {
            MarketHud.Instance.OpendFriendDialog();
        }
    }
    void OnViewPark() {
        // The friend's name and face for the visit's HUD, from the friend list the login brings.
        MarketFriend friend = FriendSystemManager.FriendList.Find(f => f.uid == (ulong)carData.uid);
        // The callback given to Visit stores the friend's name and icon only if the uid was found
        // in the list, then closes the cars panel.
        MarketVisitOthersManager.Instance.Visit((ulong)carData.uid, VisitFocusArea.Parks, () => {
            if (friend != null) MarketVisitOthersManager.Instance.UpdateOthersInofDic(friend.uid, new OthersInfo(friend.name, friend.headIcon));
            parent.tweenRest = false;
            parent.Close();
        });
    }
    void OnEndPark() {
        // The payout uses the full duration. With earn 100, earnAdd 0.2 and earnRate 0.1, the
        // player is shown 120 coins and 10 is sent as the fifth request argument; with no ParkConf
        // both stay 0 and no reward is shown.
        int earn = carData.GetCarEarn(carData.parkTimeMax);
        int _earn_buff = 0;
        int _my_earn_coin = 0;
        ParkConf pConf = MarketConfManager.instance.GetParkConf(carData.parkId, carData.parkLevel);
        if (pConf != null)
        {
            _earn_buff = (int)((float)earn * (1f + pConf.earnAdd));
            _my_earn_coin = (int)((float)earn * pConf.earnRate);
        }
        CustomRequest.Instance.EndPark(
        	carData.uid.ToString(), carData.id.ToString(), carData.buyTime.ToString(), carData.parkId.ToString(),
            _my_earn_coin.ToString(),(int state, string msg, string resultStr) => {
            if(state == 1) {
                int status = (int)JsonMapper.ToObject(resultStr)["status"];
                if (status != 1) { return; }
                if(_earn_buff > 0) {
                    MarketRewardsManager.Instance.ShowRewards("coin", _earn_buff, false);
                }
                // The panel refreshes now and again in DisposeGetCars once the fresh list arrives.
                if(MarketCarsPanel.Instance != null) {
                    MarketCarsPanel.Instance.updateStorageCarsMsg();
                }
                CustomRequest.Instance.GetCars(SocialNet.UserID.ToString(), DisposeGetCars);
            }
        });
    }

    /// <summary>
    /// Replaces SelfCars and CarCountLimit wholesale from the response, so local changes since the
    /// last fetch are dropped; MarketCarsIdlePanel.DisposeGetCars parses the same way.
    /// </summary>
    public void DisposeGetCars(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1) { return; }

            // The cars array is serialized back to JSON so LitJson can map it onto CarNew objects.
            string carsData = JsonMapper.ToObject(resultStr)["data"]["cars"].ToJson();
            List<CarNew> carsList = JsonMapper.ToObject<List<CarNew>>(carsData);
            ParkSystemManager.Instance.SelfCars.Clear();
            /// 车库最大容量
            ParkSystemManager.Instance.CarCountLimit = (int)JsonMapper.ToObject(resultStr)["data"]["carCount"];
            foreach (CarNew value in carsList)
            {
                Car item = new Car(value);
                ParkSystemManager.Instance.SelfCars.Add(item);
            }

            MarketNotifications.RaiseCarDataChange();
            // Unlike the call in OnEndPark, this call has no null check, so it assumes the cars panel is still
            // open when the response arrives.
            MarketCarsPanel.Instance.updateStorageCarsMsg();

        }
    }

    /// <summary>
    /// Example: parkTimeMax 3600 and parkTimes 3000 leave 600 seconds, so current earnings and the
    /// timer show with the View button. At 0 or below the full earning is fixed, the End button
    /// appears, and isUpdate is cleared so the label stops changing.
    /// </summary>
    void updateParkMsg() {
        if(isUpdate) {
            int restTimes = carData.parkTimeMax - parkTimes;
            if(restTimes > 0) {
                lblIncomeCurrent.text = carData.GetCarEarn(parkTimes).ToString();
                lblTimeRemain.text = SVTime.SecondsAsFormattedNormal(restTimes);
                btnViewPark.SetActive(true);
                btnEndPark.SetActive(false);
            } else {
                lblIncomeCurrent.text = carData.GetCarEarn(carData.parkTimeMax).ToString();
                lblTimeRemain.text = SVTime.SecondsAsFormattedNormal(0);
                btnViewPark.SetActive(false);
                btnEndPark.SetActive(true);

                // 结束计时
                isUpdate = false;
            }
        }
    }

    /// <summary>
    /// Store rows always introduce the level-1 config; owned rows use their own level and skip the
    /// dialog when that config is missing.
    /// </summary>
    void OnIntroduce() {
        if(origin == CarsOrigin.Store) {
            CarConf conf = MarketConfManager.instance.GetCarConf(carConf.id, 1);
            MarketUIManager.Instance.OpenCarnIntroduceDialog(conf, introduceContainer, TweenDir.left);
        } else {
            CarConf conf = MarketConfManager.instance.GetCarConf(carData.id, carData.level);
            if (conf != null)
            {
                MarketUIManager.Instance.OpenCarnIntroduceDialog(conf, introduceContainer, TweenDir.left);
            }

        }
    }   
}
