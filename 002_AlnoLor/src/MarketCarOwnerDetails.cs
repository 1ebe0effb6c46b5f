/*
 * Shows the car owner's icon, name and running earnings over a car parked in a lot, ticking each
 * frame from the inherited parkTimes and isUpdate state until the park duration ends.
 * MarketCarParking creates it and receives its tap back through OnParkDetail.
 */
using UnityEngine;
using DalsaVan;

public class MarketCarOwnerDetails : MarketParkTimer {
    public Park parkData;
    private MarketCarParking parent;
    public UISprite userIcon;
    public UILabel lblUserName;
    public UILabel lblTotalEarns;
    public GameObject Bg_Self;
    public GameObject Bg_Others;

    void Update() {
        updateMsg();
    }
    void Start() {        
        SVGameNotifications.GetServerTime += GetServerTime;
    }
    void OnDestroy() {
        SVGameNotifications.GetServerTime -= GetServerTime;
    }
    private void GetServerTime(long serverTime)
    {
        // Unlike the store row's handler there is no catch, so parkData must be set before a
        // server-time notification arrives.
        this.parkTimes = (int)(SVTime.ServerTimeUnix() - this.parkData.car.parkTimeStart);
    }

    public void SetUp(Park park,MarketCarParking parent) {
        if(park == null) {
            return;
        }
        this.parkData = park;
        this.parent = parent;        
        init();
    }
    /// <summary>
    /// Public so MarketCarParking can rerun it when decorate mode ends, resyncing the elapsed time
    /// and the self or other background.
    /// </summary>
    public void init() {
        MarketIconManager.SetUserIcon(parkData.carUserHeadIcon, userIcon);
        lblUserName.text = parkData.carUserName;
        parkTimes = (int)(SVTime.ServerTimeUnix() - this.parkData.car.parkTimeStart);
        ParkTimer(parkData.car.parkTimeMax);
        if(parkData.carUid == (long)DalsaVan.Singleton<ParkSystemManager>.Instance.SelfUid) {
            Bg_Self.SetActive(true);
            Bg_Others.SetActive(false);
        } else {
            Bg_Self.SetActive(false);
            Bg_Others.SetActive(true);
        }
        LogAnalyticsManager.instance.SendShowPageLog(1141, false);
    }
    private void updateMsg() {
        if(isUpdate) {
            int restTimes = parkData.car.parkTimeMax - parkTimes;
            // At exactly 0 remaining the live value already equals the full earning; past that it
            // is fixed at parkTimeMax and updates stop.
            if(restTimes >= 0) {
                lblTotalEarns.text = parkData.car.GetCarEarn(parkTimes).ToString();
            } else {
                lblTotalEarns.text = parkData.car.GetCarEarn(parkData.car.parkTimeMax).ToString();
                isUpdate = false;
            }
        }
    }

    void OnCarInParkDetails() {
        parent.OnParkDetail();
    }

    void OnApplicationPause(bool pause) {
        
    }
}
