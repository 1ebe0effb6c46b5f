/*
 * Lists cars in a two-tab panel: one tab shows store car configs from MarketConfManager, and the
 * other shows the player's own cars, fetched from the server into ParkSystemManager.SelfCars.
 * Start hooks the tab Selected events and the SellCar notification before init selects a tab, so
 * selecting a tab runs its handler, which rebuilds Grid from the CarItem prefab. Each rebuild
 * clears Grid first. It then repositions the grid one frame later and resets the scroll panel two
 * frames later. The storage side also shows a count/limit label and an expand button, and the HUD
 * tween dispersed in Awake is reset in OnDestroy while tweenRest is true.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketCarsPanel : MonoBehaviour
{
    public static MarketCarsPanel Instance;

    public GameObject Grid;
    public GameObject CarItem;

    public GameSettingsTab StorageTab;
    public GameSettingsTab StoreTab;
    public GameObject scrollHitZone;

    private CarsOrigin carsOrigin;

    public GameObject capacity;
    public GameObject ItemsObj;
    public UILabel lblCarNum;
    public SVDialog CarportExpandDialog;
    public GameObject btnCarportExpand;
    public GameObject emptyTip;

    /// <summary>
    /// When true, OnDestroy resets the HUD tween dispersed in Awake. OnClose sets it to true, while
    /// Close leaves it unchanged, so a caller can clear it before Close to keep the HUD dispersed.
    /// </summary>
    public bool tweenRest = true;

    #region mono

    private void Awake()
    {
        Instance = this;

        MarketHudTween.RaiseTween(HUDTweenType.disperse);

        if (GetComponentsInChildren<SVHudResourceDisplay>() != null)
        {
            // Seeds each child resource display with the current inventory count for its resource
            // name.
            SVHudResourceDisplay[] hudDisplayArray = GetComponentsInChildren<SVHudResourceDisplay>();
            for (int i = 0; i < hudDisplayArray.Length; i++)
            {
                hudDisplayArray[i].SetDisplayAmount(hudDisplayArray[i].ResourceName,InventoryHelper.Currency.GetCount(hudDisplayArray[i].ResourceName),0);
            }
        }
        LogAnalyticsManager.instance.SendShowPageLog(1070, false);
    }

    private void Start()
    {
        // These handlers are subscribed before init runs, because init's Select call raises
        // Selected and needs them in place to fill the grid.
        StorageTab.Selected += OnStorageTabSelected;
        StoreTab.Selected += OnStoreTabSelected;

        MarketNotifications.SellCar += SellCarCallback;

        init();
    }

    private void OnStoreTabSelected(GameSettingsTab tab)
    {
        setLayout(CarsOrigin.Store);
        emptyTip.SetActive(false);

        List<CarConf> carConfList = MarketConfManager.instance.marketCarsStore;


        if (carConfList != null)
        {
            if (carConfList.Count > 0)
            {
                gridChildClear();
                
                // Stops two entries short of the end, so the last two configs are not listed.
                for (int i = 0; i < carConfList.Count-2; i++)
                {
                    GameObject carItemObj = NGUITools.AddChild(Grid, CarItem);
                    carItemObj.GetComponent<MarketCarItem>().SetUp(this, CarsOrigin.Store, carConfList[i]);
                }

                gridReposition();
                draggablePanelReset();
            }
        }
    }


    private void OnStorageTabSelected(GameSettingsTab tab)
    {
        setLayout(CarsOrigin.Storage);
        // The grid is emptied before the request, so the storage tab stays empty if the request or
        // its JSON status fails.
        gridChildClear();

        CustomRequest.Instance.GetCars(SocialNet.UserID.ToString(), DisposeGetCars);
    }
    /// <summary>
    /// Acts only when state is 1 and the JSON status is 1. It then replaces SelfCars with Car
    /// objects built from data.cars, sets CarCountLimit from data.carCount, raises the car-data
    /// notification and rebuilds the storage grid.
    /// </summary>
    public void DisposeGetCars(int state, string msg, string resultStr)
    {

        if (state == 1)
        {
            int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
            {
                return;
            }

            string carsJson = LitJson.JsonMapper.ToObject(resultStr)["data"]["cars"].ToJson(); ;
            List<CarNew> carsData = LitJson.JsonMapper.ToObject<List<CarNew>>(carsJson);
            // The list is cleared before refilling, so repeated storage-tab selections do not
            // append duplicate cars.
            DalsaVan.Singleton<ParkSystemManager>.Instance.SelfCars.Clear();
            DalsaVan.Singleton<ParkSystemManager>.Instance.CarCountLimit = (int)LitJson.JsonMapper.ToObject(resultStr)["data"]["carCount"];
            foreach (CarNew carItem in carsData)
            {
                Car mycar = new Car(carItem);
                DalsaVan.Singleton<ParkSystemManager>.Instance.SelfCars.Add(mycar);
            }
            MarketNotifications.RaiseCarDataChange();
            updateStorageCarsMsg();
        }

    }

    #endregion

    void OnDestroy()
    {
        StorageTab.Selected -= OnStorageTabSelected;
        StoreTab.Selected -= OnStoreTabSelected;

        MarketNotifications.SellCar -= SellCarCallback;

        if (tweenRest)
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    //卖出一辆车的回掉函数
    private void SellCarCallback()
    {
        updateStorageCarsMsg();
    }

    private void init()
    {
        if (emptyTip != null)
        {
            emptyTip.SetActive(false);
        }

        // Selecting a tab triggers its Selected handler, which sets the layout and fills the grid.
        // If carsOrigin matches neither value, no tab is selected and the grid stays empty.
        if (carsOrigin == CarsOrigin.Storage)
        {
            StorageTab.Select();
        }
        else if (carsOrigin == CarsOrigin.Store)
        {
            StoreTab.Select();
        }
    }

    private void gridChildClear()
    {
        if (Grid.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays constant during
            // this loop and every child is reached.
            for (int i = 0; i < Grid.transform.childCount; i++)
            {
                Destroy(Grid.transform.GetChild(i).gameObject);
            }
        }
    }

    private void gridReposition()
    {
        // Waits one frame so the children destroyed by gridChildClear are gone before UIGrid lays
        // out the new items.
        CoroutineHelper.StartYieldWaitFramesCallback(1, () =>
        {
            Grid.GetComponent<UIGrid>().Reposition();
        });
    }

    private void draggablePanelReset()
    {
        // Waits two frames so the scroll reset runs after the one-frame grid reposition. It is
        // skipped when the grid's parent has no enabled UIDraggablePanel.
        CoroutineHelper.StartYieldWaitFramesCallback(2, () =>
        {
            UIDraggablePanel panel = Grid.transform.parent.GetComponent<UIDraggablePanel>();
            if (panel != null && panel.enabled)
            {
                panel.ResetPosition();
            }
        });
    }

    /// <summary>
    /// Rebuilds the storage tab from SelfCars and refreshes the capacity label. The shared list is
    /// sorted in place with CarLevelComparer and gets one item per car, or emptyTip is shown for an
    /// empty list. A null list leaves the grid empty and emptyTip untouched.
    /// </summary>
    public void updateStorageCarsMsg()
    {
        gridChildClear();
        UpdateCapacityMsg();
        List<Car> carDatas = DalsaVan.Singleton<ParkSystemManager>.Instance.SelfCars;

        if (carDatas != null)
        {
            if (carDatas.Count > 0)
            {
                emptyTip.SetActive(false);
                carDatas.Sort(new CarLevelComparer());
                for (int i = 0; i < carDatas.Count; i++)
                {
                    GameObject carItemObj = NGUITools.AddChild(Grid, CarItem);
                    carItemObj.GetComponent<MarketCarItem>().SetUp(this, CarsOrigin.Storage, carDatas[i]);
                }

                gridReposition();
                draggablePanelReset();
            }
            else
            {
                emptyTip.SetActive(true);
            }
        }

    }

    #region 点击事件

    private void OnClose()
    {
        tweenRest = true;
        Close();
    }

    public void Close()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    private void setLayout(CarsOrigin origin)
    {
        // Storage shows the capacity block at normal scale. The store layout hides it, widens the
        // grid by 10%, stretches ItemsObj by 10% vertically and lifts it by 20 units.
        if (origin == CarsOrigin.Storage)
        {
            capacity.SetActive(true);
            Grid.transform.localScale = Vector3.one;
            ItemsObj.transform.localScale = Vector3.one;
            ItemsObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            capacity.SetActive(false);
            Grid.transform.localScale = new Vector3(1.1f, 1f, 1f);
            ItemsObj.transform.localScale = new Vector3(1f, 1.1f, 1f);
            ItemsObj.transform.localPosition = new Vector3(0, 20, 0);
        }
    }

    private void OnExpand()
    {
        // The expand dialog opens only below a limit of 10, and only if a CarportExpand config
        // exists for the current limit. At 10 or more a max-count toast appears instead, which
        // matches the button hidden by UpdateCapacityMsg.
        int count = DalsaVan.Singleton<ParkSystemManager>.Instance.CarCountLimit;
        if (count < 10)
        {
            CarportExpand carportExpand = MarketConfManager.instance.GetCarportExpand(count);
            if (carportExpand != null)
            {
                GameObject dialog = SVUIManager.Instance.OpenDialog(CarportExpandDialog);
                dialog.GetComponent<MarketCarportExpandPanel>().SetUp(carportExpand);
            }
        }
        else
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("CarportMaxNum"));
        }
    }
    public void UpdateCapacityMsg()
    {
        if (lblCarNum != null)
        {
            // Shows the owned count over the limit; for example, 3 cars with a limit of 5 gives
            // "3/5".
            lblCarNum.text = DalsaVan.Singleton<ParkSystemManager>.Instance.SelfCars.Count + "/" + DalsaVan.Singleton<ParkSystemManager>.Instance.CarCountLimit;
        }

        btnCarportExpand.SetActive(DalsaVan.Singleton<ParkSystemManager>.Instance.CarCountLimit < 10 ? true : false);
    }

    #endregion
}
