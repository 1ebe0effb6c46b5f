/*
 * Represents one car slot in a park. SetUp with a Park shows the parked car's sprite and, for the
 * player's or a friend's lot, adds or reuses an owner-details child; SetUp with a CarConf shows an
 * NPC car and destroys that child. Decorate-mode notifications hide the child and, on leaving,
 * show it and rerun its init. OnParkDetail, reached from the child, opens the in-park details
 * dialog.
 */
using UnityEngine;
using DalsaVan;
using LitJson;

public class MarketCarParking : MonoBehaviour {
    public Park parkData;
    private ParkOwner parkOwner;

    public UISprite icon;
    public SVDialog CarInParkDetailDialog;
    public GameObject OwnerDetailsPrefab;
    public GameObject OwnerDetailsContainer;

    private GameObject carOwnerDetails;
    public long carBuyTime;

    void Start() {
        MarketNotifications.DecorateEditorMode += EditorModeCallback;
    }
    /// <summary>
    /// Rerunning init on exit recomputes the elapsed time, since the hidden child's Update did not
    /// run while it was inactive.
    /// </summary>
    void EditorModeCallback(bool editor) {
        if(editor) {
            if(carOwnerDetails != null) {
                carOwnerDetails.SetActive(false);
            }
        } else {
            if(carOwnerDetails != null) {
                carOwnerDetails.SetActive(true);
                carOwnerDetails.GetComponent<MarketCarOwnerDetails>().init();
            }
        }
    }
    void OnDestroy() {
        MarketNotifications.DecorateEditorMode -= EditorModeCallback;
    }
    public void SetUp(Park park,ParkOwner owner) {
        if(park == null) {
            return;
        }
        this.parkData = park;
        this.parkOwner = owner;
        updateMsg();
        createCarOwnerDetails();
    }
    /// <summary>
    /// Used for NPC cars, so any owner-details child from an earlier SetUp is destroyed.
    /// </summary>
    public void SetUp(CarConf conf) {
        parkOwner = ParkOwner.Npc;
        UISpriteExtensions.SetSprite(this.icon, conf.image);
        if(carOwnerDetails != null) {
            Destroy(carOwnerDetails);
        }
    }

    private void updateMsg() {
        carBuyTime = parkData.car.buyTime;
        var car = MarketConfManager.instance.GetCarConf(parkData.carId, parkData.car.level);
        UISpriteExtensions.SetSprite(this.icon, car.image);
        // Transform values are assigned outright, so repeated calls give the same layout; ids 11
        // and 12 get a different size, position and sprite flags.
        this.icon.gameObject.transform.localScale = new Vector3(555, 375, 1);
        this.icon.gameObject.transform.localPosition = new Vector3(0.5f, 0.5f, 0);
        UISpriteExtensions.SetSprite(this.icon, car.image);
        if (car.id == 11)
        {
            UISpriteExtensions.SetSprite(this.icon, car.image, false, true);
            this.icon.gameObject.transform.localScale = new Vector3(521, 612, 1);
            this.icon.gameObject.transform.localPosition = new Vector3(-48.9f,143.6f,0f);
        }
        if (car.id == 12)
        {
            UISpriteExtensions.SetSprite(this.icon, car.image, false, true);
            this.icon.gameObject.transform.localScale = new Vector3(521, 612, 1);
            this.icon.gameObject.transform.localPosition = new Vector3(-48.9f,143.6f,0f);
        }
    }

    public void OnParkDetail() {
        // Details open only outside decorate mode, and only for your own lot or your car in
        // a friend's lot.
        if(SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate) {
            return;
        }
        if(parkOwner == ParkOwner.Self || (parkOwner == ParkOwner.Friend && parkData.carUid == (long)ParkSystemManager.Instance.SelfUid)) {
            SVUIManager.Instance.OpenDialog(CarInParkDetailDialog).GetComponent<MarketCarInParkDetails>().SetUp(parkData,parkOwner);
        }
    }

    private void createCarOwnerDetails() {
        // NPC lots get no owner details; an existing child is reused and only its data is
        // replaced.
        if(parkOwner == ParkOwner.Self || parkOwner == ParkOwner.Friend) {
            if(carOwnerDetails == null) {
                carOwnerDetails = NGUITools.AddChild(OwnerDetailsContainer, OwnerDetailsPrefab);
            }
            carOwnerDetails.GetComponent<MarketCarOwnerDetails>().SetUp(parkData, this);
        }
    }
}
